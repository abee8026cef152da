using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace CurveDrawerNS.TestExternalCommandsNS
{
    /// <summary>
    /// Manual transaction mode: the command has to open its own transactions for any change to the
    /// model.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CoordinateTransformerTestExtCommand : IExternalCommand
    {
        public CoordinateTransformerTestExtCommand() 
        {
        }

        /// <summary>
        /// Tries the coordinate transformer of the drawer: a picked point goes to the screen and back
        /// to the model, and the three points are shown. A cancelled pick ends the command as
        /// cancelled.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var uiDocument = commandData.Application.ActiveUIDocument;
            var converter = ServiceLocator.Get<IPointConverter>();
            converter.ConvertPoint(uiDocument);
            XYZ picked;
            try
            {
                picked = uiDocument.Selection.PickPoint();
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return Result.Cancelled;
            }
            var screen = converter.ConvertPoint(picked);
            var back = screen.HasValue ? converter.ConvertPoint(screen.Value) : null;
            TaskDialog.Show(nameof(CoordinateTransformerTestExtCommand), $"{picked} -> {screen} -> {back}");
            return Result.Succeeded;
        }
    }
}
