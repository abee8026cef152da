using Autodesk.Revit.DB;
using CurveDrawerNS.Misc;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

sealed partial class CurveFactory2
{
    private readonly IList<XYZ> points;
    private readonly EnvCurveType curveType;

    public CurveFactory2(IList<XYZ> x, EnvCurveType y)
    {
        points = x;
        curveType = y;
    }

    /// <summary>
    /// Builds a curve of the chosen type from the stored points. Any other type value returns null.
    /// </summary>
    public Curve CreateCurve()
    {
        switch (curveType)
        {
            case EnvCurveType.Hermite:
                return CreateHermite();

            case EnvCurveType.Nurb:
                return CreateNurbs();
        }

        return null;
    }

    /// <summary>
    /// An open Hermite spline through the points.
    /// </summary>
    private Curve CreateHermite()
    {
        return HermiteSpline.Create(points, false);
    }

    /// <summary>
    /// A NURBS curve with the points as its control points, all of weight 1.
    /// </summary>
    private Curve CreateNurbs()
    {
        var weights = new List<double>();
        foreach (var point in points)
            weights.Add(1.0);
        return NurbSpline.CreateCurve(points, weights);
    }
}
