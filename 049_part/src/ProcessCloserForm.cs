using System.Windows.Forms;

// Asks to close the program that is still running before the update goes on: OK goes on, Cancel stays.
public sealed class ProcessCloserForm : Form
{
	public ProcessCloserForm()
	{
		Button okButton = new Button { Text = DialogResult.OK.ToString(), DialogResult = DialogResult.OK, Dock = DockStyle.Left };
		Button cancelButton = new Button { Text = DialogResult.Cancel.ToString(), DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
		base.Controls.Add(okButton);
		base.Controls.Add(cancelButton);
		base.AcceptButton = okButton;
		base.CancelButton = cancelButton;
		base.ClientSize = new System.Drawing.Size(240, 24);
		base.FormBorderStyle = FormBorderStyle.FixedDialog;
		base.StartPosition = FormStartPosition.CenterParent;
	}
}
