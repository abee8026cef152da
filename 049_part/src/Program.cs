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
		Application.ThreadException += new ThreadExceptionEventHandler(Program.OnThreadException);
		Program.mainForm = new UpdateProgressForm();
		Application.Run(Program.mainForm);
	}

	private static void OnThreadException(object sender, ThreadExceptionEventArgs e)
	{
		Program.mainForm.errorDetails = e.Exception.ToString();
		Program.mainForm.errorDetailLink.Visible = true;
	}

	private static UpdateProgressForm mainForm;
}
