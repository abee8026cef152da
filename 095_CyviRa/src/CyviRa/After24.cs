/*
 * Helpers for Toposolid elements: a type test, a picking filter that accepts toposolids and some
 * other surface elements, and extraction of a toposolid's solid geometry through SolidGeometry.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace CyviRa {
    public static class After24 {
        public static bool IsTopoSolid(Element element) {
            return element is Toposolid;
        }

        public static ISelectionFilter GetSelectionFilter() {
            return new ToposolidSelectionFilter();
        }
        /// <summary>
        /// Only solids with positive volume are returned.
        /// </summary>
        public static List<GeometryObject> GetListToposolidGeometryObject(Toposolid toposolid) {
            return SolidGeometry.GetSolids(toposolid);
        }
    }
}
