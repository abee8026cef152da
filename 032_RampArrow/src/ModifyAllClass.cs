/*
 * An external command that applies one fixed ArrowInfo to every arrow in the active document
 * through RampArrowCommand.ModifyAll, and always reports success.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RampArrow
{
    /// <summary>
    /// Modifies all new.Revit2020RampArrow elements with a given parameters
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ModifyAllClass : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // These values are fixed in code, so changing the applied settings means editing them
            // here.
            var newData = new ArrowInfo("Arrow", 1, 0.5,
                        true, false, false);

            var command = new RampArrowCommand();
            command.ModifyAll(commandData.Application.ActiveUIDocument.Document, newData);

            return Result.Succeeded;
        }
    }

}
