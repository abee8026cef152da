using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace ShapeByTopography
{
    /// <summary>
    /// The settings dialog of the command: it confirms the run (OK) or cancels it; the settings
    /// themselves are read from the registry by the command.
    /// </summary>
    public class frmFloorSettings : Form
    {
        public frmFloorSettings(Document doc)
        {
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 10, Top = 10 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 100, Top = 10 };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            Text = doc.Title;
        }
    }
}
