/*
 * Measures the display once from the main camera's pixel size and Screen.dpi, derives a diagonal
 * in inches, a tablet/phone split and a control height, and pushes integer sizes into Metrics.
 * Init caches these values behind the initialized flag. The DPI, size, control-height, tablet,
 * font-size and Retina getters call Init on demand. The width and height getters do not, and
 * return -1 until Init has run. Reset clears the flag and recomputes, which is how view-size
 * changes are picked up.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public static class ScreenInfo
{
    /// <summary>
    /// All derived values stay 0 until Init runs; fixedDpi is used when the platform reports a DPI
    /// of 0.
    /// </summary>
    static float curDPI = 0;
    static float minDPI = 0;
    static float maxDPI = 0;
    static float screenSize = 0;
    static float fixedDpi = 96;
    static float ctlHeight = 0; //"suggested" height of a control in units: inch

    static bool	initialized = false;

    /// <summary>
    /// -1 marks a side that has not been measured yet.
    /// </summary>
    static int maxWidth		= -1;
    static int maxHeight	= -1;
    static int minWidth		= -1;
    static int minHeight	= -1;

    static bool isMaximized = true;
    static bool screenChangeSupported = false;

    static string deviceName = "(Unknown GPU)";

    static bool showInfo = false;

    public static List<BrirerelResolution> resolutions = new List<BrirerelResolution>();

    public static void Init()
    {
        if(!initialized)
        {
            
            // Set before the measurements so the IsTablet and IsRetina calls further down see the
            // flag and do not re-enter Init.
            initialized = true;

            // Max/Min makes width the long side in either orientation, so 1080x1920 and 1920x1080
            // both give 1920 and 1080.
            maxWidth		= Mathf.Max(Camera.main.pixelWidth, Camera.main.pixelHeight);
            maxHeight		= Mathf.Min(Camera.main.pixelWidth, Camera.main.pixelHeight);

            minWidth		= maxWidth/2;
            minHeight		= maxHeight/2;

            isMaximized = true;

            curDPI = Screen.dpi;
            if(0 == curDPI)
                curDPI = fixedDpi;

            maxDPI = curDPI;
            minDPI = maxDPI / 2;

            // Diagonal in pixels divided by DPI gives inches: 1920x1080 at 96 DPI is about 2203
            // px, so about 22.9 inches. It must be set before CalculateCtlHeight, which reads it
            // through IsTablet.
            screenSize = Mathf.Sqrt(Camera.main.pixelWidth*Camera.main.pixelWidth + Camera.main.pixelHeight* Camera.main.pixelHeight);
            screenSize /= curDPI;

            ctlHeight = CalculateCtlHeight();

            // Truncated ints: a control height of 43.2 gives 43 for buttons and controls, 32 for
            // the font and 21 for the small font.
            Metrics.btnHeight	= (int)ctlHeight;
            Metrics.ctlHeight	= (int)ctlHeight;
            Metrics.fontSize	= (int)( ctlHeight * .75f);
            Metrics.smallFontSize	= (int)( ctlHeight * .5f);
            
            // IsRetina returns false, so this reduces to the long side being at least 800 px.
            screenChangeSupported = maxWidth >= 800 || IsRetina();
        }
        
        if(showInfo)
            Debug.Log("DPI: "+curDPI.ToString());
        if(showInfo)
            Debug.Log("DIM: "+Camera.main.pixelWidth.ToString()+"x"+Camera.main.pixelHeight.ToString());
        if(showInfo)
            Debug.Log("Screen: "+Screen.width.ToString()+"x"+Screen.height.ToString());
        if(showInfo)
            Debug.Log("DIAG1: "+screenSize.ToString());
        if(showInfo)
            Debug.Log("DIAG2: "+screenSize.ToString());
        if(showInfo)
            Debug.Log(IsTablet().ToString()+"/"+ctlHeight.ToString());

        if(showInfo)
            Debug.Log("CHECK: "+
                ctlHeight.ToString()+"/"+
                Metrics.fontSize.ToString()+"/"+Metrics.smallFontSize.ToString()+"/dpi="+
                curDPI.ToString());
        
        // Refreshed on every call, including calls made after initialization.
        deviceName = SystemInfo.graphicsDeviceName;
    }
    
    /// <summary>
    /// Used by ScreenResoltionChanged so camera size and DPI are read again after the view changes.
    /// </summary>
    public static void Reset()
    {
        initialized = false;
        Init();
    }

    public static bool ScreenChangeSupported()
    {
        return screenChangeSupported;
    }
    
    public static void SetMaximumResolution()
    {
    }
    
    public static void SetHalfResolution()
    {
    }

    public static bool IsMaximized()
    {
        return isMaximized;
    }

    public static int GetMaxWidth()
    {
        return maxWidth;
    }

    public static int GetMaxHeight()
    {
        return maxHeight;
    }


    public static float GetDPI()
    {
        if(!initialized)
        {
            Init();
        }
        return	maxDPI;
    }
    public static float GetScreenSize()
    {
        if(!initialized)
        {
            Init();
        }
        return	screenSize;
    }
    public static float GetCtlHeight()
    {
        if(!initialized)
        {
            Init();
        }
        return	ctlHeight;
    }
    public static bool IsTablet()
    {
        if(!initialized)
        {
            Init();
        }
        // A diagonal of 7 inches or more counts as a tablet.
        return screenSize >= 7;
    }
    public static bool IsPhone()
    {
        return !IsTablet();
    }

    public static int GetFontSize()
    {
        if(!initialized)
        {
            Init();
        }
        // For example, a control height of 43.2 gives round(19.2) = 19.
        return Mathf.RoundToInt(ctlHeight/2.25f);
    }

    /// <summary>
    /// Works from the camera's short side. One candidate is a row of _inchw pixels; the other is
    /// the short side divided by 25. If more than 25 rows of _inchw fit, the second candidate
    /// replaces it. Traced for 1920x1080 at 96 DPI on a tablet: _inchPx 3.78, _inchw 32.1, _fitw
    /// 33.6 &gt; 25, so the result is 1080/25 = 43.2.
    /// </summary>
    static float CalculateCtlHeight()
    {
        float	_ctlWidth	= 25; //character width at 100%
        float	_inchHeight = 8.50f; //tablet height
        if(!IsTablet())
            _inchHeight	= 5.0f; //phone height
        float	_inchPx		= curDPI / 25.4f;//25.4mm = 1.0inch
        float	_inchw		= _inchHeight*_inchPx;
        float	_ctlh		= 0;
        float	_fitw;
        float	_fith;
        if(Camera.main.pixelWidth>Camera.main.pixelHeight)
        {
            _fitw		= Camera.main.pixelHeight/_inchw;
            _fith		= Camera.main.pixelHeight/_ctlWidth;
        }	else
        {
            _fitw		= Camera.main.pixelWidth/_inchw;
            _fith		= Camera.main.pixelWidth/_ctlWidth;
        }
        if(_fitw > _ctlWidth)
            _inchw = _fith;
        _ctlh = _inchw;
        return _ctlh;
    }

    public static bool IsRetina()
    {
        if(!initialized)
        {
            Init();
        }
        // Init still runs as a side effect before the constant false is returned.
        return false;
    }

    /// <summary>
    /// Rect is a struct, so only the returned copy is scaled.
    /// </summary>
    public static Rect	Rect(Rect r, float factor)
    {
        r.x			*= factor;
        r.y			*= factor;
        r.width		*= factor;
        r.height	*= factor;
        return r;
    }

    public static Rect	Rect(Rect r)
    {
        r.x			*= 2f;//Retina multiplier
        r.y			*= 2f;//Retina multiplier
        r.width		*= 2f;//Retina multiplier
        r.height	*= 2f;//Retina multiplier
        return r;
    }

    public static Vector2 ScreenToGuiPoint(Vector2 screenPoint)
    {
        // Flips y between screen space (origin bottom-left) and GUI space (origin top-left): y 100
        // on a 1080 px screen becomes 980.
        screenPoint.y = Screen.height - screenPoint.y;
        return screenPoint;
    }

    public static int GetTextWidth(Font font, string text)
    {
        int _width=0;
        // Dynamic fonts only report glyphs already in their texture, so the text is requested
        // first. Characters that are still not found add nothing to the width.
        font.RequestCharactersInTexture(text);
        foreach (char c in text)
        {
            CharacterInfo _info;
            if(font.GetCharacterInfo(c, out _info))
            {
                _width += _info.advance;
            }
        }
        return _width;
    }

    public static void UpdateTextUI(GameObject parent)
    {
        // Includes the parent's own Text and, by default, only active children; each one gets the
        // size from GetFontSize.
        Text[] texts = parent.GetComponentsInChildren<Text>();
        int	_fontSize = GetFontSize();
        for(int i = 0; i < texts.Length; ++i)
        {
            texts[i].fontSize = _fontSize;
        }
    }
    public static void	SetInteractable(Button btn, bool value)
    {
        // Disabled buttons also get grey label text. The interactable state is set before the
        // lookup, so a swallowed exception there does not undo it.
        Color _color = value?Color.white:Color.grey;

        btn.interactable = value;
        try
        {
            Text _text = btn.gameObject.transform.GetComponentInChildren<Text>();
            if (_text != null)
            {
                _text.color = _color;
            }
        }
        catch{}

    }

    public static void InitResolutions()
    {
        // Rebuilds the list from scratch. Only width and height are kept, and List.Contains skips
        // pairs the type treats as equal.
        resolutions.Clear();

        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            BrirerelResolution resolution = new BrirerelResolution(Screen.resolutions[i].width, Screen.resolutions[i].height);
            if (!resolutions.Contains(resolution))
            {
                resolutions.Add(resolution);
            }
        }
    }

    public static string GetDeviceName()
    {
        return deviceName;
    }
}
