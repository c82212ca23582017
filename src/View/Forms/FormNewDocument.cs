/*
 * Lets the user pick a sample form and creates the patient's new document from it. On load, the
 * sample list is fetched and filtered on a worker thread and then shown. The create button hands
 * the choice to PenChartWorkflow and, on success, refreshes the main form's list, shows a success
 * alert and closes.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using MPenChartEditor.Business.Workflow;
using MPenChartEditor.Common;
using MPenChartEditor.Model.Business;

namespace MPenChartEditor.View.Forms
{
    /// <summary>
    /// Lists the sample forms of the type the list filter names and creates the patient's new
    /// document from the one chosen.
    /// </summary>
    public class FormNewDocument : Form
    {
        private readonly FilterType _filterType;
        private readonly MainForm _mainForm;
        private readonly PenChartWorkflow _penChartWorkflow;
        private readonly ListBox _lstSampleDoc = new ListBox
        {
            Name = "lstSampleDoc",
            Dock = DockStyle.Fill,
            DisplayMember = nameof(PenChartSampleDoc.Name)
        };
        private readonly Label _lblLoading = new Label
        {
            Name = "lblLoading",
            Dock = DockStyle.Fill,
            Text = Constants.Messages.LoadingSampleDoc,
            TextAlign = ContentAlignment.MiddleCenter
        };
        private readonly Button _btnCreate = new Button
        {
            Name = "btnCreate",
            Dock = DockStyle.Bottom,
            Height = 40,
            Text = Constants.Literals.CreateDocument
        };

        public FormNewDocument(FilterType filterType, MainForm mainForm, PenChartWorkflow penChartWorkflow)
        {
            _filterType = filterType;
            _mainForm = mainForm;
            _penChartWorkflow = penChartWorkflow;

            Name = nameof(FormNewDocument);
            Text = Constants.Literals.NewDocument;
            Size = new Size(360, 480);
            StartPosition = FormStartPosition.CenterParent;
            // Added first, the loading label lies on top of the list that shares its fill area and
            // hides it until the load finishes; the button takes the bottom strip.
            Controls.AddRange(new Control[] { _lblLoading, _lstSampleDoc, _btnCreate });

            Load += FormNewDocument_Load;
            _btnCreate.Click += BtnCreate_Click;
        }

        private async void FormNewDocument_Load(object sender, EventArgs e)
        {
            // The query runs off the UI thread, and await resumes on the UI thread, so the list
            // can be filled directly.
            var sampleDocs = await Task.Run(() => _penChartWorkflow.GetAllPenChartSampleDocs().Where(IsOfFilterType).ToArray());

            _lstSampleDoc.Items.AddRange(sampleDocs);
            _lblLoading.Visible = false;
        }

        /// <summary>
        /// ShowChart keeps Chart samples, ShowConsent keeps Consent samples, and any other filter
        /// keeps them all.
        /// </summary>
        private bool IsOfFilterType(PenChartSampleDoc sampleDoc)
        {
            switch (_filterType)
            {
                case FilterType.ShowChart:
                    return sampleDoc.Type == DocumentType.Chart;
                case FilterType.ShowConsent:
                    return sampleDoc.Type == DocumentType.Consent;
                default:
                    return true;
            }
        }

        private void BtnCreate_Click(object sender, EventArgs e)
        {
            // Clicking before the load finishes finds an empty list, so it also lands here.
            if (!(_lstSampleDoc.SelectedItem is PenChartSampleDoc sampleDoc))
            {
                MessageBox.Show(Constants.Messages.NoSelectedSampleDoc);
                return;
            }

            if (!_penChartWorkflow.CreateDocumentFile(sampleDoc))
            {
                // On failure, the form stays open and the main list is not refreshed.
                return;
            }

            _mainForm.RefreshDocumentList();
            FormAlert.Instance.ShowAlert(Constants.Messages.SaveCompleted, AlertType.Success);
            Close();
        }
    }
}
