/*
 * Holds shared UI layout and font sizes as mutable static integers.
 */
using UnityEngine;

public static class Metrics
{
    public static int btnBorder;
    public static int ctlHeight;
    public static int btnHeight;
    public static int fontSize;
    public static int smallFontSize;

}
