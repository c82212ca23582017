using System;
using System.Collections.Generic;
using System.Drawing;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MPenChartEditor.Business;
using MPenChartEditor.Business.Bridge;
using MPenChartEditor.Business.Workflow;
using MPenChartEditor.Common;
using MPenChartEditor.Util;
using MPenChartEditor.View.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPenChartEditor.Tests
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another, never in parallel with each
    /// other.
    /// </summary>
    [Collection(StandInCollection.Name)]
    public class DocumentTests
    {
        /// <summary>
        /// These match the Name values that MainForm gives its list and editor WebView2 controls.
        /// </summary>
        private const string ListPage = "webViewList";
        private const string EditorPage = "webViewPenChart";
        /// <summary>
        /// A separate instance that reads stored state independently of the form's own workflow.
        /// </summary>
        private readonly PenChartWorkflow _workflow = new PenChartWorkflow();

        private static List<DocumentList> Rows(string json)
        {
            return JsonConvert.DeserializeObject<List<DocumentList>>(json);
        }

        /// <summary>
        /// Saves the open document as the editor page does, and waits for the save to end.
        /// </summary>
        private static void Save(MainForm mainForm, string base64)
        {
            // The start, chunk and end calls follow the order the editor page uses to save; here
            // the whole PDF is sent as a single chunk.
            var bridge = Ui.Bridge<PenChartBridge>(mainForm, EditorPage);

            bridge.startSavePdf();
            bridge.savingPdf(base64);
            bridge.endSavePdf();
            // The loading label turns back off only when the save's worker has finished, so this
            // wait marks the end of the save.
            Ui.WaitUntil(() => !mainForm.Controls.Find("lblLoading", true).Single().Visible);
        }

        [Fact]
        public void DocumentList_PostsThePatientsDocuments_ThatSortAndFilteringFiltersAndSorts()
        {
            var chart = TestFiles.NewDocument(DocumentType.Chart, "목록 차트 B");
            var consent = TestFiles.NewDocument(DocumentType.Consent, "목록 동의서 A");

            using (var mainForm = Ui.OpenMainForm())
            {
                mainForm.RefreshDocumentList();

                var posted = Ui.Messages(mainForm, ListPage, "documentList").Last().ToString();
                var chartRow = Rows(posted).Single(r => r.Id == chart.Id);
                // A new document is version 0, and with no modifier its DoctorInfo comes from the
                // creator.
                Assert.Equal(("목록 차트 B", "CHART_FORM", "김의사", 0), (chartRow.Name, chartRow.Type, chartRow.DoctorInfo, chartRow.Version));
                Assert.Equal(CryptUtil.DecryptString(chart.Thumbnail), chartRow.UBRSPath);

                var bridge = Ui.Bridge<ListBridge>(mainForm, ListPage);
                // SortAndFiltering works on the JSON that was just posted; each type button must
                // return its own document and only rows of its type.
                var charts = Rows(bridge.SortAndFiltering(posted, "btn-type-chart", "updatedAt", "desc", null));
                var consents = Rows(bridge.SortAndFiltering(posted, "btn-type-consent", "updatedAt", "desc", null));
                Assert.Contains(charts, r => r.Id == chart.Id);
                Assert.All(charts, r => Assert.Equal("CHART_FORM", r.Type));
                Assert.Contains(consents, r => r.Id == consent.Id);
                Assert.All(consents, r => Assert.Equal("CONSENT_FORM", r.Type));

                // The name prefix limits the rows to this test's two documents, whatever else the
                // store holds, so the order asserted depends only on their two names.
                var ascending = Rows(bridge.SortAndFiltering(posted, "btn-type-all", "docName", "asc", "목록 "));
                var descending = Rows(bridge.SortAndFiltering(posted, "btn-type-all", "docName", "desc", "목록 "));
                Assert.Equal(new[] { consent.Id, chart.Id }, ascending.Select(r => r.Id));
                Assert.Equal(new[] { chart.Id, consent.Id }, descending.Select(r => r.Id));
            }
        }

        [Fact]
        public void OpenDocument_MarksItModifying_AndGetServerInfoDescribesIt()
        {
            var first = TestFiles.NewDocument(DocumentType.Chart, "열기 1");
            var second = TestFiles.NewDocument(DocumentType.Consent, "열기 2");

            using (var mainForm = Ui.OpenMainForm())
            {
                var bridge = Ui.Bridge<ListBridge>(mainForm, ListPage);

                bridge.SetDocument(first.Id);
                Assert.True(_workflow.GetPenChartDocument(first.Id).Modifying);
                Assert.Equal(Constants.Uris.MPenChart, Ui.Page(mainForm, EditorPage).Source);

                // Opening a second document must release the first document's mark and give the
                // second to the logged-in user.
                bridge.SetDocument(second.Id);
                Assert.False(_workflow.GetPenChartDocument(first.Id).Modifying);
                Assert.Equal(StandInFixture.UserId, _workflow.GetPenChartDocument(second.Id).ModifyingUserID);

                var info = JObject.Parse(Ui.Bridge<PenChartBridge>(mainForm, EditorPage).getServerInfo());
                // getServerInfo describes the open document, the second one, which is a consent
                // form.
                Assert.Equal(("127.0.0.1", "8090", StandInFixture.PatientNumber, second.Id, "CONSENT_FORM"),
                    ((string)info["IpAddress"], (string)info["PortNumber"], (string)info["PatientNumber"], (int)info["DocumentId"], (string)info["DocType"]));
                // The token is read as a JWT and must carry a uId claim equal to the logged-in
                // user.
                Assert.Contains(new JwtSecurityTokenHandler().ReadJwtToken((string)info["Token"]).Claims, c => c.Type == "uId" && c.Value == StandInFixture.UserId);

                // Closing raises FormClosing, which releases the open document's mark.
                mainForm.Close();
                Assert.False(_workflow.GetPenChartDocument(second.Id).Modifying);
            }
        }

        [Fact]
        public void NewDocument_FromTheChosenChartSample_StoresItsFilesAndRow_AndNothingWithoutAChoice()
        {
            using (var mainForm = Ui.OpenMainForm())
            {
                Ui.Bridge<ListBridge>(mainForm, ListPage).NewDocument("btn-type-chart");

                var form = (FormNewDocument)Application.OpenForms["FormNewDocument"];
                var samples = (ListBox)form.Controls.Find("lstSampleDoc", true).Single();
                var create = (Button)form.Controls.Find("btnCreate", true).Single();
                // The sample list fills asynchronously, so the test waits for it before reading
                // the single chart sample.
                Ui.WaitUntil(() => samples.Items.Count > 0);
                var sample = samples.Items.Cast<Model.Business.PenChartSampleDoc>().Single();
                Assert.Equal(DocumentType.Chart, sample.Type);
                var before = _workflow.GetPenChartDocuments(StandInFixture.PatientNumber).Count();

                // With no sample selected, Create must add no document.
                Ui.AnswerDialogs(Ui.Answer(DialogResult.OK));
                create.PerformClick();
                Assert.Equal(before, _workflow.GetPenChartDocuments(StandInFixture.PatientNumber).Count());

                samples.SelectedIndex = 0;
                create.PerformClick();

                // The document with the highest Id is taken as the one just created.
                var created = _workflow.GetPenChartDocuments(StandInFixture.PatientNumber).OrderBy(d => d.Id).Last();
                Assert.Equal((DocumentType.Chart, StandInFixture.PatientNumber, sample.Id, 0), (created.Type, created.PatientNumber, created.SampleDocID, created.Version));
                foreach (var path in new[] { CryptUtil.DecryptString(created.PdfLocation), CryptUtil.DecryptString(created.Thumbnail) })
                {
                    // Both the PDF and its thumbnail must exist locally and in the store.
                    Assert.True(File.Exists(TestFiles.LocalPath(path)));
                    Assert.True(File.Exists(TestFiles.StorePath(path)));
                }
                // A successful create closes the dialog and reposts a list that contains the new
                // row.
                Assert.True(form.IsDisposed);
                Assert.Contains(Ui.Messages(mainForm, ListPage, "documentList").Last(), row => (int)row["Id"] == created.Id);
            }
        }

        [Fact]
        public void SampleForms_ForTheEditorPage_ListBothWithThumbnails_AndGiveThePdf()
        {
            using (var mainForm = Ui.OpenMainForm())
            {
                var bridge = Ui.Bridge<PenChartBridge>(mainForm, EditorPage);
                var samples = JArray.Parse(bridge.getSampleDocs());
                var samplesPath = Path.Combine(StandInFixture.Root, "stubs", "samples");

                // Both samples are listed in this order, each thumbnail as Base64 of a file under
                // stubs/samples.
                Assert.Equal(new[] { "진료 차트", "시술 동의서" }, samples.Select(s => (string)s["name"]));
                Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(Path.Combine(samplesPath, "chart.jpg"))), (string)samples[0]["thumbnail"]);
                Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(Path.Combine(samplesPath, "consent.pdf"))), bridge.getSampleDoc((int)samples[1]["id"]));
            }
        }

        [Fact]
        public void Save_RaisesTheVersion_KeepsTheHistory_StoresPdfAndThumbnail_ButNotOverADocumentSavedElsewhere()
        {
            var document = TestFiles.NewDocument(DocumentType.Chart, "저장");
            var pdf = TestFiles.Pdf(Color.Red, Color.Blue);
            var base64 = Convert.ToBase64String(pdf);

            using (var mainForm = Ui.OpenMainForm())
            {
                Ui.Bridge<ListBridge>(mainForm, ListPage).SetDocument(document.Id);
                var bridge = Ui.Bridge<PenChartBridge>(mainForm, EditorPage);
                var loading = mainForm.Controls.Find("lblLoading", true).Single();

                bridge.startSavePdf();
                // The first chunk carries a data-URL prefix and the string is cut after 400
                // characters, so the stored bytes match the PDF only if the prefix is stripped and
                // the chunks are joined.
                bridge.savingPdf("data:application/pdf;base64," + base64.Substring(0, 400));
                bridge.savingPdf(base64.Substring(400));
                bridge.endSavePdf();
                Ui.WaitUntil(() => !loading.Visible);
                Assert.Equal(Constants.Messages.SaveCompleted, Ui.AlertText);

                var saved = _workflow.GetPenChartDocument(document.Id);
                // The version goes from 0 to 1, and the history holds version 0 with the old PDF
                // path.
                Assert.Equal(1, saved.Version);
                Assert.Equal((0, CryptUtil.DecryptString(document.PdfLocation)), (saved.OrderedFileHistory.Single().Version, saved.OrderedFileHistory.Single().DocumentFile));
                Assert.Equal(pdf, File.ReadAllBytes(TestFiles.StorePath(CryptUtil.DecryptString(saved.PdfLocation))));
                Assert.True(File.Exists(TestFiles.StorePath(CryptUtil.DecryptString(saved.Thumbnail))));
                Assert.Equal(1, (int)Ui.Messages(mainForm, ListPage, "changeDocument").Last()["Version"]);

                Save(mainForm, base64);

                var savedTwice = _workflow.GetPenChartDocument(document.Id);
                // The second save adds a history entry for version 1; both entries belong to the
                // logged-in user.
                Assert.Equal(new[] { (0, StandInFixture.UserId), (1, StandInFixture.UserId) }, savedTwice.OrderedFileHistory.Select(h => (h.Version, h.UserId)));

                // A fresh workflow saves as another window would, raising the version from 2 to 3.
                // The form still holds version 2, so its next save must stop with DocumentChanged
                // and leave version 3 and its PDF in place, while the form's selection is brought
                // up to version 3.
                var savedElsewhere = new PenChartWorkflow().SaveDocumentFile(savedTwice, new List<string> { base64 });
                Save(mainForm, base64);

                Assert.Equal(Constants.Messages.DocumentChanged, Ui.AlertText);
                Assert.Equal((3, savedElsewhere.PdfLocation), (_workflow.GetPenChartDocument(document.Id).Version, _workflow.GetPenChartDocument(document.Id).PdfLocation));
                Assert.Equal(3, mainForm.GetSelectedDocument().PenChartDocument.Version);

                // A database error during the save hides the loading indicator and says it failed.
                // The worker hides the indicator before it shows the alert, so the test waits for both.
                TestFiles.WithTableAway("PenChartDocument", () => Save(mainForm, base64));
                Ui.WaitUntil(() => Ui.AlertText == Constants.Messages.SaveFail);
            }
        }

        [Fact]
        public void Base64StringList_OfAFileOfWholeChunks_KeepsEveryByte()
        {
            var path = Path.Combine(TestFiles.PicturesPath, "chunks.bin");
            // 20,000,000 bytes seeded with 1, so every run sees the same data.
            var bytes = new byte[20000000];
            new Random(1).NextBytes(bytes);
            File.WriteAllBytes(path, bytes);

            // Each chunk is decoded on its own, so each must be valid Base64 by itself, and joined
            // in order they must rebuild the file byte for byte.
            Assert.Equal(bytes, FileUtil.GetBase64StringList(path).SelectMany(Convert.FromBase64String));
        }

        [Fact]
        public void Split_OverwritesTheFirstPart_AndAddsTheSecondAsANewDocument()
        {
            // The Guid makes the name unique, so the "-2" lookup below finds only this split.
            var name = $"분철 {Guid.NewGuid():N}";
            var document = TestFiles.NewDocument(DocumentType.Chart, name);
            var first = TestFiles.Pdf(Color.Red);
            var second = TestFiles.Pdf(Color.Blue, Color.Green);

            using (var mainForm = Ui.OpenMainForm())
            {
                Ui.Bridge<ListBridge>(mainForm, ListPage).SetDocument(document.Id);
                // Only the first part carries a data-URL prefix; both parts must be accepted.
                Ui.Bridge<PenChartBridge>(mainForm, EditorPage).subDividing("data:application/pdf;base64," + Convert.ToBase64String(first), Convert.ToBase64String(second));
                Ui.WaitUntil(() => Ui.AlertText == Constants.Messages.DivideCompleted);

                var documents = _workflow.GetPenChartDocuments(StandInFixture.PatientNumber).ToList();
                var firstPart = documents.Single(d => d.Id == document.Id);
                // The first part keeps the document's Id under the "-1" name; the second part
                // becomes a new document named "-2".
                var secondPart = documents.Single(d => d.PdfName == name + "-2");
                Assert.Equal(name + "-1", firstPart.PdfName);
                Assert.Equal(first, File.ReadAllBytes(TestFiles.StorePath(CryptUtil.DecryptString(firstPart.PdfLocation))));
                Assert.Equal(second, File.ReadAllBytes(TestFiles.StorePath(CryptUtil.DecryptString(secondPart.PdfLocation))));
                Assert.True(File.Exists(TestFiles.StorePath(CryptUtil.DecryptString(secondPart.Thumbnail))));
                Assert.Contains(Ui.Messages(mainForm, ListPage, "documentList").Last(), row => (int)row["Id"] == secondPart.Id);

                // The later save keeps "-1" only if the form's selected document took the new
                // name.
                Save(mainForm, Convert.ToBase64String(first));
                Assert.Equal(name + "-1", _workflow.GetPenChartDocument(document.Id).PdfName);

                // A database error during the split hides the loading indicator and says it failed.
                TestFiles.WithTableAway("PenChartDocument", () =>
                {
                    Ui.Bridge<PenChartBridge>(mainForm, EditorPage).subDividing(Convert.ToBase64String(first), Convert.ToBase64String(second));
                    Ui.WaitUntil(() => Ui.AlertText == Constants.Messages.DivideFail);
                });
                // After the failed split the loading label must be hidden again.
                Assert.False(mainForm.Controls.Find("lblLoading", true).Single().Visible);
            }
        }

        [Fact]
        public void Rename_StoresTheNewName_AndUpdatesItsRow_AndTheNextSaveKeepsIt()
        {
            var document = TestFiles.NewDocument(DocumentType.Consent, "이름 전");

            using (var mainForm = Ui.OpenMainForm())
            {
                var bridge = Ui.Bridge<ListBridge>(mainForm, ListPage);
                bridge.SetDocument(document.Id);
                // The rename is stored, the list row is reposted with the new name, and a
                // SaveCompleted alert is shown.
                bridge.ChangeDocumentName(document.Id, "이름 후");

                Assert.Equal("이름 후", _workflow.GetPenChartDocument(document.Id).PdfName);
                Assert.Equal("이름 후", (string)Ui.Messages(mainForm, ListPage, "changeDocument").Last()["Name"]);
                Assert.Equal(Constants.Messages.SaveCompleted, Ui.AlertText);

                Save(mainForm, Convert.ToBase64String(TestFiles.Pdf(Color.Red)));
                var saved = _workflow.GetPenChartDocument(document.Id);
                // The next save raises the version to 1 and keeps the new name rather than the one
                // held when the document was opened.
                Assert.Equal((1, "이름 후"), (saved.Version, saved.PdfName));
            }
        }

        [Fact]
        public void Delete_OnlyWhenConfirmed_RemovesTheDocumentFromTheListAndTheEditor()
        {
            var document = TestFiles.NewDocument(DocumentType.Chart, "삭제");

            using (var mainForm = Ui.OpenMainForm())
            {
                var bridge = Ui.Bridge<ListBridge>(mainForm, ListPage);
                bridge.SetDocument(document.Id);

                // Answering No must keep the document.
                Ui.AnswerDialogs(Ui.Answer(DialogResult.No));
                bridge.DeleteDocument(document.Id);
                Assert.NotNull(_workflow.GetPenChartDocument(document.Id));

                Ui.AnswerDialogs(Ui.Answer(DialogResult.Yes));
                bridge.DeleteDocument(document.Id);

                Assert.Null(_workflow.GetPenChartDocument(document.Id));
                // Single also proves that the declined delete posted no removeDocument message.
                Assert.Equal(document.Id, (int)Ui.Messages(mainForm, ListPage, "removeDocument").Single());
                Assert.DoesNotContain(Ui.Messages(mainForm, ListPage, "documentList").Last(), row => (int)row["Id"] == document.Id);
                // Deleting the open document blanks the editor page.
                Assert.Equal("about:blank", Ui.Page(mainForm, EditorPage).Source);
            }
        }
    }
}
