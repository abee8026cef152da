using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;

namespace ArrangeFunctionAfter24
{
    /// <summary>
    /// What exists in the host from version 2024 on: toposolids.
    /// </summary>
    public static class After24
    {
        public static ElementFilter GetToposolidFilter() => new ElementClassFilter(typeof(Toposolid));

        /// <summary>
        /// Walls are arranged on terrain, floors and roofs; from 2024 toposolids are terrain too.
        /// </summary>
        public static bool IsElementAffectingWall(Element el) => el is Toposolid || el is TopographySurface || el is Floor || el is RoofBase;

        public static ISelectionFilter GetSelectionFilter() => new AffectingWallFilter();

        /// <summary>
        /// The edges of the top faces of the floors that hideIds does not name, within the plan box.
        /// </summary>
        public static List<Curve> GetFloorGeometry(Document doc, double minX, double minY, double maxX, double maxY, List<ElementId> hideIds) =>
            GetTopEdges(new FilteredElementCollector(doc).OfClass(typeof(Floor)).Cast<HostObject>(), minX, minY, maxX, maxY, hideIds);

        /// <summary>
        /// The edges of the top faces of the toposolids that hideIds does not name, within the plan box.
        /// </summary>
        public static List<Curve> GetTopoSolidGeometry(Document doc, double minX, double minY, double maxX, double maxY, List<ElementId> hideIds) =>
            GetTopEdges(new FilteredElementCollector(doc).WherePasses(GetToposolidFilter()).Cast<HostObject>(), minX, minY, maxX, maxY, hideIds);

        private static List<Curve> GetTopEdges(IEnumerable<HostObject> hosts, double minX, double minY, double maxX, double maxY, List<ElementId> hideIds)
        {
            var curves = new List<Curve>();
            foreach (HostObject host in hosts.Where(h => !hideIds.Contains(h.Id)))
                foreach (Reference faceRef in HostObjectUtils.GetTopFaces(host))
                    if (host.GetGeometryObjectFromReference(faceRef) is Face face)
                        foreach (EdgeArray loop in face.EdgeLoops)
                            foreach (Edge edge in loop)
                            {
                                Curve curve = edge.AsCurve();
                                XYZ p0 = curve.GetEndPoint(0), p1 = curve.GetEndPoint(1);
                                // An edge is left out only when both its ends lie beyond the same side of the box.
                                if (!(p0.X < minX && p1.X < minX || p0.X > maxX && p1.X > maxX || p0.Y < minY && p1.Y < minY || p0.Y > maxY && p1.Y > maxY))
                                    curves.Add(curve);
                            }
            return curves;
        }

        private sealed class AffectingWallFilter : ISelectionFilter
        {
            public bool AllowElement(Element elem) => IsElementAffectingWall(elem);

            public bool AllowReference(Reference reference, XYZ position) => true;
        }
    }
}
