/*
 * Pairs a PenChartDocument with a flag telling whether that document was changed.
 */
using MPenChartEditor.Model.Business;

namespace MPenChartEditor.Business
{
    public class SelectedDocument
    {
        public bool IsDocumentChanged { get; set; }
        public PenChartDocument PenChartDocument { get; set; }
    }
}
