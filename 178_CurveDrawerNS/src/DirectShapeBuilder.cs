/*
 * Turns Revit geometry objects into DirectShape elements in the document passed to
 * AssignGeometry(Document), which must be called before any shape is built. Each build creates the
 * DirectShape and replaces unbound curves with bound pieces: unbound arcs and ellipses are cut
 * into two halves, and other curves are tessellated into segments. It then keeps only the pieces
 * the shape accepts, checking each one alone, and assigns them. The single-object and
 * default-category overloads all end in AssignGeometry(list, categoryId).
 */
using CurveDrawerNS.Utils;
using Autodesk.Revit.DB;


using System.Collections.Generic;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// 由几何对象创建DirectShape，未封闭的曲线会先被拆分
/// </summary>
internal sealed class DirectShapeBuilder : IGeometryAssigner
{
    /// <summary>
    /// Target document. It stays null until AssignGeometry(Document) sets it, and every later build
    /// uses it.
    /// </summary>
    private Document _doc;
    /// <summary>
    /// Category used by the overloads that take no category.
    /// </summary>
    private ElementId _categoryId = new ElementId(BuiltInCategory.OST_GenericModel);

    public DirectShapeBuilder()
    {
    }

    public void AssignGeometry(Document doc)
    {
        this._doc = doc;
    }

    public ElementId BuildShape(IList<GeometryObject> geometryObjects)
    {
        return AssignGeometry(geometryObjects, this._categoryId);
    }

    public ElementId AssignGeometry(IList<GeometryObject> geometryObjects, ElementId categoryId)
    {
        // The element is created before validation, so it exists even when every piece is filtered
        // out.
        DirectShape shape = DirectShape.CreateElement(this._doc, categoryId);

        IList<GeometryObject> geometry = SplitUnboundCurves(geometryObjects);

        // Each piece is validated on its own, so one invalid piece is dropped without rejecting
        // the others.
        geometry = geometry
            .Where(x => IsValidGeometry(shape, x))
            .ToList();

        AssignGeometry(shape, geometry);

        return shape.Id;
    }

    public void AssignGeometry(DirectShape shape, IList<GeometryObject> geometry)
    {
        try
        {
            // The geometry is set for two target view types in turn. If either call throws, the
            // parameterless SetShape is used instead.
            shape.SetShape(geometry, (DirectShapeTargetViewType)2);
            shape.SetShape(geometry, DirectShapeTargetViewType.Plan);
        }
        catch
        {
            shape.SetShape(geometry);
        }
    }

    public ElementId AssignGeometry(GeometryObject geometryObject)
    {
        return CreateShapeFromObject(geometryObject, this._categoryId);
    }

    public ElementId CreateShapeFromObject(GeometryObject geometryObject, ElementId categoryId)
    {
        return AssignGeometry(new List<GeometryObject>() { geometryObject }, categoryId);
    }

    public IList<GeometryObject> SplitUnboundCurves(IList<GeometryObject> geometryObjects)
    {
        return geometryObjects
            .SelectMany(SplitUnbound)
            .ToList();
    }

    private bool IsValidGeometry(DirectShape shape, GeometryObject geometryObject)
    {
        return shape.IsValidShape(new List<GeometryObject>() { geometryObject });
    }

    private IEnumerable<GeometryObject> SplitUnbound(GeometryObject geometryObject)
    {
        if (geometryObject is Curve curve)
        {
            List<Curve> curves;

            // Bound curves pass through unchanged; only unbound ones are split.
            if (!curve.IsBound)
            {
                curves = SplitCurve(curve);
            }
            else
            {
                curves = new List<Curve>();
                curves.Add(curve);
            }

            return curves;
        }

        return new List<GeometryObject>() { geometryObject };
    }

    private List<Curve> SplitCurve(Curve curve)
    {
        switch (curve)
        {
            case Arc arc:
                return SplitArc(arc);
            case Ellipse ellipse:
                return SplitEllipse(ellipse);
            default:
                return TessellateCurve(curve);
        }
    }

    private List<Curve> SplitEllipse(Ellipse ellipse)
    {
        Curve firstHalf = ellipse.Clone();
        // An unbound ellipse is the full closed ellipse, so bounding one clone to 0..π and another
        // to π..2π gives two halves that cover it.
        firstHalf.MakeBound(0d, System.Math.PI);

        Curve secondHalf = ellipse.Clone();
        secondHalf.MakeBound(System.Math.PI, 2 * System.Math.PI);

        // The pieces keep the source curve's graphics style.
        firstHalf.SetGraphicsStyleId(ellipse.GraphicsStyleId);
        secondHalf.SetGraphicsStyleId(ellipse.GraphicsStyleId);

        return new List<Curve>() { firstHalf, secondHalf };
    }

    private List<Curve> TessellateCurve(Curve curve)
    {
        List<XYZ> points = curve.Tessellate().ToList();

        // With fewer than three points the result is an empty list, so the curve disappears from
        // the shape.
        if (points.Count < 3)
        {
            return new List<Curve>();
        }

        List<Curve> curves = GeomUtils.SplitPointsAndCreateCurves(points).ToList();

        curves.ForEach(x => x.SetGraphicsStyleId(curve.GraphicsStyleId));

        return curves;
    }

    private List<Curve> SplitArc(Arc arc)
    {
        IList<XYZ> points = arc.Tessellate();

        // Four or fewer points cannot give two usable three-point arcs: with 4 points, middle is
        // 2, quarter is 1 and threeQuarter is (1+3)/2 = 2, which equals middle.
        if (points.Count < 5)
        {
            return TessellateCurve(arc);
        }

        try
        {
            // Example with 9 points: middle is 4, quarter is 2 and threeQuarter is (2+8)/2 = 5.
            // This gives one arc from point 0 to point 4 through point 2, and another from point 4
            // to point 8 through point 5.
            int middle = points.Count / 2;
            int quarter = middle / 2;

            Arc firstHalf = Arc.Create(points[0], points[middle], points[quarter]);

            int threeQuarter = (quarter + points.Count - 1) / 2;

            Arc secondHalf = Arc.Create(points[middle], points[points.Count - 1], points[threeQuarter]);

            firstHalf.SetGraphicsStyleId(arc.GraphicsStyleId);
            secondHalf.SetGraphicsStyleId(arc.GraphicsStyleId);

            return new List<Curve>() { firstHalf, secondHalf };
        }
        catch
        {
            // Any exception while building the two arcs falls back to line segments.
            return TessellateCurve(arc);
        }
    }
}
