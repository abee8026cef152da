/*
 * Test command in manual transaction mode that does no work and returns Succeeded to Revit.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FloorToToposolidConverter.TestCommands
{
    [Transaction(TransactionMode.Manual)]
    public class COpyParametersCommand : IExternalCommand
    {
        public COpyParametersCommand()
        {
        }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return Result.Succeeded;
        }
    }
}
