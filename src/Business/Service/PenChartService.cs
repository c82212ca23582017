/*
 * Converts between database rows and business models for pen chart documents, and also serves
 * sample documents, symptom codes and stickers. Document reads pass through GetBizModel, which
 * turns JSON text columns into objects. Writes pass through GetDataModel or
 * InsertPenChartDocument, which serialize them back and double backslashes unless PostgreSQL is in
 * use. Sample document files are read from the local Files folder when present and fetched with
 * UBRSUtil otherwise, then returned as base64. Sticker lookups merge default and filtered stickers
 * and rank them by their UsedAt text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MPenChartEditor.Common;
using MPenChartEditor.Database;
using MPenChartEditor.Database.DAO;
using MPenChartEditor.Database.Factory;
using MPenChartEditor.Model.Business;
using MPenChartEditor.Util;
using Newtonsoft.Json;
using DbPenChartDocument = MPenChartEditor.Model.Database.PenChartDocument;

namespace MPenChartEditor.Business.Service
{
    public class PenChartService
    {
        /// <summary>
        /// Every DAO is created along with the service and kept for the instance's lifetime.
        /// </summary>
        private readonly PenChartSampleDocDao _penChartSampleDocDao = new PenChartSampleDocDao();
        private readonly PenChartDocumentDao _penChartDocumentDao = new PenChartDocumentDao();
        private readonly SymptomCodeDao _symptomCodeDao = new SymptomCodeDao();
        private readonly UserInfoDao _userInfoDao = new UserInfoDao();
        private readonly PenChartStickerCategoryDao _penChartStickerCategoryDao = new PenChartStickerCategoryDao();
        private readonly PenChartStickerDao _penChartStickerDao = new PenChartStickerDao();

        /// <summary>
        /// Decrypts the stored relative path and returns the local copy under FilesPath if it
        /// exists. Otherwise it fetches the file to that same path. It returns an empty string when
        /// the fetch code is not success or when any exception occurs.
        /// </summary>
        public string GetSampleDocBase64(int id)
        {
            try
            {
                var sampleDoc = _penChartSampleDocDao.Get(id);
                var decoded = CryptUtil.DecryptString(sampleDoc.FilePath);
                var filePath = Path.Combine(Constants.Uris.FilesPath, decoded);
                if (File.Exists(filePath))
                {
                    return FileUtil.GetBase64String(filePath);
                }

                var code = UBRSUtil.GetFile(Constants.PenChart.UBRSServiceCode, decoded, filePath);
                // The fetched file is written to filePath, so later calls find it locally and skip
                // the download.
                return code != Constants.Numbers.UBRSSuccessCode
                    ? string.Empty
                    : FileUtil.GetBase64String(filePath);
            }
            catch(Exception e)
            {
                LogService.Instance.Error(e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Ensures the SampleDoc folder exists, then builds one entry per sample document whose
        /// thumbnail is cached or can be fetched. Documents whose fetch fails are left out. Any
        /// exception returns null rather than an empty list.
        /// </summary>
        public IEnumerable<SampleDoc> GetSampleDocs()
        {
            try
            {
                var sampleDocs = _penChartSampleDocDao.GetAll();
                var path = Path.Combine(Constants.Uris.FilesPath, Constants.PenChart.SampleDoc);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                var responseData = new List<SampleDoc>();
                foreach (var sampleDoc in sampleDocs)
                {
                    var decoded = CryptUtil.DecryptString(sampleDoc.ThumbnailPath);
                    var thumbnailFile = Path.Combine(Constants.Uris.FilesPath, decoded);
                    // The code starts as success, so a cached thumbnail passes the check below
                    // without a download.
                    var code = Constants.Numbers.UBRSSuccessCode;
                    if (!File.Exists(thumbnailFile))
                    {
                        code = UBRSUtil.GetFile(Constants.PenChart.UBRSServiceCode, decoded, thumbnailFile);
                    }

                    if (code == Constants.Numbers.UBRSSuccessCode)
                    {
                        responseData.Add(new SampleDoc
                        {
                            id = sampleDoc.Id,
                            name = sampleDoc.Name,
                            thumbnail = FileUtil.GetBase64String(thumbnailFile),
                        });
                    }
                }

                return responseData;
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
                return null;
            }
        }


        /// <summary>
        /// No exception handling. Select is deferred, so the type lookup and the two
        /// _userInfoDao.Get calls per row run only when the caller enumerates the result, and a
        /// failure surfaces there.
        /// </summary>
        public IEnumerable<PenChartSampleDoc> GetPenChartSampleDocs()
        {
            var penChartSampleDocs = _penChartSampleDocDao.GetAll();
            return penChartSampleDocs.Select(x => new PenChartSampleDoc
            {
                Id = x.Id,
                Name = x.Name,
                Version = x.Version,
                FilePath = x.FilePath,
                PageCount = x.PageCount,
                CreatedUser = _userInfoDao.Get(x.UserId),
                CreatedAt = x.CreatedAt,
                UpdatedAt = x.UpdatedAt,
                ModifiedUser = _userInfoDao.Get(x.ModifiedUserId),
                IsDeleted = x.IsDeleted,
                Type = TypeValue.DocumentNameType[x.Type],
                ThumbnailPath = x.ThumbnailPath
            });
        }

        /// <summary>
        /// Null or empty text gives an empty list, and malformed JSON is logged and also gives an
        /// empty list. Entries are returned in ascending Version order.
        /// </summary>
        private static List<FileHistory> GetOrderedFileHistory(string fileHistory)
        {
            try
            {
                var history = string.IsNullOrEmpty(fileHistory)
                    ? new List<FileHistory>()
                    : JsonConvert.DeserializeObject<List<FileHistory>>(fileHistory);

                return history.OrderBy(x => x.Version).ToList();
            }
            catch (JsonException e)
            {
                LogService.Instance.Error(e);
                return new List<FileHistory>();
            }
        }

        /// <summary>
        /// Null or empty text, or malformed JSON (logged), yields a default PenChartFileInfo
        /// instead of null.
        /// </summary>
        private static PenChartFileInfo GetPenChartFileInfo(string fileInfo)
        {
            try
            {
                return string.IsNullOrEmpty(fileInfo)
                    ? new PenChartFileInfo()
                    : JsonConvert.DeserializeObject<PenChartFileInfo>(fileInfo);
            }
            catch (JsonException e)
            {
                LogService.Instance.Error(e);
                return new PenChartFileInfo();
            }
        }

        /// <summary>
        /// A null row maps to null. Type maps the stored name to its enum through DocumentNameType.
        /// Attachments is deserialized directly, without the fallback used for FileInfo and
        /// FileHistory.
        /// </summary>
        private static PenChartDocument GetBizModel(DbPenChartDocument penChartDocument)
        {
            if (penChartDocument == null)
            {
                return null;
            }

            return new PenChartDocument
            {
                Id = penChartDocument.Id,
                Type = TypeValue.DocumentNameType[penChartDocument.Type],
                PatientNumber = penChartDocument.PatientNumber,
                Version = penChartDocument.Version,
                Modifying = penChartDocument.Modifying,
                ModifyingUserID = penChartDocument.ModifyingUserID,
                Deleted = penChartDocument.Deleted,
                FileInfo = GetPenChartFileInfo(penChartDocument.FileInfo),
                Thumbnail = penChartDocument.Thumbnail,
                PdfName = penChartDocument.PdfName,
                CreatedAt = penChartDocument.CreatedAt,
                UpdatedAt = penChartDocument.UpdatedAt,
                SampleDocID = penChartDocument.SampleDocID,
                LastModifiedUserID = penChartDocument.LastModifiedUserID,
                CreatedUserID = penChartDocument.CreatedUserID,
                PdfLocation = penChartDocument.PdfLocation,
                Attachments = JsonConvert.DeserializeObject<List<string>>(penChartDocument.Attachments),
                OrderedFileHistory = GetOrderedFileHistory(penChartDocument.FileHistory)
            };
        }

        /// <summary>
        /// Inverse of GetBizModel. Each JSON column is serialized and then each backslash is
        /// doubled for non-PostgreSQL databases; the PostgreSQL branch replaces a backslash with
        /// itself and changes nothing. Example: the path C:\a is serialized as C:\\a, which is
        /// stored with four backslashes outside PostgreSQL and with two on PostgreSQL.
        /// </summary>
        private static DbPenChartDocument GetDataModel(PenChartDocument penChartDocument)
        {
            if (penChartDocument == null)
            {
                return null;
            }

            return new DbPenChartDocument
            {
                Id = penChartDocument.Id,
                Type = TypeValue.DocumentTypeName[penChartDocument.Type],
                PatientNumber = penChartDocument.PatientNumber,
                Version = penChartDocument.Version,
                Modifying = penChartDocument.Modifying,
                ModifyingUserID = penChartDocument.ModifyingUserID,
                Deleted = penChartDocument.Deleted,
                FileInfo = JsonConvert.SerializeObject(penChartDocument.FileInfo).Replace("\\", ConnectionStringFactory.UsingPostgreSql ? "\\" : "\\\\"),
                Thumbnail = penChartDocument.Thumbnail,
                PdfName = penChartDocument.PdfName,
                CreatedAt = penChartDocument.CreatedAt,
                UpdatedAt = penChartDocument.UpdatedAt,
                SampleDocID = penChartDocument.SampleDocID,
                LastModifiedUserID = penChartDocument.LastModifiedUserID,
                CreatedUserID = penChartDocument.CreatedUserID,
                PdfLocation = penChartDocument.PdfLocation,
                Attachments = JsonConvert.SerializeObject(penChartDocument.Attachments).Replace("\\", ConnectionStringFactory.UsingPostgreSql ? "\\" : "\\\\"),
                FileHistory = JsonConvert.SerializeObject(penChartDocument.OrderedFileHistory).Replace("\\", ConnectionStringFactory.UsingPostgreSql ? "\\" : "\\\\")
            };
        }

        public IEnumerable<PenChartDocument> GetPenChartDocuments(string patientNumber)
        {
            // Deferred: each row is converted only when the sequence is enumerated.
            return _penChartDocumentDao.GetAllPatientPenChartDocument(patientNumber).Select(GetBizModel);
        }

        public PenChartDocument GetPenChartDocument(int documentId)
        {
            return GetBizModel(_penChartDocumentDao.GetDocument(documentId));
        }

        public int UpdatePenChartDocument(PenChartDocument penChartDocument)
        {
            return _penChartDocumentDao.Update(GetDataModel(penChartDocument));
        }
        public int UpdateModifyingMode(int documentId, bool isModifying)
        {
            return _penChartDocumentDao.UpdateModifyingMode(documentId, isModifying);
        }
        public int UpdateDocumentName(int documentId, string documentName)
        {
            return _penChartDocumentDao.UpdateDocumentName(documentId, documentName);
        }

        /// <summary>
        /// Sets only type, patient number, thumbnail, names, FileInfo, sample doc id and PDF
        /// location. Id, version, timestamps, Attachments and FileHistory keep their defaults here.
        /// FileInfo gets the same backslash handling as in GetDataModel.
        /// </summary>
        public int InsertPenChartDocument(PenChartDocument penChartDocument)
        {
            var dbPenChartDocument = new DbPenChartDocument
            {
                Type = TypeValue.DocumentTypeName[penChartDocument.Type],
                PatientNumber = penChartDocument.PatientNumber,
                Thumbnail = penChartDocument.Thumbnail,
                PdfName = penChartDocument.PdfName,
                FileInfo = JsonConvert.SerializeObject(penChartDocument.FileInfo).Replace("\\", ConnectionStringFactory.UsingPostgreSql ? "\\" : "\\\\"),
                SampleDocID = penChartDocument.SampleDocID,
                PdfLocation = penChartDocument.PdfLocation
            };
            return _penChartDocumentDao.Insert(dbPenChartDocument);
        }

        public IEnumerable<UserMacro> GetSymptomCodes()
        {
            // Keeps the codes owned by the Finale option key or by the logged-in user, and returns
            // them as an already materialized list.
            return _symptomCodeDao.GetAll().Where(x => x.UserId == Constants.FOptionKeys.Finale || x.UserId == Meta.LoginUserId)
                .Select(x => new UserMacro { 사용자코드 = x.UCode, plain_text = x.Symptom }).ToList();
        }

        public int DeleteDocument(int documentId)
        {
            return _penChartDocumentDao.Delete(documentId);
        }

        public IEnumerable<StickerCategory> GetCategories(QueryOptions filter)
        {
            return _penChartStickerCategoryDao.GetAll(filter);
        }

        /// <summary>
        /// Puts defaults (isDefault true) ahead of the filtered stickers (false), sorts by UsedAt
        /// descending and returns at most four. OrderByDescending is stable, so on equal dates
        /// defaults stay first. Example: two defaults with no UsedAt and five dated stickers give
        /// the four most recent dated stickers.
        /// </summary>
        public IEnumerable<StickerImageWithDefault> GetCategoryImagesLatest(QueryOptions filter)
        {
            var stickers = _penChartStickerDao.GetAll(filter)
                .Select(s => new StickerImageWithDefault(s) { isDefault = false })
                .ToList();

            var defaults = _penChartStickerDao.GetAllDefault()
                .Select(d => new StickerImageWithDefault(d) { isDefault = true })
                .ToList();
            defaults.AddRange(stickers);

            return defaults.OrderByDescending(x =>
                {
                    // If parsing fails, including null text, dateTime stays DateTime.MinValue, so
                    // such entries sort last.
                    DateTime.TryParse(x.UsedAt, out var dateTime);
                    return dateTime; 
                })
                .Take(4);
        }

        public int PostCategory(StickerCategory category)
        {
            return _penChartStickerCategoryDao.Insert(category);
        }

        public StickerCategory GetCategory(int id)
        {
            return _penChartStickerCategoryDao.GetById(id);
        }

        public IEnumerable<StickerImage> GetStickersByCategoryId(QueryOptions filter)
        {
            return _penChartStickerDao.GetAll(filter);
        }

        public int UpdateCategory(StickerCategory category)
        {
            return _penChartStickerCategoryDao.Update(category);
        }

        public int DeleteCategory(StickerCategory category)
        {
            return _penChartStickerCategoryDao.Delete(category);
        }

        public int PostSticker(StickerImage sticker)
        {
            return _penChartStickerDao.Insert(sticker);
        }

        public void DeleteCategoryImage(StickerImage sticker)
        {
            _penChartStickerDao.Delete(sticker);
        }

        public int UpdatePenChartStickerUsedAt(StickerImage sticker, bool isDefault)
        {
            // UsedAt is stored as plain text taken from local time, which BaseDao quotes. It has to
            // stay parseable by the DateTime.TryParse in GetCategoryImagesLatest.
            sticker.UsedAt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            // The sticker is changed in place before this call, so the caller's object holds the
            // new timestamp even if the update fails.
            return _penChartStickerDao.UpdateUsedAt(sticker, isDefault);
        }
    }
}
