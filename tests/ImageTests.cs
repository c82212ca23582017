/*
 * Exercises the picture features of a shown main form through its list-page bridge, and then the
 * file helper and sample-document service on their own. The tests answer the file dialogs ahead of
 * time, wait for the messages posted to the web pages, and then check the alert text, the database
 * rows and the files on both the local copy path and the store path. Every class in this
 * collection shares one fixture, so the tests run one after another against the database and
 * session that the fixture prepared once.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MPenChartEditor.Business.Bridge;
using MPenChartEditor.Business.Service;
using MPenChartEditor.Common;
using MPenChartEditor.Database.DAO;
using MPenChartEditor.Util;
using Xunit;

namespace MPenChartEditor.Tests
{
    /// <summary>
    /// Joining this collection gives the class the shared fixture, and xUnit runs a collection's
    /// tests serially, so no two tests change the database or open forms at once.
    /// </summary>
    [Collection(StandInCollection.Name)]
    public class ImageTests
    {
        private const string ListPage = "webViewList";

        [Fact]
        public void Images_ArePickedSavedListedShownAndDeleted()
        {
            // The GUID keeps the name unique on every run, and the 10 MiB of zeros (10 × 1024 ×
            // 1024 = 10,485,760 bytes) is meant to be refused with the over-10MB message.
            var tooLarge = Path.Combine(TestFiles.PicturesPath, $"large_{Guid.NewGuid():N}.png");
            File.WriteAllBytes(tooLarge, new byte[10 * 1024 * 1024]);

            using (var mainForm = Ui.OpenMainForm())
            {
                var bridge = Ui.Bridge<ListBridge>(mainForm, ListPage);
                // The answers are armed before the dialog opens, because its timer answers the
                // dialog while the modal loop runs; both paths go into one dialog, quoted and
                // space-separated.
                Ui.AnswerDialogs(Ui.PickFiles(TestFiles.Png(800, 600, Color.Red), tooLarge));
                bridge.NewDocument("btn-type-image");
                Ui.WaitUntil(() => Ui.Messages(mainForm, ListPage, "imageList").Any());
                // Only one of the two files is saved: the saved-count line with 1 and the
                // over-10MB line for the large file are joined by a newline.
                Assert.Equal(string.Format(Constants.Messages.SaveImageCompleted, 1) + Environment.NewLine + string.Format(Constants.Messages.Over10MBImage, Path.GetFileName(tooLarge)), Ui.AlertText);

                // The highest Id in the latest list is the picture just saved, since other tests
                // may have left images in the shared database.
                var image = Ui.Messages(mainForm, ListPage, "imageList").Last().OrderBy(i => (int)i["Id"]).Last();
                var imagePath = (string)image["ImageUBRSPath"];
                var thumbnailPath = (string)image["ThumbnailUBRSPath"];
                using (var thumbnail = Image.FromFile(TestFiles.LocalPath(thumbnailPath)))
                {
                    // Thumbnails keep their aspect, so for the 800×600 picture the longer side,
                    // the width, equals the limit.
                    Assert.Equal(Constants.Numbers.ThumbMaxSize, Math.Max(thumbnail.Width, thumbnail.Height));
                }

                // With the local thumbnail gone, downloadImage has to bring it back, which the
                // check below confirms.
                File.Delete(TestFiles.LocalPath(thumbnailPath));
                bridge.downloadImage("img-1", thumbnailPath);
                Ui.WaitUntil(() => Ui.Messages(mainForm, ListPage, "setImage").Any(m => (string)m["Id"] == "img-1"));
                // The list page gets a relative path with forward slashes, unlike the image page
                // below.
                Assert.Equal("../../Files/tmp/" + thumbnailPath, (string)Ui.Messages(mainForm, ListPage, "setImage").Last()["Src"]);
                Assert.True(File.Exists(TestFiles.LocalPath(thumbnailPath)));

                var imagePage = mainForm.Controls.Find("webViewImage", true).Single();
                bridge.SetBeforeAfterImage(imagePath);
                // Both the message and the page's visibility are awaited, because the image page
                // only counts as shown once it is visible.
                Ui.WaitUntil(() => Ui.Messages(mainForm, "webViewImage", "setImage").Any() && imagePage.Visible);
                var shown = Ui.Messages(mainForm, "webViewImage", "setImage").Single();
                // The colour is the picked red at 0.7 alpha.
                Assert.Equal(("..\\..\\Files\\tmp\\" + imagePath, "rgba(255, 0, 0, 0.7)"), ((string)shown["src"], (string)shown["color"]));

                // Yes answers the confirmation dialog that DeleteImage shows.
                Ui.AnswerDialogs(Ui.Answer(DialogResult.Yes));
                Assert.True(bridge.DeleteImage((int)image["Id"]));
                Assert.Null(new PenChartImageDao().Get((int)image["Id"]));
                // Deletion removes the picture and its thumbnail from both the local folder and
                // the store.
                foreach (var path in new[] { imagePath, thumbnailPath })
                {
                    Assert.False(File.Exists(TestFiles.LocalPath(path)));
                    Assert.False(File.Exists(TestFiles.StorePath(path)));
                }
            }
        }

        [Fact]
        public void PickingMoreThanTenImages_SavesNone()
        {
            // Eleven pictures is one more than the ten allowed.
            var images = Enumerable.Range(0, 11).Select(i => TestFiles.Png(10, 10, Color.Blue)).ToArray();

            using (var mainForm = Ui.OpenMainForm())
            {
                // A count taken before the pick, not zero, is compared, since the shared database
                // already holds images.
                var before = new PenChartImageDao().GetPenChartImages(StandInFixture.PatientNumber).Count();
                // Two dialogs are answered in turn: the file picker, then OK on the message that
                // follows.
                Ui.AnswerDialogs(Ui.PickFiles(images), Ui.Answer(DialogResult.OK));

                mainForm.SaveImage();

                Assert.Equal(before, new PenChartImageDao().GetPenChartImages(StandInFixture.PatientNumber).Count());
                // A refused pick posts no list refresh to the page.
                Assert.Empty(Ui.Messages(mainForm, ListPage, "imageList"));
            }
        }

        /// <summary>
        /// Both a short PDF and a longer one are checked.
        /// </summary>
        [Theory]
        [InlineData(2)]
        [InlineData(12)]
        public void PdfToImageAndPutUBRS_MakesTheFirstPagesThumbnail_AndStoresIt(int pageCount)
        {
            var name = $"Document/{StandInFixture.PatientNumber}/thumbnail_{Guid.NewGuid():N}";
            Directory.CreateDirectory(Path.GetDirectoryName(TestFiles.LocalPath(name)));
            // Only the first page is red, so a red centre pixel shows that the thumbnail came from
            // page one.
            File.WriteAllBytes(TestFiles.LocalPath(name + ".pdf"), TestFiles.Pdf(Enumerable.Range(0, pageCount).Select(i => i == 0 ? Color.Red : Color.Blue).ToArray()));

            Assert.True(FileUtil.PdfToImageAndPutUBRS(name, "Document/none.jpg"));

            using (var thumbnail = new Bitmap(TestFiles.LocalPath(name + ".jpg")))
            {
                var pixel = thumbnail.GetPixel(thumbnail.Width / 2, thumbnail.Height / 2);
                Assert.Equal(Constants.Numbers.ThumbMaxSize, Math.Max(thumbnail.Width, thumbnail.Height));
                // The bounds are loose because JPEG compression shifts the exact red.
                Assert.True(pixel.R > 200 && pixel.B < 60, pixel.ToString());
            }
            Assert.True(File.Exists(TestFiles.StorePath(name + ".jpg")));
            // The intermediate first-page PDF is not left on disk.
            Assert.False(File.Exists(TestFiles.LocalPath(name + "-firstPage.pdf")));
        }

        [Fact]
        public void GetSampleDocBase64_FetchesAMissingLocalCopyFromTheStore_AndIsEmptyWhereTheStoreLacksIt()
        {
            // The sample's FilePath is stored encrypted and must be decrypted to get its relative
            // path.
            var sample = new PenChartSampleDocDao().GetAll().First(s => s.Type == "CHART_FORM");
            var path = CryptUtil.DecryptString(sample.FilePath);
            var localPath = Path.Combine(Constants.Uris.FilesPath, path);
            var storedPath = TestFiles.StorePath(path);
            var service = new PenChartService();

            // Without a local copy, the service fetches the file from the store and returns its
            // bytes as Base64.
            File.Delete(localPath);
            Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(storedPath)), service.GetSampleDocBase64(sample.Id));

            File.Delete(localPath);
            // The store copy is moved aside to expect an empty string, and finally puts it back so
            // that later tests still find it.
            File.Move(storedPath, storedPath + ".away");
            try
            {
                Assert.Equal(string.Empty, service.GetSampleDocBase64(sample.Id));
            }
            finally
            {
                File.Move(storedPath + ".away", storedPath);
            }
        }
    }
}
