/*
 * Builds the patient window from a title bar, the list page and a viewer panel that stacks a
 * loading label, the image page and the editor page. Load creates each page's CoreWebView2,
 * registers the bridges and opens the list and image pages; the editor page is first navigated
 * only when a document is opened. The bridges call back into the public methods, which go through
 * RunOnUiThread wherever they touch controls from code that may run off the UI thread.
 * _selectedDocument is the state those calls share: SetDocument, SetSelectedDocument and
 * RemoveDeletedDocument replace it, ChangeListDocument copies a new name into it, and FormClosing
 * clears its modifying mark through the workflow.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.WinForms;
using MPenChartEditor.Business;
using MPenChartEditor.Business.Bridge;
using MPenChartEditor.Business.Workflow;
using MPenChartEditor.Common;
using MPenChartEditor.Model.Business;
using MPenChartEditor.Util;
using Newtonsoft.Json;

namespace MPenChartEditor.View.Forms
{
    /// <summary>
    /// The patient's window: the list page on the left, the editor page or the image page on the
    /// right. It creates the bridges and hands them to the pages, and talks to a page only by
    /// posting a WebMessage as JSON. Calls from worker threads reach the controls through Invoke.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Fixed-width, year-first, 24-hour text, so sorting the strings orders the rows by time.
        /// </summary>
        private const string SortableDateTime = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// Checked in SaveImage: a pick of more than this many files is rejected whole, while
        /// exactly ten are accepted.
        /// </summary>
        private const int MaxSelectedFileCount = 10;
        /// <summary>
        /// 10 * 1024 * 1024 = 10,485,760 bytes; SaveImages uses &gt;=, so a file of exactly that
        /// size is already counted as too large.
        /// </summary>
        private const long MaxImageFileSize = 10 * 1024 * 1024;

        private readonly Argument _argument;
        private readonly PenChartWorkflow _penChartWorkflow = new PenChartWorkflow();
        private readonly Panel _pnlTitle = new Panel { Name = "pnlTitle", Dock = DockStyle.Top, Height = 40 };
        private readonly WebView2 _webViewList = new WebView2 { Name = "webViewList", Dock = DockStyle.Left, Width = 440 };
        private readonly WebView2 _webViewPenChart = new WebView2 { Name = "webViewPenChart", Dock = DockStyle.Fill };
        /// <summary>
        /// Starts hidden; ShowWebView keeps this page and the editor page opposite to each other,
        /// so only one of them shows.
        /// </summary>
        private readonly WebView2 _webViewImage = new WebView2 { Name = "webViewImage", Dock = DockStyle.Fill, Visible = false };
        private readonly Label _lblLoading = new Label
        {
            Name = "lblLoading",
            Dock = DockStyle.Fill,
            Text = "Loading...",
            TextAlign = ContentAlignment.MiddleCenter,
            BackColor = Color.WhiteSmoke,
            Visible = false
        };

        /// <summary>
        /// The document open in the editor, or null before any is opened and after it is deleted;
        /// its Id is what gets the modifying mark released on a switch and on close.
        /// </summary>
        private PenChartDocument _selectedDocument;

        public MainForm(Argument argument)
        {
            _argument = argument;

            Text = Constants.LiveUpdate.AssemblyNames.ProgramName;
            Size = new Size(1280, 800);

            _pnlTitle.Controls.Add(new Label
            {
                Dock = DockStyle.Fill,
                Text = $"{Meta.Patient.Name} ({Meta.Patient.Cno})",
                TextAlign = ContentAlignment.MiddleLeft,
                Font = new Font(Font.FontFamily, 12, FontStyle.Bold)
            });
            // The title bar hides only when HidePnlTitle is "true" in any letter case; a null or
            // any other value leaves it shown.
            _pnlTitle.Visible = !"true".Equals(argument.HidePnlTitle, StringComparison.OrdinalIgnoreCase);

            var pnlViewer = new Panel { Dock = DockStyle.Fill };
            // WinForms docks controls in reverse of collection order, so the title docks to the
            // top first, the list takes the left of what remains, and the Fill panel gets the
            // rest. Inside the panel, _lblLoading comes first and is therefore in front, covering
            // both pages while visible.
            pnlViewer.Controls.AddRange(new Control[] { _lblLoading, _webViewImage, _webViewPenChart });
            Controls.AddRange(new Control[] { pnlViewer, _webViewList, _pnlTitle });

            // Page setup is asynchronous, so it runs in the Load handler rather than here.
            Load += MainForm_Load;
            FormClosing += MainForm_FormClosing;
        }

        /// <summary>
        /// An async void handler: any failure in creating the pages, registering the bridges or
        /// navigating is logged and reported as CantFindServer, and the steps after the failing one
        /// are skipped.
        /// </summary>
        private async void MainForm_Load(object sender, EventArgs e)
        {
            try
            {
                // Awaited one after another; each CoreWebView2 must exist before the bridge is
                // registered and the page navigated below. Until it exists, PostMessage's ?. drops
                // any message meant for that page.
                await _webViewList.EnsureCoreWebView2Async();
                await _webViewPenChart.EnsureCoreWebView2Async();
                await _webViewImage.EnsureCoreWebView2Async();

                // The list bridge and the editor bridge share this form's single workflow
                // instance; the image bridge gets only the form. nameof gives the names
                // "ListBridge", "PenChartBridge" and "ImageBridge", under which the page scripts
                // find the objects.
                _webViewList.CoreWebView2.AddHostObjectToScript(nameof(ListBridge), new ListBridge(this, _penChartWorkflow));
                _webViewPenChart.CoreWebView2.AddHostObjectToScript(nameof(PenChartBridge), new PenChartBridge(this, _penChartWorkflow));
                _webViewImage.CoreWebView2.AddHostObjectToScript(nameof(ImageBridge), new ImageBridge(this));

                // The host objects are added before navigating, so they are already there when the
                // pages' scripts first run.
                _webViewList.CoreWebView2.Navigate(new Uri(Constants.Uris.MPenChartListHtml).AbsoluteUri);
                _webViewImage.CoreWebView2.Navigate(new Uri(Constants.Uris.MPenChartImageHtml).AbsoluteUri);
            }
            catch (Exception ex)
            {
                LogService.Instance.Error(ex);
                MessageBox.Show(Constants.Messages.CantFindServer);
            }
        }

        /// <summary>
        /// Releases the mark that SetDocument or SetSelectedDocument set on the open document; with
        /// no document open there is nothing to release.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_selectedDocument != null)
            {
                _penChartWorkflow.SetModifyingMode(_selectedDocument.Id, false);
            }
        }

        public Argument GetArgument()
        {
            return _argument;
        }

        public void RefreshDocumentList()
        {
            var documents = _penChartWorkflow.GetPenChartDocuments(Meta.Patient.Cno).Select(ToDocumentList).ToList();

            PostMessage(_webViewList, "documentList", documents);
        }

        public void RefreshImageList()
        {
            // Unlike the document list, the images are posted as the workflow returns them, with
            // no row conversion.
            PostMessage(_webViewList, "imageList", _penChartWorkflow.GetPenChartImages(Meta.Patient.Cno).ToList());
        }

        /// <summary>
        /// Opens the document in the editor page and marks it as being modified by this user; the
        /// one left is cleared.
        /// </summary>
        public void SetDocument(int documentId)
        {
            // An id the workflow cannot find returns early, which leaves the current selection and
            // its modifying mark untouched.
            var document = _penChartWorkflow.GetPenChartDocument(documentId);

            if (document == null)
            {
                return;
            }

            // The old mark is released before the new one is set. Reopening the same document sets
            // false and then true on the same id, so it still ends up marked.
            if (_selectedDocument != null)
            {
                _penChartWorkflow.SetModifyingMode(_selectedDocument.Id, false);
            }

            _penChartWorkflow.SetModifyingMode(documentId, true);
            // The local copy is given the same mark that SetModifyingMode just stored.
            document.Modifying = true;
            document.ModifyingUserID = Meta.LoginUserId;
            _selectedDocument = document;

            ShowWebView(FilterType.ShowAll);
            // The editor page is navigated on every call, so it reloads even when the same
            // document is reopened.
            _webViewPenChart.CoreWebView2.Navigate(Constants.Uris.MPenChart);
        }

        /// <summary>
        /// The selected document; IsDocumentChanged says that another window has saved it since.
        /// </summary>
        public SelectedDocument GetSelectedDocument()
        {
            // Must be called only while a document is open, since document.Id is read with no null
            // check.
            var document = _selectedDocument;

            return new SelectedDocument
            {
                PenChartDocument = document,
                IsDocumentChanged = _penChartWorkflow.GetPenChartDocument(document.Id)?.Version != document.Version
            };
        }

        public void SetSelectedDocument(PenChartDocument document, bool isReload)
        {
            // The work runs on the UI thread because it reloads the editor page and posts to the
            // list page.
            RunOnUiThread(() =>
            {
                if (isReload)
                {
                    // On reload the stored copy replaces the given one; if the workflow no longer
                    // finds the document, the given copy is kept.
                    document = _penChartWorkflow.GetPenChartDocument(document.Id) ?? document;
                }

                document.Modifying = true;
                document.ModifyingUserID = Meta.LoginUserId;
                _selectedDocument = document;

                if (isReload)
                {
                    _webViewPenChart.CoreWebView2.Reload();
                }

                // The document is now _selectedDocument itself, so ChangeListDocument only reposts
                // its list row.
                ChangeListDocument(document);
            });
        }

        public void SetPicViewerLoadingVisible(bool visible)
        {
            // Invoke waits until the label has changed before returning to a worker caller.
            RunOnUiThread(() => _lblLoading.Visible = visible);
        }

        public void InvokeShowAlert(string message, AlertType alertType)
        {
            RunOnUiThread(() => FormAlert.Instance.ShowAlert(message, alertType));
        }

        /// <summary>
        /// Stores the pictures the user picks (10 at most, each under 10 MB) as the patient's
        /// images.
        /// </summary>
        public async void SaveImage()
        {
            string[] fileNames;

            // The dialog runs on the UI thread; only the size checks and uploads move to a worker
            // below.
            using (var openFileDialog = new OpenFileDialog { Multiselect = true, Filter = Constants.FileFilter.Image })
            {
                if (openFileDialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                fileNames = openFileDialog.FileNames;
            }

            if (fileNames.Length > MaxSelectedFileCount)
            {
                MessageBox.Show(Constants.Messages.LimitSelectedFileCount);
                return;
            }

            // The label covers the viewer while SaveImages runs on the thread pool; after the
            // await, WinForms resumes on the UI thread, so the alert and the refresh below touch
            // controls directly.
            SetPicViewerLoadingVisible(true);
            var result = await Task.Run(() => SaveImages(fileNames));
            SetPicViewerLoadingVisible(false);

            // Example: three files picked, one of them 12 MB, and both others saved gives a count
            // of 2, that file's name appended, and a Warning alert.
            var message = string.Format(Constants.Messages.SaveImageCompleted, result.SaveSuccessCount);

            if (result.Over10MBImageList.Any())
            {
                message += Environment.NewLine + string.Format(Constants.Messages.Over10MBImage, string.Join(", ", result.Over10MBImageList));
            }

            // Only an oversize file makes this a Warning; a save that SavePenChartImage reports as
            // failed just lowers the count, and the alert still shows Success.
            FormAlert.Instance.ShowAlert(message, result.Over10MBImageList.Any() ? AlertType.Warning : AlertType.Success);
            // The list is refreshed even when nothing was saved.
            RefreshImageList();
        }

        private ImageWorkerSenderModel SaveImages(string[] fileNames)
        {
            var result = new ImageWorkerSenderModel();

            // Each file passes its index in the pick to SavePenChartImage, and oversize files
            // still use up their index: if the second of three is too large, indices 0 and 2 are
            // saved.
            for (var i = 0; i < fileNames.Length; i++)
            {
                if (new FileInfo(fileNames[i]).Length >= MaxImageFileSize)
                {
                    result.Over10MBImageList.Add(Path.GetFileName(fileNames[i]));
                }
                else if (_penChartWorkflow.SavePenChartImage(i, fileNames[i]))
                {
                    result.SaveSuccessCount++;
                }
            }

            return result;
        }

        public void RemoveDeletedDocument(int documentId)
        {
            // The removal is posted whether or not the deleted document is the open one.
            PostMessage(_webViewList, "removeDocument", documentId);

            // If the deleted document is open, the selection is cleared so that a later switch or
            // close does not try to release its mark, and the editor page is blanked.
            if (_selectedDocument?.Id == documentId)
            {
                _selectedDocument = null;
                RunOnUiThread(() => _webViewPenChart.CoreWebView2.Navigate("about:blank"));
            }
        }

        /// <summary>
        /// Posts the document's new state to the list page; the selected document takes its name.
        /// </summary>
        public void ChangeListDocument(PenChartDocument document)
        {
            // Only the name is copied into the selected object; its Version and other fields keep
            // their current values.
            if (_selectedDocument?.Id == document.Id)
            {
                _selectedDocument.PdfName = document.PdfName;
            }

            PostMessage(_webViewList, "changeDocument", ToDocumentList(document));
        }

        /// <summary>
        /// The image page for ShowImage, the editor page otherwise.
        /// </summary>
        public void ShowWebView(FilterType filterType)
        {
            RunOnUiThread(() =>
            {
                // Each call sets both flags, so exactly one of the two pages is visible
                // afterwards.
                _webViewImage.Visible = filterType == FilterType.ShowImage;
                _webViewPenChart.Visible = filterType != FilterType.ShowImage;
            });
        }

        public void SetImage(ImgElement imgElement)
        {
            PostMessage(_webViewList, "setImage", imgElement);
        }

        public void SetBeforeAfterImage(string src, string color)
        {
            // The anonymous object serialises as {"src":...,"color":...} in the message's value.
            PostMessage(_webViewImage, "setImage", new { src, color });
            ShowWebView(FilterType.ShowImage);
        }

        public void sendJS(string key, object value)
        {
            PostMessage(_webViewPenChart, key, value);
        }

        private static DocumentList ToDocumentList(PenChartDocument document)
        {
            // A document that has never been updated has UpdatedAt equal to DateTime.MinValue and
            // shows its CreatedAt time instead.
            var updatedAt = document.UpdatedAt == DateTime.MinValue ? document.CreatedAt : document.UpdatedAt;

            return new DocumentList
            {
                Id = document.Id,
                Name = document.PdfName,
                Version = document.Version,
                CreatedAt = document.CreatedAt.ToString(SortableDateTime),
                UpdatedAt = updatedAt.ToString(SortableDateTime),
                DoctorInfo = Meta.GetUserInfo(document.LastModifiedUserID ?? document.CreatedUserID)?.Name,
                Type = TypeValue.DocumentTypeName[document.Type],
                UBRSPath = CryptUtil.DecryptString(document.Thumbnail)
            };
        }

        private void PostMessage(WebView2 webView, string key, object value)
        {
            // Every message has the shape {"key": ..., "value": ...}; it is serialised on the
            // calling thread and only posted on the UI thread.
            var json = JsonConvert.SerializeObject(new WebMessage { key = key, value = value });

            // ?. drops the message if the page's CoreWebView2 has not been created yet, that is,
            // before Load has got that far.
            RunOnUiThread(() => webView.CoreWebView2?.PostWebMessageAsJson(json));
        }

        private void RunOnUiThread(Action action)
        {
            // Invoke is synchronous: the worker waits while the UI thread runs the action, and an
            // exception thrown by the action comes back to the caller.
            if (InvokeRequired)
            {
                Invoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
