using System;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;
namespace prjUE;
internal static class mLinePlane
{
  /// <summary>
  /// Shared between calls: PlaneIntersectLine sets it to true at its start and to false only once
  /// it finds a point, so LineTrianglePlaneIntersection must read it right after that call.
  /// </summary>
  private static bool NotIntersectPlaneLine;

  public static XYZ LineTrianglePlaneIntersection(clTriple tr, XYZ Line_X, XYZ Line_Y)
  {
    // Takes the triangle's corners from the first three entries of lstOfPoints.
    return LineTrianglePlaneIntersection(tr.lstOfPoints[0], tr.lstOfPoints[1], tr.lstOfPoints[2], Line_X, Line_Y);
  }

  /// <summary>
  /// Returns the point where the infinite line through Line_X and Line_Y meets the triangle's
  /// plane, or null if the line is parallel to the plane or the point falls outside the triangle.
  /// </summary>
  public static XYZ LineTrianglePlaneIntersection(XYZ Plane_A, XYZ Plane_B, XYZ Plane_C, XYZ Line_X, XYZ Line_Y)
  {
    var IntersectPoint = new XYZ();
    var IsIntersect = false;
    try
    {
      IntersectPoint = PlaneIntersectLine(Plane_A, Plane_B, Plane_C, Line_X, Line_Y);
      if (NotIntersectPlaneLine == false)
      {
        // The containment test uses only X and Y, so the triangle is checked as seen from above.
        IsIntersect = IsInTriangle(Plane_A, Plane_B, Plane_C, IntersectPoint);
        if (IsIntersect)
          return IntersectPoint;
        else
          return null;
      }
      else
        return null;

    }
    catch (Exception ex)
    {
      Interaction.MsgBox(ex.Message);
    }

    return IntersectPoint;
  }

  private static XYZ PlaneIntersectLine(XYZ Plane_A, XYZ Plane_B, XYZ Plane_C, XYZ Line_X, XYZ Line_Y)
  {
    var NormalPlane = new XYZ();
    var VectorPlLn = new XYZ();
    var VectorLn = new XYZ();
    var IntersectPoint = new XYZ();
    NotIntersectPlaneLine = true;
    try
    {
      // The normal is AB × AC. For A=(0,0,0), B=(1,0,0), C=(0,1,0) this gives (0,0,1).
      NormalPlane = VectorProduct(CreateVector(Plane_A, Plane_B), CreateVector(Plane_A, Plane_C));
      Normalize(ref NormalPlane);
      VectorPlLn = CreateVector(Line_X, Plane_A);

      double dA, dB, dC;
      // The hit point is X + t·(Y−X), where t = n·(A−X) / n·(Y−X). With Line_X=(0.2,0.2,5) and
      // Line_Y=(0.2,0.2,3), d=−5 and e=−2, so t=2.5 and the point is (0.2,0.2,0).
      var d = DotProduct(NormalPlane, VectorPlLn);
      VectorLn = CreateVector(Line_X, Line_Y);
      var e = DotProduct(NormalPlane, VectorLn);
      // When e is zero, the line is parallel to the plane, the flag stays true, and a zero XYZ is
      // returned.
      if (e != 0d)
      {
        dA = Line_X.X + VectorLn.X * d / e;
        dB = Line_X.Y + VectorLn.Y * d / e;
        dC = Line_X.Z + VectorLn.Z * d / e;
        var xyzNew = new XYZ(dA, dB, dC);
        IntersectPoint = xyzNew;
        NotIntersectPlaneLine = false;
      }
    }
    catch (Exception ex)
    {
      Interaction.MsgBox(ex.Message);
    }

    return IntersectPoint;
  }

  private static bool IsInTriangle(XYZ Trngl_A, XYZ Trngl_B, XYZ Trngl_C, XYZ Pnt_XYZ)
  {
    var IsIntersect = false;
    try
    {
      var sign_A = (Trngl_A.X - Pnt_XYZ.X) * (Trngl_B.Y - Trngl_A.Y) - (Trngl_B.X - Trngl_A.X) * (Trngl_A.Y - Pnt_XYZ.Y);
      var sign_B = (Trngl_B.X - Pnt_XYZ.X) * (Trngl_C.Y - Trngl_B.Y) - (Trngl_C.X - Trngl_B.X) * (Trngl_B.Y - Pnt_XYZ.Y);
      var sign_C = (Trngl_C.X - Pnt_XYZ.X) * (Trngl_A.Y - Trngl_C.Y) - (Trngl_A.X - Trngl_C.X) * (Trngl_C.Y - Pnt_XYZ.Y);
      // & binds tighter than |, so the point is inside when all three signs agree either way,
      // which accepts both windings. A zero sign puts the point on an edge, and it counts as
      // inside.
      if ((sign_A >= 0) & (sign_B >= 0) & (sign_C >= 0) | (sign_A <= 0) & (sign_B <= 0) & (sign_C <= 0))
        IsIntersect = true;
      else
        return false;
    }
    catch (Exception ex)
    {
      Interaction.MsgBox(ex.Message);
    }

    return IsIntersect;
  }

  /// <summary>
  /// Returns B − A, the vector from the first point to the second.
  /// </summary>
  private static XYZ CreateVector(XYZ Pnt_A, XYZ Pnt_B)
  {
    double dX, dY, dZ;
    var VectorResult = new XYZ();
    try
    {
      dX = Pnt_B.X - Pnt_A.X;
      dY = Pnt_B.Y - Pnt_A.Y;
      dZ = Pnt_B.Z - Pnt_A.Z;
      var xyzResult = new XYZ(dX, dY, dZ);
      VectorResult = xyzResult;
    }
    catch (Exception ex)
    {
      Interaction.MsgBox(ex.Message);
    }

    return VectorResult;
  }

  private static XYZ VectorProduct(XYZ Pnt_A, XYZ Pnt_B)
  {
    double dX, dY, dZ;
    var VectorResult = new XYZ();
    try
    {
      dX = Pnt_A.Y * Pnt_B.Z - Pnt_B.Y * Pnt_A.Z;
      dY = Pnt_A.Z * Pnt_B.X - Pnt_B.Z * Pnt_A.X;
      dZ = Pnt_A.X * Pnt_B.Y - Pnt_B.X * Pnt_A.Y;
      var xyzResult = new XYZ(dX, dY, dZ);
      VectorResult = xyzResult;
    }
    catch (Exception ex)
    {
      Interaction.MsgBox(ex.Message);
    }

    return VectorResult;
  }

  private static double DotProduct(XYZ Pnt_A, XYZ Pnt_B)
  {
    double dblRes = default;
    try
    {
      dblRes = Pnt_A.X * Pnt_B.X + Pnt_A.Y * Pnt_B.Y + Pnt_A.Z * Pnt_B.Z;
    }
    catch (Exception ex)
    {
      Interaction.MsgBox(ex.Message);
    }

    return dblRes;
  }

  private static void Normalize(ref XYZ Pnt_A)
  {
    Pnt_A.Normalize();
  }
}
