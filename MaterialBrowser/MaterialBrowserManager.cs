// The maker's material browser library (namespace MaterialBrowser.Commands), which no part holds: it opens the host's
// material browser for a tool whose window has closed, keeps the material chosen there and hands control back to the tool.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace MaterialBrowser.Commands
{
	public static class MaterialBrowserManager
	{
		/// <summary>
		/// The material chosen in the last browser session: the one made there (added to the document while the
		/// browser was open); null until a session ends, and when none was made.
		/// </summary>
		public static Material Material { get; private set; }

		/// <summary>
		/// Posts the host's Materials command; at the host's next idle moment (the browser has closed) the
		/// material made there is kept and the tool's event is raised, so that the tool starts again.
		/// </summary>
		public static void OpenMaterialBrowser(UIApplication uiApp, ExternalEvent externalEvent)
		{
			Material = null;
			Document doc = uiApp.ActiveUIDocument.Document;
			HashSet<ElementId> before = new HashSet<ElementId>(new FilteredElementCollector(doc).OfClass(typeof(Material)).ToElementIds());
			uiApp.PostCommand(RevitCommandId.LookupPostableCommandId(PostableCommand.Materials));

			EventHandler<IdlingEventArgs> onIdling = null;
			onIdling = (sender, e) =>
			{
				uiApp.Idling -= onIdling;
				Material = new FilteredElementCollector(doc).OfClass(typeof(Material)).Cast<Material>()
					.LastOrDefault(m => !before.Contains(m.Id));
				externalEvent.Raise();
			};
			uiApp.Idling += onIdling;
		}
	}
}
