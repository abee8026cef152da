using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal static class GeometryExtensions
{
    /// <summary>
    ///     Returns a new uv with input values
    /// </summary>
    public static UV CloneUV(this UV uv)
    {
        return new UV(uv.U, uv.V);
    }

    /// <summary>
    ///     Returns a new xyz point with input values
    /// </summary>
    public static XYZ CloneXYZ(this XYZ xyz)
    {
        return new XYZ(xyz.X, xyz.Y, xyz.Z);
    }

    public static CurveLoop CloneCurveLoop(this CurveLoop cl)
    {
        var newCl = CurveLoop.CreateViaCopy(cl);
        return newCl;
    }


    public static Point ToPoint(this XYZ ptInit)
    {
        var pt = Point.Create(ptInit);
        return pt;
    }

    public static List<Point> ToPoints(this List<XYZ> ptsListInit)
    {
        var pts = ptsListInit.Select(pt => pt.ToPoint()).ToList();
        return pts;
    }

    /// <summary>
    ///     Returns a new xyz point with new Z value from input and same X,Y values
    /// </summary>
    public static XYZ WithZ(this XYZ point, double elevationZ)
    {
        return new XYZ(point.X, point.Y, elevationZ);
    }

    /// <summary>
    ///     Returns a list of xyz points with new Z value from input and same X,Y values
    /// </summary>
    public static List<XYZ> ShiftPointsBy(this List<XYZ> points, double elevationZ)
    {
        var outpoints = points.Select(x => x.WithZ(elevationZ)).ToList();
        return outpoints;
    }

    public static Curve ZeroCurveElevation(this Curve curve)
    {
        // Moves the curve so its start point sits at Z = 0; other points keep their offset from
        // it.
        var zTrans = XYZ.BasisZ * -curve.GetEndPoint(0).Z;
        var xForm = Transform.CreateTranslation(zTrans);
        var curveTrans = curve.CreateTransformed(xForm);
        return curveTrans;
    }

    public static Curve SetCurveElevation(this Curve curve, double height)
    {
        // The whole curve is shifted so its start point lands at the given height, e.g. start Z 2
        // and height 5 moves it up by 3.
        var basePoint = curve.GetEndPoint(0).Z;
        var zVector = XYZ.BasisZ * (height - basePoint);
        var moveVector = Transform.CreateTranslation(zVector);
        return curve.CreateTransformed(moveVector);
    }

    /// <summary>
    /// The height argument is unused; the loop is always moved so its first curve's start sits at Z
    /// = 0.
    /// </summary>
    public static CurveLoop ZeroLoopElevation(this CurveLoop curveLoop, double height)
    {
        var basePoint = curveLoop.First().GetEndPoint(0).Z;
        var zVector = XYZ.BasisZ * -basePoint;
        var moveVector = Transform.CreateTranslation(zVector);
        var newCurveLoop = CurveLoop.CreateViaTransform(curveLoop, moveVector);

        return newCurveLoop;
    }

    public static CurveLoop SetLoopElevation(this CurveLoop curveLoop, double height)
    {
        // Throws on an empty loop, since First needs at least one curve.
        var basePoint = curveLoop.First().GetEndPoint(0).Z;
        var zVector = XYZ.BasisZ * (height - basePoint);
        var moveVector = Transform.CreateTranslation(zVector);

        var newCurveLoop = CurveLoop.CreateViaTransform(curveLoop, moveVector);

        return newCurveLoop;
    }
}
