using System.Windows.Forms;

namespace WalEditorAdvanced.Forms
{
    /// <summary>
    /// Shows the ids of the walls that a family instance's storage lists.
    /// </summary>
    public class frmWallsInFiStorageViewer : Form
    {
        public frmWallsInFiStorageViewer(string wallIds)
        {
            Text = "Wall Tracker";
            StartPosition = FormStartPosition.CenterScreen;
            Width = 400;
            Height = 300;
            WallIds = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Text = wallIds };
            Controls.Add(WallIds);
        }

        public TextBox WallIds { get; }
    }
}
