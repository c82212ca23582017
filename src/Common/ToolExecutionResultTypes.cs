/*
 * Enumerates tool execution results, with None as the default zero value.
 */
namespace MPenChartEditor.Common
{
    public enum ToolExecutionResultTypes
    {
        None,
        Success,
        DidNotChangeSchema,
        DidNotFillTable,
        FailChangeSchema,
        FailFillTable
    }
}
