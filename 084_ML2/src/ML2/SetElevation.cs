/*
 * External command that constructs clCheck with the application and this assembly's path, then
 * runs the facade's interactive set-elevation loop.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CheckMulti;
using ML.IoC;
using System.Reflection;

namespace ML2;

/// <summary>
/// Manual mode is needed because the facade opens its own transactions and transaction groups.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class SetElevation : IExternalCommand {
	public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {
		UIApplication uiapp = commandData.Application;
		UIDocument uidoc = uiapp.ActiveUIDocument;

		new clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location);
		// Returns only when the user ends the pick loop; the command then always reports success.
		IoCContainer.ApplicationFacade.SetElevations(uidoc);

		return Result.Succeeded;
	}
}
