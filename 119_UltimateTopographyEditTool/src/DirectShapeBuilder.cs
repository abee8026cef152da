/*
 * Creates DirectShape elements from lists of geometry objects in a stored document, so SetDocument
 * must run before any create call. SetTargetElementId sets the category that
 * CreateShapeFromGeometry uses. Before a shape is set, unbound curves are replaced by bound
 * pieces, and each resulting object is checked on its own with IsValidShape, so invalid pieces are
 * dropped instead of rejecting the whole list. The split path sets the shape per view type and
 * applies an extra shape option, both depending on the Revit version.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class DirectShapeBuilder : IGeometryHost
{
    private Document _doc;
    private ElementId _dumpShpeCatId;
    private ElementId _directShapeCatId = new ElementId(BuiltInCategory.OST_GenericModel);

    public void SetDocument(Document doc)
    {
        _doc = doc;
    }

    public ElementId CreateShape(IList<GeometryObject> geometryObjects)
    {
        return CreateDirectShape(geometryObjects, _directShapeCatId);
    }
    
    public ElementId CreateDirectShape(IList<GeometryObject> geometryObjects, ElementId categoryIdForDs, bool forTestAndSplit = false)
    {
        var newShape = DirectShape.CreateElement(_doc, categoryIdForDs);
        var preparedGeomObjs = PrepareGeomObjsForDirectSphapeCreation(geometryObjects);
        // Validation is per object, so one bad object does not reject the rest. If every object
        // fails, the element is still created and SetShape receives an empty list.
        preparedGeomObjs = preparedGeomObjs
            .Where(g => 
                IsValidShape(newShape, g)
            ).ToList();
        if (forTestAndSplit)
        {
            SetShapeForVersion(newShape, preparedGeomObjs);
            ApplyShapeOptions(newShape, true);
        }
        else
        {
            newShape.SetShape(preparedGeomObjs);
        }
        
        return newShape.Id;
    }

    public void SetShapeForVersion(DirectShape ds, IList<GeometryObject> geometryObjects)
    {
        // VersionNumber is the Revit release as a string. Below 2025 only the single-argument
        // SetShape is used. From 2025 the same geometry is set for both 3D and graphical 2D views.
        if (int.Parse(ds.Document.Application.VersionNumber) < 2025)
        {
            ds.SetShape(geometryObjects);
            return;
        }
        ds.SetShape(geometryObjects, DirectShapeTargetViewType.ThreeDimensional);
        ds.SetShape(geometryObjects, DirectShapeTargetViewType.GraphicalTwoDimensional);
    }

    public void ApplyShapeOptions(DirectShape ds, bool boolean)
    {
        // Below 2021 the options are left unchanged.
        if (int.Parse(ds.Document.Application.VersionNumber) < 2021)
        {
            return;
        }
        var options = ds.GetOptions();
        if(options is null)
            return;
        // A non-public instance property, looked up by a resolved name, is set to 1 or 0 from the
        // flag. If the property is not found nothing is set, and any reflection or SetOptions
        // failure is ignored, leaving the shape's current options in place.
        var p = typeof(DirectShapeOptions).GetProperty(StringResolver.Lookup2(-1193619820), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        try
        {
            p?.SetValue(options, System.Convert.ToInt32(boolean));
            ds?.SetOptions(options);
        }
        catch (System.Exception)
        {
        }
        
    }

    public ElementId CreateShapeFromGeometryOptional(GeometryObject geometryObject, bool split = false)
    {
        return CreateShapeWithId(geometryObject, _directShapeCatId, split);
    }

    public ElementId CreateShapeFromGeometry(GeometryObject geometryObject)
    {
        return CreateDirectShape(new List<GeometryObject>() {geometryObject}, _dumpShpeCatId);
    }

    public ElementId CreateShapeWithId(GeometryObject geometryObject, ElementId categoryIdForDs, bool split)
    {
        return CreateDirectShape(new List<GeometryObject>() {geometryObject}, categoryIdForDs, split);
    }

    public IList<GeometryObject> PrepareGeomObjsForDirectSphapeCreation(IList<GeometryObject> gos)
    {
        return gos.SelectMany(TryReplaceGeomObj).ToList();
    }

    private bool IsValidShape(DirectShape ds, GeometryObject geomObj)
    {
        return ds.IsValidShape(new List<GeometryObject>() {geomObj});
    }
    
    private IEnumerable<GeometryObject> TryReplaceGeomObj(GeometryObject gObj)
    {
        // Only unbound curves are replaced. Bound curves and non-curve objects pass through as
        // single-item lists.
        if (gObj is Curve c)
        {
            if (!c.IsBound)
            {
                return TryReplaceGeometryObjInternal(c);
            }
            else
            {
                return new List<Curve>(){c};
            }
        }
        return new List<GeometryObject>() {gObj};
    }
    
    private static List<Curve> TryReplaceGeometryObjInternal(Curve curve)
    {
        switch (curve)
        {
            case Arc arc:
                return ReplaceArc(arc);
            case Ellipse ellipse:
                return ReplaceAe(ellipse);
            default:
                return ReplaceCurve(curve);
        }
    }

    private static List<Curve> ReplaceAe(Ellipse ae)
    {
        // An unbound ellipse is cut into two halves over the parameter ranges 0 to π and π to 2π,
        // and each half keeps the original graphics style.
        var c1 = ae.Clone();
        c1.MakeBound(0, System.Math.PI);
        var c2 = ae.Clone();
        c2.MakeBound(System.Math.PI, 2 * System.Math.PI);
        c1.SetGraphicsStyleId(ae.GraphicsStyleId);
        c2.SetGraphicsStyleId(ae.GraphicsStyleId);
        return new List<Curve>() {c1, c2};
    }
    
    private static List<Curve> ReplaceCurve(Curve curve)
    {
        // The curve is tessellated and split at the middle point into two Hermite splines that
        // share that point. Fewer than three points returns an empty list, which drops the curve.
        // For example, 7 points give med 3, so p1 holds points 0 to 3 and p2 holds points 3 to 6.
        var tess = curve.Tessellate().ToList();
        if (tess.Count < 3)
        {
            return new List<Curve>();
        }
        var med = (int) System.Math.Truncate(tess.Count / 2.0);
        var p1 = tess.GetRange(0, med + 1);
        var p2 = tess.GetRange(med, tess.Count-1-med+1);
        var curves = new List<Curve>()
        {
            HermiteSpline.Create(p1,false),
            HermiteSpline.Create(p2,false)
        };
        curves.ForEach(c=> c.SetGraphicsStyleId(curve.GraphicsStyleId));
        return curves;
    }

    private static List<Curve> ReplaceArc(Arc arc)
    {
        // Arcs with fewer than five tessellation points, and any arc whose creation below throws,
        // fall back to the spline split.
        var tess = arc.Tessellate();
        if (tess.Count < 5)
        {
            return ReplaceCurve(arc);
        }
        try
        {
            // Arc.Create takes two end points and then a point on the arc. With 9 points:
            // indexForArc1 is 4 and ptIndForArc2 is 2, so arc1 runs from point 0 to point 4
            // through point 2. sumInd is 2 + 8 = 10, so ptIndForarc2 is 5 and arc2 runs from point
            // 4 to point 8 through point 5.
            var indexForArc1 = (int) System.Math.Truncate(tess.Count / 2.0);
            var ptIndForArc2 = (int) System.Math.Truncate(indexForArc1 / 2.0);
            var arc1 = Arc.Create(tess[0], tess[indexForArc1], tess[ptIndForArc2]);

            var sumInd = ptIndForArc2 + tess.Count - 1;
            var ptIndForarc2 = (int) System.Math.Truncate(sumInd / 2.0);
            var arc2 = Arc.Create(tess[indexForArc1], tess[tess.Count - 1], tess[ptIndForarc2]);
            var curves = new List<Curve>() {arc1, arc2};
            foreach (var curve in curves)
            {
                curve.SetGraphicsStyleId(arc.GraphicsStyleId);
            }
            return curves;
        }
        catch
        {
            return ReplaceCurve(arc);
        }
    }

    /// <summary>
    /// Until this is called the id is null, and CreateShapeFromGeometry passes it as the category.
    /// </summary>
    public void SetTargetElementId(ElementId id)
    {
        _dumpShpeCatId = id;
    }

    public Document GetDocument()
    {
        return _doc;
    }
}
