// Stand-in for Spire.PDF, which no package registry here serves: the members FileUtil calls,
// handing on to Docnet.Core (pdfium) to render a page.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Docnet.Core;
using Docnet.Core.Converters;
using Docnet.Core.Models;
using Spire.Pdf.Graphics;

namespace Spire.Pdf.Graphics
{
    public enum PdfImageType
    {
        Bitmap
    }
}

namespace Spire.Pdf
{
    public class PdfDocument : IDisposable
    {
        private const double PointsPerInch = 72;
        private string _pdfFilePathName;

        public void LoadFromFile(string pdfFilePathName)
        {
            _pdfFilePathName = pdfFilePathName;
        }

        /// <summary>
        /// The page rendered on white at the given resolution.
        /// </summary>
        public Image SaveAsImage(int pageIndex, PdfImageType type, int dpiX, int dpiY)
        {
            // Scale comes from dpiX alone; dpiY only sets the bitmap's stated resolution, and the
            // type argument is ignored, unlike Spire.PDF, which renders each axis at its own
            // resolution.
            using (var docReader = DocLib.Instance.GetDocReader(_pdfFilePathName, new PageDimensions(dpiX / PointsPerInch)))
            using (var pageReader = docReader.GetPageReader(pageIndex))
            {
                var width = pageReader.GetPageWidth();
                var height = pageReader.GetPageHeight();
                var bgra = pageReader.GetImage(new NaiveTransparencyRemover(255, 255, 255));
                var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, bitmap.PixelFormat);

                for (var y = 0; y < height; y++)
                {
                    Marshal.Copy(bgra, y * width * 4, data.Scan0 + y * data.Stride, width * 4);
                }

                bitmap.UnlockBits(data);
                bitmap.SetResolution(dpiX, dpiY);

                return bitmap;
            }
        }

        public void Dispose()
        {
        }
    }
}
