using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

/// <summary>
/// The outlines that the thumbnail tool draws its samples from.
/// </summary>
internal static partial class GeometryHelper
{
    /// <summary>
    /// A closed rectangle in the horizontal plane of the centre, width along X and length along Y.
    /// </summary>
    public static CurveArray CreateHorizontalRectangularCurveArray(XYZ center, double width, double length)
    {
        return CreateRectangle(center, XYZ.BasisX * (width / 2), XYZ.BasisY * (length / 2));
    }

    /// <summary>
    /// A closed rectangle in the vertical plane along X through the point, width along X centred on
    /// it and height upwards from it.
    /// </summary>
    public static CurveArray CreateVerticalRectangularCurveArray(XYZ point, double width, double height)
    {
        return CreateRectangle(point + XYZ.BasisZ * (height / 2), XYZ.BasisX * (width / 2), XYZ.BasisZ * (height / 2));
    }

    public static CurveLoop CurveArrayToCurveLoop(CurveArray curveArray)
    {
        return CurveLoop.Create(curveArray.Cast<Curve>().ToList());
    }

    private static CurveArray CreateRectangle(XYZ center, XYZ halfU, XYZ halfV)
    {
        var corners = new List<XYZ> { center - halfU - halfV, center + halfU - halfV, center + halfU + halfV, center - halfU + halfV };
        var curveArray = new CurveArray();
        for (int i = 0; i < corners.Count; i++)
            curveArray.Append(Line.CreateBound(corners[i], corners[(i + 1) % corners.Count]));
        return curveArray;
    }
}
