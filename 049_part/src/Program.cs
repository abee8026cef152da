using System;
using System.Threading;
using System.Windows.Forms;

internal static class Program
{
	[STAThread]
	private static void Main()
	{
		Application.EnableVisualStyles();
		Application.SetCompatibleTextRenderingDefault(false);
		// UI-thread exceptions go into the form's errorDetails and show the detail link. They do
		// not end the application.
		Application.ThreadException += new ThreadExceptionEventHandler(Program.OnThreadException);
		Program.mainForm = new UpdateProgressForm();
		if (!Program.mainForm.IsDisposed) // a download already complete installs and closes the form in its constructor
			Application.Run(Program.mainForm);
	}

	private static void OnThreadException(object sender, ThreadExceptionEventArgs e)
	{
		Program.mainForm.errorDetails = e.Exception.ToString();
		Program.mainForm.errorDetailLink.Visible = true;
	}

	private static UpdateProgressForm mainForm;
}
