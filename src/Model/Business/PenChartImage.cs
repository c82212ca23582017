/*
 * A patient image as displayed. The use and creation moments come as separate date and time
 * strings, and CreatedAt is also kept as a DateTime. The image and its thumbnail each have a hash
 * path and a UBRS path.
 */
using System;

namespace MPenChartEditor.Model.Business
{
    /// <summary>
    /// A patient image with its dates formatted for display.
    /// </summary>
    public class PenChartImage
    {
        public int Id { get; set; }
        public string PatientNumber { get; set; }
        public string ImageHashPath { get; set; }
        public string ImageUBRSPath { get; set; }
        public string ThumbnailHashPath { get; set; }
        public string ThumbnailUBRSPath { get; set; }
        public string UsedDate { get; set; }
        public string UsedTime { get; set; }
        public DateTime CreatedAt { get; set; }
        public string CreatedDate { get; set; }
        public string CreatedTime { get; set; }
        public string CreatedUserID { get; set; }
    }
}
