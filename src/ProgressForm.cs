/*
 * Fixed dialog with no control box, a translated caption and a progress bar running from 0 to 100;
 * Program keeps it open while the new version is copied.
 */
using System.Drawing;
using System.Windows.Forms;

namespace _3PStart
{
    // shown while the new version is copied from the server; CopyFile reports each file
    public class ProgressForm : Form
    {
        private Label labelWait;
        private ProgressBar progressBarCopyNew;

        public ProgressForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.labelWait = new Label();
            this.progressBarCopyNew = new ProgressBar();
            this.SuspendLayout();
            // labelWait
            this.labelWait.AutoSize = true;
            this.labelWait.Location = new Point(12, 12);
            this.labelWait.Text = Globals.FindTranslation(12);
            // progressBarCopyNew
            this.progressBarCopyNew.Location = new Point(12, 40);
            this.progressBarCopyNew.Size = new Size(360, 23);
            this.progressBarCopyNew.Minimum = 0;
            this.progressBarCopyNew.Maximum = 100;
            // ProgressForm
            this.ClientSize = new Size(384, 80);
            this.Controls.Add(this.labelWait);
            this.Controls.Add(this.progressBarCopyNew);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ControlBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = Globals.FindTranslation(11);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        // the copy runs on the UI thread, so the form is repainted here
        public void UpdateProgressCopyNew(int percent)
        {
            // ProgressBar throws when the value falls outside Minimum..Maximum, so callers must
            // pass 0..100.
            this.progressBarCopyNew.Value = percent;
            Application.DoEvents();
        }
    }
}
