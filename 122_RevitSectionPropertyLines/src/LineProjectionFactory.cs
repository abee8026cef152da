/*
 * Turns a curve into vertical segments on a section view. A horizontal line along the view's X
 * direction, at the height of the curve's first tessellated point, is intersected with the curve.
 * Each crossing becomes a segment spanning the given vertical range.
 */
using System.Collections.Generic;
using System.Linq;
using RevitSectionPropertyLines.Entities.Dimensions;
using RevitSectionPropertyLines.Entities.Lines;
using Autodesk.Revit.DB;

internal sealed class LineProjectionFactory : ISectionPropertyLineProjectionFactory
{
    public IEnumerable<Line> CreateProjection(View view, Curve curve, Range viewRange)
    {
        var firstPoint = curve.Tessellate().First()
            .Z;

        var origin = view.CropBox.Transform.Origin;
        var direction = view.CropBox.Transform.BasisX;
        var transform = Transform.CreateTranslation(XYZ.BasisZ * (firstPoint - origin.Z));

        var projectionLine = Line.CreateUnbound(transform.OfPoint(origin), direction);
        var points = IntersectionExtensions.ToIntersectionPoints(projectionLine, curve);
        var cropTransform = view.CropBox.Transform;

        // Ordering by distance from the crop box origin lets callers pair these lines by index
        // with existing lines sorted the same way.
        return points.Select(point =>
                Line.CreateBound(new XYZ(point.X, point.Y, viewRange.Start), new XYZ(point.X, point.Y, viewRange.End)))
            .OrderBy(l => l.GetEndPoint(0).DistanceTo(cropTransform.Origin));
    }
}
