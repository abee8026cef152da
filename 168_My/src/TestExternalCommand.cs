using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

/// <summary>
/// A new ExternalCommand object
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class TestExternalCommand : IExternalCommand
{
	/// <summary>
	/// Implement this method as an external command for Revit.
	/// </summary>
	/// <param name="commandData">An object that is passed to the external application 
	///     which contains data related to the command, 
	///     such as the application object and active view.</param>
	/// <param name="message">A message that can be set by the external application 
	///     which will be displayed if a failure or cancellation is returned by 
	///     the external command.</param>
	/// <param name="elements">A set of elements to which the external application 
	///     can add elements that are to be highlighted in case of failure or cancellation.</param>
	/// <returns>Return the status of the external command. 
	///     A result of Succeeded means that the API external method functioned as expected. 
	///     Cancelled can be used to signify that the user cancelled the external operation 
	///      at some point. Failure should be returned if the application is unable to proceed with
	///      the operation.</returns>
	public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
	{
		// Requires an open active document; with none, ActiveUIDocument is null and this line
		// throws.
		Document doc = commandData.Application.ActiveUIDocument.Document;
		Units u = commandData.Application.ActiveUIDocument.Document.GetUnits();

		// The value is in Revit's internal length units (feet) and is shown in the document's
		// display units and precision. The connector picks its implementation from the running
		// release, so the output differs only by document settings.
		var New = new clOldConnector(doc).Format(u, InternalUnitType.Length, 2222.1234679);

		// Only reads and shows a string, so no transaction is opened despite the manual
		// transaction mode.
		TaskDialog.Show("Тест клоолдконнектора", New);

		return Result.Succeeded;
	}
}
