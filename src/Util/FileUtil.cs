/*
 * Reads local files as bytes or Base64 strings, writes Base64 PDF data to the temp folder and
 * uploads it through UBRSUtil.PutFile, and renders a PDF's first page into a JPEG thumbnail. It
 * also scales images down to thumbnails and samples an image's most common color. Each upload
 * first writes its file into Constants.Uris.FilesTmpPath under the same name it then passes to
 * PutFile. PDF pages and images are scaled by one rule: the longer side becomes ThumbMaxSize and
 * the other side keeps the aspect ratio. Methods that catch exceptions log them through LogService
 * and return false or a fallback value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MPenChartEditor.Common;
using Spire.Pdf.Graphics;

namespace MPenChartEditor.Util
{
    public static class FileUtil
    {
        public static byte[] GetFileBinary(string filePathName)
        {
            // The whole file is loaded into one array sized from its length.
            var fi = new FileInfo(filePathName);
            var b = new byte[fi.Length];

            using (var fs = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read))
            {
                fs.Read(b, 0, b.Length);
            }

            return b;
        }

        public static List<string> GetBase64StringList(string filePathName)
        {
            var binary = GetFileBinary(filePathName);
            // Splits the file into chunks of 10,000,000 bytes, with the last chunk holding the
            // remainder. Example: 25,000,000 bytes gives a floor of 2 and a remainder of
            // 5,000,000, so 3 chunks of 10M, 10M and 5M. An empty file gives 0 chunks and an empty
            // list.
            var fileCount = Math.Floor((decimal)binary.Length / 10000000);
            var lastFileSize = binary.Length % 10000000;

            if (lastFileSize > 0)
            {
                fileCount += 1;
            }
            else
            {
                // When the length divides evenly, such as 20,000,000 bytes, the last chunk is a
                // full 10M and the count stays at 2.
                lastFileSize = 10000000;
            }

            var result = new List<string>();
            var bytePosition = 0;

            // Each chunk is Base64-encoded on its own, so a receiver must decode the strings one
            // by one and join the bytes, as the list overload of WriteBase64ToPdfAndPutUBRS does.
            for (var i = 0; i < fileCount; i++)
            {
                if (i < fileCount - 1)
                {
                    var tmpBinary = new byte[10000000];
                    Buffer.BlockCopy(binary, bytePosition, tmpBinary, 0, 10000000);
                    result.Add(Convert.ToBase64String(tmpBinary));
                    bytePosition += 10000000;
                }
                else
                {
                    var tmpBinary = new byte[lastFileSize];
                    Buffer.BlockCopy(binary, bytePosition, tmpBinary, 0, lastFileSize);
                    result.Add(Convert.ToBase64String(tmpBinary));
                    bytePosition += lastFileSize;
                }
            }

            return result;
        }

        public static string GetBase64String(string filePathName)
        {
            return Convert.ToBase64String(GetFileBinary(filePathName));
        }

        public static bool WriteBase64ToPdfAndPutUBRS(string pdfFileBase64Str, string documentFilePathName)
        {
            try
            {
                var documentFileStr = $"{documentFilePathName}.pdf";
                // Removes a data-URL prefix when present, so both plain Base64 and
                // data:application/pdf;base64,... input can be decoded.
                var pdfFileStr = pdfFileBase64Str.Replace("data:application/pdf;base64,", "");
                var documentFileBytes = Convert.FromBase64String(pdfFileStr);
                var tmpPathName = Path.Combine(Constants.Uris.FilesTmpPath, documentFileStr);

                File.WriteAllBytes(tmpPathName, documentFileBytes);

                var returnCode = UBRSUtil.PutFile(Constants.PenChart.UBRSServiceCode, documentFileStr, "WriteBase64toPDFAndPutUBRS");

                if (returnCode != Constants.Numbers.UBRSSuccessCode)
                {
                    MessageBox.Show(Constants.Messages.UbrsError);
                }

                // Returns true only when PutFile returns UBRSSuccessCode. Any other code also
                // shows a message box, while an exception is only logged.
                return returnCode == Constants.Numbers.UBRSSuccessCode;
            }
            catch (Exception ex)
            {
                LogService.Instance.Error(ex);

                return false;
            }
        }

        public static bool WriteBase64ToPdfAndPutUBRS(List<string> base64StrList, string documentFilePathName)
        {
            try
            {
                var documentListBytes = new List<byte[]>();
                var documentFileStr = $"{documentFilePathName}.pdf";

                for (var i = 0; i < base64StrList.Count; i++)
                {
                    // Only the first chunk can carry the data-URL prefix, so only that chunk is
                    // stripped. Each chunk is decoded separately because each was encoded
                    // separately.
                    var base64Str = i == 0 ? base64StrList[i].Replace("data:application/pdf;base64,", "") : base64StrList[i];
                    var base64Bytes = Convert.FromBase64String(base64Str);

                    documentListBytes.Add(base64Bytes);
                }

                // The decoded chunks are copied one after another into a buffer of their total
                // length, so base64StrList must be in the original byte order.
                var documentFileBytes = new byte[documentListBytes.Sum(x => x.Length)];
                var index = 0;

                foreach (var base64Byte in documentListBytes)
                {
                    Buffer.BlockCopy(base64Byte, 0, documentFileBytes, index, base64Byte.Length);
                    index += base64Byte.Length;
                }

                var tmpPathName = Path.Combine(Constants.Uris.FilesTmpPath, documentFileStr);

                File.WriteAllBytes(tmpPathName, documentFileBytes);

                var returnCode = UBRSUtil.PutFile(Constants.PenChart.UBRSServiceCode, documentFileStr, "WriteBase64toPDFAndPutUBRS");

                if (returnCode != Constants.Numbers.UBRSSuccessCode)
                {
                    MessageBox.Show(Constants.Messages.UbrsError);
                }

                return returnCode == Constants.Numbers.UBRSSuccessCode;
            }
            catch (Exception ex)
            {
                LogService.Instance.Error(ex);

                return false;
            }
        }

        public static bool PdfToImageAndPutUBRS(string ubrsFilePathName, string oldThumbUbrsPathName)
        {
            // Every ".pdf" in the name is removed so the extension can be added back once.
            // Example: "a/b.pdf" gives "a/b", which points to FilesTmpPath/a/b.pdf and a thumbnail
            // named "a/b.jpg".
            if (ubrsFilePathName.Contains(".pdf"))
            {
                ubrsFilePathName = ubrsFilePathName.Replace(".pdf", string.Empty);
            }

            // The PDF is read from the temp folder, where WriteBase64ToPdfAndPutUBRS writes its
            // files.
            var pdfFileStr = Path.Combine(Constants.Uris.FilesTmpPath, $"{ubrsFilePathName}.pdf");
            var thumbnailFileStr = $"{ubrsFilePathName}.jpg";

            try
            {
                //22.04.29 - 전체 페이지가 아닌 첫 페이지만 Image로 변환하는 경우
                var tempPathName = string.Empty;

                using (var pdfDocument = PdfiumViewer.PdfDocument.Load(pdfFileStr))
                {
                    //22.04.29 - Spire.PDF 무료 버전의 한계 - 10장 이상 이미지로 변환하면 10장째부터 잘림
                    if (pdfDocument.PageCount > 10)
                    {
                        tempPathName = Path.Combine(Constants.Uris.FilesTmpPath, $"{ubrsFilePathName}-firstPage.pdf");

                        // Deleting from the last page down to index 1 keeps only page 0. Going
                        // backwards keeps the indices of the pages not yet deleted valid.
                        for (var i = pdfDocument.PageCount - 1; i > 0; i--)
                        {
                            pdfDocument.DeletePage(i);
                        }

                        pdfDocument.Save(tempPathName);
                    }
                }

                #region Spire.PDF
                //22.04.29 - 전체 페이지가 아닌 첫 페이지만 Image로 변환하는 경우
                using (var imageFromPdf = new Spire.Pdf.PdfDocument())
                {
                    // When no trimmed copy was saved, the original PDF is loaded.
                    imageFromPdf.LoadFromFile(File.Exists(tempPathName) ? tempPathName : pdfFileStr);

                    // Only page index 0 is rendered, at ThumbDpi in both directions.
                    using (Image imgSaved = imageFromPdf.SaveAsImage(0, PdfImageType.Bitmap, Constants.Numbers.ThumbDpi, Constants.Numbers.ThumbDpi))
                    {
                        var isHeightBigger = imgSaved.Height > imgSaved.Width;
                        // The longer side is mapped to ThumbMaxSize. For instance, if ThumbMaxSize
                        // were 200, a 1000×1500 page would get per = 200/1500 and become 133×200.
                        // Pages smaller than that are scaled up, unlike in CreateThumbnail.
                        var per = (double)Constants.Numbers.ThumbMaxSize / (isHeightBigger ? imgSaved.Height : imgSaved.Width);
                        var newHeight = isHeightBigger ? Constants.Numbers.ThumbMaxSize : Convert.ToInt32(imgSaved.Height * per);
                        var newWidth = isHeightBigger ? Convert.ToInt32(imgSaved.Width * per) : Constants.Numbers.ThumbMaxSize;

                        using (var thumb = new Bitmap(newWidth, newHeight))
                        using (var g = Graphics.FromImage(thumb))
                        {
                            g.DrawImage(imgSaved, 0, 0, newWidth, newHeight);
                            thumb.SetResolution(Constants.Numbers.ThumbDpi, Constants.Numbers.ThumbDpi);
                            thumb.Save(Path.Combine(Constants.Uris.FilesTmpPath, thumbnailFileStr), ImageFormat.Jpeg);
                            var returnCode = UBRSUtil.PutFile(Constants.PenChart.UBRSServiceCode, thumbnailFileStr, "PdfToImageAndPutUBRS");

                            if (returnCode != Constants.Numbers.UBRSSuccessCode)
                            {
                                MessageBox.Show(Constants.Messages.UbrsError);
                            }

                            // The trimmed copy is removed only after the upload; the original PDF
                            // stays in the temp folder.
                            if (File.Exists(tempPathName))
                            {
                                File.Delete(tempPathName);
                            }

                            return returnCode == Constants.Numbers.UBRSSuccessCode;
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // If anything fails, the old thumbnail at oldThumbUbrsPathName is downloaded into
                // the temp folder under the new thumbnail name and uploaded again, so the new name
                // still points to an image. The result is false if the download fails; otherwise
                // it is the result of that upload.
                LogService.Instance.Error(ex);

                if (UBRSUtil.GetFile(Constants.PenChart.UBRSServiceCode, oldThumbUbrsPathName, Path.Combine(Constants.Uris.FilesTmpPath, thumbnailFileStr)) != Constants.Numbers.UBRSSuccessCode)
                {
                    return false;
                }

                return UBRSUtil.PutFile(Constants.PenChart.UBRSServiceCode, thumbnailFileStr, "PdfToImageAndPutUBRS") == Constants.Numbers.UBRSSuccessCode;
            }
        }

        public static bool CreateThumbnail(string imageSourceFullFilePathName, string thumbFullFilePathName, ImageFormat imageFormat)
        {
            try
            {
                using (Image img = Image.FromFile(imageSourceFullFilePathName))
                {
                    // An image already within ThumbMaxSize on both sides is copied as it is,
                    // overwriting the target, so it keeps its own format whatever imageFormat
                    // says.
                    if (img.Height <= Constants.Numbers.ThumbMaxSize && img.Width <= Constants.Numbers.ThumbMaxSize)
                    {
                        File.Copy(imageSourceFullFilePathName, thumbFullFilePathName, true);

                        return true;
                    }

                    // Uses the same longer-side scaling as PdfToImageAndPutUBRS; this path is
                    // reached only when at least one side is larger than ThumbMaxSize.
                    var isHeightBigger = img.Height > img.Width;
                    var per = (double)Constants.Numbers.ThumbMaxSize / (isHeightBigger ? img.Height : img.Width);
                    var newHeight = isHeightBigger ? Constants.Numbers.ThumbMaxSize : Convert.ToInt32(img.Height * per);
                    var newWidth = isHeightBigger ? Convert.ToInt32(img.Width * per) : Constants.Numbers.ThumbMaxSize;

                    using (var thumb = new Bitmap(newWidth, newHeight))
                    using (var g = Graphics.FromImage(thumb))
                    {
                        g.DrawImage(img, 0, 0, newWidth, newHeight);
                        thumb.SetResolution(Constants.Numbers.ThumbDpi, Constants.Numbers.ThumbDpi);
                        thumb.Save(thumbFullFilePathName, imageFormat);
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                LogService.Instance.Error(ex);

                return false;
            }
        }

        public static string GetMostUsedColor(string imagePath)
        {
            try
            {
                using (var image = new Bitmap(imagePath))
                {
                    var colorCountMap = new Dictionary<Color, int>();

                    // Samples a grid instead of every pixel, stepping about a tenth of each side
                    // and at least 1. Example: a 1000×500 image steps 100 across and 50 down,
                    // which gives 100 samples.
                    for (var y = 0; y < image.Height; y += Math.Max(1, image.Height / 10))
                    {
                        for (var x = 0; x < image.Width; x += Math.Max(1, image.Width / 10))
                        {
                            var pixel = image.GetPixel(x, y);

                            if (!colorCountMap.ContainsKey(pixel))
                            {
                                colorCountMap[pixel] = 1;
                            }
                            else
                            {
                                colorCountMap[pixel]++;
                            }
                        }
                    }

                    // The color with the most samples is returned as CSS rgba with alpha 0.7, and
                    // the source pixel's alpha is dropped.
                    var mostUsedColor = colorCountMap.OrderByDescending(c => c.Value).First().Key;

                    return $@"rgba({mostUsedColor.R}, {mostUsedColor.G}, {mostUsedColor.B}, 0.7)";
                }
            }
            catch (Exception ex)
            {
                LogService.Instance.Error(ex);

                // On any failure, such as an unreadable file, a fixed CSS hex color is returned so
                // callers still get a usable color string.
                return "#eaecef";
            }
        }
    }
}
