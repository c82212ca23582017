/*
 * Two window states; Restored is zero and therefore the default.
 */
namespace MPenChartEditor.Common
{
    public enum CustomWindowState
    {
        Restored,
        Maximized
    }
}
