/*
 * Manages patient image records in the PenChartImage table, each holding hash and UBRS paths for
 * an image and its thumbnail. Unlike PenChartDocumentDao, Delete removes the row outright. UsedAt
 * is set only by UpdateUsedAt, never by Insert.
 */
using MPenChartEditor.Database.Factory;
using MPenChartEditor.Model.Database;
using MPenChartEditor.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MPenChartEditor.Database.DAO
{
    public class PenChartImageDao
    {
        /// <summary>
        /// The integer id goes into the SQL unquoted, and null is returned when no row matches.
        /// </summary>
        public PenChartImage Get(int imageId)
        {
            return QueryFactory.Get<PenChartImage>(
$@"
SELECT * FROM PenChartImage
WHERE ID = {imageId}
").FirstOrDefault();
        }

        /// <summary>
        /// Returns every image of the patient, unordered.
        /// </summary>
        public IEnumerable<PenChartImage> GetPenChartImages(string patientNumber)
        {
            return QueryFactory.Get<PenChartImage>(
$@"
SELECT * FROM PenChartImage
WHERE PatientNumber = {DatabaseUtil.QuotedString(patientNumber)}
");
        }

        public int Insert(PenChartImage penChartImage)
        {
            return QueryFactory.Execute($@"
INSERT INTO PenChartImage (
    PatientNumber,
    ImageHashPath,
    ImageUBRSPath,
    ThumbnailHashPath,
    ThumbnailUBRSPath,
    CreatedUserID
)
VALUES (
    {DatabaseUtil.QuotedString(penChartImage.PatientNumber)},
    {DatabaseUtil.QuotedString(penChartImage.ImageHashPath)},
    {DatabaseUtil.QuotedString(penChartImage.ImageUBRSPath)},
    {DatabaseUtil.QuotedString(penChartImage.ThumbnailHashPath)},
    {DatabaseUtil.QuotedString(penChartImage.ThumbnailUBRSPath)},
    {DatabaseUtil.QuotedString(penChartImage.CreatedUserID)}
);");
        }

        /// <summary>
        /// Stamps UsedAt with the local DateTime.Now.
        /// </summary>
        public int UpdateUsedAt(int id)
        {
            return QueryFactory.Execute($@"
UPDATE PenChartImage
SET
    UsedAt = {DatabaseUtil.QuotedString(DateTime.Now, true)}
WHERE
    ID = {id}
");
        }

        public void Delete(int imageId)
        {
            QueryFactory.Execute(
$@"
DELETE FROM
    PenChartImage
WHERE
    ID = {imageId}
");
        }
    }
}
