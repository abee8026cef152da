using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;

namespace ArrangeFunctionBefore24
{
    /// <summary>
    /// What the host has before version 2024: no toposolids, terrain is topography surfaces.
    /// </summary>
    public static class Before24
    {
        /// <summary>
        /// Walls are arranged on terrain, floors and roofs.
        /// </summary>
        public static bool IsElementAffectingWall(Element el) => el is TopographySurface || el is Floor || el is RoofBase;

        public static ISelectionFilter GetSelectionFilter() => new AffectingWallFilter();

        private sealed class AffectingWallFilter : ISelectionFilter
        {
            public bool AllowElement(Element elem) => IsElementAffectingWall(elem);

            public bool AllowReference(Reference reference, XYZ position) => true;
        }
    }
}
