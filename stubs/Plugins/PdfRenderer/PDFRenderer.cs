// Stands in for the PDF Renderer plug-in's PDFRenderer (Paroxe.PdfRenderer): drawing a page is a renderer's work, so the page comes out blank.
using UnityEngine;

namespace Paroxe.PdfRenderer
{
    public class PDFRenderer
    {
        /// <summary> Fills the whole texture with blank (white) paper for the page. </summary>
        public void RenderPageToExistingTexture(PDFPage page, Texture2D tex)
        {
            Color32[] pixels = new Color32[tex.width * tex.height];
            Color32 white = new Color32(255, 255, 255, 255);
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = white;
            }
            tex.SetPixels32(pixels);
            tex.Apply();
        }
    }
}
