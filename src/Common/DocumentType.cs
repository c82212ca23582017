/*
 * Two document kinds; Chart is zero, so it is the default.
 */
namespace MPenChartEditor.Common
{
    public enum DocumentType
    {
        Chart,
        Consent
    }
}
