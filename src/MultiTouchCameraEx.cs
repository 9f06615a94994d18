/*
 * Orbit camera that circles cameraTarget at distance curDistance, using the angles curRotX and
 * curRotY, and places itself through SetPosition. Update sends input either to HandleMouse or to
 * the touch branch. One-finger drags rotate the camera. Two-finger spreads either zoom or set an
 * explosion value, which is sent to modelManager with SendMessage. Shift-drag with the mouse marks
 * a rectangle to zoom into. A double click or double tap runs DoPicking, which uses physics
 * raycasts or the octree from BuildOctree and reports the picked part to sceneHandler. Several
 * hits are cycled once per second. Each change saves the previous distance and angles in the last*
 * fields so CollisionReset can restore them.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using System;

public class MultiTouchCameraEx : MonoBehaviour
{
    public Transform cameraTarget;
    public GameObject sceneHandler;
    public RectTransform rtZoomArea;
    public Image imgZoomArea;
    public AudioClip collisionSound;
    public GameObject modelManager;
    public GameObject canvas;
    public GameObject light;
    public float zoomSpeed = 40.0f;
    public float explodeSpeed = 1.0f;
    public bool showGradientBackground = true;

    /// <summary>
    /// Ray length used by both picking paths, so hits at any distance count.
    /// </summary>
    float rayDistance = Mathf.Infinity;
    float initialDistance;
    float initialDiff;
    float curDistance;
    public float curRotX;
    public float curRotY;
    float lastDistance;
    float lastRotX;
    float lastRotY;
    float minDistance;
    float maxDistance;
    Vector3 mouseDownPos;
    Vector2 touchDownPos;
    RaycastHit hit;
    bool useMouse = true;
    bool zoomSelect = false;
    float zoomWidth;
    float zoomHeight;
    int layerMask = (1 << 1) | 1;
    bool hitAvail = false;
    RaycastHit lastHit;
    // Zeit-Steuerung
    float downTime;
    float explosionValue;
    float initialExplosion;
    /// <summary>
    /// Time of the last accepted double tap. Further double taps within 0.3 s are ignored.
    /// </summary>
    float lastDblTap;
    bool mouseOverUI;
    Vector2 zoomDownPos;
    Vector2 curZoomPos;
    /// <summary>
    /// Screen height from ScreenInfo. MouseToUI uses it to flip bottom-up mouse y values into
    /// top-down UI offsets.
    /// </summary>
    float height;
    GraphicRaycaster m_Raycaster;
    PointerEventData m_PointerEventData;
    EventSystem m_EventSystem;
    /// <summary>
    /// Stays null until BuildOctree runs, and picking without mesh colliders relies on it.
    /// </summary>
    BoundsOctree<GameObject> boundsTree = null;
    /// <summary>
    /// Parts hit by the last octree pick. When there is more than one, Update shows them in turn,
    /// using selectionIndex and selectionTime.
    /// </summary>
    List<GameObject> selections = new List<GameObject>();
    int selectionIndex = 0;
    float selectionTime = 0;

    void Awake()
    {
        lastDblTap = 0;
        // Touch platforms switch off mouse handling, so Update reads touches instead.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            useMouse = false;
        }
        // The starting distance is taken from the camera's z position, so the camera is assumed to
        // start on the z axis facing the target.
        curDistance = Mathf.Abs(transform.position.z);
        lastDistance = curDistance;
        downTime = Time.time;
        gameObject.AddComponent<MaskOutlinedObjects>().thickness = 2;
    }

    // Initialize the screen
    void Start()
    {
        if (GLB.renderMode == GLB.BELVAVAN_RenderMode.MatCap)
        {
            light.SetActive(false);
        }
        ScreenInfo.Init();
        height = ScreenInfo.GetMaxHeight();

        // Both come from the canvas. HandleMouse uses them to ignore clicks and scrolls that land
        // on UI elements.
        m_Raycaster = canvas.GetComponent<GraphicRaycaster>();
        m_EventSystem = canvas.GetComponent<EventSystem>();
    }

    void Update()
    {
        if (selections.Count > 1)
        {
            // A click while several selections are cycling stops the cycling. It clears the list
            // and records the press for later double-click timing, then returns, so this frame
            // does no other camera work.
            if (Input.GetMouseButtonDown(0))
            {
                selections.Clear();
                mouseDownPos = Input.mousePosition;
                downTime = Time.time;
                return;
            }
            else
            {
                selectionTime += Time.deltaTime;
                if (selectionTime > 1.0f)
                {
                    selectionTime = 0;
                    // Moves to the next hit and wraps around, so with 3 selections the index runs
                    // 0, 1, 2, 0.
                    selectionIndex++;
                    selectionIndex %= selections.Count;
                    if (sceneHandler)
                    {
                        sceneHandler.SendMessage("ChangeSelectionExternal", selections[selectionIndex].transform);
                    }
                }
            }
        }
        if (useMouse == true)
        {
            HandleMouse(Time.deltaTime);
        }
        else if (Input.touchCount > 0)
        {
            Touch touch1 = Input.GetTouch(0);
            try
            {
                if (Input.touchCount == 2)
                {
                    float diff = 0f;
                    Touch touch2 = Input.GetTouch(1);

                    // calculate distance
                    diff = Vector2.Distance(touch1.position, touch2.position);

                    // The gesture is chosen by how the fingers are spread. Wider apart
                    // horizontally than vertically means explode, otherwise it means zoom.
                    if (Mathf.Abs(touch1.position.x - touch2.position.x) > Mathf.Abs(touch1.position.y - touch2.position.y))
                    {
                        // Explosion scenario
                        // set init distance
                        if (touch1.phase == TouchPhase.Began || touch2.phase == TouchPhase.Began)
                        {
                            initialDistance = curDistance;
                            initialDiff = diff;
                            initialExplosion = explosionValue;
                        }

                        // Adds the relative change of the finger gap to the starting explosion.
                        // For example, spreading the gap from 200 to 400 px adds 0.5, and pinching
                        // it from 200 to 100 px gives -1, which is then clamped. The result always
                        // stays within 0 to 1.
                        explosionValue = 1 - initialDiff / diff;
                        explosionValue = explosionValue + initialExplosion;
                        if (explosionValue < 0)
                        {
                            explosionValue = 0;
                        }
                        if (explosionValue > 1)
                        {
                            explosionValue = 1;
                        }
                        modelManager.SendMessage("ExplodeModel", explosionValue);
                    }
                    else
                    {
                        // Zoom scenario
                        lastDistance = curDistance;
                        // set init distance
                        if (touch1.phase == TouchPhase.Began || touch2.phase == TouchPhase.Began)
                        {
                            initialDistance = curDistance;
                            initialDiff = diff;
                            initialExplosion = explosionValue;
                        }
                        // The distance scales inversely with the finger gap. Spreading from 200 to
                        // 400 px halves the distance, which moves the camera closer, before the
                        // value is clamped to the allowed range.
                        curDistance = initialDistance * (initialDiff / diff);
                        ClampDistance();
                        SetPosition();
                    }
                }
                else if (Input.touchCount == 1 && touch1.tapCount == 2 && Time.time - lastDblTap > 0.3f)
                {
                    lastDblTap = Time.time;
                    DoPicking(touch1.position);

                }
                else if (touch1.phase == TouchPhase.Began)
                {
                    touchDownPos = touch1.position;

                }
                else if (touch1.phase == TouchPhase.Moved)
                {
                    lastRotX = curRotX;
                    lastRotY = curRotY;
                    // rotation around z axis as direction (delta.x / pixelWidth) 
                    // Drehen um 360
                    Vector2 delta = touch1.position - touchDownPos;
                    // One full screen width of drag turns the camera 360 degrees. For example, 270
                    // px on a 1080 px wide screen turns it 90 degrees. Vertical motion is inverted
                    // for pitch.
                    curRotY += delta.x / (Camera.main.pixelWidth / 360f);
                    curRotX -= delta.y / (Camera.main.pixelHeight / 360f);
                    SetPosition();

                    // The reference is reset every frame, so each delta is only the movement since
                    // the last frame.
                    touchDownPos = touch1.position;
                }
            }
            catch (Exception e)
            {
                Debug.Log("Camera Update():" + e.Message);
            }
            // Runs outside the try block. When one of two fingers lifts, the remaining finger
            // becomes the drag reference, so the next one-finger rotation does not jump.
            if (Input.touchCount == 2)
            {
                Touch firstTouch = Input.GetTouch(0);
                Touch touch2 = Input.GetTouch(1);
                // on touch end do touchDown on other to work with two individual touches
                // one at a time
                if (firstTouch.phase == TouchPhase.Ended || touch2.phase == TouchPhase.Ended)
                {

                    if (firstTouch.phase == TouchPhase.Ended)
                    {
                        touchDownPos = touch2.position;
                    }
                    if (touch2.phase == TouchPhase.Ended)
                    {
                        touchDownPos = firstTouch.position;
                    }

                }
            }
        }
    }

    /// <summary>
    /// The value is a fraction of the min-to-max range, and a positive value moves closer. With a
    /// range of 1 to 10, a value of 0.1 moves 0.9 units closer, and the result is then clamped.
    /// </summary>
    public void SetZoom(float value)
    {
        lastDistance = curDistance;
        curDistance -= value * (maxDistance - minDistance);
        ClampDistance();
        SetPosition();
    }

    // Zoom scenario
    //
    void HandleMouse(float deltaTime)
    {
        // When the pointer is over a canvas UI element, all camera input for this frame is
        // dropped.
        if (Input.GetKey(KeyCode.Mouse0) || Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            m_PointerEventData = new PointerEventData(m_EventSystem);
            m_PointerEventData.position = Input.mousePosition;

            List<RaycastResult> results = new List<RaycastResult>();
            m_Raycaster.Raycast(m_PointerEventData, results);
            if (results.Count > 0)
            {
                return;
            }
        }
        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            // Shift plus the wheel changes the explosion instead of zooming. Scrolling forward
            // lowers the value, which stays clamped to 0 to 1.
            if (Input.GetKey(KeyCode.LeftShift))
            {
                explosionValue -= Input.GetAxis("Mouse ScrollWheel") * deltaTime * explodeSpeed;
                if (explosionValue < 0)
                {
                    explosionValue = 0;
                }
                if (explosionValue > 1)
                {
                    explosionValue = 1;
                }
                modelManager.SendMessage("ExplodeModel", explosionValue);
            }
            else
            {
                SetZoom(Input.GetAxis("Mouse ScrollWheel") * deltaTime * zoomSpeed);

            }
        }
        // Shift-click starts a rectangle zoom, but only when mesh colliders are in use, because
        // DoZoom depends on Physics.Raycast.
        if (Input.GetMouseButtonDown(0) && Input.GetKey("left shift") && GLB.useMeshColliders)
        {
            downTime = Time.time;
            zoomSelect = true;
            hitAvail = false;
            zoomDownPos = Input.mousePosition;
        }
        else if (Input.GetMouseButtonDown(0) && zoomSelect == false)
        {
            mouseDownPos = Input.mousePosition;
            // A second click within 0.4 s picks an object. It returns before downTime is reset
            // again below, so that click does not start a drag.
            if (Time.time - downTime < 0.4)
            {
                DoPicking(Input.mousePosition);
                downTime = Time.time;
                return;
            }
            downTime = Time.time;
        }
        else if (Input.GetMouseButton(0) && zoomSelect == false)
        {
            lastRotX = curRotX;
            lastRotY = curRotY;
            // Drag rotation uses the same scale as the touch path: one screen width of movement
            // equals 360 degrees.
            Vector2 delta = Input.mousePosition - mouseDownPos;
            curRotY += delta.x / (Camera.main.pixelWidth / 360f);
            curRotX -= delta.y / (Camera.main.pixelHeight / 360f);
            SetPosition();

            mouseDownPos = Input.mousePosition;
        }
        if (zoomSelect == true)
        {
            DoZoom(Input.mousePosition);
        }
    }

    // Do the zoom function
    //
    void DoZoom(Vector3 mousePosition)
    {
        RaycastHit hit;
        // Raycasts every frame while the rectangle is being dragged. A hit tints the rectangle
        // white and keeps the hit point. Until any hit has been found the rectangle stays dark
        // red.
        if (Physics.Raycast(GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out hit))
        {
            imgZoomArea.color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
            hitAvail = true;
            lastHit = hit;
        }
        else if (!hitAvail)
        {
            imgZoomArea.color = new Color(0.5f, 0, 0, 0.25f);
        }
        curZoomPos = mousePosition;
        MouseToUI();

        // The zoom finishes when the button is released or when shift is let go.
        if ((Input.GetMouseButtonUp(0) || !Input.GetKey("left shift")))
        {
            lastDistance = curDistance;
            // Zieldistanz finden
            if (hitAvail)
            {
                cameraTarget.position = lastHit.point;
                // Divides by how many times the larger side of the rectangle fits into the screen.
                // For example, a 480 px wide rectangle on a 1920 px wide screen gives distance /
                // 4, and the extra 0.9 brings the camera a little closer still.
                if (zoomWidth > zoomHeight)
                {
                    curDistance /= GetComponent<Camera>().pixelWidth / zoomWidth;
                }
                else
                {
                    curDistance /= GetComponent<Camera>().pixelHeight / zoomHeight;
                }
                // Zoomfaktor 0.9 zum bequemeren einsehen der Stelle
                curDistance *= 0.9f;
            }
            curDistance = Mathf.Max(0.01f, curDistance);
            // After a successful rectangle zoom, the new distance becomes the lower limit, so
            // later zooming cannot go nearer than that.
            if (hitAvail) minDistance = curDistance;
            zoomSelect = false;
            rtZoomArea.sizeDelta = Vector2.zero;
            hitAvail = false;
            SetPosition();
        }
    }

    // After collisions of objects the camera settings are set back to the situation
    // before the collision 
    void CollisionReset()
    {
        // Restores the distance and angles saved before the last change. It places the camera the
        // same way SetPosition does, but without the exception guard.
        curDistance = lastDistance;
        curRotX = lastRotX;
        curRotY = lastRotY;
        transform.rotation = Quaternion.Euler(new Vector3(curRotX, curRotY, 0f));
        transform.position = cameraTarget.position - transform.forward * curDistance;
    }
    // Set camera position using target and distance
    public void SetPosition()
    {
        try
        {
            // The rotation must be set first, because the position is computed from the new
            // transform.forward, which keeps the target centred in view.
            transform.rotation = Quaternion.Euler(new Vector3(curRotX, curRotY, 0f));
            transform.position = cameraTarget.position - transform.forward * curDistance;
        }
        catch (Exception e)
        {
            Debug.Log("SetPosition: " + e.Message);
        }
    }

    void ChangeState(int newState)
    {
    }

    // Set a new camera distance
    void CamDistance(float newDistance)
    {
        // The new distance is not clamped to the min/max range.
        lastDistance = curDistance;
        curDistance = newDistance;
        SetPosition();
    }

    // Set to isometric view
    void SetISO()
    {
        try
        {
            // Fixed isometric angles of 45 degrees pitch and -45 degrees yaw. The last* angles are
            // set too, so CollisionReset returns to this view rather than to an earlier one.
            curRotX = 45;
            curRotY = -45;
            lastRotX = curRotX;
            lastRotY = curRotY;
            SetPosition();
        }
        catch (Exception e)
        {
            Debug.Log("SetPosition: " + e.Message);
        }
    }

    void SetISODistance(float dist)
    {
        lastDistance = curDistance;
        // The distance is set before SetISO, so the SetPosition call inside it uses the new value
        // without clamping.
        curDistance = dist;

        SetISO();
    }

    // Set minimal distance of the camera and clip
    void SetDistanceMin(float min)
    {
        minDistance = min;
        // The near clip plane is one fifth of the minimum distance, so a minimum of 2 gives a near
        // clip of 0.4.
        Camera.main.nearClipPlane = minDistance / 5.0f;
        curDistance = min;
        ClampDistance();
        SetPosition();
    }

    // Set minimal and maxial distance of camera
    void SetDistanceMinMax()
    {
        try
        {
            // The smallest and largest components of the target's world scale set the zoom range.
            // For a scale of (2,3,4), min = 2 gives minDistance ≈ 2.83, and max = 4 gives
            // maxDistance 12.
            float min = cameraTarget.lossyScale.x;
            if (cameraTarget.lossyScale.y < min)
            {
                min = cameraTarget.lossyScale.y;
            }
            if (cameraTarget.lossyScale.z < min)
            {
                min = cameraTarget.lossyScale.z;
            }
            minDistance = Mathf.Sqrt(2 * min);


            float max = cameraTarget.lossyScale.x;
            if (cameraTarget.lossyScale.y > max)
            {
                max = cameraTarget.lossyScale.y;
            }
            if (cameraTarget.lossyScale.z > max)
            {
                max = cameraTarget.lossyScale.z;
            }
            minDistance = Mathf.Sqrt(2 * (min * min));
            maxDistance = max * 3;

            // clipping is set to the distance values, so the object is always in front and not
            // cut at the clip plane
            Camera.main.farClipPlane = 2.0f * maxDistance;
            // Touch platforms use a near plane of minDistance / 5, about 0.57 in the example.
            // Other platforms use minDistance / 100, about 0.028, which keeps close geometry from
            // being clipped.
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                Camera.main.nearClipPlane = minDistance / 5.0f;
            }
            else
            {
                Camera.main.nearClipPlane = minDistance / 100.0f;
            }
            ClampDistance();
            SetPosition();
        }
        catch (Exception e)
        {
            Debug.Log("SetPositionMinMax: " + e.Message);
        }
    }

    // Clamp distance between min and max
    void ClampDistance()
    {
        // The minimum is applied first and the maximum second, so if min is above max the maximum
        // wins. Both limits are 0 until SetDistanceMin or SetDistanceMinMax sets them, so clamping
        // before then gives a distance of 0.
        if (curDistance < minDistance)
        {
            curDistance = minDistance;
        }
        if (curDistance > maxDistance)
        {
            curDistance = maxDistance;
        }
    }

    // New Model is loaded, set explosion again
    void OnModelLoaded()
    {
        // Only the stored value is reset. No ExplodeModel message is sent here.
        explosionValue = 0;
    }

    void MouseToUI()
    {
        // Flips both corners to top-down y. For example, with a height of 800, a press at
        // (100,500) and a current point of (300,400), the position is (100,-300) and the size is
        // (200,100).
        Vector2 d = new Vector2(zoomDownPos.x, height - zoomDownPos.y);
        Vector2 c = new Vector2(curZoomPos.x, height - curZoomPos.y);
        float minX = Mathf.Min(d.x, c.x);
        float maxX = Mathf.Max(d.x, c.x);
        float minY = Mathf.Min(d.y, c.y);
        float maxY = Mathf.Max(d.y, c.y);
        Vector2 pos = new Vector2(minX, -minY);
        Vector2 size = new Vector2(maxX - minX, maxY - minY);
        // zoomWidth and zoomHeight keep the unscaled pixel size, which DoZoom compares with the
        // camera's pixel size. The rect itself gets twice that size.
        zoomWidth = size.x;
        zoomHeight = size.y;

        rtZoomArea.anchoredPosition = pos;
        rtZoomArea.sizeDelta = size * 2;
    }
    public void BuildOctree(GameObject modelRoot)
    {
        int startTime = Environment.TickCount;
        // The octree covers a cube whose side is the largest extent of the model bounds. Building
        // it clears any current selections.
        Bounds bounds = GetBoundingBox(modelRoot.transform);
        float maxSize = Mathf.Max(bounds.size.x, bounds.size.y);
        maxSize = Mathf.Max(maxSize, bounds.size.z);
        selections.Clear();
        boundsTree = new BoundsOctree<GameObject>(maxSize, bounds.center, maxSize / 50, 1.2F);
        // Only grandchildren of modelRoot are added, each with the bounds of its own renderers.
        // DoPicking later maps each hit back to the hit object's parent.
        foreach (Transform o in modelRoot.transform)
        {
            foreach (Transform t in o.transform)
            {
                Bounds objBouds = GetBoundingBox(t);
                boundsTree.Add(t.gameObject, objBouds);
            }
        }

        Debug.Log("Building the octree took " + (Environment.TickCount - startTime) + "ms");
    }
    Bounds GetBoundingBox(Transform t)
    {
        Bounds bounds = new Bounds();
        Bounds child = new Bounds();
        bool boundsValid = false;
        // Joins the bounds of every MeshRenderer under t, including t itself. The first renderer
        // sets the box and the rest enlarge it. With no renderers the result is a zero-size box at
        // the origin.
        MeshRenderer[] objects = t.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer c in objects)
        {
            child = c.bounds;
            if (boundsValid)
            {
                bounds.Encapsulate(child.min);
                bounds.Encapsulate(child.max);
            }
            else
            {
                bounds.min = new Vector3(child.min.x, child.min.y, child.min.z);
                bounds.max = new Vector3(child.max.x, child.max.y, child.max.z);
                boundsValid = true;
            }
        }
        return bounds;
    }

    // User has clicked into panel, select object
    void DoPicking(Vector2 inputPosition)
    {
        Ray ray = Camera.main.ScreenPointToRay(inputPosition);

        // Use meshcollider or own KD-Tree
        if (GLB.useMeshColliders)
        {
            // hit in MeshCollider ?
            if (Physics.Raycast(ray, out hit, rayDistance))
            {
                // send to scenehandler
                Transform hitTransform = hit.transform;
                // find root
                while (hitTransform.parent && hitTransform.parent.tag != "root")
                {
                    hitTransform = hitTransform.parent;
                }
                // found root send to scene handler
                if (hitTransform.parent && hitTransform.parent.tag == "root")
                {
                    // test for handler
                    if (sceneHandler)
                    {
                        sceneHandler.SendMessage("ChangeSelectionExternal", hitTransform);
                    }
                    // finished click event, do nothing on next click
                    return;
                }
                else
                {
                    Debug.Log("Unsolved: " + hit.transform.gameObject.name);
                }
            }
        }
        else
        {
            List<GameObject> collisions = new List<GameObject>();
            boundsTree.GetColliding(collisions, ray, rayDistance);
            if (collisions.Count > 0)
            {
                selections.Clear();
                for (int i = 0; i < collisions.Count; i++)
                {
                    // Each hit is reported as its parent. Inactive parents and repeats are
                    // skipped, so a part hit through several of its children appears once.
                    GameObject node = collisions[i].transform.parent.gameObject;
                    if (node.activeSelf && !selections.Contains(node))
                    {
                        selections.Add(node);
                    }
                }
                if (selections.Count > 0)
                {
                    // The first hit is shown at once. Update takes over the cycling when there is
                    // more than one. A ray that hits nothing leaves the previous selections as
                    // they were.
                    selectionIndex = 0;
                    selectionTime = 0;
                    if (sceneHandler)
                    {
                        sceneHandler.SendMessage("ChangeSelectionExternal", selections[selectionIndex].transform);
                    }
                }
            }
        }
    }
}
