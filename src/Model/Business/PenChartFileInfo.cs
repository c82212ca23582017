/*
 * Holds a document's file details: the last edited item, the file size and two PDF paths.
 */
namespace MPenChartEditor.Model.Business
{
    public class PenChartFileInfo
    {
        public string LastModifiedItemName { get; set; }
        public string FileSize { get; set; }
        public string PdfFullFilePathName { get; set; }
        public string PdfUBRSPathName { get; set; }
    }
}
