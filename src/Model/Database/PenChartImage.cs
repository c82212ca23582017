/*
 * Row shape of a patient image. Unlike the business PenChartImage, UsedAt and CreatedAt are
 * DateTime values rather than split display strings.
 */
using System;

namespace MPenChartEditor.Model.Database
{
    public class PenChartImage
    {
        public int Id { get; set; }
        public string PatientNumber { get; set; }
        public string ImageHashPath { get; set; }
        public string ImageUBRSPath { get; set; }
        public string ThumbnailHashPath { get; set; }
        public string ThumbnailUBRSPath { get; set; }
        public DateTime UsedAt { get; set; }
        public DateTime CreatedAt { get; set; }
        public string CreatedUserID { get; set; }
    }
}
