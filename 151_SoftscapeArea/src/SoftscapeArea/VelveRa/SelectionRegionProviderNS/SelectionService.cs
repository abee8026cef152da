using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan;

namespace SoftscapeArea.VelveRa.SelectionRegionProviderNS
{
    /// <summary>
    /// Draws a region's points for SelectionProvider: each start builds one extraction of the tool's
    /// pick classes (the point picker on the sketch plane of each view, the point sink with its
    /// preview, Escape to end a pick) over one shared pick state; stop ends the running one.
    /// </summary>
    internal sealed class SelectionService
    {
        private static readonly SelectionService instance = new SelectionService();

        private PointCollectorBase extraction;

        public static SelectionService GetInstance()
        {
            return instance;
        }

        public IList<XYZ> RaiseStartListenUIThread(UIApplication uiapp, List<ElementId> shapeIds, bool maxElevationNeeded, List<XYZ> initialPoints)
        {
            PickState pickState = new PickState();
            CommandBase command = new EscapeKeySender();
            SketchPlaneCoordinator coordinator = new SketchPlaneCoordinator(pickState, command);
            SketchPointPicker picker = new SketchPointPicker(new SelectionFilter(), new PointSequenceRecorder(), pickState, coordinator);
            // 120's IniViewStateProvider is the view preparation the line styles hand on to (bk).
            extraction = new SketchPointExtraction(picker, new DirectShapeBuilder(), command, coordinator, pickState, new LineStyleApplier(new IniViewStateProvider()));
            return extraction.ExtractPoints(uiapp, shapeIds, maxElevationNeeded, initialPoints);
        }

        public void RaiseStopListeningUIThread()
        {
            extraction?.CompleteExtraction();
        }
    }
}
