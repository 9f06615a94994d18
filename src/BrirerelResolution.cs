/*
 * Stores a width and height and builds a display label from them, adding the reduced aspect ratio
 * when the two share a factor. Equality and hashing compare only width and height, so the label
 * plays no part in them.
 */
using UnityEngine;

public class BrirerelResolution
{
    public readonly int width;
    public readonly int height;
    public readonly string text;
    public BrirerelResolution(int width, int height)
    {
        this.width = width;
        this.height = height;
        // For 1920x1080 the divisor is 120, so the label becomes "1920x1080 (16:9)". When the
        // divisor is 1 the ratio part is left off and only "WxH" remains.
        int gcd = Ggt(width, height);
        string ratioText = "";
        if (gcd > 1)
        {
            ratioText = " (" + (width / gcd) + ":" + (height / gcd) + ")";
        }
        text = width + "x" + height + ratioText;
    }
    /// <summary>
    /// Greatest common divisor by Euclid's remainder loop, always returned as a non-negative value.
    /// If either argument is 0, the absolute value of the other is returned.
    /// </summary>
    public int Ggt(int a, int b)
    {
        if (a == 0)
        {
            return Mathf.Abs(b);
        }
        if (b == 0)
        {
            return Mathf.Abs(a);
        }
        do
        {
            int helper = a % b;
            a = b;
            b = helper;
        }
        while (b != 0);
        return Mathf.Abs(a);
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        BrirerelResolution resol = obj as BrirerelResolution;
        if (resol == null)
        {
            return false;
        }

        return (resol.width == width) && (resol.height == height);
    }
    public bool Equals(BrirerelResolution other)
    {
        return other != null && other.width == width && other.height == height;
    }
    public override int GetHashCode()
    {
        return width * 31 + height;
    }
}
