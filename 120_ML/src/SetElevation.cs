/*
 * External command that runs the interactive set-elevation loop. Manual transaction mode lets the
 * facade open its own groups and transactions. The command returns Succeeded however the loop
 * ended.
 */
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ML.Services;
using ML.IoC;
using CheckMulti;

namespace ML
{
	[Transaction(TransactionMode.Manual)]
	public class SetElevation : IExternalCommand
	{
		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			var application = commandData.Application;
			var uiDoc = application.ActiveUIDocument;
            //проверка многопользовательской модели
            new clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location);            
            IoCContainer.ApplicationFacade.SetElevations(uiDoc);
			return Result.Succeeded;
		}
	}
}
