using System.Windows.Forms;

namespace WalEditorAdvanced.Forms
{
    /// <summary>
    /// The progress window shown while the walls' casts are rebuilt; the rebuild closes it.
    /// </summary>
    public class frmProgress : Form
    {
        public frmProgress()
        {
            Text = "Wall Tracker";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            Width = 300;
            Height = 80;
            Controls.Add(new ProgressBar { Dock = DockStyle.Fill, Style = ProgressBarStyle.Marquee });
        }
    }
}
