/*
 * Row shape of a sample form that names the creator and last editor by user ID and the type by a
 * string. The business PenChartSampleDoc of the same name holds UserInfo objects and a
 * DocumentType instead.
 */
using System;

namespace MPenChartEditor.Model.Database
{
    /// <summary>
    /// A sample form; FilePath and ThumbnailPath are encrypted with CryptUtil.
    /// </summary>
    public class PenChartSampleDoc
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Version { get; set; }
        public string FilePath { get; set; }
        public int PageCount { get; set; }
        public string UserId { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
        public string ModifiedUserId { get; set; }
        public bool IsDeleted { get; set; }
        public string Type { get; set; }
        public string ThumbnailPath { get; set; }
    }
}
