using UnityEngine;

public class Progress : MonoBehaviour
{
    private float rotateSpeed = 200f;
    private RectTransform rectComponent;

    void Start()
    {
        rectComponent = GetComponent<RectTransform>();
    }

    // Update is called once per frame.
    // It just adds some rotation
    void Update()
    {
        // 200 degrees per second clockwise, independent of frame rate.
        rectComponent.Rotate(0f, 0f, -rotateSpeed * Time.deltaTime);
    }
}
