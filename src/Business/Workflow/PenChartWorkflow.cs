/*
 * Coordinates pen chart documents and images across a local temporary folder, the UBRS store
 * reached through UBRSUtil, and the database services. Creating, saving and dividing a document
 * each write a PDF and a JPG thumbnail under Uris.FilesTmpPath and upload them to UBRS under the
 * same relative path. They then store the encrypted relative paths on a document record through
 * PenChartService. Saving raises the version, adds the replaced version to a history of at most
 * ten entries and deletes older files once the database shows the new version. Images follow the
 * same local, then UBRS, then database order through PenChartImageService, and most other methods
 * pass straight through to the two services.
 */
using System.Linq;
using System.Drawing.Imaging;
using MPenChartEditor.Model.Business;
using MPenChartEditor.Business.Service;
using MPenChartEditor.Common;
using System;
using static MPenChartEditor.Common.Constants;
using MPenChartEditor.Util;
using System.Collections.Generic;
using MPenChartEditor.Database.Factory;
using System.Windows.Forms;
using System.IO;

namespace MPenChartEditor.Business.Workflow
{
    public class PenChartWorkflow
    {
        private readonly PenChartService _penChartService = new PenChartService();
        private readonly PenChartImageService _penChartImageService = new PenChartImageService();

        /// <summary>
        /// Ensures the patient's document folder exists under the temporary path before anything is
        /// written there. Directory.CreateDirectory also creates any missing parent folders.
        /// </summary>
        private static void CheckDocumentDirectory(string patientNumber)
        {
            var path = Path.Combine(Uris.FilesTmpPath, PenChart.Document, patientNumber);

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Joins the document ID, type name, version and a millisecond timestamp, e.g. ID 12 and
        /// version 3 give 12_&lt;type name&gt;_3_ followed by yyMMddHHmmssfff. The timestamp keeps
        /// two saves of the same version from sharing a name.
        /// </summary>
        private static string CreateNewDocumentFileName(PenChartDocument document)
        {
            return $"{document.Id}_{TypeValue.DocumentTypeName[document.Type]}_{document.Version}_{DateTime.Now:yyMMddHHmmssfff}";
        }

        /// <summary>
        /// Gives the path relative to both the temporary folder and UBRS, with no extension.
        /// Callers append .pdf or .jpg, so the PDF and its thumbnail share one stem.
        /// </summary>
        private static string GetUBRSFilePathName(PenChartDocument document, string fileName)
        {
            return Path.Combine(PenChart.Document, document.PatientNumber, fileName);
        }

        /// <summary>
        /// Makes a new document for the current patient from a sample. It downloads the sample PDF
        /// and thumbnail from UBRS, copies them to a fresh temporary name, uploads the copies and
        /// inserts a record. Returns false for null input or any UBRS failure, showing a message
        /// box for the latter; exceptions from decryption or File.Copy are not caught here.
        /// </summary>
        public bool CreateDocumentFile(PenChartSampleDoc penChartSampleDoc)
        {
            if (penChartSampleDoc == null)
            {
                return false;
            }

            // Sample paths are stored encrypted. The decrypted relative path serves as the UBRS
            // key, and under Uris.FilesPath as the local download target.
            var penChartSampleDocLocation = CryptUtil.DecryptString(penChartSampleDoc.FilePath);
            var penChartSampleDocThumbnail = CryptUtil.DecryptString(penChartSampleDoc.ThumbnailPath);
            var originalFilePath = Path.Combine(Uris.FilesPath, penChartSampleDocLocation);
            var originalThumbnailPath = Path.Combine(Uris.FilesPath, penChartSampleDocThumbnail);

            // A failed PDF download stops here before any copy or record exists. A failed
            // thumbnail download below leaves the PDF already downloaded.
            if (UBRSUtil.GetFile(PenChart.UBRSServiceCode, penChartSampleDocLocation, originalFilePath) != Numbers.UBRSSuccessCode)
            {
                MessageBox.Show(Messages.UbrsError);
                return false;
            }

            if (UBRSUtil.GetFile(PenChart.UBRSServiceCode, penChartSampleDocThumbnail, originalThumbnailPath) != Numbers.UBRSSuccessCode)
            {
                MessageBox.Show(Messages.UbrsError);
                return false;
            }

            // Id and Version start at zero because the record does not exist yet. That zero ID and
            // version also go into the file name built next, e.g. 0_<type name>_0_<timestamp>.
            var document = new PenChartDocument
            {
                Id = 0,
                Version = 0,
                SampleDocID = penChartSampleDoc.Id,
                Type = penChartSampleDoc.Type,
                PdfName = penChartSampleDoc.Name,
                PatientNumber = Meta.Patient.Cno,
                CreatedUserID = Meta.LoginUserId,
            };
            var newUBRSFilePathName = GetUBRSFilePathName(document, CreateNewDocumentFileName(document));
            var newTempFilePathName = Path.Combine(Uris.FilesTmpPath, newUBRSFilePathName + ".pdf");
            var newTempThumbnailPathName = Path.Combine(Uris.FilesTmpPath, newUBRSFilePathName + ".jpg");

            // File.Copy does not create directories, so the patient folder must exist first.
            // Without overwrite it would throw on an existing target, which the timestamped name
            // makes unlikely.
            CheckDocumentDirectory(Meta.Patient.Cno);

            File.Copy(originalFilePath, newTempFilePathName);
            File.Copy(originalThumbnailPath, newTempThumbnailPathName);

            // The name passed is the relative path of the copy just made under Uris.FilesTmpPath.
            // A failure after the PDF upload leaves that PDF uploaded with no record pointing at
            // it.
            if (UBRSUtil.PutFile(PenChart.UBRSServiceCode, newUBRSFilePathName + ".pdf", "CreateDocumentFile") != Numbers.UBRSSuccessCode)
            {
                MessageBox.Show(Messages.UbrsError);
                return false;
            }

            if (UBRSUtil.PutFile(PenChart.UBRSServiceCode, newUBRSFilePathName + ".jpg", "CreateDocumentFile") != Numbers.UBRSSuccessCode)
            {
                MessageBox.Show(Messages.UbrsError);
                return false;
            }

            // FileSize is the byte length divided by 1024 with two decimals, e.g. 52,736 bytes
            // gives 51.50KB. The separators follow the current culture.
            document.FileInfo = new PenChartFileInfo
            {
                LastModifiedItemName = LiveUpdate.AssemblyNames.ProgramName,
                FileSize = $"{(new FileInfo(newTempFilePathName).Length / 1024.0):N2}KB",
                PdfFullFilePathName = newTempFilePathName,
                PdfUBRSPathName = newUBRSFilePathName + ".pdf",
            };
            // Only the encrypted relative paths go on the record, matching how the sample paths
            // were read at the start.
            document.PdfLocation = CryptUtil.EncryptString(newUBRSFilePathName + ".pdf");
            document.Thumbnail = CryptUtil.EncryptString(newUBRSFilePathName + ".jpg");

            return InsertDocument(document);
        }

        /// <summary>
        /// Writes a new version of a document from base64 PDF data and returns the updated
        /// document. The unchanged input document comes back instead when a file step fails, the
        /// version check fails or an exception is caught. Test-mode logging marks each stage that
        /// succeeded.
        /// </summary>
        public PenChartDocument SaveDocumentFile(PenChartDocument document, List<string> base64StrList)
        {
            try
            {
                if (Properties.Settings.Default.TestMode)
                {
                    LogService.Instance.Info($"[SaveDocumentFile][documentId:{document.Id}] START (patientID:{document.PatientNumber})");
                }

                // A new object is built so the input stays as it was for the failure returns.
                // Clearing Modifying and ModifyingUserID ends edit mode in the same update.
                var updatingDoc = new PenChartDocument
                {
                    Id = document.Id,
                    Type = document.Type,
                    PatientNumber = document.PatientNumber,
                    Version = document.Version + 1,  // Version up...! (값 주의: 제일 처음은 0이 됨)
                    Modifying = false,
                    ModifyingUserID = null,
                    Deleted = document.Deleted,
                    PdfName = document.PdfName,
                    CreatedAt = document.CreatedAt,
                    SampleDocID = document.SampleDocID,
                    CreatedUserID = document.CreatedUserID,
                    Attachments = document.Attachments,
                };

                CheckDocumentDirectory(updatingDoc.PatientNumber);

                // The name uses the raised version, so saving version 2 produces a file whose name
                // contains _3_.
                var newUBRSFilePathName = GetUBRSFilePathName(updatingDoc, CreateNewDocumentFileName(updatingDoc));

                // Returning here leaves the database record unchanged and still pointing at the
                // previous files.
                if (!FileUtil.WriteBase64ToPdfAndPutUBRS(base64StrList, newUBRSFilePathName))
                {
                    return document;
                }
                if (Properties.Settings.Default.TestMode)
                {
                    LogService.Instance.Info($"[SaveDocumentFile][documentId:{document.Id}] 파일 저장 및 UBRS 업로드 성공 (파일명:{newUBRSFilePathName})");
                }
                // The thumbnail is made from the new PDF stem. The decrypted current thumbnail
                // path is handed to the helper as its second argument.
                if (!FileUtil.PdfToImageAndPutUBRS(newUBRSFilePathName, CryptUtil.DecryptString(document.Thumbnail)))
                {
                    return document;
                }
                if (Properties.Settings.Default.TestMode)
                {
                    LogService.Instance.Info($"[SaveDocumentFile][documentId:{document.Id}] Thumbnail 파일 생성 및 UBRS 업로드 성공 (파일명:{newUBRSFilePathName})");
                }

                var newTempPath = Path.Combine(Uris.FilesTmpPath, newUBRSFilePathName + ".pdf");

                updatingDoc.UpdatedAt = DateTime.Now.ToLocalTime();
                updatingDoc.LastModifiedUserID = Meta.LoginUserId;
                updatingDoc.FileInfo = new PenChartFileInfo
                {
                    LastModifiedItemName = LiveUpdate.AssemblyNames.ProgramName,
                    FileSize = $"{(new FileInfo(newTempPath).Length / 1024.0):N2}KB",
                    PdfFullFilePathName = newTempPath,
                    PdfUBRSPathName = newUBRSFilePathName + ".pdf",
                };
                updatingDoc.PdfLocation = CryptUtil.EncryptString(newUBRSFilePathName + ".pdf");
                updatingDoc.Thumbnail = CryptUtil.EncryptString(newUBRSFilePathName + ".jpg");

                // The history entry describes the version being replaced. A document never updated
                // has UpdatedAt equal to DateTime.MinValue, so its creation time and creator are
                // recorded instead.
                var updatingDocHistory = new FileHistory
                {
                    DocumentFile = CryptUtil.DecryptString(document.PdfLocation),
                    ThumbnailFile = CryptUtil.DecryptString(document.Thumbnail),
                    Version = document.Version,
                    UpdatedAt = (document.UpdatedAt == DateTime.MinValue) ? document.CreatedAt : document.UpdatedAt,
                    UserId = (document.UpdatedAt == DateTime.MinValue) ? document.CreatedUserID : document.ModifyingUserID,
                    ModifiedItemName = document.FileInfo?.LastModifiedItemName,
                };

                // The old list is copied rather than changed, so the input document's history is
                // untouched if the save later fails. When the count passes ten, the oldest entry
                // at index 0 is dropped; a stored list of ten becomes eleven and then ten again.
                updatingDoc.OrderedFileHistory = new List<FileHistory>(document.OrderedFileHistory) { updatingDocHistory };

                if (updatingDoc.OrderedFileHistory.Count > 10)
                {
                    updatingDoc.OrderedFileHistory.RemoveAt(0);
                }

                // SaveDocument's boolean is not used. The record is read back, and its stored
                // version decides success instead.
                SaveDocument(updatingDoc);

                // If the re-read returns null, the Version access throws and the outer handler
                // returns the input document.
                var newVersion = _penChartService.GetPenChartDocument(updatingDoc.Id).Version;

                // A stored version other than the raised one returns the input document and skips
                // the file cleanup below.
                if (newVersion != updatingDoc.Version)
                {
                    return document;
                }

                if (Properties.Settings.Default.TestMode)
                {
                    LogService.Instance.Info($"[SaveDocumentFile][documentId:{document.Id}] DB Update 성공");
                }

                // Version history로 쌓고, 이전 version의 파일은 모두 지움.
                if (updatingDoc.OrderedFileHistory.Count >= 2)
                {
                    // The entry at Count - 2 comes before the version just recorded. Saving
                    // version 1 as 2 with history [v0, v1] deletes the v0 files and keeps v1's
                    // files and the new ones. Cleanup errors are only logged, so a completed save
                    // still returns updatingDoc.
                    try
                    {
                        var history = updatingDoc.OrderedFileHistory[updatingDoc.OrderedFileHistory.Count - 2];
                        var filePath = Path.Combine(Uris.FilesTmpPath, history.DocumentFile);
                        var thumbnailPath = Path.Combine(Uris.FilesTmpPath, history.ThumbnailFile);

                        // Local copies are removed first, then the same relative paths are deleted
                        // from UBRS.
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }
                        if (File.Exists(thumbnailPath))
                        {
                            File.Delete(thumbnailPath);
                        }

                        UBRSUtil.DeleteFile(PenChart.UBRSServiceCode, history.DocumentFile);
                        UBRSUtil.DeleteFile(PenChart.UBRSServiceCode, history.ThumbnailFile);
                    }
                    catch (Exception e)
                    {
                        LogService.Instance.Error(e);
                    }
                }

                return updatingDoc;
            }
            catch (Exception ex)
            {
                LogService.Instance.Error(ex);
                return document;
            }
        }

        /// <summary>
        /// Splits a document into two. The first PDF is written over the original document's file
        /// stem, and that record is renamed with a -1 suffix. The second PDF gets a new name and a
        /// new record with a -2 suffix. Each step returns early on failure, so a failure after the
        /// rename leaves the first half saved without the second; exceptions are logged and not
        /// rethrown.
        /// </summary>
        public void DivideDocumentFile(PenChartDocument document, string firstPdfFileBase64Str, string secondPdfFileBase64Str)
        {
            try
            {
                CheckDocumentDirectory(document.PatientNumber);

                // 첫번째 페니차트 파일 저장
                var firstPdfFileUBRSPath = CryptUtil.DecryptString(document.PdfLocation).Replace(".pdf", String.Empty);

                // Removing .pdf from the stored location gives the stem the FileUtil helpers take,
                // so the first half replaces the original files in place.
                if (!FileUtil.WriteBase64ToPdfAndPutUBRS(firstPdfFileBase64Str, firstPdfFileUBRSPath))
                {
                    return;
                }

                if (!FileUtil.PdfToImageAndPutUBRS(firstPdfFileUBRSPath, CryptUtil.DecryptString(document.Thumbnail)))
                {
                    return;
                }

                // The rename happens only after both first-half files are written, e.g. a document
                // named Consent becomes Consent-1.
                _penChartService.UpdateDocumentName(document.Id, $"{document.PdfName}-1");

                // 두번째 페니차트 파일 저장
                var secondPdfFileUBRSPath = GetUBRSFilePathName(document, $"0_{TypeValue.DocumentTypeName[document.Type]}_0_{DateTime.Now:yyMMddHHmmssfff}");

                // The second name follows CreateNewDocumentFileName's pattern with ID 0 and
                // version 0, since the new record has no ID yet.
                if (!FileUtil.WriteBase64ToPdfAndPutUBRS(secondPdfFileBase64Str, secondPdfFileUBRSPath))
                {
                    return;
                }

                if (!FileUtil.PdfToImageAndPutUBRS(secondPdfFileUBRSPath, CryptUtil.DecryptString(document.Thumbnail)))
                {
                    return;
                }

                // FileSize is computed as in CreateDocumentFile, from the PDF just written under
                // the temporary folder.
                var newTempPath = Path.Combine(Uris.FilesTmpPath, secondPdfFileUBRSPath + ".pdf");
                var fileInfo = new PenChartFileInfo
                {
                    LastModifiedItemName = LiveUpdate.AssemblyNames.ProgramName,
                    FileSize = $"{(new FileInfo(newTempPath).Length / 1024.0):N2}KB",
                    PdfFullFilePathName = newTempPath,
                    PdfUBRSPathName = secondPdfFileUBRSPath + ".pdf",
                };
                // The new record takes the type, patient and sample from the original and points
                // at the second PDF and JPG pair.
                var newDocument = new PenChartDocument
                {
                    Type = document.Type,
                    PatientNumber = document.PatientNumber,
                    SampleDocID = document.SampleDocID,
                    PdfName = $"{document.PdfName}-2",
                    FileInfo = fileInfo,
                    PdfLocation = CryptUtil.EncryptString(secondPdfFileUBRSPath + ".pdf"),
                    Thumbnail = CryptUtil.EncryptString(secondPdfFileUBRSPath + ".jpg"),
                };

                InsertDocument(newDocument);
            }
            catch (Exception ex)
            {
                LogService.Instance.Error(ex);
            }
        }

        /// <summary>
        /// The services return integer results; zero or more counts as success and only a negative
        /// value gives false. SaveDocument, SetModifyingMode and DeleteDocument use the same rule.
        /// </summary>
        public bool InsertDocument(PenChartDocument document)
        {
            return (_penChartService.InsertPenChartDocument(document) >= 0);
        }

        public bool SaveDocument(PenChartDocument document)
        {
            return (_penChartService.UpdatePenChartDocument(document) >= 0);
        }

        public bool SetModifyingMode(int documentId, bool isModifying)
        {
            return (_penChartService.UpdateModifyingMode(documentId, isModifying) >= 0);
        }

        /// <summary>
        /// The record is read back after the rename, so the caller gets the stored values, or null
        /// if the read finds nothing.
        /// </summary>
        public PenChartDocument ModifyDocumentName(int documentId, string documentName)
        {
            _penChartService.UpdateDocumentName(documentId, documentName);

            return _penChartService.GetPenChartDocument(documentId);
        }

        public bool DeleteDocument(int documentId)
        {
            return (_penChartService.DeleteDocument(documentId) >= 0);
        }

        public string GetSampleDocBase64(int id)
        {
            return _penChartService.GetSampleDocBase64(id);
        }

        public IEnumerable<SampleDoc> GetSampleDocs()
        {
            return _penChartService.GetSampleDocs();
        }

        public IEnumerable<UserMacro> GetSymptomCodes()
        {
            return _penChartService.GetSymptomCodes();
        }

        public IEnumerable<PenChartDocument> GetPenChartDocuments(string patientNumber)
        {
            return _penChartService.GetPenChartDocuments(patientNumber);
        }

        public PenChartDocument GetPenChartDocument(int documentId)
        {
            return _penChartService.GetPenChartDocument(documentId);
        }

        /// <summary>
        /// Sample documents flagged IsDeleted are filtered out in memory after the full list is
        /// fetched.
        /// </summary>
        public IEnumerable<PenChartSampleDoc> GetAllPenChartSampleDocs()
        {
            return _penChartService.GetPenChartSampleDocs().Where(x => x.IsDeleted == false);
        }

        public IEnumerable<PenChartImage> GetPenChartImages(string patientNumber)
        {
            return _penChartImageService.GetPenChartImages(patientNumber);
        }

        /// <summary>
        /// Deletes the database row first and re-reads it before touching any files, so a row that
        /// survives leaves the files in place and shows a message. It then removes the local image
        /// and thumbnail and their UBRS copies. An unknown ID makes model null, which throws at the
        /// path step and is logged as false.
        /// </summary>
        public bool DeletePenChartImage(int imageId)
        {
            try
            {
                var model = _penChartImageService.GetPenChartImage(imageId);

                _penChartImageService.DeleteImage(imageId);

                if (_penChartImageService.GetPenChartImage(imageId) != null)
                {
                    MessageBox.Show(Messages.ErrorDeleteImage);
                    return false;
                }

                var originImagePath = Path.Combine(Uris.FilesTmpPath, model.ImageUBRSPath);

                if (File.Exists(originImagePath))
                {
                    // GC.Collect followed by WaitForPendingFinalizers runs finalizers of
                    // unreferenced objects, so any that still hold the file can release it before
                    // the delete.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    new FileInfo(originImagePath).Delete();
                }

                // The plain relative path stored on the row is used directly as the UBRS key, with
                // no decryption.
                UBRSUtil.DeleteFile(PenChart.UBRSServiceCode, model.ImageUBRSPath);

                var thumbnailFilePath = Path.Combine(Uris.FilesTmpPath, model.ThumbnailUBRSPath);

                if (File.Exists(thumbnailFilePath))
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    new FileInfo(thumbnailFilePath).Delete();
                }

                UBRSUtil.DeleteFile(PenChart.UBRSServiceCode, model.ThumbnailUBRSPath);

                return true;
            }
            catch (Exception ex)
            {
                LogService.Instance.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Stores an image file for the current patient under a timestamped name, e.g. patient
        /// 12345 and index 2 give 12345_&lt;yyMMddHHmmssfff&gt;_2.png in the patient's image
        /// folder. It creates a PNG thumbnail beside it, uploads both to UBRS and inserts a row.
        /// Returns false on any failed step or exception; files already copied or uploaded stay in
        /// place.
        /// </summary>
        public bool SavePenChartImage(int index, string filePathName)
        {
            try
            {
                var dirName = Path.Combine(PenChart.Image, Meta.Patient.Cno);
                var saveFileName = $"{Meta.Patient.Cno}_{DateTime.Now:yyMMddHHmmssfff}_{index}.png";
                var ubrsFilePathName = Path.Combine(dirName, saveFileName);
                var filePath = Path.Combine(Uris.FilesTmpPath, ubrsFilePathName);
                var directory = Path.GetDirectoryName(filePath);

                // Directory.Exists returns false for null, so the null test keeps a null path away
                // from CreateDirectory.
                if (!Directory.Exists(directory) && directory != null)
                {
                    Directory.CreateDirectory(directory);
                }
                // TEMP의 파일을 저장해야함.
                File.Copy(filePathName, filePath, true);

                // 파일을 저장하면서 Thumbnail을 먼저 만든다.
                var thumbnailFileName = $"{PenChart.Thumb}{saveFileName}";
                // The thumbnail goes in the same folder and differs only by the PenChart.Thumb
                // prefix on the file name.
                var thumbnailUBRSFilePathName = Path.Combine(dirName, thumbnailFileName);
                var thumbnailFilePath = Path.Combine(Uris.FilesTmpPath, thumbnailUBRSFilePathName);
                var thumbnailDirectory = Path.GetDirectoryName(thumbnailFilePath);

                if (!Directory.Exists(thumbnailDirectory) && thumbnailDirectory != null)
                {
                    Directory.CreateDirectory(thumbnailDirectory);
                }

                // The thumbnail is made from the caller's source file, not the copy, in PNG
                // format.
                if (!FileUtil.CreateThumbnail(filePathName, thumbnailFilePath, ImageFormat.Png))
                {
                    return false;
                }

                // UBRS에 파일을 올린다.
                var originImageResult = UBRSUtil.PutFile(PenChart.UBRSServiceCode, ubrsFilePathName, "SavePenChartImage");

                // Each upload must return Numbers.UBRSSuccessCode. The image goes up before the
                // thumbnail, so a thumbnail failure leaves the image uploaded with no row.
                if (originImageResult != Numbers.UBRSSuccessCode)
                {
                    return false;
                }

                var thumbnailImageResult = UBRSUtil.PutFile(PenChart.UBRSServiceCode, thumbnailUBRSFilePathName, "SavePenChartImage");

                if (thumbnailImageResult != Numbers.UBRSSuccessCode)
                {
                    return false;
                }

                // The row keeps the plain relative paths, which DeletePenChartImage later uses for
                // local and UBRS deletion, alongside their encrypted forms.
                var penChartImage = new PenChartImage
                {
                    PatientNumber = Meta.Patient.Cno,
                    ImageHashPath = CryptUtil.EncryptString(ubrsFilePathName),
                    ImageUBRSPath = ubrsFilePathName,
                    ThumbnailHashPath = CryptUtil.EncryptString(thumbnailUBRSFilePathName),
                    ThumbnailUBRSPath = thumbnailUBRSFilePathName,
                    CreatedUserID = Meta.LoginUserId,
                };

                return (_penChartImageService.InsertImage(penChartImage) >= 0);
            }
            catch (Exception ex)
            {
                LogService.Instance.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// This and the sticker category and image methods below pass straight through to
        /// PenChartService and return its results unchanged.
        /// </summary>
        public IEnumerable<StickerCategory> GetCategories(QueryOptions filter)
        {
            return _penChartService.GetCategories(filter);
        }

        public IEnumerable<StickerImage> GetCategoryImagesLatest(QueryOptions filter)
        {
            return _penChartService.GetCategoryImagesLatest(filter);
        }

        public int PostCategory(StickerCategory category)
        {
            return _penChartService.PostCategory(category);
        }

        public StickerCategory GetCategory(int id)
        {
            return _penChartService.GetCategory(id);
        }

        public IEnumerable<StickerImage> GetStickersByCategoryId(QueryOptions filter)
        {
            return _penChartService.GetStickersByCategoryId(filter);
        }

        public int UpdateCategory(StickerCategory category)
        {
            return _penChartService.UpdateCategory(category);
        }

        public int DeleteCategory(StickerCategory category)
        {
            return _penChartService.DeleteCategory(category);
        }

        public int PostSticker(StickerImage sticker)
        {
            return _penChartService.PostSticker(sticker);
        }

        public void DeleteCategoryImage(StickerImage sticker)
        {
            _penChartService.DeleteCategoryImage(sticker);
        }

        public int UpdatePenChartStickerUsedAt(StickerImage sticker, bool isDefault)
        {
            return _penChartService.UpdatePenChartStickerUsedAt(sticker, isDefault);
        }
    }
}
