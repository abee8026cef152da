/*
 * Creates a generic-model DirectShape element from a list of geometry objects. Before the shape is
 * set, each unbound curve is replaced with two bound Hermite splines fitted through its
 * tessellation points. The list overload of SubdivBounded flattens per-object results. The object
 * overload passes non-curves and bound curves through unchanged. The static curve overload does
 * the splitting. SetDocument must be called before CreateShape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal sealed class DirectShapeBuilder : DirectShapeBuilderBase
{
    private Document _document;

    private ElementId directShapeCategory = new ElementId(BuiltInCategory.OST_GenericModel);

    public ElementId CreateShape(IList<GeometryObject> geometries)
    {
        var directShape = DirectShape.CreateElement(_document, directShapeCategory);

        IList<GeometryObject> subdived;
        // Runs before SetShape, so the shape only ever receives bound curves or non-curve
        // geometry. An unbound curve that yields no splines simply disappears from the shape.
        subdived = SubdivBounded(geometries);
        directShape.SetShape(subdived);

        var result = directShape.Id;

        return result;
    }

    public ElementId CreateShapeFromGeometry(GeometryObject geometry)
    {
        ElementId result = CreateShape(new List<GeometryObject> { geometry });

        return result;
    }

    #region SubdivBound

    private IList<GeometryObject> SubdivBounded(IList<GeometryObject> curvesObject)
    {
        var resultCurvesObject = curvesObject.SelectMany(e => SubdivBounded(e)).ToList();

        return resultCurvesObject;
    }

    private IEnumerable<GeometryObject> SubdivBounded(GeometryObject curveObject)
    {
        Curve curve = curveObject as Curve;

        if (curve == null)
        {
            return new List<GeometryObject> { curveObject };
        }

        if (!curve.IsBound)
        {
            // Hands the curve to the static overload, whose result may be an empty list.
            return SubdivBounded(curve);
        }
        else
        {
            return new List<Curve> { curve };
        }
    }

    private static List<Curve> SubdivBounded(Curve curve)
    {
        var pointsFromCurve = curve.Tessellate().ToList();

        // Two splines need at least three points so that each half has two. A curve that
        // tessellates to fewer points is dropped rather than passed through.
        if (pointsFromCurve.Count < 3)
        {
            return new List<Curve>();
        }

        // Splits the point list so the halves share the middle point. For example, 7 points give
        // middle 3: the first range is indices 0–3 and the second is indices 3–6, four points
        // each, joined at point 3.
        var middle = (int)Math.Truncate(pointsFromCurve.Count / (double)2);

        var curve1stPoints = pointsFromCurve.GetRange(0, middle + 1);
        var curve2ndPoints = pointsFromCurve.GetRange(middle, (pointsFromCurve.Count - 1) - middle + 1);

        var result = new List<Curve>();

        result.Add(HermiteSpline.Create(curve1stPoints, false));

        result.Add(HermiteSpline.Create(curve2ndPoints, false));

        result.ForEach(e =>
        {
            // A spline that comes back unbound or with no length is bounded to the range from 0.1
            // to 0.9 times the parameter at its start end.
            if (!e.IsBound || e.Length <= 0)
            {
                var param = e.GetEndParameter(0);

                e.MakeBound(param * 0.1, param * 0.9);
            }
        });

        return result;
    }
    #endregion SubdivBound

    #region Revit_External_Objects

    public void SetDocument(Document document)
    {
        _document = document;
    }

    #endregion Revit_External_Objects
}
