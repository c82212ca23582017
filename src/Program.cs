/*
 * Starts the editor for the user and patient given on the command line. Before any window opens,
 * it checks for the updater, records a usage entry, runs the schema tool and loads the user and
 * patient into Meta. Any exception in those steps is logged and shown, and the program ends. The
 * main form opens only when a patient was found.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using MPenChartEditor.Business;
using MPenChartEditor.Business.Workflow;
using MPenChartEditor.Common;
using MPenChartEditor.Util;
using MPenChartEditor.View.Forms;

namespace MPenChartEditor
{
    internal static class Program
    {
        /// <summary>
        /// MPenChartEditor.exe &lt;userId&gt; &lt;patientNumber&gt; [hidePnlTitle]
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            // Both calls must come before the first window is created, because
            // SetCompatibleTextRenderingDefault throws after that point.
            Application.SetCompatibleTextRenderingDefault(false);

            // Missing arguments become null instead of throwing, so a start with no arguments
            // still reaches Meta.Initialize.
            var argument = new Argument
            {
                UserId = args.ElementAtOrDefault(0),
                PatientNumber = args.ElementAtOrDefault(1),
                HidePnlTitle = args.ElementAtOrDefault(2)
            };

            try
            {
                LiveUpdateUtil.CheckExistUpdater();
                LiveUpdateUtil.WriteUsageInformation(UsageInformationTypes.Execution);

                // Only the two schema-tool failures stop the start; every other result falls
                // through to loading Meta.
                switch (new ModuleSettingWorkflow().ExecuteTool())
                {
                    case ToolExecutionResultTypes.FailChangeSchema:
                        MessageBox.Show(Constants.Messages.FailChangeSchema);
                        return;
                    case ToolExecutionResultTypes.FailFillTable:
                        MessageBox.Show(Constants.Messages.FailFillTable);
                        return;
                }

                Meta.Initialize(argument.UserId, argument.PatientNumber);
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
                MessageBox.Show(e.Message);
                return;
            }

            if (Meta.Patient == null)
            {
                MessageBox.Show(Constants.Messages.NoPatientInfo);
                return;
            }

            Application.Run(new MainForm(argument));
        }
    }
}
