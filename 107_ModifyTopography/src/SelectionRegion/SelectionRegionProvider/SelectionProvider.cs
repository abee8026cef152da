using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace VelveRa.SelectionRegionProviderNS
{
    /// <summary>
    /// Draws a selection region by picking its corner points one after another in the active view.
    /// Picking ends when the user confirms (ExitSelectionRegion set, SelectionConfirmedByUser
    /// true) or cancels (Esc); the points picked so far are returned either way.
    /// </summary>
    public static class SelectionProvider
    {
        public static bool ExitSelectionRegion;
        public static bool SelectionConfirmedByUser;

        public static IList<XYZ> StartDrawRegion(UIApplication uiapp)
        {
            var points = new List<XYZ>();
            var selection = uiapp.ActiveUIDocument.Selection;
            while (!ExitSelectionRegion)
            {
                try
                {
                    points.Add(selection.PickPoint());
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    break;
                }
            }
            return points;
        }
    }
}
