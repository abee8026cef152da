/*
 * Creates a DirectShape in a fixed category from a list of geometry objects and returns its id.
 * Before the shape is set, each unbound curve is replaced by two bound Hermite splines through its
 * tessellated points. SetDocument must be called first, because CreateShape uses the stored
 * document.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

internal sealed partial class DirectShapeBuilder : IRegenerationService
{
    private Document document;
    private ElementId categoryId = new ElementId(-2000151);

    public void SetDocument(Document document)
    {
        this.document = document;
    }

    public ElementId CreateShape(IList<GeometryObject> geometry)
    {
        DirectShape shape = DirectShape.CreateElement(document, categoryId);
        IList<GeometryObject> shapeGeometry = ExpandCurves(geometry);
        shape.SetShape(shapeGeometry);
        return shape.Id;
    }

    public ElementId CreateShape(GeometryObject geometry)
    {
        return CreateShape(new List<GeometryObject> { geometry });
    }

    private IList<GeometryObject> ExpandCurves(IList<GeometryObject> geometry)
    {
        return geometry.SelectMany(ExpandCurve).ToList();
    }

    /// <summary>
    /// Geometry that is not a curve and bound curves pass through unchanged; only unbound curves
    /// are split.
    /// </summary>
    private IEnumerable<GeometryObject> ExpandCurve(GeometryObject geometry)
    {
        Curve curve = geometry as Curve;
        if (curve == null)
        {
            return new List<GeometryObject> { geometry };
        }
        if (!curve.IsBound)
        {
            return SplitCurve(curve);
        }
        return new List<Curve> { curve };
    }

    private static List<Curve> SplitCurve(Curve curve)
    {
        List<XYZ> points = curve.Tessellate().ToList();
        // Fewer than three tessellated points yields no curves, so that unbound curve is dropped
        // from the shape entirely.
        if (points.Count < 3)
        {
            return new List<Curve>();
        }
        int half = points.Count / 2;
        // Both halves include the middle point so the two splines meet: with 5 points, half is 2,
        // the first part takes points 0 to 2 and the second takes points 2 to 4.
        List<XYZ> firstHalf = points.GetRange(0, half + 1);
        List<XYZ> secondHalf = points.GetRange(half, points.Count - half);
        List<Curve> curves = new List<Curve>
        {
            HermiteSpline.Create(firstHalf, false),
            HermiteSpline.Create(secondHalf, false)
        };
        curves.ForEach(part => CopySourceStyle(curve, part));
        curves.ForEach(BoundDegeneratePart);
        return curves;
    }
}
