using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using MPenChartEditor.Business;
using MPenChartEditor.Business.Workflow;
using MPenChartEditor.Common;
using MPenChartEditor.Database.Factory;
using MPenChartEditor.Model.Business;
using MPenChartEditor.View.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPenChartEditor.Tests
{
    [CollectionDefinition(Name)]
    public class StandInCollection : ICollectionFixture<StandInFixture>
    {
        public const string Name = "stand-ins";
    }

    /// <summary>
    /// Once a run, on the database that stubs/setup.sh made: drops what the program's schema tool
    /// made and recorded, runs the tool on that fresh database, offers the sample forms again and
    /// starts the program's session for doctor1 and patient P0001.
    /// </summary>
    public class StandInFixture
    {
        public const string UserId = "doctor1";
        public const string PatientNumber = "P0001";
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));

        public ToolExecutionResultTypes FirstToolResult { get; }

        public StandInFixture()
        {
            QueryFactory.Execute("DROP TABLE IF EXISTS PenChartDocument, PenChartImage, PenChartSampleDoc, PenChartStickerCategory, PenChartSticker, PenChartDefaultSticker");
            QueryFactory.Execute("DELETE FROM ModuleSetting");
            FirstToolResult = new ModuleSettingWorkflow().ExecuteTool();

            using (var setup = Process.Start(new ProcessStartInfo("bash", $"\"{Path.Combine(Root, "stubs", "setup.sh")}\" --keep-database") { UseShellExecute = false }))
            {
                setup.WaitForExit();
                Assert.Equal(0, setup.ExitCode);
            }

            Meta.Initialize(UserId, PatientNumber);
        }
    }

    public static class Ui
    {
        public static MainForm OpenMainForm()
        {
            // What Application.Run gives the program's UI thread.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());

            var mainForm = new MainForm(new Argument { UserId = StandInFixture.UserId, PatientNumber = StandInFixture.PatientNumber });
            mainForm.Show();

            return mainForm;
        }

        public static CoreWebView2 Page(Form form, string name)
        {
            return ((WebView2)form.Controls.Find(name, true).Single()).CoreWebView2;
        }

        public static T Bridge<T>(Form form, string page)
        {
            return (T)Page(form, page).HostObjects[typeof(T).Name];
        }

        /// <summary>
        /// The values of the messages posted to the page under that key, oldest first.
        /// </summary>
        public static List<JToken> Messages(Form form, string page, string key)
        {
            return Page(form, page).PostedMessages.Select(JObject.Parse).Where(m => (string)m["key"] == key).Select(m => m["value"]).ToList();
        }

        public static string AlertText => FormAlert.Instance.Controls.Find("lblMessage", true).Single().Text;

        /// <summary>
        /// Keeps the UI thread's messages flowing, as the program's message loop does, until the
        /// condition holds.
        /// </summary>
        public static void WaitUntil(Func<bool> condition, int seconds = 30)
        {
            var stopwatch = Stopwatch.StartNew();

            while (!condition())
            {
                if (stopwatch.Elapsed.TotalSeconds > seconds)
                {
                    throw new TimeoutException();
                }

                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Answers the next modal dialogs the UI thread shows, one answer each, in turn.
        /// </summary>
        public static void AnswerDialogs(params Action<Form>[] answers)
        {
            var pending = new Queue<Action<Form>>(answers);
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            Form answered = null;

            timer.Tick += (sender, e) =>
            {
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f != answered);

                if (dialog != null)
                {
                    answered = dialog;
                    pending.Dequeue()(dialog);

                    if (pending.Count == 0)
                    {
                        timer.Dispose();
                    }
                }
            };
            timer.Start();
        }

        public static Action<Form> Answer(DialogResult result)
        {
            return dialog => dialog.DialogResult = result;
        }

        /// <summary>
        /// Types the files into Mono's file dialog and opens them.
        /// </summary>
        public static Action<Form> PickFiles(params string[] filePaths)
        {
            return dialog =>
            {
                dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = filePaths.Length == 1 ? filePaths[0] : string.Join(" ", filePaths.Select(p => $"\"{p}\""));
                dialog.Controls.OfType<Button>().Single(b => b.Text == "Open").PerformClick();
            };
        }
    }

    public static class TestFiles
    {
        public static string StorePath(string archPath)
        {
            var storePath = Environment.GetEnvironmentVariable("UBRS_STORE") ?? Path.Combine(Path.GetTempPath(), "ubrs-store");

            return Path.Combine(storePath, "127.0.0.1_5030", Constants.PenChart.UBRSServiceCode, archPath);
        }

        public static string LocalPath(string archPath)
        {
            return Path.Combine(Constants.Uris.FilesTmpPath, archPath);
        }

        /// <summary>
        /// A PDF of A4 pages, each filled with its colour.
        /// </summary>
        public static byte[] Pdf(params Color[] pageColors)
        {
            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                $"<< /Type /Pages /Kids [{string.Join(" ", pageColors.Select((c, i) => $"{3 + 2 * i} 0 R"))}] /Count {pageColors.Length} >>"
            };

            for (var i = 0; i < pageColors.Length; i++)
            {
                var c = pageColors[i];
                var content = $"{c.R / 255.0:0.###} {c.G / 255.0:0.###} {c.B / 255.0:0.###} rg 0 0 595 842 re f";
                objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents {4 + 2 * i} 0 R >>");
                objects.Add($"<< /Length {content.Length} >>\nstream\n{content}\nendstream");
            }

            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();

            for (var i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }

            var xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
            pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");

            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        /// <summary>
        /// A folder of the tests' own pictures: Mono's file dialog hangs over a folder that holds a
        /// named pipe, as the temp folder may.
        /// </summary>
        public static string PicturesPath { get; } = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mpenchart-tests")).FullName;

        public static string Png(int width, int height, Color color)
        {
            var path = Path.Combine(PicturesPath, $"test_{Guid.NewGuid():N}.png");

            using (var bitmap = new Bitmap(width, height))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(color);
                bitmap.Save(path, ImageFormat.Png);
            }

            return path;
        }

        /// <summary>
        /// A new document of the patient made from the sample form of that type, as the program
        /// makes it, renamed so that the test finds it alone.
        /// </summary>
        public static PenChartDocument NewDocument(DocumentType type, string name)
        {
            var workflow = new PenChartWorkflow();

            Assert.True(workflow.CreateDocumentFile(workflow.GetAllPenChartSampleDocs().First(s => s.Type == type)));

            var document = workflow.GetPenChartDocuments(StandInFixture.PatientNumber).OrderBy(d => d.Id).Last();

            return workflow.ModifyDocumentName(document.Id, name);
        }

        /// <summary>
        /// Runs the action while the table stands under another name, then puts the name back.
        /// </summary>
        public static void WithTableAway(string table, Action action)
        {
            QueryFactory.Execute($"ALTER TABLE {table} RENAME TO {table}Away");
            try
            {
                action();
            }
            finally
            {
                QueryFactory.Execute($"ALTER TABLE {table}Away RENAME TO {table}");
            }
        }
    }
}
