using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace UltimateTopographyEditTool.Tools
{
    internal static class DocumentExtensions
    {
        /// <summary>
        /// The lowest elevation of the document's terrain: the points of its topography surfaces and
        /// the bottoms of its toposolids; 0 when it holds none.
        /// </summary>
        public static double GetMinElevInTopography(this Document doc)
        {
            var surfaceElevations = new FilteredElementCollector(doc).OfClass(typeof(TopographySurface))
                .Cast<TopographySurface>().SelectMany(s => s.GetPoints()).Select(p => p.Z);
            var solidElevations = new FilteredElementCollector(doc).OfClass(typeof(Toposolid))
                .Select(s => s.get_BoundingBox(null)).Where(b => b != null).Select(b => b.Min.Z);
            var elevations = surfaceElevations.Concat(solidElevations).ToList();
            return elevations.Any() ? elevations.Min() : 0;
        }
    }
}
