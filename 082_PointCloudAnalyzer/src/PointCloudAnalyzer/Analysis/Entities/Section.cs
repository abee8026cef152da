using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PointCloudAnalyzer.Analysis.Entities
{
    /// <summary>
    /// One piece of the analysed region with the cloud points read inside it.
    /// </summary>
    public class Section
    {
        public Section(Solid solid, List<XYZ> points)
        {
            Points = points;

            // Points per square foot of the piece's plan extent; a piece without extent counts its
            // points as they are.
            var area = SolidFamilyBuilder.GetBoxFootprintArea(solid.GetBoundingBox());
            Density = area > 0 ? points.Count / area : points.Count;
        }

        public double Density { get; }

        public List<XYZ> Points { get; }
    }
}
