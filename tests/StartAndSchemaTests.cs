/*
 * Checks the program's start-up and its schema tool. One test launches the built executable under
 * Mono as a separate process, waits for its window to appear on the X server and then reads what
 * that run appended to the log. The other test checks the result of the fixture's first tool run
 * on the fresh database, then runs the tool again, including once with the settings table renamed
 * away. Both rely on the shared fixture having already built the schema.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MPenChartEditor.Business.Workflow;
using MPenChartEditor.Common;
using MPenChartEditor.Database.DAO;
using MPenChartEditor.Database.Factory;
using MPenChartEditor.Model.Business;
using Xunit;

namespace MPenChartEditor.Tests
{
    [Collection(StandInCollection.Name)]
    public class StartAndSchemaTests
    {
        /// <summary>
        /// xUnit passes in the collection's single fixture, whose FirstToolResult holds the result
        /// of the tool's first run.
        /// </summary>
        private readonly StandInFixture _fixture;

        public StartAndSchemaTests(StandInFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void Start_RunsTheBookkeepingAndTheSchemaTool_ThenOpensTheMainWindow()
        {
            // This run joins the X server before xwininfo and the program do: the server resets
            // when its last client leaves, and a client that joins during the reset is refused.
            Application.DoEvents();
            // Windows are counted first, because forms opened by other tests may already hold the
            // same name.
            var windowsBefore = MainWindowCount();
            var exe = Path.Combine(StandInFixture.Root, "bin", "Debug", "net48", "MPenChartEditor.exe");
            var log = Path.Combine(Path.GetDirectoryName(exe), "MPenChartEditor.log");
            // Only what this run appends after this offset is read back from the log.
            var logLength = File.Exists(log) ? new FileInfo(log).Length : 0;

            // The user and patient are passed as arguments, and stderr is redirected to explain an
            // early exit.
            using (var program = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {StandInFixture.UserId} {StandInFixture.PatientNumber}") { UseShellExecute = false, RedirectStandardError = true }))
            {
                try
                {
                    // The wait ends either on a new window or on the program exiting, with up to
                    // 90 seconds for start-up.
                    Ui.WaitUntil(() => MainWindowCount() > windowsBefore || program.HasExited, 90);
                    if (program.HasExited)
                    {
                        // An exit before any window appears is a failure, reported with what the
                        // program wrote to stderr.
                        Assert.Fail(program.StandardError.ReadToEnd());
                    }
                }
                finally
                {
                    if (!program.HasExited)
                    {
                        // A program still running is killed, so it does not outlive the test.
                        program.Kill();
                    }
                }
            }

            // Mono writes its registry at exit only, so the run's log tells of the live-update
            // bookkeeping and the schema tool.
            var bytes = File.ReadAllBytes(log);
            var run = Encoding.UTF8.GetString(bytes, (int)logLength, bytes.Length - (int)logLength);
            Assert.Contains("[CheckExistUpdater]", run);
            // This names the schema file that the run found already recorded.
            Assert.Contains("Last Executed ChangeSchema Query File : 1-ChangeSchema-PG.sql", run);
        }

        private static int MainWindowCount()
        {
            using (var xwininfo = Process.Start(new ProcessStartInfo("xwininfo", "-root -tree") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Each quoted MPenChartEditor in the window tree counts as one window.
                return Regex.Matches(xwininfo.StandardOutput.ReadToEnd(), "\"MPenChartEditor\"").Count;
            }
        }

        [Fact]
        public void SchemaTool_OnAFreshDatabase_MakesTheTablesAndRecordsEachFile_ThenRunsNoneAgain_AndAddsNoStickerTwice()
        {
            Assert.Equal(ToolExecutionResultTypes.Success, _fixture.FirstToolResult);
            // The six PenChart tables are compared lowercased and sorted, whatever case the
            // database reports.
            Assert.Equal(
                new[] { "penchartdefaultsticker", "penchartdocument", "penchartimage", "penchartsampledoc", "penchartsticker", "penchartstickercategory" },
                new SysTableDao().GetSysTablesStartWith("PenChart").Select(t => t.TableName.ToLower()).OrderBy(n => n));

            // Each setting holds one value, taken in order: the schema file, then the fill file.
            var recorded = new ModuleSettingDao().GetModuleSettings("FINALE", "AlromexEmbedIOServer", "Executed Change Schema Query Version")
                .Concat(new ModuleSettingDao().GetModuleSettings("FINALE", "AlromexEmbedIOServer", "Fill Table Query Executed Version"))
                .Select(s => s.Value);
            Assert.Equal(new[] { "1-ChangeSchema-PG.sql", "1-FillTable-PG.sql" }, recorded);
            var defaultStickers = new PenChartStickerDao().GetAllDefault().Count();

            Assert.Equal(ToolExecutionResultTypes.Success, new ModuleSettingWorkflow().ExecuteTool());

            // A second run records nothing new, so the table keeps its two rows.
            Assert.Equal(2, QueryFactory.Get<int>("SELECT COUNT(*) FROM ModuleSetting").Single());
            // The fill file does not run again, so the default stickers are not added twice.
            Assert.Equal(defaultStickers, new PenChartStickerDao().GetAllDefault().Count());

            // Where SYSTABLE has no ModuleSetting, nothing is recorded and every file runs again.
            TestFiles.WithTableAway("ModuleSetting", () => Assert.Equal(ToolExecutionResultTypes.Success, new ModuleSettingWorkflow().ExecuteTool()));
            // Even when the fill runs again, the count of default stickers stays the same.
            Assert.Equal(defaultStickers, new PenChartStickerDao().GetAllDefault().Count());
        }
    }
}
