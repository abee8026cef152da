/// <summary>
/// Builds Revit DirectShape elements from geometry lists for a document set beforehand through
/// SetDocument, and places every shape in one fixed category. Before the geometry is assigned,
/// PrepareGeometry runs each item through ExpandGeometry. Non-curves and bound curves pass through
/// unchanged. An unbound curve is tessellated and replaced by two open Hermite splines that keep
/// its graphics style. The file also declares a module-level attribute that carries one integer
/// version.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleIdAttribute : System.Attribute
{
    public readonly int Version;
    public ModuleIdAttribute(int version)
    {
        this.Version = version;
    }
}
internal sealed class DirectShapeBuilder : IShapeWriter
{
    /// <summary>
    /// Null until SetDocument is called; CreateShape passes it straight to
    /// DirectShape.CreateElement, so SetDocument must come first.
    /// </summary>
    private Autodesk.Revit.DB.Document document;
    /// <summary>
    /// Category id applied to every shape this builder creates; nothing in this class changes it.
    /// </summary>
    private Autodesk.Revit.DB.ElementId categoryId = new Autodesk.Revit.DB.ElementId(-2000151);
    public DirectShapeBuilder()
    {
    }
    public void SetDocument(Autodesk.Revit.DB.Document document)
    {
        this.document = document;
    }
    public Autodesk.Revit.DB.ElementId CreateShape(System.Collections.Generic.IList<Autodesk.Revit.DB.GeometryObject> geometry)
    {
        // Creating the element modifies the document, so the caller needs an open transaction, as
        // Revit requires for any model change.
        Autodesk.Revit.DB.DirectShape shape = Autodesk.Revit.DB.DirectShape.CreateElement(document, this.categoryId);
        System.Collections.Generic.IList<Autodesk.Revit.DB.GeometryObject> prepared = this.PrepareGeometry(geometry);
        shape.SetShape(prepared);
        Autodesk.Revit.DB.ElementId id = shape.Id;
        return id;
    }
    public Autodesk.Revit.DB.ElementId CreateShape(Autodesk.Revit.DB.GeometryObject geometryObject)
    {
        // Wraps the single object in a one-item list so both overloads share the same preparation
        // path.
        Autodesk.Revit.DB.ElementId id = this.CreateShape(new System.Collections.Generic.List<Autodesk.Revit.DB.GeometryObject>() { geometryObject });
        return id;
    }
    private System.Collections.Generic.IList<Autodesk.Revit.DB.GeometryObject> PrepareGeometry(System.Collections.Generic.IList<Autodesk.Revit.DB.GeometryObject> geometry)
    {
        // SelectMany flattens the per-item sequences, so one unbound curve can become two entries
        // or none, and output order follows input order.
        System.Collections.Generic.IList<Autodesk.Revit.DB.GeometryObject> prepared = System.Linq.Enumerable.ToList<Autodesk.Revit.DB.GeometryObject>(System.Linq.Enumerable.SelectMany<Autodesk.Revit.DB.GeometryObject, Autodesk.Revit.DB.GeometryObject>(geometry, new System.Func<Autodesk.Revit.DB.GeometryObject, System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.GeometryObject>>(this.ExpandGeometry)));
        return prepared;
    }
    private System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.GeometryObject> ExpandGeometry(Autodesk.Revit.DB.GeometryObject geometryObject)
    {
        Autodesk.Revit.DB.Curve curve = geometryObject as Autodesk.Revit.DB.Curve;
        bool notCurve = curve == null;
        System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.GeometryObject> result;
        if (notCurve)
        {
            result = new System.Collections.Generic.List<Autodesk.Revit.DB.GeometryObject>() { geometryObject };
        }
        else
        {
            bool unbound = !curve.IsBound;
            if (unbound)
            {
                // An unbound curve is swapped for the spline pair from SplitUnboundCurve; that
                // list may be empty, which drops the curve from the shape.
                result = DirectShapeBuilder.SplitUnboundCurve(curve);
            }
            else
            {
                result = new System.Collections.Generic.List<Autodesk.Revit.DB.Curve>() { curve };
            }
        }
        return result;
    }
    /// <summary>
    /// Example with 7 tessellation points: middle is 3, firstHalf takes indices 0 to 3 and
    /// secondHalf takes 3 to 6, so both splines share point 3 and join end to end.
    /// </summary>
    private static System.Collections.Generic.List<Autodesk.Revit.DB.Curve> SplitUnboundCurve(Autodesk.Revit.DB.Curve curve)
    {
        System.Collections.Generic.List<Autodesk.Revit.DB.XYZ> points;
        System.Collections.Generic.List<Autodesk.Revit.DB.Curve> curves;
        DirectShapeBuilder.CurveStyleApplier styleApplier = new DirectShapeBuilder.CurveStyleApplier();
        styleApplier.curve = curve;
        points = System.Linq.Enumerable.ToList<Autodesk.Revit.DB.XYZ>(styleApplier.curve.Tessellate());
        int middle;
        System.Collections.Generic.List<Autodesk.Revit.DB.Curve> result;
        System.Collections.Generic.List<Autodesk.Revit.DB.XYZ> firstHalf, secondHalf;
        // Below three points there is no middle point for the two halves to share, so the curve
        // yields no geometry.
        bool tooFewPoints = points.Count < 3;
        if (tooFewPoints)
        {
            result = new System.Collections.Generic.List<Autodesk.Revit.DB.Curve>();
        }
        else
        {
            middle = (int)System.Math.Truncate(points.Count / 2d);
            firstHalf = points.GetRange(0, middle + 1);
            secondHalf = points.GetRange(middle, points.Count - 1 - middle + 1);
            curves = new System.Collections.Generic.List<Autodesk.Revit.DB.Curve>();
            // The false argument asks for a non-periodic spline, which gives an open curve through
            // each half.
            curves.Add((Autodesk.Revit.DB.Curve)Autodesk.Revit.DB.HermiteSpline.Create(firstHalf, false));
            curves.Add((Autodesk.Revit.DB.Curve)Autodesk.Revit.DB.HermiteSpline.Create(secondHalf, false));
            // Copies the source curve's graphics style onto both new splines so they draw like the
            // original.
            curves.ForEach(new System.Action<Autodesk.Revit.DB.Curve>(styleApplier.ApplyGraphicsStyle));
            result = curves;
        }
        return result;
    }
    /// <summary>
    /// Holds the source curve so that its ApplyGraphicsStyle method can serve as the Action passed
    /// to List.ForEach.
    /// </summary>
    private sealed class CurveStyleApplier
    {
        public Autodesk.Revit.DB.Curve curve;
        public CurveStyleApplier()
        {
        }
        internal void ApplyGraphicsStyle(Autodesk.Revit.DB.Curve target)
        {
            target.SetGraphicsStyleId(curve.GraphicsStyleId);
        }
    }
}
