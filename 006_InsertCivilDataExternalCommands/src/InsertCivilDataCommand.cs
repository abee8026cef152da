/*
 * Revit external command that runs the civil-data insertion through the application facade from
 * the IoC container and reports any exception in a task dialog.
 */
using System;
using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CheckMulti;
using InsertCivilData.IoC;

namespace InsertCivilData.ExternalCommands
{
	/// <summary>
	/// Manual mode means Revit opens no transaction for this command, so the facade must open its
	/// own to change the model.
	/// </summary>
	[Transaction(TransactionMode.Manual)]
	public class InsertCivilDataCommand : IExternalCommand
	{
		#region Implementation of IExternalCommand
		/// <summary>
		/// Реализация интерфейса IExternalCommand для запуска из Ревита 
		/// процедуры вставки данных в файл Ревита
		/// </summary>
		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			// This is built outside the try, so an exception here is not caught by the dialog
			// handler.
			clCheck mycheck = new clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location);
			try
			{
				IoCContainer.ApplicationFacade.InsertCivilData(commandData.Application);
			}
			catch (Exception ex)
			{
				TaskDialog td = new TaskDialog("InsertCivilData");
				td.MainInstruction = ex.Message;
				td.MainContent = ex.StackTrace;
				td.Show();
			}

			// Succeeded is returned on both paths, so errors reach the user only through the
			// dialog above.
			return Result.Succeeded;
		}
		#endregion
	}
}
