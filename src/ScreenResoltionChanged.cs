/*
 * Polls the main camera's pixel size and the fullscreen flag every frame. On any change it records
 * the new values, recomputes ScreenInfo through Reset and sends ScreenResolutionChanged to each
 * receiver; receivers without that method are ignored. The starting fullscreen state comes from
 * the Windowed preference, which defaults to windowed.
 */
using UnityEngine;

public class ScreenResoltionChanged : MonoBehaviour
{

    public	GameObject[] receiver;
    private float curWidth;
    private float curHeight;
    private bool fullscreen;

    void Start()
    {
        curWidth = Camera.main.pixelWidth;
        curHeight = Camera.main.pixelHeight;
        fullscreen = !(PlayerPrefs.GetInt("Windowed", 1) == 1);
    }

    void Update()
    {
        if(Camera.main.pixelWidth != curWidth || Camera.main.pixelHeight != curHeight || fullscreen != Screen.fullScreen)
        {
            curWidth = Camera.main.pixelWidth;
            curHeight = Camera.main.pixelHeight;
            fullscreen = Screen.fullScreen;
            ScreenInfo.Reset();
            for(int i=0; i<receiver.Length; ++i)
                receiver[i].SendMessage("ScreenResolutionChanged",  SendMessageOptions.DontRequireReceiver);
        }
    }

}
