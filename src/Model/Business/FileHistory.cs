using System;

namespace MPenChartEditor.Model.Business
{
    /// <summary>
    /// A replaced version of a document: its files' store paths and who saved it when.
    /// </summary>
    public class FileHistory
    {
        public string DocumentFile { get; set; }
        public string ThumbnailFile { get; set; }
        public int Version { get; set; }
        public DateTime UpdatedAt { get; set; }
        public string UserId { get; set; }
        public string ModifiedItemName { get; set; }
    }
}
