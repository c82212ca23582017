/*
 * Enumerates database providers; None, the zero value, is the default.
 */
namespace MPenChartEditor.Common
{
    public enum DbProviderTypes
    {
        None,
        Sybase,
        PostgreSql
    }
}
