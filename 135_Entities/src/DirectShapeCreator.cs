/*
 * Creates DirectShape elements in the document given to SetDocument, always under one fixed
 * category id. Unbound curves are first rewritten as bound splines, then the flattened geometry
 * becomes the new element's shape and its id is returned. SetDocument must be called first.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

internal class DirectShapeCreator : IDirectShapeCreator
{
    Document _doc;
    public void SetDocument(Document doc)
    {
        _doc = doc;
    }
    public ElementId CreateShape(IList<GeometryObject> geomObjects)
    {
        DirectShape ds = DirectShape.CreateElement(_doc, _catId);
        IList<GeometryObject> geom = PreprocessGeometry(geomObjects);
        ds.SetShape(geom);
        return ds.Id;
    }
    public ElementId CreateShape(GeometryObject geomObject)
    {
        return CreateShape(new List<GeometryObject>() { geomObject });
    }

    private ElementId _catId = new ElementId(-2000151);

    private IList<GeometryObject> PreprocessGeometry(IList<GeometryObject> geomObjects)
    {
        return geomObjects
          .SelectMany(o => HandleUnboundCurves(o))
          .ToList();
    }

    private IEnumerable<GeometryObject> HandleUnboundCurves(GeometryObject o)
    {
        // Objects that are not curves pass through unchanged, and bound curves are kept as they
        // are.
        if ((o as Curve) == (GeometryObject)null)
        {
            return new List<GeometryObject>() { o };
        }
        Curve curve = o as Curve;
        if (!curve.IsBound)
        {
            return HandleUnboundCurve(curve);
        }
        return new List<Curve>() { curve };
    }

    /// <summary>
    /// Replaces an unbound curve with two open Hermite splines through its tessellation points,
    /// both taking the source curve's graphics style. Fewer than three points gives an empty list,
    /// so that curve is dropped from the shape.
    /// </summary>
    private static List<Curve> HandleUnboundCurve(Curve curve)
    {
        List<XYZ> tessellatedPoints = curve.Tessellate().ToList<XYZ>();
        if (tessellatedPoints.Count < 3)
        {
            return new List<Curve>();
        }
        // The middle point is shared: with 5 points halfOfPts is 2, the first half takes points 0
        // to 2 and the second takes points 2 to 4, so the two splines meet.
        int halfOfPts = (int)Math.Truncate(tessellatedPoints.Count / 2.0);
        List<XYZ> firstHalf = tessellatedPoints.GetRange(0, halfOfPts + 1);
        List<XYZ> secondHalf = tessellatedPoints.GetRange(halfOfPts, tessellatedPoints.Count - 1 - halfOfPts + 1);
        List<Curve> toReturn = new List<Curve>();
        toReturn.Add((Curve)HermiteSpline.Create((IList<XYZ>)firstHalf, false));
        toReturn.Add((Curve)HermiteSpline.Create((IList<XYZ>)secondHalf, false));
        toReturn.ForEach(delegate (Curve x)
        {
            x.SetGraphicsStyleId(curve.GraphicsStyleId);
        });
        return toReturn;
    }
}
