using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan;
using ML.NewPickObjectAndOptionsBar.Handlers;
using ML.NewPickObjectAndOptionsBar.MLSelection;
using ML.NewPickObjectAndOptionsBar.MultipleLinesSelection;

namespace ML.NewPickObjectAndOptionsBar.Main
{
    /// <summary>
    /// One pick of the set and check elevation tools: a contour chain (or a note) under the cursor, or,
    /// where the user clicks beside the contours, a cut line drawn from that point.
    /// </summary>
    public static class Modes
    {
        /// <summary>
        /// Returns the chain and the picked reference, or the drawn cut line; all three are empty or
        /// null when the pick was cancelled.
        /// </summary>
        public static (IEnumerable<ModelCurve> modelCurves, Line crossLine, Reference reference) PickOrCrossLinesForSetElevation(
            UIApplication uiApplication, bool isSetElevation)
        {
            var uidoc = uiApplication.ActiveUIDocument;
            ApplicationSettings.ResetAllSettings();
            ApplicationSettings.LineSelectionState = new LineSelectionState(uiApplication);

            var chainElementsCollector = new RevitChainElementsCollector();
            var hookOrganiser = new HookOrganiser();
            hookOrganiser.Init(uiApplication, chainElementsCollector);
            var (modelCurves, crossLine, reference) =
                new MLSelectionProvider(uidoc, chainElementsCollector, hookOrganiser).SelectModelCurvesChain(isSetElevation);

            // A click beside the contours starts a cut line there; its second point ends it.
            if (ApplicationSettings.NeedToDrawLine == NeedToDrawLine.DrawLine)
            {
                var borderPoints = SelectionProvider.StartDrawRegion(uiApplication, ApplicationSettings.PickedPointForDrawing);
                crossLine = borderPoints.Count < 2 ? null : Line.CreateBound(borderPoints[0], borderPoints[1]);
            }

            return (modelCurves, crossLine, reference);
        }
    }
}
