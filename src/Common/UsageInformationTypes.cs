/*
 * Usage record kinds; Execution carries the Description text LastExecutionDateTime.
 */
using System.ComponentModel;

namespace MPenChartEditor.Common
{
    public enum UsageInformationTypes
    {
        None,
        [Description("LastExecutionDateTime")] Execution
    }
}
