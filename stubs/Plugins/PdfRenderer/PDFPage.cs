// Stands in for the PDF Renderer plug-in's PDFPage (Paroxe.PdfRenderer): one page of a PDFDocument, its size read with PdfPig.
using UglyToad.PdfPig.Content;
using UnityEngine;

namespace Paroxe.PdfRenderer
{
    public class PDFPage
    {
        private Page mPage;

        internal PDFPage(Page page)
        {
            mPage = page;
        }

        /// <summary> Width and height of the page in points (1/72 inch). </summary>
        public Vector2 GetPageSize()
        {
            return new Vector2((float)mPage.Width, (float)mPage.Height);
        }
    }
}
