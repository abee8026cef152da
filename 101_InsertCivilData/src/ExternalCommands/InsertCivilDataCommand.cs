/*
 * Revit external command with manual transactions: it builds a clCheck from the application and
 * assembly path, then calls InsertCivilData on the container's facade and shows any exception's
 * message and stack trace in a dialog.
 */
using System;
using System.Reflection;
using CheckMulti;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.IoC;
using InsertCivilData.Services;

namespace InsertCivilData.ExternalCommands;

[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
public class InsertCivilDataCommand : IExternalCommand
{
	public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
	{
		new clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location);

		try
		{
			IoCContainer.ApplicationFacade.InsertCivilData(commandData.Application);
		}
		catch (Exception ex)
		{
			new TaskDialog(f.S.A.ie(1106704826)) { MainInstruction = ex.Message, MainContent = ex.StackTrace }.Show();
		}
		// Succeeded is returned even after an exception was caught and shown.
		return Result.Succeeded;
	}
}
