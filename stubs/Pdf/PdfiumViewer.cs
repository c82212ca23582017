// Stand-in for PdfiumViewer, which no package registry here serves: the members FileUtil calls,
// handing on to Docnet.Core (pdfium) for the page count and the split.
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Docnet.Core;
using Docnet.Core.Models;

namespace PdfiumViewer
{
    public class PdfDocument : IDisposable
    {
        private readonly string _pdfFilePathName;
        private readonly List<int> _pageIndexes;

        private PdfDocument(string pdfFilePathName)
        {
            _pdfFilePathName = pdfFilePathName;

            using (var docReader = DocLib.Instance.GetDocReader(pdfFilePathName, new PageDimensions(1)))
            {
                _pageIndexes = Enumerable.Range(0, docReader.GetPageCount()).ToList();
            }
        }

        public static PdfDocument Load(string pdfFilePathName)
        {
            return new PdfDocument(pdfFilePathName);
        }

        public int PageCount => _pageIndexes.Count;

        public void DeletePage(int index)
        {
            _pageIndexes.RemoveAt(index);
        }

        /// <summary>
        /// Writes the pages left, in their order, as a new PDF.
        /// </summary>
        public void Save(string pdfFilePathName)
        {
            var pageRange = string.Join(",", _pageIndexes.Select(i => i + 1));

            File.WriteAllBytes(pdfFilePathName, DocLib.Instance.Split(_pdfFilePathName, pageRange));
        }

        public void Dispose()
        {
        }
    }
}
