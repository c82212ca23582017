/*
 * Enumerates alert kinds; Success is zero, so it is the default.
 */
namespace MPenChartEditor.Common
{
    public enum AlertType
    {
        Success,
        Warning,
        Error,
        Info
    }
}
