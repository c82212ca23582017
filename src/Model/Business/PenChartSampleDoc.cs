/*
 * A sample form as the program uses it. Unlike the database row of the same name, its creator and
 * editor are UserInfo objects and its type is a DocumentType.
 */
using System;
using MPenChartEditor.Common;
using MPenChartEditor.Model.Database;

namespace MPenChartEditor.Model.Business
{
    public class PenChartSampleDoc
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Version { get; set; }
        public string FilePath { get; set; }
        public int PageCount { get; set; }
        public UserInfo CreatedUser { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
        public UserInfo ModifiedUser { get; set; }
        public bool IsDeleted { get; set; }
        public DocumentType Type { get; set; }
        public string ThumbnailPath { get; set; }
    }
}
