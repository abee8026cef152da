/*
 * Test Revit commands. DirectContextForCurveFormReference asks the user to pick an edge and turns
 * it into a curve. It then builds an OverlayFactory from that curve, waits for a point pick and
 * commits the factory. Each step stops quietly when it gets null.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;

namespace CurveDrawerNS.TestExternalCommandsNS
{
    [Transaction(TransactionMode.Manual)]
    public partial class CoordinateTransformerTestExtCommand : IExternalCommand
    {
    }

    [Transaction(TransactionMode.Manual)]
    public partial class DirectContextForCurveFormReference : IExternalCommand
    {
        private Document _doc;
        private UIDocument _uiDoc;
        private UIApplication _uiApp;
        private Autodesk.Revit.UI.Selection.Selection _sel;

        /// <summary>
        /// Any exception is shown in a TaskDialog with its message and stack trace. The command
        /// still returns Succeeded. The parameterless Init runs in finally, whether or not
        /// something failed.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                Init(commandData);

                MyExternalCommand();
            }
            catch (Exception e)
            {
                TaskDialog taskDialog = new TaskDialog("Catch Exception!");
                taskDialog.MainInstruction = e.Message;
                taskDialog.MainContent = e.StackTrace;
                taskDialog.Show();
            }
            finally
            {
                Init();
            }
            return Result.Succeeded;
        }

        private void MyExternalCommand()
        {
            var curve = PickCurveFromReference();

            if (curve is null)
                return;

            var curveFormReference = GetCurveFormReference(curve);

            if (curveFormReference is null)
                return;

            PromptForPickPoint();

            DocAdd(curveFormReference);
        }

        /// <summary>
        /// The picked point is not used; the pick only pauses the flow. Cancelling with Escape
        /// throws in Revit, and that exception is swallowed, so the commit still happens.
        /// </summary>
        private void PromptForPickPoint()
        {
            try
            {
                _sel.PickObject(ObjectType.PointOnElement);
            }
            catch (Exception)
            {
            }
        }
        private void DocAdd(OverlayFactory curveFormReference)
        {
            curveFormReference.Commit();
        }

        /// <summary>
        /// Cancelling the pick, hitting geometry that is not an Edge, or any other failure returns
        /// null, which ends the command without committing.
        /// </summary>
        private Curve PickCurveFromReference()
        {
            try
            {
                var reference = _sel.PickObject(ObjectType.Edge);

                var element = _doc.GetElement(reference);

                var geometryObject = element.GetGeometryObjectFromReference(reference);

                var curve = (geometryObject as Edge)?.AsCurve();

                return curve;
            }
            catch
            {
                return null;
            }
        }
    }
}
