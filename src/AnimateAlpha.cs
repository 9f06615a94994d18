/*
 * Pulses the image's white tint, fading its alpha between 0.1 and 0.6 over each one-second cycle.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimateAlpha : MonoBehaviour
{
    public Image img;

    private float t;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        t += Time.deltaTime;
        if (t >= 1)
        {
            t -= 1;
        }

        // The second half mirrors the first, so alpha peaks at 0.6 when t is 0.5.
        if (t >= 0.5f)
        {
            img.color = new Color(1, 1, 1, 1.1f - t);
        }
        else
        {
            img.color = new Color(1, 1, 1, t + 0.1f);
        }
    }
}
