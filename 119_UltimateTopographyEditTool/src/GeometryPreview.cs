/*
 * Shows one geometry object in a view through a DirectShape whose id is kept in __shapeId. Apply
 * unhides that shape when the id still resolves to a valid element, and otherwise calls
 * CreateShape. SplitGeometry turns a polyline into bound lines and a closed curve into two Hermite
 * splines, and leaves anything else whole. FilterValidGeometry keeps only the pieces that the
 * given DirectShape accepts.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class GeometryPreview
{
    private readonly Document __document;
    private readonly GeometryObject __geometry;
    private readonly View __view;
    private ElementId __shapeId = ElementId.InvalidElementId;

    public GeometryPreview(Document document, GeometryObject geometry, View view)
    {
        __document = document;
        __geometry = geometry;
        __view = view;
    }

    public GeometryObject GetGeometry()
    {
        return __geometry;
    }

    public void Apply()
    {
        if (ShapeExists())
        {
            ShowShape();
            return;
        }
        CreateShape();
    }

    private IList<GeometryObject> FilterValidGeometry(DirectShape shape, IList<GeometryObject> geometry)
    {
        return geometry.Where(x => shape.IsValidGeometry(x)).ToList();
    }

    private IList<GeometryObject> SplitGeometry()
    {
        var polyLine = __geometry as PolyLine;
        if (polyLine != null)
            return ToLines(polyLine);

        var curve = __geometry as Curve;
        if (curve == null)
            return new List<GeometryObject> { __geometry };

        if (!curve.IsClosed)
            return new List<GeometryObject> { __geometry };

        // A closed curve is cut at the middle tessellation point, which both halves share. With 5
        // points, middle is 2, so the first half takes points 0 to 2 and the second takes points 2
        // to 4. A half whose spline fails is dropped, so the result can hold one piece or none.
        var points = curve.Tessellate().ToList();
        var middle = (int)(points.Count / 2d);
        var firstHalf = points.GetRange(0, middle + 1);
        var secondHalf = points.GetRange(middle, points.Count - middle);
        return new List<GeometryObject> { CreateSpline(firstHalf), CreateSpline(secondHalf) }
            .Where(x => x != null)
            .ToList();
    }

    private IList<GeometryObject> ToLines(PolyLine polyLine)
    {
        var minimumLength = 0.0032808398950131233;
        var lines = new List<GeometryObject>();
        var coordinates = polyLine.GetCoordinates();
        for (var index = 0; index < coordinates.Count - 1; index++)
        {
            var start = coordinates[index];
            var end = coordinates[index + 1];
            // Segments shorter than minimumLength are skipped, so a polyline with repeated points
            // yields fewer lines than it has segments.
            if (!(start.DistanceTo(end) < minimumLength))
                lines.Add(Line.CreateBound(start, end));
        }
        return lines;
    }

    private GeometryObject CreateSpline(IList<XYZ> points)
    {
        try
        {
            return HermiteSpline.Create(points, false);
        }
        catch
        {
            return null;
        }
    }

    private void ShowShape()
    {
        __view.UnhideElements(new List<ElementId> { __shapeId });
    }

    private bool ShapeExists()
    {
        // An unset id, or an id whose element is gone or no longer valid, counts as no shape.
        if (!__shapeId.Equals(ElementId.InvalidElementId))
            return __document.GetElement(__shapeId)?.IsValidObject ?? false;
        return false;
    }
}
