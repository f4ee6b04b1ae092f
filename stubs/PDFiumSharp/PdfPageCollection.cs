// Replacement for the PDFiumSharp package (not served here): the pages of a PDFium document.
using System.Collections;
using System.Collections.Generic;

namespace PDFiumSharp
{
    /// <summary>
    /// The pages of a <see cref="PdfDocument"/>. A page is made once per index and loaded by PDFium
    /// when first used.
    /// </summary>
    public class PdfPageCollection : IEnumerable<PdfPage>
    {
        private readonly PdfDocument _document;
        private readonly Dictionary<int, PdfPage> _pages = new();

        internal PdfPageCollection(PdfDocument document)
        {
            _document = document;
        }

        public int Count => PDFium.FPDF_GetPageCount(_document.Handle);

        public PdfPage this[int index]
        {
            get
            {
                if (!_pages.TryGetValue(index, out PdfPage page))
                {
                    page = new PdfPage(_document, index);
                    _pages.Add(index, page);
                }
                return page;
            }
        }

        /// <summary>
        /// Copies page <paramref name="sourcePageIndex"/> of <paramref name="sourceDocument"/> to the
        /// end of this document.
        /// </summary>
        public void Add(PdfDocument sourceDocument, int sourcePageIndex)
        {
            if (!PDFium.FPDF_ImportPagesByIndex(_document.Handle, sourceDocument.Handle, new[] { sourcePageIndex }, new System.Runtime.InteropServices.CULong(1), Count))
                throw new PDFiumException($"PDFium: importing page {sourcePageIndex} failed.");
        }

        public IEnumerator<PdfPage> GetEnumerator()
        {
            int count = Count;
            for (int i = 0; i < count; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal void CloseAll()
        {
            foreach (PdfPage page in _pages.Values)
                page.Close();
            _pages.Clear();
        }
    }
}
