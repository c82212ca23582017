/*
 * Calls the PenChartBridge host object of the editor page in a shown main form, as the page's
 * script would. Most calls take and return JSON strings, which the tests parse with JObject or
 * JArray. Uploads and downloads also answer through messages posted to the page under a key, which
 * the tests collect. Along the way the tests cover macros, the life of a sticker category, chunked
 * sticker upload and download, the scaled file pick and the alert window's behaviour across
 * threads.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MPenChartEditor.Business.Bridge;
using MPenChartEditor.Common;
using MPenChartEditor.Database.DAO;
using MPenChartEditor.Database.Factory;
using MPenChartEditor.Util;
using MPenChartEditor.View.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPenChartEditor.Tests
{
    [Collection(StandInCollection.Name)]
    public class PenChartBridgeTests
    {
        /// <summary>
        /// This is the name of the WebView2 control for the editor page, and both the bridge and
        /// its posted messages are looked up by it.
        /// </summary>
        private const string EditorPage = "webViewPenChart";

        [Fact]
        public void GetMacros_GivesTheSharedAndTheUsersOwnCodes_NotAnotherUsers()
        {
            using (var mainForm = Ui.OpenMainForm())
            {
                var macros = JArray.Parse(Ui.Bridge<PenChartBridge>(mainForm, EditorPage).getMacros());

                // Exactly these three codes, sorted, must come back: the shared ones and
                // doctor1's, with none from another user.
                Assert.Equal(new[] { "CG", "FV", "HA" }, macros.Select(m => (string)m["사용자코드"]).OrderBy(c => c));
                Assert.Contains(macros, m => (string)m["plain_text"] == "기침이 심함");
            }
        }

        [Fact]
        public void Stickers_OfTheUsersCategory_ArePostedListedUsedAndDeleted()
        {
            using (var mainForm = Ui.OpenMainForm())
            {
                var bridge = Ui.Bridge<PenChartBridge>(mainForm, EditorPage);

                // The category is created for the session user, whose id comes back in
                // CreatedUserID.
                var category = JObject.Parse(bridge.postCategory("{\"Name\":\"자주 쓰는 스티커\"}"));
                var categoryId = (string)category["Id"];
                Assert.Equal(StandInFixture.UserId, (string)category["CreatedUserID"]);
                Assert.Contains(JArray.Parse(bridge.getCategories()), c => (string)c["Id"] == categoryId);
                // A filter that matches nothing gives an empty list, not an error.
                Assert.Empty(new PenChartStickerCategoryDao().GetAll(new QueryOptions { Filter = new { Id = -1 } }));
                // The Id goes in unquoted as a number here, while postSticker below takes
                // CategoryId as a quoted string.
                Assert.Equal("새 이름", (string)JObject.Parse(bridge.updateCategory($"{{\"Id\":{categoryId},\"Name\":\"새 이름\"}}"))["Name"]);

                // postSticker returns the new sticker's id as a string.
                var stickerId = bridge.postSticker($"{{\"CategoryId\":\"{categoryId}\",\"ImagePath\":\"Sticker/a.png\",\"ThumbnailPath\":\"Sticker/thumb_a.png\"}}");
                Assert.Equal(stickerId, (string)JArray.Parse(bridge.getStickersByCategoryId(categoryId)).Single()["Id"]);

                // Marking the sticker as used returns its id as an int, and false marks it as not
                // a default sticker.
                Assert.Equal(int.Parse(stickerId), bridge.putUseCategoryImage(categoryId, stickerId, false));
                var latest = JArray.Parse(bridge.getCategoryImagesLatest());
                // The sticker just used heads the latest list, flagged as not default.
                Assert.Equal((stickerId, false), ((string)latest[0]["Id"], (bool)latest[0]["isDefault"]));
                // The latest list also carries at least one default sticker.
                Assert.Contains(latest, s => (bool)s["isDefault"]);

                // Ids to delete are passed as a JSON array, and the call returns how many were
                // removed.
                Assert.Equal(1, bridge.deleteCategoryImages(categoryId, $"[\"{stickerId}\"]"));
                Assert.Empty(JArray.Parse(bridge.getStickersByCategoryId(categoryId)));
                // Deleting the category returns the count as the string "1".
                Assert.Equal("1", bridge.deleteCategory($"{{\"Id\":{categoryId}}}"));
                Assert.DoesNotContain(JArray.Parse(bridge.getCategories()), c => (string)c["Id"] == categoryId);
            }
        }

        [Fact]
        public void StickerPictures_UploadedInChunks_AreStoredWithThumbnail_AndComeBackInChunks()
        {
            // At 900×300 the width is the longer side, and the PNG bytes are compared exactly
            // after the round trip.
            var picture = File.ReadAllBytes(TestFiles.Png(900, 300, Color.Green));

            using (var mainForm = Ui.OpenMainForm())
            {
                var bridge = Ui.Bridge<PenChartBridge>(mainForm, EditorPage);

                bridge.StartUpload("upload-1", StandInFixture.UserId, "my sticker.png", "Sticker");
                // The picture is sent as two chunks split at byte 600, and each chunk is
                // Base64-encoded on its own.
                bridge.AppendChunk("upload-1", Convert.ToBase64String(picture, 0, 600));
                bridge.AppendChunk("upload-1", Convert.ToBase64String(picture, 600, picture.Length - 600));
                // Finish joins the chunks under the key, stores the file and posts onFileSaved
                // with that key.
                bridge.Finish("upload-1");

                var saved = Ui.Messages(mainForm, EditorPage, "onFileSaved").Single(m => (string)m["key"] == "upload-1");
                var path = (string)saved["ubrs_path"];
                // The saved name starts with the user id and the file name with its space and
                // extension dropped; the rest varies from run to run.
                Assert.StartsWith($"Sticker/{StandInFixture.UserId}/{StandInFixture.UserId}_mysticker_", path);
                // ubrsPath is the encrypted form of ubrs_path.
                Assert.Equal(path, CryptUtil.DecryptString((string)saved["ubrsPath"]));
                Assert.Equal(picture, File.ReadAllBytes(TestFiles.StorePath(path)));
                using (var thumbnail = Image.FromFile(TestFiles.StorePath((string)saved["ubrs_path_thumb_path"])))
                {
                    // The thumbnail's width, the longer side, is scaled to the limit.
                    Assert.Equal(Constants.Numbers.ThumbMaxSize, thumbnail.Width);
                }

                // Downloads answer as messages under the key given first: "sticker" here and
                // "defaultSticker" for the built-in picture.
                bridge.downloadImage("sticker", "s-1", path);
                bridge.downloadDefaultImage("defaultSticker", "d-1", "View/Images/default_sticker_1.png");
                Ui.WaitUntil(() => Ui.Messages(mainForm, EditorPage, "sticker").Any() && Ui.Messages(mainForm, EditorPage, "defaultSticker").Any());

                var chunk = Ui.Messages(mainForm, EditorPage, "sticker").Single();
                // The whole picture fits one chunk, so chunk 0 of 1 carries it, along with its
                // original size.
                Assert.Equal(("s-1", 0, 1, 900, 300), ((string)chunk["id"], (int)chunk["chunkIndex"], (int)chunk["chunkTotal"], (int)chunk["width"], (int)chunk["height"]));
                Assert.Equal(picture, Convert.FromBase64String((string)chunk["chunk"]));
                // Default stickers come from the program's own View/Images folder next to the
                // executable.
                var defaultPicture = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "View", "Images", "default_sticker_1.png"));
                Assert.Equal(defaultPicture, Convert.FromBase64String((string)Ui.Messages(mainForm, EditorPage, "defaultSticker").Single()["chunk"]));
            }
        }

        [Fact]
        public void OpenFileDialog_GivesThePickedPictureScaledToTheLimit_AsJpegBase64()
        {
            var picture = TestFiles.Png(600, 300, Color.Blue);

            using (var mainForm = Ui.OpenMainForm())
            {
                Ui.AnswerDialogs(Ui.PickFiles(picture));
                // openFileDialog returns the Base64 at once, because the armed timer answers the
                // dialog during the call.
                var base64 = Ui.Bridge<PenChartBridge>(mainForm, EditorPage).openFileDialog();

                using (var image = Image.FromStream(new MemoryStream(Convert.FromBase64String(base64))))
                {
                    Assert.Equal(ImageFormat.Jpeg, image.RawFormat);
                    // The 600×300 picture keeps its 2:1 ratio, so the width hits the limit and the
                    // height is half of it.
                    Assert.Equal((Constants.Numbers.MaxImageWidthOrHeight, Constants.Numbers.MaxImageWidthOrHeight / 2), (image.Width, image.Height));
                }
            }
        }

        [Fact]
        public void Alerts_FromAWorkerThread_ShowOnTop_AreReplacedByTheNext_AndHideThemselves()
        {
            using (var mainForm = Ui.OpenMainForm())
            {
                // The alert comes from a worker thread, and it only appears once WaitUntil pumps
                // the UI thread's messages.
                Task.Run(() => mainForm.InvokeShowAlert("첫 번째", AlertType.Error));
                Ui.WaitUntil(() => Ui.AlertText == "첫 번째" && FormAlert.Instance.Visible);
                // The error colour is kept so it can be compared with the success alert's colour.
                var errorColor = FormAlert.Instance.BackColor;
                Assert.True(FormAlert.Instance.TopMost);

                // The same single alert window is reused, so the new text replaces the old one.
                FormAlert.Instance.ShowAlert("두 번째", AlertType.Success);
                Assert.Equal("두 번째", Ui.AlertText);
                Assert.NotEqual(errorColor, FormAlert.Instance.BackColor);

                // The alert hides itself without any call, within ten seconds.
                Ui.WaitUntil(() => !FormAlert.Instance.Visible, 10);
            }
        }
    }
}
