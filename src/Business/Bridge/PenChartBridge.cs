/*
 * Serves as the object the pen chart page's JavaScript calls into, turning each call into a
 * workflow or form call and answering with JSON or Base64 strings; most failures are logged and
 * answered with an empty string or zero. Saving takes three calls: startSavePdf resets the piece
 * list, savingPdf appends Base64 pieces, and endSavePdf passes the collected pieces to the
 * workflow on a background task. Uploads follow the same pattern, with StartUpload, AppendChunk
 * and Finish sharing a dictionary of sessions keyed by the caller's key. Image downloads go the
 * other way and are pushed back to the page in chunks through sendJS. Paths built from page input
 * are checked with IsPathUnderBase before any file is read or written.
 */
using MPenChartEditor.Business.Workflow;
using MPenChartEditor.Common;
using MPenChartEditor.Database.Factory;
using MPenChartEditor.Model.Business;
using MPenChartEditor.Properties;
using MPenChartEditor.Util;
using MPenChartEditor.View.Forms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Constants = MPenChartEditor.Common.Constants;

namespace MPenChartEditor.Business.Bridge
{
    /// <summary>
    /// AutoDual together with ComVisible exposes the public methods by name to the script side, so
    /// a method's name and parameter types are what the page calls, and renaming or changing a
    /// signature changes that interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class PenChartBridge
    {
        private readonly PenChartWorkflow _penChartWorkflow;
        private MainForm _mainForm;
        /// <summary>
        /// Pieces are stored in arrival order and passed to SaveDocumentFile as one list.
        /// </summary>
        private List<string> ModifiedDocumentBase64List = new List<string>();
        /// <summary>
        /// Open uploads are keyed by the key the page supplies. An entry lives from StartUpload
        /// until Finish removes it, whatever the outcome of Finish.
        /// </summary>
        private readonly Dictionary<string, UploadSession> _uploadSessions = new Dictionary<string, UploadSession>();

        public PenChartBridge(MainForm mainForm, PenChartWorkflow penChartWorkflow)
        {
            _mainForm = mainForm;
            _penChartWorkflow = penChartWorkflow;
        }

        /// <summary>
        /// Javascript에서 사용하기 위한 증상기호 코드 목록 (Json) 리턴
        /// </summary>
        /// <returns></returns>
        public string getMacros()
        {
            try
            {
                var symptomCodes = _penChartWorkflow.GetSymptomCodes(); // 증상기호 코드

                return JsonConvert.SerializeObject(symptomCodes);
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Javascript에서 호출하여 문서 저장 시작을 알림
        /// </summary>
        /// <returns></returns>
        public void startSavePdf()
        {
            _mainForm.SetPicViewerLoadingVisible(true);
            // Discards pieces left over from an earlier save, so they are not joined into this
            // one; a save still running keeps its own list.
            ModifiedDocumentBase64List = new List<string>();
        }

        /// <summary>
        /// Javascript에서 호출하여 수정된 문서를 List<Base64 String> 멤버변수에 저장
        /// </summary>
        /// <param name="base64Str"></param>
        public void savingPdf(string base64Str)
        {
            // There is no session check here. Pieces sent before any startSavePdf go into the
            // current list and are saved by the next endSavePdf.
            ModifiedDocumentBase64List.Add(base64Str);
        }

        /// <summary>
        /// Javascript에서 호출하여 문서 저장 종료를 알림
        /// Bind 과정에서 Javascript 에서 호출하여 DB와 로컬 문서 동시 갱신
        /// </summary>
        /// <returns></returns>
        public void endSavePdf()
        {
            // The current list reference is taken before the background task starts. A
            // startSavePdf issued in the meantime swaps in a new list without touching the pieces
            // this save will use.
            var modifiedDocumentBase64List = ModifiedDocumentBase64List;
            // The method returns to the script at once. The user learns the outcome only through
            // the alert and the loading indicator set inside the task.
            Task.Run(() =>
            {
                try
                {
                    var selectedDocument = _mainForm.GetSelectedDocument();

                    if (selectedDocument.IsDocumentChanged) //문서가 중간에 변경(다른 접수작업창에서)된 경우, 리스트 재조회 후 저장 취소
                    {
                        _mainForm.InvokeShowAlert(Constants.Messages.DocumentChanged, AlertType.Warning); //화면 보임 Notification
                        _mainForm.SetSelectedDocument(selectedDocument.PenChartDocument, true);            //처리 완료 후 문서 정보 다시 읽어옴
                    }
                    else
                    {
                        var saveResult = _penChartWorkflow.SaveDocumentFile(selectedDocument.PenChartDocument, modifiedDocumentBase64List);

                        // The list is emptied only after the workflow call returns. If
                        // SaveDocumentFile throws, the catch below runs and the list keeps its
                        // pieces until the next startSavePdf replaces it.
                        modifiedDocumentBase64List.Clear();

                        // For example, a selected document at version 3 and a saveResult at
                        // version 4 count as success. An equal or lower returned version counts as
                        // failure even though no exception was thrown.
                        var isSuccess = saveResult.Version > selectedDocument.PenChartDocument.Version; //버전으로 업데이트 성공여부 판단
                        if (Settings.Default.TestMode)
                        {
                            LogService.Instance.Info($"[SaveDocumentFile][documentId:{saveResult.Id}] End - 문서 저장 {(isSuccess ? "성공" : "실패")} (문서버전:{selectedDocument.PenChartDocument.Version} -> {saveResult.Version})");
                        }

                        _mainForm.InvokeShowAlert(isSuccess ? Constants.Messages.SaveCompleted : Constants.Messages.SaveFail, isSuccess ? AlertType.Success : AlertType.Error); //화면 보임 Notification

                        if (isSuccess)
                        {
                            // Only a successful save replaces the selection with the returned
                            // document; after a failed save the form keeps the old one.
                            _mainForm.SetSelectedDocument(saveResult, false); //처리 완료 후 문서 정보 다시 읽어옴
                        }
                    }

                    // Both branches reach this line, so the indicator turned on by startSavePdf is
                    // hidden whenever nothing throws; the catch hides it otherwise.
                    _mainForm.SetPicViewerLoadingVisible(false);

                }
                catch (Exception e)
                {
                    LogService.Instance.Error(e);
                    _mainForm.SetPicViewerLoadingVisible(false);
                    _mainForm.InvokeShowAlert(Constants.Messages.SaveFail, AlertType.Error);
                }
            });

        }

        /// <summary>
        /// 서버 정보 리턴
        /// </summary>
        /// <returns></returns>
        public string getServerInfo()
        {
            try
            {
                var isActivated = Meta.GetFOption(Constants.FOptionKeys.MPenChartIsActivated).SetupValue;
                // Any value other than the exact string "1", null included, ends the call with a
                // message box and an empty string before the selected document is read.
                if (!"1".Equals(isActivated))
                {
                    MessageBox.Show(Constants.Messages.CheckPenChartServer);
                    return string.Empty;
                }

                var document = _mainForm.GetSelectedDocument().PenChartDocument;

                // The result is serialised as one JSON object holding the server address, a token
                // for the current user, and the selected document's patient, id and type name.
                // DocumentTypeName needs an entry for the document's Type, or the lookup throws
                // and the page receives an empty string.
                var input = new ServerInfo
                {
                    IpAddress = Meta.GetFOption(Constants.FOptionKeys.MPenChartIP).SetupValue,
                    PortNumber = Meta.GetFOption(Constants.FOptionKeys.MPenChartPort).SetupValue,
                    Token = TokenUtil.GetToken(_mainForm.GetArgument().UserId),
                    PatientNumber = document.PatientNumber,
                    DocumentId = document.Id,
                    DocType = TypeValue.DocumentTypeName[document.Type]
                };

                return JsonConvert.SerializeObject(input);
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
                return string.Empty;
            }
        }

        /// <summary>
        /// 문서 저장 완료 이후,PenChart.db (접수에서 관리하는 문서 테이블) 수정된 값 읽어와서 다시 바인딩
        /// </summary>
        /// <param name="documentId"></param>
        public void saveCompleted(int documentId)
        {
            try
            {
                var documentResult = _penChartWorkflow.GetPenChartDocument(documentId);
                // A null result leaves the current selection untouched and returns without any
                // alert.
                if (documentResult == null)
                {
                    return;
                }

                _mainForm.SetSelectedDocument(documentResult, true); //화면에 보이는 문서목록의 연동된 정보가 변경된 경우 업데이트 처리

            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
            }
        }

        /// <summary>
        /// 기본 양식 샘플 선택 시 Base64 문자열 리턴
        /// </summary>
        /// <param name="id">기본양식 id</param>
        /// <returns></returns>
        public string getSampleDoc(int id)
        {
            try
            {
                // Any failure yields an empty string, so an error looks the same to the page as an
                // empty document.
                return _penChartWorkflow.GetSampleDocBase64(id);
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
                return string.Empty;
            }
        }

        /// <summary>
        /// 기본 양식 샘플 목록 조회
        /// </summary>
        /// <returns></returns>
        public string getSampleDocs()
        {
            try
            {
                return JsonConvert.SerializeObject(_penChartWorkflow.GetSampleDocs());
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
                return string.Empty;
            }
        }

        /// <summary>
        /// PDF 문서 분할
        /// </summary>
        /// <param name="base64OldDocument">분할 전 원본 문서</param>
        /// <param name="base64NewDocument">분할 이후 첫번째 페이지를 제외한 뒤의 모든 페이지 문서</param>
        /// <returns></returns>
        public async void subDividing(string base64OldDocument, string base64NewDocument) //async: 응답 없음 (activeX, edge 최신 버전에서 발생)
        {
            try
            {
                // The changed-document check runs on the calling thread before the loading
                // indicator is shown. A stale document is therefore refreshed and the split is
                // skipped without touching any files.
                SelectedDocument documentResult = _mainForm.GetSelectedDocument();
                if (documentResult.IsDocumentChanged) //문서가 중간에 변경(다른 접수작업창에서)된 경우, 리스트 재조회 후 저장 취소
                {
                    _mainForm.InvokeShowAlert(Constants.Messages.DocumentChanged, AlertType.Warning); //화면 보임 Notification
                    _mainForm.SetSelectedDocument(documentResult.PenChartDocument, true);              //처리 완료 후 문서 정보 다시 읽어옴
                    return;
                }

                _mainForm.SetPicViewerLoadingVisible(true);

                // Because the method is async void, the caller gets control back at this await
                // while the split, the list update and the refresh run on a pool thread.
                // Exceptions from the task surface here and land in the catch below.
                await Task.Run(() => //Async 처리 멈춤 방지 (화면 처리)
                {
                    _penChartWorkflow.DivideDocumentFile(documentResult.PenChartDocument, base64OldDocument, base64NewDocument);
                    // The document is reloaded by id after the split so the list entry reflects
                    // what the workflow stored; the whole list is then queried again.
                    _mainForm.ChangeListDocument(_penChartWorkflow.GetPenChartDocument(documentResult.PenChartDocument.Id));

                    _mainForm.RefreshDocumentList(); //목록 다시 조회
                });

                _mainForm.SetPicViewerLoadingVisible(false);
                // This runs after the await resumes and, unlike the other alerts here, goes
                // through FormAlert directly rather than InvokeShowAlert.
                FormAlert.Instance.ShowAlert(Constants.Messages.DivideCompleted, AlertType.Success);

            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
                _mainForm.SetPicViewerLoadingVisible(false);
                _mainForm.InvokeShowAlert(Constants.Messages.DivideFail, AlertType.Error);
            }

        }

        /// <summary>
        /// [V1] WebView2 <input type="file" multiple> 캐시 문제 (목록/...)로 인해 Virtual Box에서
        /// 호출하여 선택 경로를 WebView(펜차트)에 다시 전달하기 위한 화면 처리 및 file Base64 encoding
        /// </summary>
        /// <returns></returns>
        public string openFileDialog()
        {
            try
            {
                var openFileDialog = new OpenFileDialog
                {
                    DefaultExt = "jpg",
                    Filter = Constants.FileFilter.Image, // Filter files by extension
                    Multiselect = false
                };
                openFileDialog.ShowDialog();

                // A cancelled dialog leaves FileName empty, so the page receives an empty string.
                if (openFileDialog.FileName.Length <= 0) return string.Empty;

                Image sourceImage = Image.FromFile(openFileDialog.FileName);

                var isVertical = sourceImage.Height > sourceImage.Width;
                // The longer side is set to MaxImageWidthOrHeight and the other side is scaled by
                // the same factor; a square image takes the width branch. For example, a 4000 x
                // 3000 picture gives scale = Max/4000, width = Max and height = 3000·Max/4000 =
                // 0.75·Max. No size check comes first, so smaller images are scaled up the same
                // way.
                var scale = (double)Constants.Numbers.MaxImageWidthOrHeight / (isVertical ? sourceImage.Height : sourceImage.Width);
                var height = isVertical ? Constants.Numbers.MaxImageWidthOrHeight : Convert.ToInt32(sourceImage.Height * scale);
                var width = isVertical ? Convert.ToInt32(sourceImage.Width * scale) : Constants.Numbers.MaxImageWidthOrHeight;

                using (sourceImage)
                using (var thumbImg = new Bitmap(width, height))
                using (var g = Graphics.FromImage(thumbImg))
                using (var memoryStream = new MemoryStream())
                {
                    g.DrawImage(sourceImage, 0, 0, width, height);
                    // The result is always re-encoded as JPEG at 300 DPI, whatever the format of
                    // the picked file.
                    thumbImg.SetResolution(300f, 300f);
                    thumbImg.Save(memoryStream, ImageFormat.Jpeg);

                    return Convert.ToBase64String(memoryStream.ToArray()); //문자열로 변환
                }
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
                return string.Empty;
            }
        }

        /// <summary>
        /// 카테고리 리스트 조회
        /// </summary>
        /// <returns></returns>
        public string getCategories()
        {
            try
            {
                string userId = _mainForm.GetArgument().UserId;
                // Only categories created by the current user are returned, highest ID first.
                var options = new QueryOptions()
                {
                    Filter = new { CreatedUserID = userId },
                    OrderBy = "ID DESC"
                };
                return JsonConvert.SerializeObject(_penChartWorkflow.GetCategories(options));
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
                return string.Empty;
            }
        }

        public string getCategoryImagesLatest()
        {
            try
            {
                string userId = _mainForm.GetArgument().UserId;
                // Limit 4 with offset 0 returns at most the user's four most recently used
                // entries.
                var options = new QueryOptions()
                {
                    Filter = new { CreatedUserID = userId },
                    OrderBy = "usedAt DESC",
                    Limit = 4,
                    Offset = 0
                };
                return JsonConvert.SerializeObject(_penChartWorkflow.GetCategoryImagesLatest(options));
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
                return string.Empty;
            }
        }


        /// <summary>
        /// Fetches a stored image into the temp folder and streams it to the page on a background
        /// task, so the call returns before any data is sent. The page receives the data through
        /// sendJS events named by type, not as a return value.
        /// </summary>
        public void downloadImage(string type, string id, string ubrsPath)
        {
            Task.Run(() => //Async 처리 멈춤 방지 (화면 처리)
            {
                try
                {
                    string localPath = Path.Combine(Constants.Uris.FilesTmpPath, ubrsPath);
                    // Rejects ubrsPath values that resolve outside FilesTmpPath, such as those
                    // containing .. segments or rooted paths, which Path.Combine would otherwise
                    // take as they are.
                    if (!IsPathUnderBase(Constants.Uris.FilesTmpPath, localPath))
                    {
                        LogService.Instance.Info("[downloadImage] 허용되지 않은 경로: " + ubrsPath);
                        return;
                    }

                    var directoryPath = Path.GetDirectoryName(localPath);
                    if (string.IsNullOrEmpty(directoryPath))
                    {
                        return;
                    }

                    if (!Directory.Exists(directoryPath))
                    {
                        Directory.CreateDirectory(directoryPath);
                    }

                    // The file is downloaded to the same relative path under the temp folder. Any
                    // code other than UBRSSuccessCode shows a message box from the background
                    // thread and stops.
                    var result = UBRSUtil.GetFile(Constants.PenChart.UBRSServiceCode, ubrsPath, localPath);
                    if (result != Constants.Numbers.UBRSSuccessCode)
                    {
                        MessageBox.Show(Constants.Messages.UbrsError);
                        return;
                    }

                    // The image is opened only to read its width and height; the bytes that are
                    // sent come from a separate read of the file.
                    using (Image image = Image.FromFile(localPath))
                    {
                        string fileData = Convert.ToBase64String(File.ReadAllBytes(localPath));
                        int CHUNK_SIZE = 100000; // 약 100KB (문자열 기준)
                        // For example, 250,000 Base64 characters give ceiling(2.5) = 3 chunks of
                        // 100,000, 100,000 and 50,000 characters. An empty file gives zero chunks
                        // and sends nothing.
                        int totalChunks = (int)Math.Ceiling((double)fileData.Length / CHUNK_SIZE);
                        for (int i = 0; i < totalChunks; i++)
                        {
                            string chunk = fileData.Substring(i * CHUNK_SIZE, Math.Min(CHUNK_SIZE, fileData.Length - i * CHUNK_SIZE));
                            // Each message carries chunkIndex and chunkTotal alongside id and the
                            // image size, which a receiver needs to join the pieces in order.
                            _mainForm.sendJS(
                             type,
                            new
                            {
                                id = id,
                                chunkIndex = i,
                                chunkTotal = totalChunks,
                                chunk = chunk,
                                contentType = "image/png",
                                width = image.Width,
                                height = image.Height,
                                type = type
                            }
                            );
                        }
                    }
                }
                catch (Exception e)
                {
                    LogService.Instance.Error(e);
                }
            });

        }
        /// <summary>
        /// Uses the same chunked delivery as downloadImage, but the source is a file under the
        /// application directory, so there is no UBRS fetch.
        /// </summary>
        public void downloadDefaultImage(string type, string id, string imagePath)
        {
            Task.Run(() => //Async 처리 멈춤 방지 (화면 처리)
            {
                try
                {
                    // 실행 파일 기준의 절대 경로
                    string localPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, imagePath);

                    // A path outside the application directory and a missing file get the same
                    // message box.
                    if (!IsPathUnderBase(AppDomain.CurrentDomain.BaseDirectory, localPath) || !File.Exists(localPath))
                    {
                        MessageBox.Show("기본 이미지를 찾을 수 없습니다.");
                        return;
                    }

                    Image image = Image.FromFile(localPath);
                    string fileData = Convert.ToBase64String(File.ReadAllBytes(localPath));
                    int CHUNK_SIZE = 100000;
                    int totalChunks = (int)Math.Ceiling((double)fileData.Length / CHUNK_SIZE);
                    for (int i = 0; i < totalChunks; i++)
                    {
                        string chunk = fileData.Substring(i * CHUNK_SIZE, Math.Min(CHUNK_SIZE, fileData.Length - i * CHUNK_SIZE));
                        _mainForm.sendJS(
                            type,
                           new
                           {
                               id = id,
                               chunkIndex = i,
                               chunkTotal = totalChunks,
                               chunk = chunk,
                               contentType = "image/png",
                               width = image.Width,
                               height = image.Height,
                               type = type
                           }
                       );
                    }
                    image.Dispose();
                }
                catch (Exception e)
                {
                    LogService.Instance.Error(e);
                }
            });
        }
        public string postCategory(string json)
        {
            try
            {
                string userId = _mainForm.GetArgument().UserId; 
                StickerCategory category = JsonConvert.DeserializeObject<StickerCategory>(json);
                // The owner is always overwritten with the current user, so any CreatedUserID in
                // the JSON is ignored.
                category.CreatedUserID = userId;
                int categoryId = _penChartWorkflow.PostCategory(category);
                // A positive id triggers a re-read so the page receives the stored row. Zero or a
                // negative id yields an empty string, the same answer as a failure.
                if (categoryId > 0)
                {                    
                    category = _penChartWorkflow.GetCategory(categoryId);
                    return JsonConvert.SerializeObject(category);
                }
                return "";
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
                return string.Empty;
            }
        }
        public int deleteCategoryImages(string categoryId, string json)
        {
            try
            {
                string userId = _mainForm.GetArgument().UserId;
                List<string> list = JsonConvert.DeserializeObject<List<string>>(json);
                // Each id in the JSON array is deleted separately with the same category and the
                // current user. If one call throws, the method returns 0 and the deletions already
                // made remain.
                list.ForEach(id =>
                {
                    var sticker = new StickerImage();
                    sticker.Id = id;
                    sticker.CreatedUserID = userId;
                    sticker.CategoryId = categoryId;
                    _penChartWorkflow.DeleteCategoryImage(sticker);
                });
                return 1;
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
                return 0;
            }
        }

        public string getStickersByCategoryId(string categoryId)
        {
            try
            {
                string userId = _mainForm.GetArgument().UserId;
                // Filters by both the current user and the given category, most recently used
                // first; the property name categoryId comes from the parameter.
                var options = new QueryOptions()
                {
                    Filter = new { CreatedUserID = userId, categoryId },
                    OrderBy = "usedAt DESC"
                };
                return JsonConvert.SerializeObject(_penChartWorkflow.GetStickersByCategoryId(options));
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
                return string.Empty;
            }
        }

        public string updateCategory(string json)
        {
            try
            {
                string userId = _mainForm.GetArgument().UserId;
                StickerCategory category = JsonConvert.DeserializeObject<StickerCategory>(json);
                category.CreatedUserID = userId;
                // Follows the same pattern as postCategory: the returned id must be positive for
                // the updated row to be read back and serialised.
                int categoryId = _penChartWorkflow.UpdateCategory(category);
                if (categoryId > 0)
                {
                    category = _penChartWorkflow.GetCategory(categoryId);
                    return JsonConvert.SerializeObject(category);
                }
                return "";
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
                return string.Empty;
            }
        }

        /// <summary>
        /// 카테고리 삭제
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public string deleteCategory(string json)
        {
            try
            {
                string userId = _mainForm.GetArgument().UserId;

                StickerCategory deleteStickerCategory = JsonConvert.DeserializeObject<StickerCategory>(json);
                deleteStickerCategory.CreatedUserID = userId;

                // The workflow's count is returned as text, and an empty string means the call
                // threw.
                int deleteCount = _penChartWorkflow.DeleteCategory(deleteStickerCategory);

                return deleteCount.ToString();
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
                return string.Empty;
            }
        }

        /// <summary>
        /// 스티커 등록
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public string postSticker(string json)
        {
            try
            {
                string userId = _mainForm.GetArgument().UserId;

                StickerImage insertSticker = JsonConvert.DeserializeObject<StickerImage>(json);
                insertSticker.CreatedUserID = userId;

                // The current user replaces any owner in the JSON, and the workflow's count is
                // returned as text.
                int insertCount = _penChartWorkflow.PostSticker(insertSticker);

                return insertCount.ToString();
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
                return string.Empty;
            }
        }
        public int putUseCategoryImage(string categoryId, string stickerId, bool isDefault)
        {
            try
            {
                // Only the sticker id and isDefault reach the workflow. The result is the
                // workflow's count, or 0 when it throws.
                StickerImage image = new StickerImage();
                image.Id = stickerId;
                return _penChartWorkflow.UpdatePenChartStickerUsedAt(image, isDefault);
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
                return 0;
            }
        }
        public void StartUpload(string key, string id, string originalFileName, string folderName)
        {
            // Reusing a key replaces the earlier session and drops any chunks it had gathered.
            _uploadSessions[key] = new UploadSession
            {
                Key = key,
                Id = id,
                FolderName=folderName,
                OriginalFileName = originalFileName
            };
            LogService.Instance.Info("[StartUpload] 업로드 시작: " + key + " (id: " + id + " ,folderName: " + folderName + ", originalFileName: " + originalFileName + ")");

        }

        public void AppendChunk(string key, string base64Chunk)
        {
            // Chunks for a key with no open session are dropped without logging. Text that is not
            // valid Base64 makes the decode throw, and this method does not catch it.
            if (!_uploadSessions.TryGetValue(key, out var session))
                return;

            var bytes = Convert.FromBase64String(base64Chunk);
            // Chunks are kept in arrival order and Finish writes them back in that order, so they
            // must be sent one after another.
            session.Chunks.Add(bytes);
            LogService.Instance.Info($"[AppendChunk] {key}에 chunk 추가됨 ({bytes.Length} bytes)");
        }

        /// <summary>
        /// Holds one upload between StartUpload and Finish. All content stays in memory as decoded
        /// byte arrays until Finish writes it out.
        /// </summary>
        public class UploadSession
        {
            public string Key { get; set; } = "";
            public string Id { get; set; } = "";
            public string FolderName { get; set; } = "";
            public string OriginalFileName { get; set; } = "";
            public List<byte[]> Chunks { get; } = new List<byte[]>();
        }
        public void Finish(string key)
        {
            if (!_uploadSessions.TryGetValue(key, out var session))
            {
                LogService.Instance.Info("[Finish] 세션 없음: " + key);
                return;
            }
            try
            {
               

                // The name is the id, then the original name without its extension and with spaces
                // removed, then the local time as yyMMddHHmmss, always ending in .png. For
                // example, id "12" and "my photo.jpg" give "12_myphoto_", then twelve timestamp
                // digits, then ".png".
                string name = string.Format("{0}_{1}_{2:yyMMddHHmmss}",
                   session.Id,
                    Path.GetFileNameWithoutExtension(session.OriginalFileName)?.Replace(" ", ""),
                    DateTime.Now
                ) + ".png";

                // The same relative path serves as the UBRS archive path and, under FilesTmpPath,
                // as the local file path.
                string ubrsPath = Path.Combine(session.FolderName, session.Id, name); // /images/xxxx.png
                string localPath = Path.Combine(Constants.Uris.FilesTmpPath, ubrsPath);

                // The thumbnail goes in the same folder, with the Thumb prefix added to the file
                // name.
                string thumbPath = Constants.PenChart.Thumb + name;
                string ubrsThumbPath = Path.Combine(session.FolderName, session.Id, thumbPath); // /images/xxxx.png
                string localThumbPath = Path.Combine(Constants.Uris.FilesTmpPath, ubrsThumbPath);

                // Both paths must resolve under FilesTmpPath, since folderName, id and the
                // original name all come from the page.
                if (!IsPathUnderBase(Constants.Uris.FilesTmpPath, localPath) || !IsPathUnderBase(Constants.Uris.FilesTmpPath, localThumbPath))
                {
                    LogService.Instance.Info("[Finish] 허용되지 않은 경로: " + key);
                    return;
                }

                // PutFile takes a local path, so the chunks are joined in order into a complete
                // file on disk before the upload.
                Directory.CreateDirectory(Path.GetDirectoryName(localPath));
                using (var fs = new FileStream(localPath, FileMode.Create, FileAccess.Write))
                {
                    foreach (var chunk in session.Chunks)
                    {
                        fs.Write(chunk, 0, chunk.Length);
                    }
                }

                // Each stage returns early on failure, and the page is told nothing in those
                // cases, because onFileSaved is sent only after both uploads succeed.
                if (UBRSUtil.PutFile(Constants.PenChart.UBRSServiceCode, ubrsPath, localPath, "FinishSave") != Constants.Numbers.UBRSSuccessCode)
                {
                    LogService.Instance.Info("[Finish] UBRS 저장 실패 " + key);
                    return;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(localThumbPath));

                // The thumbnail is made from the local file just written, not from the chunks in
                // memory.
                if (!CreateThumbnail(localPath, localThumbPath, ImageFormat.Png))
                {
                    LogService.Instance.Info("[Finish] 썸네일 생성 실패 " + key);
                    return;
                }

                if (UBRSUtil.PutFile(Constants.PenChart.UBRSServiceCode, ubrsThumbPath, localThumbPath, "FinishThumb") != Constants.Numbers.UBRSSuccessCode)
                {
                    Console.WriteLine("❌ 썸네일 UBRS 실패");
                    LogService.Instance.Info("[Finish] 썸네일 UBRS 실패 " + key);
                    return;
                }    

                LogService.Instance.Info("[Finish] 저장 완료 " + key + " " + name);

                // The page receives both the encrypted and the plain form of each archive path.
                _mainForm.sendJS(
                        "onFileSaved",
                        new
                        {
                            key = key,
                            Id= session.Id,
                            ubrsPath= CryptUtil.EncryptString(ubrsPath), //copyToUBRS param ArchPath
                            ubrs_path = ubrsPath,
                            ubrs_path_thumb = CryptUtil.EncryptString(ubrsThumbPath), //copyThumbToUBRS param ArchPath
                            ubrs_path_thumb_path = ubrsThumbPath,
                        });
                    
            }
            catch (Exception ex)
            {
                LogService.Instance.Error(ex);
            }
            finally
            {
                // Runs on success, on each early return inside the try and after an exception, so
                // one Finish call always closes the key. A retry needs a new StartUpload and all
                // the chunks again.
                _uploadSessions.Remove(key);
            }

        }

        private static bool IsPathUnderBase(string basePath, string path)
        {
            // An empty base falls back to the process's current directory, and GetFullPath
            // collapses any .. segments.
            var baseFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            // Appending the separator stops a sibling folder such as C:\tmp2 from passing as being
            // under base C:\tmp.
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            // The prefix comparison ignores case.
            return Path.GetFullPath(path).StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 1. 이미지 원본 파일(ImageSource) 경로
        /// 2. 썸네일 파일(ImageThumb) 경로
        /// 3. 이미지 포맷
        /// </summary>
        /// <param name="imageSourceFullFilePathName"></param>
        /// <param name="thumbFullFilePathName"></param>
        /// <param name="imageFormat"></param>
        /// <returns></returns>
        public static bool CreateThumbnail(string imageSourceFullFilePathName, string thumbFullFilePathName, ImageFormat imageFormat)
        {
            try
            {
                using (var sourceImage = Image.FromFile(imageSourceFullFilePathName))
                {
                    // An image no larger than ThumbMaxSize on both sides is copied byte for byte,
                    // keeping its own format regardless of imageFormat. File.Copy throws if the
                    // target exists, which ends in the catch and returns false.
                    if (sourceImage.Height <= Constants.Numbers.ThumbMaxSize && sourceImage.Width <= Constants.Numbers.ThumbMaxSize)
                    {
                        File.Copy(imageSourceFullFilePathName, thumbFullFilePathName);
                        return true;
                    }

                    var isVertical = sourceImage.Height > sourceImage.Width;
                    // Uses the same longer-side scaling as openFileDialog. For example, a 3000 x
                    // 4000 portrait gives height = ThumbMaxSize and width = 3000·ThumbMaxSize/4000
                    // = 0.75·ThumbMaxSize.
                    var scale = (double)Constants.Numbers.ThumbMaxSize / (isVertical ? sourceImage.Height : sourceImage.Width);
                    var height = isVertical ? Constants.Numbers.ThumbMaxSize : Convert.ToInt32(sourceImage.Height * scale);
                    var width = isVertical ? Convert.ToInt32(sourceImage.Width * scale) : Constants.Numbers.ThumbMaxSize;

                    using (var thumbImg = new Bitmap(width, height))
                    using (var g = Graphics.FromImage(thumbImg))
                    {

                        g.DrawImage(sourceImage, 0, 0, width, height);
                        thumbImg.SetResolution(Constants.Numbers.ThumbDpi, Constants.Numbers.ThumbDpi);

                        thumbImg.Save(thumbFullFilePathName, imageFormat);

                        return true;
                    }
                }

            }
            catch (Exception e)
            {
                // Any failure, including an unreadable source, is logged and reported as false,
                // which makes Finish stop before the thumbnail upload.
                LogService.Instance.Error(e);
                return false;
            }
        }

    }
}
