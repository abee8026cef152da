/*
 * Turns each ZoomToFitCase into three values: a journal name looked up in ResourceStrings, a view
 * direction and an up direction. Each method is a switch that throws ArgumentOutOfRangeException
 * for any value it does not list. The view direction is the negated outward vector of the named
 * side, taking top as +Z, front as -Y, left as -X, right as +X and back as +Y. Face and arrow
 * cases give one axis, edges two and corners three. The up direction is null for the double click,
 * faces and arrows, and otherwise lies in the XY plane.
 */
using System;
using System.Windows;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

#nullable disable

internal static class ZoomToFitExtensions
{
  /// <summary>
  /// Each case maps to its own numeric key in ResourceStrings.jrn. A new ZoomToFitCase member needs
  /// a case here, in ToViewDirection and in ToUpDirection, or that value reaches the default and
  /// throws.
  /// </summary>
  public static string ToJournalName(this ZoomToFitCase value)
  {
    switch (value)
    {
      case ZoomToFitCase.MButtonDblClk:
        return ResourceStrings.jrn(783036773);
      case ZoomToFitCase.FaceTop:
        return ResourceStrings.jrn(783037069);
      case ZoomToFitCase.FaceBack:
        return ResourceStrings.jrn(783037102);
      case ZoomToFitCase.FaceBottom:
        return ResourceStrings.jrn(783037120);
      case ZoomToFitCase.FaceFront:
        return ResourceStrings.jrn(783037156);
      case ZoomToFitCase.FaceLeft:
        return ResourceStrings.jrn(783036935);
      case ZoomToFitCase.FaceRight:
        return ResourceStrings.jrn(783036985);
      case ZoomToFitCase.ArrowTop:
        return ResourceStrings.jrn(783037020);
      case ZoomToFitCase.ArrowFront:
        return ResourceStrings.jrn(783037054);
      case ZoomToFitCase.ArrowBottom:
        return ResourceStrings.jrn(783037330);
      case ZoomToFitCase.ArrowBack:
        return ResourceStrings.jrn(783037367);
      case ZoomToFitCase.ArrowRight:
        return ResourceStrings.jrn(783037418);
      case ZoomToFitCase.ArrowLeft:
        return ResourceStrings.jrn(783037198);
      case ZoomToFitCase.EdgeFronTop:
        return ResourceStrings.jrn(783037217);
      case ZoomToFitCase.EdgeFrontBottom:
        return ResourceStrings.jrn(783037272);
      case ZoomToFitCase.EdgeBackBottom:
        return ResourceStrings.jrn(783037298);
      case ZoomToFitCase.EdgeBackTop:
        return ResourceStrings.jrn(783035563);
      case ZoomToFitCase.EdgeLeftTop:
        return ResourceStrings.jrn(783035585);
      case ZoomToFitCase.EdgeLeftBottom:
        return ResourceStrings.jrn(783035623);
      case ZoomToFitCase.EdgeRightBottom:
        return ResourceStrings.jrn(783035408);
      case ZoomToFitCase.EdgeRightTop:
        return ResourceStrings.jrn(783035466);
      case ZoomToFitCase.EdgeFrontRight:
        return ResourceStrings.jrn(783035489);
      case ZoomToFitCase.EdgeBackRight:
        return ResourceStrings.jrn(783035802);
      case ZoomToFitCase.EdgeBackLeft:
        return ResourceStrings.jrn(783035826);
      case ZoomToFitCase.EdgeFrontLeft:
        return ResourceStrings.jrn(783035881);
      case ZoomToFitCase.CornerFrontRightTop:
        return ResourceStrings.jrn(783035649);
      case ZoomToFitCase.CornerBackRightTop:
        return ResourceStrings.jrn(783035696);
      case ZoomToFitCase.CornerBackLeftTop:
        return ResourceStrings.jrn(783035758);
      case ZoomToFitCase.CornerFrontLeftTop:
        return ResourceStrings.jrn(783036059);
      case ZoomToFitCase.CornerFrontLeftBottom:
        return ResourceStrings.jrn(783036105);
      case ZoomToFitCase.CornerFrontRightBottom:
        return ResourceStrings.jrn(783036154);
      case ZoomToFitCase.CornerBackRightBottom:
        return ResourceStrings.jrn(783035948);
      case ZoomToFitCase.CornerBackLeftBottom:
        return ResourceStrings.jrn(783035997);
      // The looked-up text becomes the exception's parameter name, and the unlisted value travels
      // as its ActualValue.
      default:
        throw new ArgumentOutOfRangeException(ResourceStrings.jrn(783036301), (object) value, (string) null);
    }
  }

  /// <summary>
  /// Returns a vector opposite to the outward direction of the named side, so it points from that
  /// side toward the model.
  /// </summary>
  public static XYZ ToViewDirection(this ZoomToFitCase value)
  {
    switch (value)
    {
      // There is no direction for the double click, so callers receive null and must handle it.
      case ZoomToFitCase.MButtonDblClk:
        return (XYZ) null;
      // Viewing the top face means looking down along -Z, while FaceBottom looks up along +Z.
      case ZoomToFitCase.FaceTop:
        return XYZ.BasisZ.Negate();
      case ZoomToFitCase.FaceBack:
        return XYZ.BasisY.Negate();
      case ZoomToFitCase.FaceBottom:
        return XYZ.Zero + XYZ.BasisZ;
      // Adding XYZ.Zero leaves the basis vector unchanged, so this equals BasisY.
      case ZoomToFitCase.FaceFront:
        return XYZ.Zero + XYZ.BasisY;
      case ZoomToFitCase.FaceLeft:
        return XYZ.Zero + XYZ.BasisX;
      case ZoomToFitCase.FaceRight:
        return XYZ.BasisX.Negate();
      // Arrow cases repeat the face vectors of the same side, so ArrowTop and FaceTop both give
      // -Z.
      case ZoomToFitCase.ArrowTop:
        return XYZ.BasisZ.Negate();
      case ZoomToFitCase.ArrowFront:
        return XYZ.Zero + XYZ.BasisY;
      case ZoomToFitCase.ArrowBottom:
        return XYZ.Zero + XYZ.BasisZ;
      case ZoomToFitCase.ArrowBack:
        return XYZ.BasisY.Negate();
      case ZoomToFitCase.ArrowRight:
        return XYZ.BasisX.Negate();
      case ZoomToFitCase.ArrowLeft:
        return XYZ.Zero + XYZ.BasisX;
      // Edge components are ±Math.Sqrt(2.0)*0.5, about 0.7071, so each edge vector has length 1.
      // For EdgeFronTop, front (-Y) negated gives +0.7071 in Y and top (+Z) negated gives -0.7071
      // in Z.
      case ZoomToFitCase.EdgeFronTop:
        return new XYZ(0.0, Math.Sqrt(2.0) * 0.5, -Math.Sqrt(2.0) * 0.5);
      case ZoomToFitCase.EdgeFrontBottom:
        return new XYZ(0.0, Math.Sqrt(2.0) * 0.5, Math.Sqrt(2.0) * 0.5);
      case ZoomToFitCase.EdgeBackBottom:
        return new XYZ(0.0, -Math.Sqrt(2.0) * 0.5, Math.Sqrt(2.0) * 0.5);
      case ZoomToFitCase.EdgeBackTop:
        return new XYZ(0.0, -Math.Sqrt(2.0) * 0.5, -Math.Sqrt(2.0) * 0.5);
      case ZoomToFitCase.EdgeLeftTop:
        return new XYZ(Math.Sqrt(2.0) * 0.5, 0.0, -Math.Sqrt(2.0) * 0.5);
      case ZoomToFitCase.EdgeLeftBottom:
        return new XYZ(Math.Sqrt(2.0) * 0.5, 0.0, Math.Sqrt(2.0) * 0.5);
      case ZoomToFitCase.EdgeRightBottom:
        return new XYZ(-Math.Sqrt(2.0) * 0.5, 0.0, Math.Sqrt(2.0) * 0.5);
      case ZoomToFitCase.EdgeRightTop:
        return new XYZ(-Math.Sqrt(2.0) * 0.5, 0.0, -Math.Sqrt(2.0) * 0.5);
      case ZoomToFitCase.EdgeFrontRight:
        return new XYZ(-Math.Sqrt(2.0) * 0.5, Math.Sqrt(2.0) * 0.5, 0.0);
      case ZoomToFitCase.EdgeBackRight:
        return new XYZ(-Math.Sqrt(2.0) * 0.5, -Math.Sqrt(2.0) * 0.5, 0.0);
      case ZoomToFitCase.EdgeBackLeft:
        return new XYZ(Math.Sqrt(2.0) * 0.5, -Math.Sqrt(2.0) * 0.5, 0.0);
      case ZoomToFitCase.EdgeFrontLeft:
        return new XYZ(Math.Sqrt(2.0) * 0.5, Math.Sqrt(2.0) * 0.5, 0.0);
      // Corner components here are ±Math.Sqrt(1.0)/3.0, which is ±1/3, with signs from the same
      // negation rule, so FrontRightTop is (-1/3, +1/3, -1/3).
      case ZoomToFitCase.CornerFrontRightTop:
        return new XYZ(-Math.Sqrt(1.0) / 3.0, Math.Sqrt(1.0) / 3.0, -Math.Sqrt(1.0) / 3.0);
      case ZoomToFitCase.CornerBackRightTop:
        return new XYZ(-Math.Sqrt(1.0) / 3.0, -Math.Sqrt(1.0) / 3.0, -Math.Sqrt(1.0) / 3.0);
      case ZoomToFitCase.CornerBackLeftTop:
        return new XYZ(Math.Sqrt(1.0) / 3.0, -Math.Sqrt(1.0) / 3.0, -Math.Sqrt(1.0) / 3.0);
      case ZoomToFitCase.CornerFrontLeftTop:
        return new XYZ(Math.Sqrt(1.0) / 3.0, Math.Sqrt(1.0) / 3.0, -Math.Sqrt(1.0) / 3.0);
      case ZoomToFitCase.CornerFrontLeftBottom:
        return new XYZ(Math.Sqrt(1.0) / 3.0, Math.Sqrt(1.0) / 3.0, Math.Sqrt(1.0) / 3.0);
      case ZoomToFitCase.CornerFrontRightBottom:
        return new XYZ(-Math.Sqrt(1.0) / 3.0, Math.Sqrt(1.0) / 3.0, Math.Sqrt(1.0) / 3.0);
      case ZoomToFitCase.CornerBackRightBottom:
        return new XYZ(-Math.Sqrt(1.0) / 3.0, -Math.Sqrt(1.0) / 3.0, Math.Sqrt(1.0) / 3.0);
      // Back (+Y) negated gives -Y, left (-X) gives +X and bottom gives +Z, hence the sign pattern
      // (+, -, +).
      case ZoomToFitCase.CornerBackLeftBottom:
        return new XYZ(0.577350269, -0.577350269, 0.577350269);
      default:
        throw new ArgumentOutOfRangeException(ResourceStrings.jrn(783036312), (object) value, (string) null);
    }
  }

  /// <summary>
  /// Returns an up vector for the view. Each non-null result is perpendicular to the
  /// ToViewDirection result of the same case (their dot product is zero), and none has a Z
  /// component.
  /// </summary>
  public static XYZ ToUpDirection(this ZoomToFitCase value)
  {
    switch (value)
    {
      // The double click, all faces and all arrows return null, leaving the up direction to the
      // caller.
      case ZoomToFitCase.MButtonDblClk:
        return (XYZ) null;
      case ZoomToFitCase.FaceTop:
        return (XYZ) null;
      case ZoomToFitCase.FaceBack:
        return (XYZ) null;
      case ZoomToFitCase.FaceBottom:
        return (XYZ) null;
      case ZoomToFitCase.FaceFront:
        return (XYZ) null;
      case ZoomToFitCase.FaceLeft:
        return (XYZ) null;
      case ZoomToFitCase.FaceRight:
        return (XYZ) null;
      case ZoomToFitCase.ArrowTop:
        return (XYZ) null;
      case ZoomToFitCase.ArrowFront:
        return (XYZ) null;
      case ZoomToFitCase.ArrowBottom:
        return (XYZ) null;
      case ZoomToFitCase.ArrowBack:
        return (XYZ) null;
      case ZoomToFitCase.ArrowRight:
        return (XYZ) null;
      case ZoomToFitCase.ArrowLeft:
        return (XYZ) null;
      // Front and back edges use ±X as up, and left and right edges use ±Y. The top and bottom
      // edges of the same side share one up vector.
      case ZoomToFitCase.EdgeFronTop:
        return XYZ.Zero + XYZ.BasisX;
      case ZoomToFitCase.EdgeFrontBottom:
        return XYZ.Zero + XYZ.BasisX;
      case ZoomToFitCase.EdgeBackBottom:
        return XYZ.BasisX.Negate();
      case ZoomToFitCase.EdgeBackTop:
        return XYZ.BasisX.Negate();
      case ZoomToFitCase.EdgeLeftTop:
        return XYZ.BasisY.Negate();
      case ZoomToFitCase.EdgeLeftBottom:
        return XYZ.BasisY.Negate();
      case ZoomToFitCase.EdgeRightBottom:
        return XYZ.Zero + XYZ.BasisY;
      case ZoomToFitCase.EdgeRightTop:
        return XYZ.Zero + XYZ.BasisY;
      // Vertical edges get a horizontal diagonal up vector. For EdgeFrontRight the view is
      // (-0.7071, 0.7071, 0) and the up is (0.7071, 0.7071, 0), whose dot product is -0.5 + 0.5 =
      // 0.
      case ZoomToFitCase.EdgeFrontRight:
        return new XYZ(Math.Sqrt(2.0) * 0.5, Math.Sqrt(2.0) * 0.5, 0.0);
      case ZoomToFitCase.EdgeBackRight:
        return new XYZ(-Math.Sqrt(2.0) * 0.5, Math.Sqrt(2.0) * 0.5, 0.0);
      case ZoomToFitCase.EdgeBackLeft:
        return new XYZ(-Math.Sqrt(2.0) * 0.5, -Math.Sqrt(2.0) * 0.5, 0.0);
      case ZoomToFitCase.EdgeFrontLeft:
        return new XYZ(Math.Sqrt(2.0) * 0.5, -Math.Sqrt(2.0) * 0.5, 0.0);
      // Each corner returns the same up vector as the vertical edge it touches, top and bottom
      // alike. For CornerFrontRightTop, the view (-1/3, 1/3, -1/3) dotted with (0.7071, 0.7071, 0)
      // gives -0.2357 + 0.2357 = 0.
      case ZoomToFitCase.CornerFrontRightTop:
        return new XYZ(Math.Sqrt(2.0) * 0.5, Math.Sqrt(2.0) * 0.5, 0.0);
      case ZoomToFitCase.CornerBackRightTop:
        return new XYZ(-Math.Sqrt(2.0) * 0.5, Math.Sqrt(2.0) * 0.5, 0.0);
      case ZoomToFitCase.CornerBackLeftTop:
        return new XYZ(-Math.Sqrt(2.0) * 0.5, -Math.Sqrt(2.0) * 0.5, 0.0);
      case ZoomToFitCase.CornerFrontLeftTop:
        return new XYZ(Math.Sqrt(2.0) * 0.5, -Math.Sqrt(2.0) * 0.5, 0.0);
      case ZoomToFitCase.CornerFrontLeftBottom:
        return new XYZ(Math.Sqrt(2.0) * 0.5, -Math.Sqrt(2.0) * 0.5, 0.0);
      case ZoomToFitCase.CornerFrontRightBottom:
        return new XYZ(Math.Sqrt(2.0) * 0.5, Math.Sqrt(2.0) * 0.5, 0.0);
      case ZoomToFitCase.CornerBackRightBottom:
        return new XYZ(-Math.Sqrt(2.0) * 0.5, Math.Sqrt(2.0) * 0.5, 0.0);
      case ZoomToFitCase.CornerBackLeftBottom:
        return new XYZ(-Math.Sqrt(2.0) * 0.5, -Math.Sqrt(2.0) * 0.5, 0.0);
      default:
        throw new ArgumentOutOfRangeException(ResourceStrings.jrn(783036307), (object) value, (string) null);
    }
  }
}
