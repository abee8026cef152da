/*
 * A 2D segment in UV space with an intersection test and a point-on-segment test, both built on
 * cross products with a 1e-10 tolerance.
 */
using System;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

sealed class UvSegment {
    private readonly Autodesk.Revit.DB.UV _lineBegin;
    private readonly Autodesk.Revit.DB.UV _lineEnd;

    public UvSegment(Autodesk.Revit.DB.UV lineBegin, Autodesk.Revit.DB.UV lineEnd) {
        _lineBegin = lineBegin;
        _lineEnd = lineEnd;
    }
    public Autodesk.Revit.DB.UV GetStart() {
        return _lineBegin;
    }

    public Autodesk.Revit.DB.UV GetEnd() {
        return _lineEnd;
    }

    public Autodesk.Revit.DB.UV Intersect(UvSegment uv) {
        var uvLine = GetEnd() - GetStart();
        var uvLineOther = uv.GetEnd() - uv.GetStart();

        // Parallel, collinear and zero-length segments give null, even where they overlap.
        if (Math.Abs(uvLine.CrossProduct(uvLineOther)) < 1e-10)
            return null;

        // t is the position along this segment and t1 the position along the other, and both must
        // lie in 0..1 within tolerance. Example: (0,0)-(2,0) against (1,-1)-(1,1) gives t = 2/4 =
        // 0.5 and t1 = 0.5, so the result is (1,0).
        var t = (uv.GetStart() - GetStart()).CrossProduct(uvLineOther) / uvLine.CrossProduct(uvLineOther);
        if (!isRatio(t)) return null;

        // Clamping keeps a t accepted by the tolerance from placing the point just past either
        // end.
        t = checkRatio(t);
        var t1 = (GetStart() - uv.GetStart()).CrossProduct(uvLine) / uvLineOther.CrossProduct(uvLine);
        if (!isRatio(t1)) return null;
        return GetStart() + uvLine * t;
    }

    private bool isRatio(double t) {
        return t > -1e-10 && t < 1.0000000001;
    }

    private double checkRatio(double t) {
        if (t > 1.0) {
            return 1.0;
        }

        if (t < 0.0) {
            return 0.0;
        }

        return t;
    }

    public bool Contains(Autodesk.Revit.DB.UV point) {
        var uvLine = GetEnd() - GetStart();
        var uvPoint = point - GetStart();
        var cross = uvLine.CrossProduct(uvPoint);
        // First checks that the point is collinear with the segment; then the dot product must
        // fall between zero and the squared length, which holds only for points between the ends.
        if (Math.Abs(cross) > 1e-10) return false;
        var dot = uvLine.DotProduct(uvPoint);
        return dot > -1e-10 && dot < uvLine.DotProduct(uvLine) + 1e-10;
    }
}
