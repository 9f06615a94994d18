/*
 * Builds HTML anchor markup: Embedd wraps values in double quotes, giving <a href="url"
 * target="_blank">caption</a>.
 */
using UnityEngine;
using UnityEngine.UI;

public static class HtmlHelper
{

    public static string CreateLink(string url, string caption)
    {
        return ("<a href=" + Embedd(url) + " target=" + Embedd("_blank") + ">" + caption + "</a>");
    }

    public static string Embedd(string s)
    {
        return ("\"" + s + "\"");
    }
   
}
