/*
 * Gives COM callers the document list and image operations, keyed by a button element id. Each
 * method maps that id through TypeValue.ElementIdFilterTypes to a FilterType, then either reshapes
 * the JSON list it receives or passes the work to MainForm and PenChartWorkflow. Most methods
 * catch and log every exception, so nothing reaches the caller; showWebView and DeleteImage have
 * no handler. The two download methods run on a thread-pool task. They check that the target stays
 * under the tmp folder, fetch the file with UBRSUtil and then give MainForm a relative path to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using MPenChartEditor.Business.Workflow;
using MPenChartEditor.Common;
using MPenChartEditor.Util;
using MPenChartEditor.View.Forms;
using Newtonsoft.Json;


namespace MPenChartEditor.Business.Bridge
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class ListBridge
    {
        /// <summary>
        /// Workflow used for deletes, renames and new-document forms; it is set once in the
        /// constructor.
        /// </summary>
        private readonly PenChartWorkflow _penChartWorkflow;

        private MainForm _mainForm;

        public ListBridge(MainForm mainForm, PenChartWorkflow penChartWorkflow)
        {
            _mainForm = mainForm;
            _penChartWorkflow = penChartWorkflow;
        }

        /// <summary>
        /// Deserializes the list, then filters it by name, then by type, and sorts it last. Returns
        /// the JSON of the result, or an empty string if anything throws: invalid JSON, JSON "null"
        /// (which yields a null list), or a button id not in the dictionary.
        /// </summary>
        public string SortAndFiltering(string docListJson, string selectedTypeBtnId, string orderByType, string orderDir, string searchWord)
        {
            try
            {
                // The match is exact and case-sensitive, so "ASC", "" or null all give descending
                // order.
                var isOrderByAsc = "asc".Equals(orderDir);
                var documentList = JsonConvert.DeserializeObject<List<DocumentList>>(docListJson);

                if (!string.IsNullOrEmpty(searchWord))
                {
                    // string.Contains is ordinal and case-sensitive, so searching "chart" does not
                    // match "Chart".
                    documentList = documentList.Where(x => x.Name.Contains(searchWord)).ToList();
                }

                // Only ShowChart and ShowConsent narrow the list by type name; every other filter
                // type keeps all entries that passed the search.
                switch (TypeValue.ElementIdFilterTypes[selectedTypeBtnId])
                {
                    case FilterType.ShowChart:
                        documentList = documentList.Where(x => x.Type == TypeValue.DocumentTypeName[DocumentType.Chart]).ToList();
                        break;
                    case FilterType.ShowConsent:
                        documentList = documentList.Where(x => x.Type == TypeValue.DocumentTypeName[DocumentType.Consent]).ToList();
                        break;
                }

                // An unknown orderByType leaves the list in its deserialized order.
                switch (orderByType)
                {
                    case "updatedAt":
                        documentList = isOrderByAsc 
                            ? documentList.OrderBy(x => x.UpdatedAt).ToList()
                            : documentList.OrderByDescending(x => x.UpdatedAt).ToList();
                        break;
                    case "docName":
                        documentList = isOrderByAsc 
                            ? documentList.OrderBy(x => x.Name).ToList()
                            : documentList.OrderByDescending(x => x.Name).ToList();
                        break;
                    case "doctor":
                        documentList = isOrderByAsc 
                            ? documentList.OrderBy(x => x.DoctorInfo).ToList()
                            : documentList.OrderByDescending(x => x.DoctorInfo).ToList();
                        break;
                }

                return JsonConvert.SerializeObject(documentList);
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
                return string.Empty;
            }
        }

        public void SetDocument(int documentId)
        {
            try
            {
                _mainForm.SetDocument(documentId);
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
            }
        }

        /// <summary>
        /// The image filter refreshes the image list; every other filter refreshes the document
        /// list.
        /// </summary>
        public void RefreshList(string selectedTypeBtnId)
        {
            try
            {
                if (TypeValue.ElementIdFilterTypes[selectedTypeBtnId] == FilterType.ShowImage)
                {
                    _mainForm.RefreshImageList();
                }
                else
                {
                    _mainForm.RefreshDocumentList();
                }
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
            }
        }

        /// <summary>
        /// For the image filter this saves an image and opens no form. Otherwise it allows at most
        /// one FormNewDocument: if one is open it is brought to the front instead of opening a
        /// second.
        /// </summary>
        public void NewDocument(string selectedTypeBtnId)
        {
            try
            {
                if (TypeValue.ElementIdFilterTypes[selectedTypeBtnId] == FilterType.ShowImage)
                {
                    _mainForm.SaveImage();
                    return;
                }
                foreach (Form form in Application.OpenForms)
                {
                    // A form counts as already open when its Name equals the type name
                    // "FormNewDocument", so this check depends on that form's Name property.
                    if (typeof(FormNewDocument).Name.Equals(form.Name))
                    {
                        form.BringToFront();
                        return;
                    }
                }

                var newForm = new FormNewDocument(TypeValue.ElementIdFilterTypes[selectedTypeBtnId], _mainForm, _penChartWorkflow);
                newForm.Show();
            }
            catch (Exception ex)
            {
                LogService.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Nothing happens unless the user answers Yes. On a true result from the workflow, the row
        /// is removed from the form, an info alert is shown and the list is reloaded. On false, a
        /// database error box is shown.
        /// </summary>
        public void DeleteDocument(int documentId)
        {
            try
            {
                if (MessageBox.Show(Constants.Messages.DeleteDocument, Constants.Literals.Confirm, MessageBoxButtons.YesNo) !=
                    DialogResult.Yes)
                {
                    return;
                }
                if (_penChartWorkflow.DeleteDocument(documentId))
                {
                    _mainForm.RemoveDeletedDocument(documentId);
                    FormAlert.Instance.ShowAlert(Constants.Messages.DeleteCompleted, AlertType.Info);
                    _mainForm.RefreshDocumentList();
                }
                else
                {
                    MessageBox.Show(Constants.Messages.UpdateDbError);
                }
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
            }
        }

        public void ChangeDocumentName(int documentId, string pdfName)
        {
            try
            {
                // Whatever ModifyDocumentName returns goes straight to the form. The success alert
                // appears whenever no exception is thrown.
                _mainForm.ChangeListDocument(_penChartWorkflow.ModifyDocumentName(documentId, pdfName));
                FormAlert.Instance.ShowAlert(Constants.Messages.SaveCompleted, AlertType.Success);
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
            }
        }

        public void showWebView(string selectedTypeBtnId)
        {
            // There is no try/catch here, so an unknown button id throws KeyNotFoundException back
            // to the COM caller.
            _mainForm.ShowWebView(TypeValue.ElementIdFilterTypes[selectedTypeBtnId]);
        }

        /// <summary>
        /// Returns at once, and the download runs on a thread-pool thread. MessageBox.Show and
        /// _mainForm.SetImage are therefore called from that background thread.
        /// </summary>
        public void downloadImage(string id, string ubrsPath)
        {
            Task.Run(() =>
            {
                try
                {
                    // Path.Combine returns ubrsPath by itself when ubrsPath is rooted, and ".."
                    // segments can lead outside the folder. The IsUnderTmpPath check rejects both
                    // cases before any directory is created.
                    var imageFilePath = Path.Combine(Constants.Uris.FilesTmpPath, ubrsPath);
                    var imageDir = Path.GetDirectoryName(imageFilePath);

                    if (string.IsNullOrEmpty(imageDir) || !IsUnderTmpPath(imageFilePath))
                    {
                        return;
                    }
                    if (!Directory.Exists(imageDir))
                    {
                        Directory.CreateDirectory(imageDir);
                    }

                    var result = UBRSUtil.GetFile(Constants.PenChart.UBRSServiceCode, ubrsPath, imageFilePath);
                    if (result != Constants.Numbers.UBRSSuccessCode)
                    {
                        MessageBox.Show(Constants.Messages.UbrsError);
                        return;
                    }

                    // The image source is a forward-slash relative path that ends in ubrsPath
                    // unchanged.
                    _mainForm.SetImage(new ImgElement
                    {
                        Id = id,
                        Src = "../../Files/tmp/" + ubrsPath
                    });
                }
                catch (Exception e)
                {
                    LogService.Instance.Error(e);
                }
            });
        }

        /// <summary>
        /// Same guarded download as downloadImage. It then takes the most used colour of the file
        /// and passes a backslash-relative path plus that colour to the form.
        /// </summary>
        public void SetBeforeAfterImage(string ubrsPath)
        {
            Task.Run(() =>
            {
                try
                {
                    var filePath = Path.Combine(Constants.Uris.FilesTmpPath, ubrsPath);
                    var imageDir = Path.GetDirectoryName(filePath);

                    if (string.IsNullOrEmpty(imageDir) || !IsUnderTmpPath(filePath))
                    {
                        return;
                    }
                    if (!Directory.Exists(imageDir))
                    {
                        Directory.CreateDirectory(imageDir);
                    }
                    var result = UBRSUtil.GetFile(Constants.PenChart.UBRSServiceCode, ubrsPath, filePath);
                    if (result != Constants.Numbers.UBRSSuccessCode)
                    {
                        MessageBox.Show(Constants.Messages.UbrsError);
                        return;
                    }

                    const string dirPrefix = "..\\..\\Files\\tmp\\";
                    // This rebuilds the same path as filePath, so the colour is read from the file
                    // just downloaded.
                    var color = FileUtil.GetMostUsedColor(Path.Combine(Constants.Uris.FilesTmpPath, ubrsPath));
                    _mainForm.SetBeforeAfterImage(dirPrefix + ubrsPath, color);
                }
                catch (Exception e)
                {
                    LogService.Instance.Error(e);
                }
            });
        }

        /// <summary>
        /// Normalizes the base to a full path ending in exactly one separator, with an empty
        /// setting meaning the current directory. Without the trailing separator,
        /// "C:\Files\tmp2\a.png" would match base "C:\Files\tmp". With base "C:\Files\tmp\",
        /// "C:\Files\tmp\..\a.png" resolves to "C:\Files\a.png" and fails. The comparison ignores
        /// case.
        /// </summary>
        private static bool IsUnderTmpPath(string filePath)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(Constants.Uris.FilesTmpPath) ? "." : Constants.Uris.FilesTmpPath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(filePath).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        public bool DeleteImage(int imageId)
        {
            // Because && short-circuits, the workflow is called only after Yes. The result is
            // false for No or for a failed delete, and exceptions are not caught.
            return MessageBox.Show(Constants.Messages.DeleteImage, Constants.Literals.Confirm, MessageBoxButtons.YesNo) ==
                   DialogResult.Yes && _penChartWorkflow.DeletePenChartImage(imageId);
        }
    }
}
