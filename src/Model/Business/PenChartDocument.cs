using System;
using System.Collections.Generic;
using MPenChartEditor.Common;

namespace MPenChartEditor.Model.Business
{
    /// <summary>
    /// A pen-chart document as the program works with it; the JSON columns are parsed.
    /// </summary>
    public class PenChartDocument
    {
        public int Id { get; set; }
        public DocumentType Type { get; set; }
        public string PatientNumber { get; set; }
        public int Version { get; set; }
        public bool Modifying { get; set; }
        public string ModifyingUserID { get; set; }
        public bool Deleted { get; set; }
        public PenChartFileInfo FileInfo { get; set; }
        /// <summary>
        /// The thumbnail's store path, encrypted.
        /// </summary>
        public string Thumbnail { get; set; }
        public string PdfName { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
        public int SampleDocID { get; set; }
        public string LastModifiedUserID { get; set; }
        public string CreatedUserID { get; set; }
        /// <summary>
        /// The PDF's store path, encrypted.
        /// </summary>
        public string PdfLocation { get; set; }
        public List<string> Attachments { get; set; }
        public List<FileHistory> OrderedFileHistory { get; set; }
    }
}
