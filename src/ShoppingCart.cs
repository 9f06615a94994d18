/*
 * Keeps an order list of parts keyed by part number, with a UI row and a rotating 3D copy for each
 * part. Each row under glgList and each copy under container is named with its part number, and
 * the code finds, highlights and deletes both by that name. Update orbits the preview camera
 * around the selected copy and enables ordering only while the cart has items. Ordering runs
 * Order, optionally the mail prompt and DialogOk, then PrepareOrder, which posts a form through
 * downloadManager; OrderSend then empties the cart.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text.RegularExpressions;

/// <summary>
/// Count is stored as text and parsed wherever it is incremented or edited.
/// </summary>
public class CartItem
{
    public string displayName;
    public string number;
    public string description;
    public string volume;
    public string weight;
    public string count;
}

public class ShoppingCart : MonoBehaviour
{
    /// <summary>
    /// Keyed by part number, so adding the same number again raises its count instead of adding a
    /// line.
    /// </summary>
    public Dictionary<string, CartItem> items = new Dictionary<string, CartItem>();
    public float angleSpeed = 90f;
    public Camera cam;
    public GameObject container;
    public ModelManager modelManager;
    public Button orderBtn;
    public Text orderText;
    public DownloadManagerEx downloadManager;
    public CanvasGroup cgPrompt;
    /// <summary>
    /// Preview state: the shown copy, its world bounds, the camera's distance from the bounds
    /// centre and the current yaw.
    /// </summary>
    private GameObject clone;
    private Bounds bounds;
    private float distance;
    private float rotationAngle;
    /// <summary>
    /// Rows in insertion order, each named with its part number; index parity drives the
    /// alternating row colours.
    /// </summary>
    private List<GameObject> itemBtns = new List<GameObject>();
    public GameObject rowPrefab;
    public GridLayoutGroup glgList;
    /// <summary>
    /// Null after a removal until another row is chosen.
    /// </summary>
    private string selectedNumber;
    public Transform listContainer;

    void Update()
    {
        if (clone != null)
        {
            // The camera is placed at the bounds centre with 45 degrees of pitch, then backed off
            // along its view direction by distance, so it orbits the model. At 90 degrees per
            // second, one turn takes 4 seconds.
            rotationAngle += Time.deltaTime * angleSpeed;
            cam.transform.position = bounds.center;
            cam.transform.rotation = Quaternion.Euler(45, rotationAngle, 0);
            cam.transform.position -= cam.transform.forward * distance;
        }
        orderBtn.interactable = items.Count > 0;
        if (items.Count > 0)
            orderText.color = Color.white;
        else
            orderText.color = Color.gray;
    }

    private bool SenderMailRequired()
    {
        return GLB.modelData.requiresMailAddresses;
    }

    /// <summary>
    /// A repeated part number bumps the stored count and the row's Amount field; a stored count
    /// that is not an integer is reset to 1. A new number gets a CartItem, a row and a preview
    /// copy. Both paths select the number and end in HighligtSelection, which also shows the copy.
    /// </summary>
    public void AddItem(string displayName, string number, string desc, string vol, string weight, ElementInfo elementInfo)
    {
        CartItem item;
        if (items.ContainsKey(number))
        {
            try
            {
                int count = int.Parse(items[number].count);
                count += 1;
                items[number].count = count.ToString();
            }
            catch
            {
                items[number].count = "1";
            }
            int _idx = GetRowIndex(number);
            if (_idx != -1)
            {
                UpdateAmount(itemBtns[_idx], items[number].count);
            }
            else
                Debug.Log("Row not found (" + number + ")");
            selectedNumber = number;
        }
        else
        {
            item = new CartItem();
            item.count = "1";
            
            item.displayName = displayName;
            item.number = number;
            item.description = desc;
            item.volume = vol;
            item.weight = weight;
            items.Add(number, item);
            // The row is named before its click listener is added; OnRowClick and GetRowIndex
            // identify it by this name.
            GameObject _row = Instantiate(rowPrefab);
            _row.name = item.number;
            Button _btn = _row.GetComponent<Button>();
            LayoutRow(_row, item);
            _row.transform.SetParent(glgList.transform);
            itemBtns.Add(_row);
            _btn.onClick.AddListener(() => { OnRowClick(_btn); });
            selectedNumber = number;
            // Runs after selectedNumber is set, since the copy is named and looked up with it.
            CopyObject(elementInfo);
        }
        HighligtSelection();
    }

    private void UpdateAmount(GameObject row, string amount)
    {
        RectTransform rt = row.transform.Find("Amount").GetComponent<RectTransform>();
        rt.gameObject.GetComponent<InputField>().text = amount;
    }

    /// <summary>
    /// Places the controls left to right from the left edge of a row as wide as ScreenInfo's long
    /// side: two square cells of control height, then four text columns sharing the rest. For width
    /// 1920 and height 43.2 the start is -938.4, each column is 366.72 wide, and Number is centred
    /// at -323.52. A text column's anchoredPosition is its centre, hence x plus half its width.
    /// </summary>
    private void LayoutRow(GameObject row, CartItem item)
    {
        ScreenInfo.UpdateTextUI(row);
        float _itemWidth = ScreenInfo.GetCtlHeight();
        float _width = ScreenInfo.GetMaxWidth();
        float _x = -_width / 2 + _itemWidth / 2;
        float _gapWidth = (_width - _itemWidth * 2) / 5;
        // Background
        Image img = row.GetComponent<Image>();
        // items already holds the new entry, so the first row (count 1) is grey, matching
        // HighligtSelection's grey for even indices.
        if (items.Count % 2 == 1)
            img.color = Color.grey;
        else
            img.color = Color.white;
        // RemoveBtn
        RectTransform rt = row.transform.Find("RemoveBtn").GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(_itemWidth, _itemWidth);
        rt.anchoredPosition = new Vector2(_x, 0);
        _x += _itemWidth;
        Button removeBtn = rt.gameObject.GetComponent<Button>();
        // Removal goes through modelManager with the clicked button rather than calling RemoveItem
        // directly.
        removeBtn.onClick.AddListener(() => { modelManager.ShoppingCartDelete(removeBtn); });
        
        // Amount
        rt = row.transform.Find("Amount").GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(_itemWidth, _itemWidth);
        rt.anchoredPosition = new Vector2(_x, 0);
        _x += _gapWidth + _itemWidth / 2;
        InputField fld = rt.gameObject.GetComponent<InputField>();
        // Only the field is forwarded; OnEndEdit recovers the part number from its parent row's
        // name.
        fld.onEndEdit.AddListener((string val) => { OnEndEdit(fld); });
        // Number
        rt = row.transform.Find("Number").GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(_gapWidth, _itemWidth);
        rt.anchoredPosition = new Vector2(_x + rt.sizeDelta.x / 2, 0);
        _x += rt.sizeDelta.x;
        rt.gameObject.GetComponent<Text>().text = item.number;
        // Description
        rt = row.transform.Find("Description").GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(_gapWidth, _itemWidth);
        rt.anchoredPosition = new Vector2(_x + rt.sizeDelta.x / 2, 0);
        _x += rt.sizeDelta.x;
        rt.gameObject.GetComponent<Text>().text = item.description;
        // Dimension
        rt = row.transform.Find("Dimension").GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(_gapWidth, _itemWidth);
        rt.anchoredPosition = new Vector2(_x + rt.sizeDelta.x / 2, 0);
        _x += rt.sizeDelta.x;
        rt.gameObject.GetComponent<Text>().text = item.volume;
        // Weight
        rt = row.transform.Find("Weight").GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(_gapWidth, _itemWidth);
        rt.anchoredPosition = new Vector2(_x + rt.sizeDelta.x / 2, 0);
        _x += rt.sizeDelta.x;
        rt.gameObject.GetComponent<Text>().text = item.weight;
    }

    /// <summary>
    /// Needs the Amount field to be a direct child of the row. Non-integer text leaves the stored
    /// count unchanged; integer text is stored exactly as typed.
    /// </summary>
    public void OnEndEdit(InputField fld)
    {
        string _number = fld.transform.parent.name;
        int _count = 1;
        if (int.TryParse(fld.text, out _count))
        {
            items[_number].count = fld.text;
        }
    }

    /// <summary>
    /// Linear search by object name; returns -1 when no row has that number.
    /// </summary>
    private int GetRowIndex(string number)
    {
        int _idx = -1;
        for (int i = 0; i < itemBtns.Count; ++i)
        {
            if (itemBtns[i].name == number)
            {
                _idx = i;
                break;
            }
        }
        return _idx;
    }

    private void OnRowClick(Button btn)
    {
        selectedNumber = btn.gameObject.name;
        HighligtSelection();
    }

    /// <summary>
    /// Repaints every row (selected green, others alternating grey and white by index), then swaps
    /// the preview. The previous copy is hidden and the copy named after selectedNumber is shown;
    /// if none exists, the camera is turned off.
    /// </summary>
    private void HighligtSelection()
    {
        for (int i = 0; i < itemBtns.Count; ++i)
        {
            Image _img = itemBtns[i].GetComponent<Image>();
            if (itemBtns[i].name == selectedNumber)
            {
                _img.color = Color.green;
            }
            else
            {
                if (i % 2 == 0)
                    _img.color = Color.grey;
                else
                    _img.color = Color.white;
            }
        }
        // Hide old clone
        if (clone != null)
            clone.SetActive(false);
        // Show new clone
        Transform found = container.transform.Find(selectedNumber);
        clone = found != null ? found.gameObject : null;
        if (clone != null)
        {
            // Activated before measuring, because GetBoundingBox collects renderers through
            // GetComponentsInChildren, which skips inactive objects by default.
            clone.SetActive(true);
            cam.enabled = true;
            bounds = GetBoundingBox(clone.transform);
            NewBoundingbox(bounds);
        }
        else
        {
            cam.enabled = false;
        }
    }

    /// <summary>
    /// The copy and the row are destroyed with DestroyImmediate before HighligtSelection runs, so
    /// its name lookup under container cannot find the removed part. If items remain, the first
    /// remaining row is selected; otherwise the cart is closed through modelManager.
    /// </summary>
    public void RemoveItem(string num)
    {
        selectedNumber = null;
        cam.enabled = false;
        items.Remove(num);
        int _idx = GetRowIndex(num);
        if (_idx != -1)
        {
            itemBtns.RemoveAt(_idx);
        }
        if (clone != null)
        {
            clone.SetActive(false);
            clone = null;
        }
        // Remove o.gameObject from container (Part)
        Transform _transform = container.transform.Find(num);
        if (_transform != null)
        {
            DestroyImmediate(_transform.gameObject);
        }
        // Remove o.gameObject from container (part selection)
        _transform = glgList.transform.Find(num);
        if (_transform != null)
        {
            DestroyImmediate(_transform.gameObject);
        }

        if (items.Count > 0)
        {
            selectedNumber = itemBtns[0].name;
            HighligtSelection();
        }
        else
            modelManager.ShoppingCartClose();
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, for both the preview copies and the rows under
    /// listContainer; the dictionary and row list are emptied at once.
    /// </summary>
    public void RemoveAll()
    {
        selectedNumber = null;
        cam.enabled = false;
        if (clone != null)
        {
            clone.SetActive(false);
            clone = null;
        }
        items.Clear();
        itemBtns.Clear();
        foreach (Transform child in container.transform)
            GameObject.Destroy(child.gameObject);
        foreach (Transform child in listContainer)
            GameObject.Destroy(child.gameObject);
        modelManager.ShoppingCartClose();
    }

    /// <summary>
    /// Builds the preview copy for selectedNumber unless one with that name already exists. The
    /// container takes the source's parent rotation so the copied local pose keeps the same
    /// orientation. Bounds are measured while the new copy is still active, then it is hidden until
    /// HighligtSelection shows it.
    /// </summary>
    private void CopyObject(ElementInfo elementInfo)
    {
        if (clone != null)
            clone.SetActive(false);
        if (container.transform.Find(selectedNumber))
            return;
        container.transform.rotation = elementInfo.gameObject.transform.parent.rotation;

        CloneElementInfo(elementInfo, container, selectedNumber);
        GameObject _clone = container.transform.Find(selectedNumber).gameObject;
        SetLayerRecursive(_clone.transform);

        // Reuslt: Copied container.
        bounds = GetBoundingBox(_clone.transform);
        clone = _clone;
        clone.SetActive(false);
        NewBoundingbox(bounds);
    }

    /// <summary>
    /// Produces a flat copy: one root named with the part number (or the source name when the
    /// number is empty), and one direct child per entry in elementInfo.renderers, however deep
    /// those renderers sit in the source. Each child's material is copied from its renderer and
    /// then overwritten from materialORG at the same index, so renderers and materials must line
    /// up.
    /// </summary>
    private void CloneElementInfo(ElementInfo elementInfo, GameObject dst_parent, string number)
    {
        GameObject ret;
        if (number.Length > 0)
            ret = new GameObject(number);
        else
            ret = new GameObject(elementInfo.gameObject.name);
        if (dst_parent)
        {
            ret.transform.parent = dst_parent.transform;
        }
        ret.transform.localPosition = elementInfo.gameObject.transform.localPosition;
        ret.transform.localRotation = elementInfo.gameObject.transform.localRotation;
        ret.layer = 9;
        for (int i = 0; i < elementInfo.renderers.Length; i++)
        {
            GameObject objChild = new GameObject(elementInfo.renderers[i].gameObject.name);
            objChild.transform.parent = ret.transform;
            objChild.transform.localPosition = elementInfo.renderers[i].transform.localPosition;
            objChild.transform.localRotation = elementInfo.renderers[i].transform.localRotation;
            MeshFilter filterChild = objChild.AddComponent<MeshFilter>();
            MeshFilter filter = elementInfo.renderers[i].gameObject.GetComponent<MeshFilter>();
            filterChild.mesh = filter.mesh;
            objChild.layer = 9;
            MeshRenderer sourceRenderer = elementInfo.renderers[i];
            if (sourceRenderer)
            {
                MeshRenderer rendererChild = objChild.AddComponent<MeshRenderer>();
                rendererChild.material = new Material(sourceRenderer.material);
                rendererChild.material.CopyPropertiesFromMaterial(elementInfo.materials[i].materialORG);
            }
        }
    }

    /// <summary>
    /// Mirrors the whole source hierarchy. Only the root takes the given number; children pass an
    /// empty string and keep their source names.
    /// </summary>
    private void CloneRecursive(GameObject src, GameObject dst_parent, string number)
    {
        GameObject ret;
        if (number.Length > 0)
            ret = new GameObject(number);
        else
            ret = new GameObject(src.name);
        if (dst_parent)
        {
            ret.transform.parent = dst_parent.transform;
        }
        ret.transform.localPosition = src.transform.localPosition;
        ret.transform.localRotation = src.transform.localRotation;
        ret.layer = 9;
        // mesh
        MeshFilter sourceFilter = src.GetComponent<MeshFilter>();
        if (sourceFilter)
        {
            MeshFilter targetFilter = ret.AddComponent<MeshFilter>();
            targetFilter.mesh = sourceFilter.mesh;
        }
        MeshRenderer sourceRenderer = src.GetComponent<MeshRenderer>();
        if (sourceRenderer)
        {
            MeshRenderer targetRenderer = ret.AddComponent<MeshRenderer>();

            if (sourceRenderer.material.shader)
            {
                targetRenderer.material.CopyPropertiesFromMaterial(sourceRenderer.material);
            }
        }
        foreach (Transform child in src.transform)
        {
            CloneRecursive(child.gameObject, ret, "");
        }
    }

    /// <summary>
    /// Moves the copy and every descendant to layer 9, the same layer the clone methods assign.
    /// </summary>
    private void SetLayerRecursive(Transform p)
    {
        p.gameObject.layer = 9;
        foreach (Transform c in p)
            SetLayerRecursive(c);
    }

    /// <summary>
    /// Unions the world-space bounds of every active renderer below t. The first renderer seeds the
    /// total instead of the default Bounds, which would pull the origin into the box. With no
    /// renderers, the result is a zero-size box at the origin.
    /// </summary>
    private Bounds GetBoundingBox(Transform t)
    {
        Bounds bound = new Bounds();
        Bounds totBounds = new Bounds();
        bool foundBounds = false;
        Renderer[] objects = t.GetComponentsInChildren<Renderer>();
        // Check Meshes
        for (int j = 0; j < objects.Length; ++j)
        {
            bound = objects[j].bounds;
            if (foundBounds)
            {
                totBounds.Encapsulate(bound.min);
                totBounds.Encapsulate(bound.max);
            }
            else
            {
                totBounds.min = new Vector3(bound.min.x, bound.min.y, bound.min.z);
                totBounds.max = new Vector3(bound.max.x, bound.max.y, bound.max.z);
                foundBounds = true;
            }
        }
        return totBounds;
    }

    /// <summary>
    /// Sizes the preview camera from the largest extent: a size of (2, 1, 0.5) gives distance 2,
    /// far plane 20 and orthographic size about 1.43. The 0.01 floor applies only to the orbit
    /// distance, after the planes are set. Yaw restarts at 0 for each model.
    /// </summary>
    void NewBoundingbox(Bounds b)
    {
        distance = Mathf.Max(b.size.x, b.size.y);
        distance = Mathf.Max(distance, b.size.z);
        cam.farClipPlane = distance * 10f;
        cam.orthographicSize = distance / 1.4f;
        distance = Mathf.Max(0.01f, distance);
        cam.nearClipPlane = 0.01f;
        rotationAngle = 0;
    }

    public void DialogOk()
    {
        cgPrompt.alpha = 0;
        cgPrompt.blocksRaycasts = false;
        cgPrompt.interactable = false;
        InputField[] flds = cgPrompt.gameObject.GetComponentsInChildren<InputField>();
        // The first InputField under the prompt is taken as the sender address and persisted under
        // ModelSenderMail.
        GLB.modelData.sender_mail = flds[0].text;
        PlayerPrefs.SetString("ModelSenderMail", GLB.modelData.sender_mail);
        PlayerPrefs.Save();
        PrepareOrder();
    }

    public void DialogCancel()
    {
        cgPrompt.alpha = 0;
        cgPrompt.blocksRaycasts = false;
        cgPrompt.interactable = false;
    }

    /// <summary>
    /// When a sender address is required, the prompt is shown and the order waits for DialogOk;
    /// DialogCancel only hides it.
    /// </summary>
    public void Order()
    {
        if (SenderMailRequired())
        {
            cgPrompt.alpha = 1;
            cgPrompt.blocksRaycasts = true;
            cgPrompt.interactable = true;
            return;
        }
        Debug.Log("No mail address required");
        PrepareOrder();
    }

    private void PrepareOrder()
    {
        string _subject = "Order from " + GLB.modelData.sender_mail;
        string _message = ItemsToMail();

        WWWForm form = new WWWForm();
        form.AddField("action", "send_order");
        form.AddField("caller", "Unity3D");
        if (GLB.modelData.requiresMailAddresses)
            form.AddField("requiresMailAddresses", "yes");
        else
            form.AddField("requiresMailAddresses", "");
        form.AddField("modelName", GLB.modelData.modelName);
        form.AddField("company", GLB.modelData.company);
        form.AddField("user", GLB.modelData.user);
        form.AddField("subject", _subject);
        form.AddField("message", _message);
        // The order_mail value "[sender]" sends the order to the sender; in both branches the
        // sender also gets a copy.
        if (GLB.modelData.order_mail == "[sender]")
        {
            form.AddField("to", GLB.modelData.sender_mail);
            form.AddField("cc", GLB.modelData.sender_mail);
        }
        else
        {
            form.AddField("to", GLB.modelData.order_mail);
            form.AddField("cc", GLB.modelData.sender_mail);
        }
        // add parts
        int pos = 0;
        foreach (KeyValuePair<string, CartItem> item in items)
        {
            form.AddField("number[]", item.Value.number);
            form.AddField("description[]", item.Value.description);
            form.AddField("quantity[]", item.Value.count);
            form.AddField("position[]", pos);
            pos++;
        }
        // An empty script name defaults to order.php, and the default is written back into the
        // model data.
        if (string.IsNullOrEmpty(GLB.modelData.order_script))
            GLB.modelData.order_script = "order.php";
        string url = GLB.modelData.server + "/Unity/" + GLB.modelData.order_script;
        downloadManager.DownloadFile(gameObject, "OrderSend", url, form);
    }

    /// <summary>
    /// Empties the cart without reading the reply.
    /// </summary>
    public void OrderSend(WebData wd)
    {
        RemoveAll();
    }

    /// <summary>
    /// Only count, number and description go into the table; volume and weight, at indices 3 and 4
    /// of ItemToArray, are left out.
    /// </summary>
    string ItemsToMail()
    {
        string _mail = "<html><body><table><tr><th align=\"left\">Count</th><th align=\"left\">Part#</th><th align=\"left\">Description</th></tr>";
        foreach (KeyValuePair<string, CartItem> item in items)
        {
            string[] _val = ItemToArray(items[item.Key]);
            _mail += "<tr>";
            _mail += "<td>" + _val[0] + "</td><td>" + _val[1] + "</td><td>" + _val[2] + "</td>";
            _mail += "</tr>";
        }
        _mail += "</table></body></html>";
        return _mail;
    }

    private string[] ItemToArray(CartItem item)
    {
        return new string[]{item.count,
            item.number, item.description,
            item.volume, item.weight};
    }
    /// <summary>
    /// Keeps only the characters 0-9, so "A-12b3" gives "123".
    /// </summary>
    private string DigitsOnly(string org)
    {
        string ret = "";
        string _digits = "0123456789";
        for (int i = 0; i < org.Length; ++i)
        {
            string _s = org.Substring(i, 1);
            if (_digits.Contains(_s))
                ret += _s;
        }
        return ret;
    }

    public bool IsValidEmail(string email)
    {
        Regex regEx = new Regex(@"^[-a-zA-Z0-9][-.a-zA-Z0-9]*@[-.a-zA-Z0-9]+(\.[-.a-zA-Z0-9]+)*\.(com|edu|info|gov|int|mil|net|org|biz|name|museum|coop|aero|pro|tv|[a-zA-Z]{2})$", RegexOptions.IgnorePatternWhitespace);
        if (string.IsNullOrEmpty(email))
            return false;
        return regEx.IsMatch(email);
    }
}
