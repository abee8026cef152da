/*
 * Turns Revit geometry into DirectShape elements in the document given to SetDocument. Every
 * create method ends in CreateShapeInCategory, which first runs the geometry through Explode.
 * Non-curves and bound curves pass unchanged. Unbound curves are split in two: arcs become two
 * arcs through tessellated points, and other curves, or arcs that cannot be split that way, become
 * two Hermite splines. CreateShape and CreateShapeFromGeometry use the Generic Model category, and
 * CreateShapeUsingTarget uses the id stored by SetTargetCategory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace FloorToToposolidConverter; // 052_WizardPickObjects holds another global DirectShapeBuilder

internal sealed class DirectShapeBuilder : FloorSettings
{
    private Document _doc;
    private ElementId _materialId;
    private readonly ElementId _categoryId = new ElementId(BuiltInCategory.OST_GenericModel);
    public void SetDocument(Document doc)
    {
        _doc = doc;
    }
    public ElementId CreateShape(IList<GeometryObject> gos)
    {
        return CreateShapeInCategory(gos, _categoryId);
    }
    public ElementId CreateShapeInCategory(IList<GeometryObject> gos, ElementId categoryId)
    {
        var ds = DirectShape.CreateElement(_doc, categoryId);
        var geos = Explode(gos);
        ds.SetShape(geos);
        return ds.Id;
    }
    public ElementId CreateShapeFromGeometry(GeometryObject go)
    {
        return CreateShapeForCategory(go, _categoryId);
    }
    public ElementId CreateShapeUsingTarget(GeometryObject go)
    {
        // The id stored by SetTargetCategory is used as the category here, not the fixed Generic
        // Model id.
        return CreateShapeInCategory(new List<GeometryObject> { go }, _materialId);
    }
    public ElementId CreateShapeForCategory(GeometryObject go, ElementId categoryId)
    {
        return CreateShapeInCategory(new List<GeometryObject> { go }, categoryId);
    }
    public IList<GeometryObject> Explode(IList<GeometryObject> geos)
    {
        return geos.SelectMany(Explode).ToList();
    }
    private IEnumerable<GeometryObject> Explode(GeometryObject geo)
    {
        if (geo is not Curve curve)
            return new List<GeometryObject> { geo };
        return curve.IsBound == false
            ? Explode(curve)
            : new List<Curve>
            {
                curve
            };
    }
    private static List<Curve> Explode(Curve curve)
    {
        if (curve is Arc arc)
        {
            return Explode(arc);
        }
        return ExplodeNotArc(curve);
    }
    private static List<Curve> ExplodeNotArc(Curve originalCurve)
    {
        var tes = originalCurve.Tessellate().ToList();
        // Fewer than three tessellation points cannot give two pieces, so the curve is dropped
        // from the result.
        if (tes.Count < 3)
            return new List<Curve>();
        var middleIndex = (int)Math.Truncate(tes.Count / 2.000);
        var p1 = tes.GetRange(0, middleIndex + 1);
        // Both halves share the middle point so they join: for 7 points the middle index is 3, so
        // p1 takes indices 0–3 and p2 takes indices 3–6.
        var p2 = tes.GetRange(middleIndex, tes.Count - 1 - middleIndex + 1);
        var l = new List<Curve> {
            HermiteSpline.Create(p1, false),
            HermiteSpline.Create(p2, false)
        };
        l.ForEach(x => x.ApplyParameters(originalCurve));
        return l;
    }
    private static List<Curve> Explode(Arc curve)
    {
        var tes = curve.Tessellate();
        if (tes.Count < 5)
            return ExplodeNotArc(curve);
        try
        {
            var middleIndex = (int)Math.Truncate(tes.Count / 2.000);
            var midPoint = (int)Math.Truncate(middleIndex / 2.000);
            // For 9 points, middle is 4 and midPoint is 2, so the first arc runs from point 0 to
            // point 4 through point 2. midPoint2 is (2+8)/2 = 5, so the second arc runs from 4 to
            // 8 through 5.
            var f1 = Arc.Create(tes[0], tes[middleIndex], tes[midPoint]);
            var midPoint2 = (int)Math.Truncate(((midPoint + tes.Count - 1) / 2.000));
            var f2 = Arc.Create(tes[middleIndex], tes[tes.Count - 1], tes[midPoint2]);
            return new List<Curve> {
                f1, f2
            };
        }
        catch
        {
            // Arc.Create throws when the three points cannot define an arc, for example when they
            // are collinear, and the curve is then split into splines instead.
            return ExplodeNotArc(curve);
        }
    }
    public void SetTargetCategory(ElementId id)
    {
        _materialId = id;
    }
    public Document GetDocument()
    {
        return _doc;
    }
}
