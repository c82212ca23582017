/*
 * Converts pen chart images between their database and business forms, and wraps PenChartImageDao
 * reads, inserts and deletes with those conversions. Reads map each database row to the business
 * model and add formatted date and time strings for the use and creation timestamps. Inserts map
 * the business model back, carrying only the ID, patient, path and creator fields, so the
 * timestamps are not passed from this side.
 */
using System.Collections.Generic;
using System.Linq;
using MPenChartEditor.Database.DAO;
using MPenChartEditor.Model.Business;

namespace MPenChartEditor.Business.Service
{
    public class PenChartImageService
    {
        private readonly PenChartImageDao _penChartImageDao = new PenChartImageDao();

        /// <summary>
        /// A null row maps to null rather than throwing, so a missing ID in GetPenChartImage comes
        /// back as null.
        /// </summary>
        private static PenChartImage GetBizModel(Model.Database.PenChartImage penChartImage)
        {
            if (penChartImage == null)
            {
                return null;
            }

            return new PenChartImage
            {
                Id = penChartImage.Id,
                PatientNumber = penChartImage.PatientNumber,
                ImageHashPath = penChartImage.ImageHashPath,
                ImageUBRSPath = penChartImage.ImageUBRSPath,
                ThumbnailHashPath = penChartImage.ThumbnailHashPath,
                ThumbnailUBRSPath = penChartImage.ThumbnailUBRSPath,
                UsedDate = penChartImage.UsedAt.ToString("yyyy-MM-dd (ddd)"),
                UsedTime = penChartImage.UsedAt.ToString("HH시 mm분 ss초"),
                CreatedAt = penChartImage.CreatedAt,
                CreatedDate = penChartImage.CreatedAt.ToString("yyyy-MM-dd (ddd)"),
                CreatedTime = penChartImage.CreatedAt.ToString("HH시 mm분 ss초"),
                CreatedUserID = penChartImage.CreatedUserID,
            };
        }

        /// <summary>
        /// Null in gives null out, which InsertImage then passes on to the DAO.
        /// </summary>
        public static Model.Database.PenChartImage GetDataModel(PenChartImage penChartImage)
        {
            if (penChartImage == null)
            {
                return null;
            }

            return new Model.Database.PenChartImage
            {
                Id = penChartImage.Id,
                PatientNumber = penChartImage.PatientNumber,
                ImageHashPath = penChartImage.ImageHashPath,
                ImageUBRSPath = penChartImage.ImageUBRSPath,
                ThumbnailHashPath = penChartImage.ThumbnailHashPath,
                ThumbnailUBRSPath = penChartImage.ThumbnailUBRSPath,
                CreatedUserID = penChartImage.CreatedUserID,
            };
        }

        public PenChartImage GetPenChartImage(int imageId)
        {
            return GetBizModel(_penChartImageDao.Get(imageId));
        }

        public IEnumerable<PenChartImage> GetPenChartImages(string patientNumber)
        {
            // Select is lazy, so each row is converted only when the caller enumerates the result.
            return _penChartImageDao.GetPenChartImages(patientNumber).Select(GetBizModel);
        }

        public int InsertImage(PenChartImage penChartImage)
        {
            // Returns the DAO's insert result unchanged; PenChartWorkflow counts any value of zero
            // or more as success.
            return _penChartImageDao.Insert(GetDataModel(penChartImage));
        }

        public void DeleteImage(int imageId)
        {
            _penChartImageDao.Delete(imageId);
        }
    }
}
