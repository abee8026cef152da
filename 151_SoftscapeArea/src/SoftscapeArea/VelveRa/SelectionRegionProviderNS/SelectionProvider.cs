/*
 * Starts and stops interactive region drawing through the shared SelectionService instance. The
 * points it receives are each multiplied by 0.3048 before they are returned.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;

namespace SoftscapeArea.VelveRa.SelectionRegionProviderNS
{
    public class SelectionProvider
    {
        /// <summary>
        /// These public static flags are shared by every caller in the process.
        /// </summary>
        public static bool ExitSelectionRegion = false;
        public static bool SelectionConfirmedByUser = false;

        public static IList<XYZ> StartDrawRegion(UIApplication uiapp, List<ElementId> _previewMainBoundaryCurveShapeIds, bool maxElevationNeeded, List<XYZ>? initialPoints = null!)
        {
            // The whole point sequence is copied into a list before the conversion.
            List<XYZ> pts = SelectionService.GetInstance().RaiseStartListenUIThread(uiapp, _previewMainBoundaryCurveShapeIds, maxElevationNeeded, initialPoints).ToList();

            // Example: a point at (10, 0, 0) becomes (3.048, 0, 0).
            return pts.Select(p => p.Multiply(0.3048)).ToList(); // feet2meter.
        }

        public static void Stop()
        {
            SelectionService.GetInstance().RaiseStopListeningUIThread();
        }
    }
}
