/*
 * A handler that Revit runs when its external event is raised; it passes the application and the
 * active document to ExternalCommandHandler.RunCommand.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System;
using System.Runtime.CompilerServices;

namespace Environment
{
	public class ExternalEventMy : IExternalEventHandler
	{

		public void Execute(UIApplication uiapp)
		{

			Document doc = uiapp.ActiveUIDocument.Document;

			ExternalCommandHandler handler = new ExternalCommandHandler();
			handler.RunCommand(uiapp, doc);

		}
		public string GetName()
		{
			return StringDecoder.Decode(1483168401);
		}
	}
}
