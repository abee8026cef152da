/*
 * Restricts interactive Revit picking to floors and roofs, and also to toposolids, but toposolids
 * only when RevitVersionInfo.IsRevitYearAbove2023 returns true.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;


namespace MatchSlope.Common
{
    public class FloorRoofToposolidSelectionFilter : ISelectionFilter
    {
        public FloorRoofToposolidSelectionFilter()
        {
        }

        public bool AllowElement(Element elem)
        {
            return elem is Floor || elem is RoofBase || IsToposolid(elem);
        }

        private bool IsToposolid(Element elem)
        {
            // The && short-circuits, so the Toposolid type test in the separate method runs only
            // after the year check passes.
            return RevitVersionInfo.IsRevitYearAbove2023() && IsToposolidIgnoreLicense(elem);
        }

        private bool IsToposolidIgnoreLicense(Element elem)
        {
            return elem is Toposolid;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // Every reference is accepted; filtering rests on AllowElement alone.
            return true;
        }
    }
}
