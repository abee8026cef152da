using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Prj_ChooseGridAdv
{
	/// <summary>
	/// The advanced grid chooser's run: it takes the command's data, which stays the current run's for what the
	/// chooser does next.
	/// </summary>
	public class ClCGA
	{
		public static ClCGA Current;

		public ClCGA(ExternalCommandData revit, string message, ElementSet elements)
		{
			Revit = revit;
			Message = message;
			Elements = elements;
			Current = this;
		}

		public ElementSet Elements { get; }

		public string Message { get; }

		public ExternalCommandData Revit { get; }
	}
}
