/*
 * Persists pen chart documents in the PenChartDocument table with soft deletion. Both reads skip
 * rows whose DELETED flag is set, and Delete only sets that flag, so deleted rows stay in the
 * table but are no longer returned. Insert and the narrow update methods record the current login
 * user from Meta.LoginUserId, while Update writes the caller's document fields as they are.
 * Boolean fields are stored as 1 or 0.
 */
using MPenChartEditor.Common;
using MPenChartEditor.Database.Factory;
using MPenChartEditor.Model.Database;
using MPenChartEditor.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MPenChartEditor.Database.DAO
{
    public class PenChartDocumentDao
    {
        public IEnumerable<PenChartDocument> GetAllPatientPenChartDocument(string patientNumber)
        {
            return QueryFactory.Get<PenChartDocument>(
$@"
SELECT *
FROM PenChartDocument
WHERE PatientNumber = {DatabaseUtil.QuotedString(patientNumber)}
AND DELETED = 0
;
");
        }

        /// <summary>
        /// Returns null for an unknown or deleted id.
        /// </summary>
        public PenChartDocument GetDocument(int documentId)
        {
            return QueryFactory.Get<PenChartDocument>(
$@"
SELECT *
FROM PenChartDocument
WHERE ID = {DatabaseUtil.QuotedString(documentId)}
AND DELETED = 0
;
").FirstOrDefault();
        }

        /// <summary>
        /// CreatedUserID and UpdatedAt come from the current login and DateTime.Now rather than
        /// from the document. Version, Modifying, Deleted and the other unlisted columns are not
        /// set here.
        /// </summary>
        public int Insert(PenChartDocument document)
        {
            return QueryFactory.Execute($@"
INSERT INTO PenChartDocument (
    CreatedUserID,
    Type,
    PatientNumber,
    SampleDocID, 
    PdfName,
    FileInfo,
    PdfLocation,
    Thumbnail,
    UpdatedAt
)
VALUES (
{DatabaseUtil.QuotedString(Meta.LoginUserId)},
{DatabaseUtil.QuotedString(document.Type)},
{DatabaseUtil.QuotedString(document.PatientNumber)},
{DatabaseUtil.QuotedString(document.SampleDocID)},
{DatabaseUtil.QuotedString(document.PdfName)},
{DatabaseUtil.QuotedString(document.FileInfo)},
{DatabaseUtil.QuotedString(document.PdfLocation)},
{DatabaseUtil.QuotedString(document.Thumbnail)},
{DatabaseUtil.QuotedString(DateTime.Now, true)}
);");
        }

        public int Update(PenChartDocument document)
        {
            // In test mode the whole document is logged as JSON before the write.
            if (Properties.Settings.Default.TestMode)
            {
                LogService.Instance.Info("[Update] "+JsonConvert.SerializeObject(document));
            }
            // Every listed column is overwritten with the document's values as they stand,
            // including UpdatedAt, which is not refreshed here.
            return QueryFactory.Execute($@"
UPDATE PenChartDocument
SET
    Version = {DatabaseUtil.QuotedString(document.Version)},
    Modifying = {DatabaseUtil.QuotedString(document.Modifying ? 1 : 0)},
    ModifyingUserID = {DatabaseUtil.QuotedString(document.ModifyingUserID)},
    Deleted = {DatabaseUtil.QuotedString(document.Deleted ? 1 : 0)},
    FileInfo = {DatabaseUtil.QuotedString(document.FileInfo)},
    Thumbnail = {DatabaseUtil.QuotedString(document.Thumbnail)},
    PdfName = {DatabaseUtil.QuotedString(document.PdfName)},
    UpdatedAt = {DatabaseUtil.QuotedString(document.UpdatedAt, true)},
    SampleDocID = {DatabaseUtil.QuotedString(document.SampleDocID)},
    LastModifiedUserID = {DatabaseUtil.QuotedString(document.LastModifiedUserID)},
    PdfLocation = {DatabaseUtil.QuotedString(document.PdfLocation)},
    Attachments = {DatabaseUtil.QuotedString(document.Attachments)},
    FileHistory = {DatabaseUtil.QuotedString(document.FileHistory)}
WHERE
    ID = {DatabaseUtil.QuotedString(document.Id)}
");
        }

        /// <summary>
        /// Turning editing on records the current user as ModifyingUserID, and turning it off
        /// writes null there.
        /// </summary>
        public int UpdateModifyingMode(int documentId, bool isModifying)
        {
            return QueryFactory.Execute(
$@"
UPDATE PenChartDocument
SET
    Modifying = {DatabaseUtil.QuotedString(isModifying ? 1 : 0)},
    ModifyingUserID = {DatabaseUtil.QuotedString(isModifying ? Meta.LoginUserId : null)}
WHERE
    ID = {DatabaseUtil.QuotedString(documentId)}
");
        }

        /// <summary>
        /// Renames the document and records the current user as the last modifier, leaving
        /// UpdatedAt unchanged.
        /// </summary>
        public int UpdateDocumentName(int documentId, string documentName)
        {
            return QueryFactory.Execute(
$@"
UPDATE PenChartDocument
SET
    PdfName = {DatabaseUtil.QuotedString(documentName)},
    LastModifiedUserID = {DatabaseUtil.QuotedString(Meta.LoginUserId)}
WHERE
    ID = {DatabaseUtil.QuotedString(documentId)}
");
        }

        /// <summary>
        /// Soft delete: the row stays in the table, but GetDocument and
        /// GetAllPatientPenChartDocument stop returning it.
        /// </summary>
        public int Delete(int id)
        {
            return QueryFactory.Execute(
$@"
UPDATE PenChartDocument
SET
    DELETED = 1
WHERE
    ID = {DatabaseUtil.QuotedString(id)}
");
        }
    }
}
