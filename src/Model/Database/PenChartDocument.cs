/*
 * Row shape of a pen-chart document with every structured column kept as a string. The business
 * PenChartDocument of the same name holds Type as a DocumentType, FileInfo as a PenChartFileInfo,
 * Attachments as a string list and FileHistory as an ordered FileHistory list.
 */
using System;

namespace MPenChartEditor.Model.Database
{
    /// <summary>
    /// A row of PenChartDocument; Type is CHART_FORM or CONSENT_FORM, FileInfo, Attachments and
    /// FileHistory hold JSON.
    /// </summary>
    public class PenChartDocument
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public string PatientNumber { get; set; }
        public int Version { get; set; }
        public bool Modifying { get; set; }
        public string ModifyingUserID { get; set; }
        public bool Deleted { get; set; }
        public string FileInfo { get; set; }
        public string Thumbnail { get; set; }
        public string PdfName { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
        public int SampleDocID { get; set; }
        public string LastModifiedUserID { get; set; }
        public string CreatedUserID { get; set; }
        public string PdfLocation { get; set; }
        public string Attachments { get; set; }
        public string FileHistory { get; set; }
    }
}
