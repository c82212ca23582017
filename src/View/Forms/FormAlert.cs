/*
 * Shows a coloured, borderless, topmost notice near the bottom right of the primary screen, which
 * hides itself three seconds after the latest message. One form is kept and reused: the timer
 * hides it rather than closing it, and Instance makes a new one only when the old one has been
 * disposed.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MPenChartEditor.Common;

namespace MPenChartEditor.View.Forms
{
    /// <summary>
    /// A small topmost notice in the corner of the screen that hides itself after a few seconds; a
    /// second alert while one shows replaces it.
    /// </summary>
    public class FormAlert : Form
    {
        private static readonly Dictionary<AlertType, Color> AlertColors = new Dictionary<AlertType, Color>
        {
            { AlertType.Success, Color.SeaGreen },
            { AlertType.Warning, Color.DarkOrange },
            { AlertType.Error, Color.Firebrick },
            { AlertType.Info, Color.SteelBlue }
        };

        private static FormAlert _instance;

        private readonly Label _lblMessage = new Label
        {
            Name = "lblMessage",
            Dock = DockStyle.Fill,
            ForeColor = Color.White,
            TextAlign = ContentAlignment.MiddleCenter
        };
        private readonly Timer _timer = new Timer { Interval = 3000 };

        public static FormAlert Instance => _instance == null || _instance.IsDisposed ? _instance = new FormAlert() : _instance;

        private FormAlert()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(340, 100);
            Controls.Add(_lblMessage);

            _timer.Tick += (sender, e) =>
            {
                _timer.Stop();
                Hide();
            };
        }

        public void ShowAlert(string message, AlertType alertType)
        {
            var workingArea = Screen.PrimaryScreen.WorkingArea;

            _lblMessage.Text = message;
            // Only the four types in AlertColors have a colour; any other value throws
            // KeyNotFoundException.
            BackColor = AlertColors[alertType];
            // The form sits ten pixels in from the working area's corner, so a 1920×1040 area at
            // the origin puts this 340×100 form at (1570, 930).
            Location = new Point(workingArea.Right - Width - 10, workingArea.Bottom - Height - 10);

            // Stopping before starting restarts the countdown, so a replacing message also stays
            // for the full three seconds.
            _timer.Stop();
            Show();
            _timer.Start();
        }
    }
}
