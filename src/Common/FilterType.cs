/*
 * Four list filters; ShowAll is zero and therefore the default value.
 */
namespace MPenChartEditor.Common
{
    public enum FilterType
    {
        ShowAll,
        ShowChart,
        ShowConsent,
        ShowImage
    }
}
