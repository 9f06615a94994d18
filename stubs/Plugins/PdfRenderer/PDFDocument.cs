// Stands in for the PDF Renderer plug-in's PDFDocument (Paroxe.PdfRenderer): a PDF opened from bytes, read with PdfPig.
using UglyToad.PdfPig;

namespace Paroxe.PdfRenderer
{
    /// <summary>
    /// A PDF document opened from its bytes. IsValid is false when PdfPig cannot open them.
    /// </summary>
    public class PDFDocument
    {
        private PdfDocument mDocument;

        public PDFDocument(byte[] buffer)
        {
            try
            {
                mDocument = PdfDocument.Open(buffer);
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError("PDFDocument: " + e.Message);
                mDocument = null;
            }
        }

        public bool IsValid
        {
            get { return mDocument != null; }
        }

        public int GetPageCount()
        {
            return mDocument.NumberOfPages;
        }

        /// <summary> The page at that index, counted from 0. </summary>
        public PDFPage GetPage(int index)
        {
            return new PDFPage(mDocument.GetPage(index + 1));
        }
    }
}
