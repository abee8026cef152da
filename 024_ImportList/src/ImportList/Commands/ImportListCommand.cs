/*
 * Revit calls this for the import-list command. It checks the active document, then hands off to
 * ImportListStarter, whose Init builds the window and view models and whose Start runs the
 * controller.
 */
using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CheckMulti;

namespace ImportList.Commands
{
	[Transaction(TransactionMode.Manual)]
	public class ImportListCommand : IExternalCommand
	{
		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			new clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location);

			UIDocument uiDocument = commandData.Application.ActiveUIDocument;
			if (uiDocument == null || !uiDocument.IsValidObject)
			{
				return Result.Cancelled;
			}

			Document document = uiDocument.Document;
			// Family documents are refused along with missing or stale ones, so the starter only
			// ever gets a project document.
			if (document == null || !document.IsValidObject || document.IsFamilyDocument)
			{
				return Result.Cancelled;
			}

			ImportListStarter starter = new ImportListStarter(document, false);
			// Init returns false, after its own dialog, when the project has no levels.
			if (!starter.Init())
			{
				return Result.Cancelled;
			}

			starter.Start();
			return Result.Succeeded;
		}
	}
}
