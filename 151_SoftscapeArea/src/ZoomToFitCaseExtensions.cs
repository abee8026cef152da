/*
 * Maps each view cube case to three values: a label fetched from ResourceStrings by an integer
 * key, a view direction, and an up direction as Revit XYZ vectors. The three methods are
 * independent switches over the same enum and share no state, so they can be called in any order.
 * A ZoomToFitCase value with no arm in a method falls into that method's default and throws.
 * MButtonDblClk has no view or up direction, and the face and arrow cases have a view direction
 * but no up direction, so callers get null from those arms and must check for it before using the
 * vector.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS; // the view cube cases, which 161 holds

/// <summary>
/// Extension methods, so a case can be queried directly, as in zoomToFit.GetViewDirection(). Being
/// internal, they are callable only from this assembly.
/// </summary>
internal static class ZoomToFitCaseExtensions
{
    /// <summary>
    /// Each case passes its own fixed integer key to ResourceStrings.GetString, so the text shown
    /// is decided by that lookup, not here.
    /// </summary>
    public static string GetDisplayName(this ZoomToFitCase zoomToFit)
    {
        switch (zoomToFit)
        {
            case ZoomToFitCase.MButtonDblClk:
                return ResourceStrings.GetString(-1037881794);

            case ZoomToFitCase.FaceTop:
                return ResourceStrings.GetString(-1037881818);

            case ZoomToFitCase.FaceBack:
                return ResourceStrings.GetString(-1037881351);

            case ZoomToFitCase.FaceBottom:
                return ResourceStrings.GetString(-1037881381);

            case ZoomToFitCase.FaceFront:
                return ResourceStrings.GetString(-1037881409);

            case ZoomToFitCase.FaceLeft:
                return ResourceStrings.GetString(-1037881456);

            case ZoomToFitCase.FaceRight:
                return ResourceStrings.GetString(-1037881486);

            case ZoomToFitCase.ArrowTop:
                return ResourceStrings.GetString(-1037881513);

            case ZoomToFitCase.ArrowFront:
                return ResourceStrings.GetString(-1037881559);

            case ZoomToFitCase.ArrowBottom:
                return ResourceStrings.GetString(-1037881587);

            case ZoomToFitCase.ArrowBack:
                return ResourceStrings.GetString(-1037882144);

            case ZoomToFitCase.ArrowRight:
                return ResourceStrings.GetString(-1037882171);

            case ZoomToFitCase.ArrowLeft:
                return ResourceStrings.GetString(-1037882215);

            case ZoomToFitCase.EdgeFronTop:
                return ResourceStrings.GetString(-1037882246);

            case ZoomToFitCase.EdgeFrontBottom:
                return ResourceStrings.GetString(-1037882285);

            case ZoomToFitCase.EdgeBackBottom:
                return ResourceStrings.GetString(-1037882323);

            case ZoomToFitCase.EdgeBackTop:
                return ResourceStrings.GetString(-1037882364);

            case ZoomToFitCase.EdgeLeftTop:
                return ResourceStrings.GetString(-1037881894);

            case ZoomToFitCase.EdgeLeftBottom:
                return ResourceStrings.GetString(-1037881936);

            case ZoomToFitCase.EdgeRightBottom:
                return ResourceStrings.GetString(-1037881973);

            case ZoomToFitCase.EdgeRightTop:
                return ResourceStrings.GetString(-1037882011);

            case ZoomToFitCase.EdgeFrontRight:
                return ResourceStrings.GetString(-1037882054);

            case ZoomToFitCase.EdgeBackRight:
                return ResourceStrings.GetString(-1037882091);

            case ZoomToFitCase.EdgeBackLeft:
                return ResourceStrings.GetString(-1037882643);

            case ZoomToFitCase.EdgeFrontLeft:
                return ResourceStrings.GetString(-1037882686);

            case ZoomToFitCase.CornerFrontRightTop:
                return ResourceStrings.GetString(-1037882726);

            case ZoomToFitCase.CornerBackRightTop:
                return ResourceStrings.GetString(-1037882773);

            case ZoomToFitCase.CornerBackLeftTop:
                return ResourceStrings.GetString(-1037882823);

            case ZoomToFitCase.CornerFrontLeftTop:
                return ResourceStrings.GetString(-1037882860);

            case ZoomToFitCase.CornerFrontLeftBottom:
                return ResourceStrings.GetString(-1037882398);

            case ZoomToFitCase.CornerFrontRightBottom:
                return ResourceStrings.GetString(-1037882443);

            case ZoomToFitCase.CornerBackRightBottom:
                return ResourceStrings.GetString(-1037882489);

            case ZoomToFitCase.CornerBackLeftBottom:
                return ResourceStrings.GetString(-1037882538);

            // Any value without an arm, such as an integer cast to ZoomToFitCase, throws. The
            // parameter name comes from a resource key and the offending value is attached as the
            // actual value.
            default:
                throw new ArgumentOutOfRangeException(ResourceStrings.GetString(-1037882586), zoomToFit, null);
        }
    }

    /// <summary>
    /// The view direction is the negated outward normal of the named side of the cube, with Top at
    /// +Z, Front at -Y, Back at +Y, Left at -X and Right at +X. For example, FaceTop looks along -Z
    /// and FaceFront looks along +Y.
    /// </summary>
    public static Autodesk.Revit.DB.XYZ GetViewDirection(this ZoomToFitCase zoomToFit)
    {
        switch (zoomToFit)
        {
            // No direction is defined for this case, so the caller receives null rather than a
            // vector.
            case ZoomToFitCase.MButtonDblClk:
                return null;

            case ZoomToFitCase.FaceTop:
                return Autodesk.Revit.DB.XYZ.BasisZ.Negate();

            case ZoomToFitCase.FaceBack:
                return Autodesk.Revit.DB.XYZ.BasisY.Negate();

            case ZoomToFitCase.FaceBottom:
                return Autodesk.Revit.DB.XYZ.BasisZ;

            case ZoomToFitCase.FaceFront:
                return Autodesk.Revit.DB.XYZ.BasisY;

            case ZoomToFitCase.FaceLeft:
                return Autodesk.Revit.DB.XYZ.BasisX;

            case ZoomToFitCase.FaceRight:
                return Autodesk.Revit.DB.XYZ.BasisX.Negate();

            // Each arrow case returns the same vector as the face of the same name, so ArrowTop
            // and FaceTop produce an identical view direction.
            case ZoomToFitCase.ArrowTop:
                return Autodesk.Revit.DB.XYZ.BasisZ.Negate();

            case ZoomToFitCase.ArrowFront:
                return Autodesk.Revit.DB.XYZ.BasisY;

            case ZoomToFitCase.ArrowBottom:
                return Autodesk.Revit.DB.XYZ.BasisZ;

            case ZoomToFitCase.ArrowBack:
                return Autodesk.Revit.DB.XYZ.BasisY.Negate();

            case ZoomToFitCase.ArrowRight:
                return Autodesk.Revit.DB.XYZ.BasisX.Negate();

            case ZoomToFitCase.ArrowLeft:
                return Autodesk.Revit.DB.XYZ.BasisX;

            // An edge direction is the sum of its two face directions scaled by Math.Sqrt(2) * 0.5
            // ≈ 0.7071. For EdgeFronTop, FaceFront (0,1,0) plus FaceTop (0,0,-1) gives (0, 0.7071,
            // -0.7071), whose length is sqrt(0.5 + 0.5) = 1.
            case ZoomToFitCase.EdgeFronTop:
                return new Autodesk.Revit.DB.XYZ(0, Math.Sqrt(2) * 0.5, -Math.Sqrt(2) * 0.5);

            case ZoomToFitCase.EdgeFrontBottom:
                return new Autodesk.Revit.DB.XYZ(0, Math.Sqrt(2) * 0.5, Math.Sqrt(2) * 0.5);

            case ZoomToFitCase.EdgeBackBottom:
                return new Autodesk.Revit.DB.XYZ(0, -Math.Sqrt(2) * 0.5, Math.Sqrt(2) * 0.5);

            case ZoomToFitCase.EdgeBackTop:
                return new Autodesk.Revit.DB.XYZ(0, -Math.Sqrt(2) * 0.5, -Math.Sqrt(2) * 0.5);

            case ZoomToFitCase.EdgeLeftTop:
                return new Autodesk.Revit.DB.XYZ(Math.Sqrt(2) * 0.5, 0, -Math.Sqrt(2) * 0.5);

            case ZoomToFitCase.EdgeLeftBottom:
                return new Autodesk.Revit.DB.XYZ(Math.Sqrt(2) * 0.5, 0, Math.Sqrt(2) * 0.5);

            case ZoomToFitCase.EdgeRightBottom:
                return new Autodesk.Revit.DB.XYZ(-Math.Sqrt(2) * 0.5, 0, Math.Sqrt(2) * 0.5);

            case ZoomToFitCase.EdgeRightTop:
                return new Autodesk.Revit.DB.XYZ(-Math.Sqrt(2) * 0.5, 0, -Math.Sqrt(2) * 0.5);

            case ZoomToFitCase.EdgeFrontRight:
                // The four vertical edges lie in the XY plane. For EdgeFrontRight, FaceRight
                // (-1,0,0) plus FaceFront (0,1,0) gives (-0.7071, 0.7071, 0).
                return new Autodesk.Revit.DB.XYZ(-Math.Sqrt(2) * 0.5, Math.Sqrt(2) * 0.5, 0);

            case ZoomToFitCase.EdgeBackRight:
                return new Autodesk.Revit.DB.XYZ(-Math.Sqrt(2) * 0.5, -Math.Sqrt(2) * 0.5, 0);

            case ZoomToFitCase.EdgeBackLeft:
                return new Autodesk.Revit.DB.XYZ(Math.Sqrt(2) * 0.5, -Math.Sqrt(2) * 0.5, 0);

            case ZoomToFitCase.EdgeFrontLeft:
                return new Autodesk.Revit.DB.XYZ(Math.Sqrt(2) * 0.5, Math.Sqrt(2) * 0.5, 0);

            // The corner signs come from the three faces named. Right gives -X, Front gives +Y and
            // Top gives -Z, and Math.Sqrt(1) / 3 evaluates to 1/3. So CornerFrontRightTop is
            // (-0.3333, 0.3333, -0.3333).
            case ZoomToFitCase.CornerFrontRightTop:
                return new Autodesk.Revit.DB.XYZ(-Math.Sqrt(1) / 3, Math.Sqrt(1) / 3, -Math.Sqrt(1) / 3);

            case ZoomToFitCase.CornerBackRightTop:
                return new Autodesk.Revit.DB.XYZ(-Math.Sqrt(1) / 3, -Math.Sqrt(1) / 3, -Math.Sqrt(1) / 3);

            case ZoomToFitCase.CornerBackLeftTop:
                return new Autodesk.Revit.DB.XYZ(Math.Sqrt(1) / 3, -Math.Sqrt(1) / 3, -Math.Sqrt(1) / 3);

            case ZoomToFitCase.CornerFrontLeftTop:
                return new Autodesk.Revit.DB.XYZ(Math.Sqrt(1) / 3, Math.Sqrt(1) / 3, -Math.Sqrt(1) / 3);

            case ZoomToFitCase.CornerFrontLeftBottom:
                return new Autodesk.Revit.DB.XYZ(Math.Sqrt(1) / 3, Math.Sqrt(1) / 3, Math.Sqrt(1) / 3);

            case ZoomToFitCase.CornerFrontRightBottom:
                return new Autodesk.Revit.DB.XYZ(-Math.Sqrt(1) / 3, Math.Sqrt(1) / 3, Math.Sqrt(1) / 3);

            case ZoomToFitCase.CornerBackRightBottom:
                return new Autodesk.Revit.DB.XYZ(-Math.Sqrt(1) / 3, -Math.Sqrt(1) / 3, Math.Sqrt(1) / 3);

            case ZoomToFitCase.CornerBackLeftBottom:
                // This arm uses literal components of 0.577350269 with signs (+, -, +), which is
                // the combination of the Left, Back and Bottom faces under the same sign
                // convention.
                return new Autodesk.Revit.DB.XYZ(0.577350269, -0.577350269, 0.577350269);

            // This is the same fallback as in GetDisplayName, with its own resource key for the
            // parameter name.
            default:
                throw new ArgumentOutOfRangeException(ResourceStrings.GetString(-1037882605), zoomToFit, null);
        }
    }

    /// <summary>
    /// This returns the camera's up vector for the edge and corner views only. In each shown pair,
    /// the up vector has zero dot product with the matching GetViewDirection vector.
    /// </summary>
    public static Autodesk.Revit.DB.XYZ GetUpDirection(this ZoomToFitCase zoomToFit)
    {
        switch (zoomToFit)
        {
            // Faces, arrows and the double-click case all return null here, so a caller combining
            // both methods gets a view direction with no up vector for them.
            case ZoomToFitCase.MButtonDblClk:
                return null;

            case ZoomToFitCase.FaceTop:
                return null;

            case ZoomToFitCase.FaceBack:
                return null;

            case ZoomToFitCase.FaceBottom:
                return null;

            case ZoomToFitCase.FaceFront:
                return null;

            case ZoomToFitCase.FaceLeft:
                return null;

            case ZoomToFitCase.FaceRight:
                return null;

            case ZoomToFitCase.ArrowTop:
                return null;

            case ZoomToFitCase.ArrowFront:
                return null;

            case ZoomToFitCase.ArrowBottom:
                return null;

            case ZoomToFitCase.ArrowBack:
                return null;

            case ZoomToFitCase.ArrowRight:
                return null;

            case ZoomToFitCase.ArrowLeft:
                return null;

            // Front and back edges along the top and bottom use ±X as up. For EdgeFronTop, the
            // view (0, 0.7071, -0.7071) dotted with (1,0,0) gives 0.
            case ZoomToFitCase.EdgeFronTop:
                return Autodesk.Revit.DB.XYZ.BasisX;

            case ZoomToFitCase.EdgeFrontBottom:
                return Autodesk.Revit.DB.XYZ.BasisX;

            case ZoomToFitCase.EdgeBackBottom:
                return Autodesk.Revit.DB.XYZ.BasisX.Negate();

            case ZoomToFitCase.EdgeBackTop:
                return Autodesk.Revit.DB.XYZ.BasisX.Negate();

            // Left and right edges along the top and bottom use ±Y, which has no component along
            // their view vectors. Those view vectors have a zero Y component.
            case ZoomToFitCase.EdgeLeftTop:
                return Autodesk.Revit.DB.XYZ.BasisY.Negate();

            case ZoomToFitCase.EdgeLeftBottom:
                return Autodesk.Revit.DB.XYZ.BasisY.Negate();

            case ZoomToFitCase.EdgeRightBottom:
                return Autodesk.Revit.DB.XYZ.BasisY;

            case ZoomToFitCase.EdgeRightTop:
                return Autodesk.Revit.DB.XYZ.BasisY;

            // For the vertical edges, up is a horizontal diagonal. For EdgeFrontRight, the view
            // (-0.7071, 0.7071, 0) dotted with the up (0.7071, 0.7071, 0) gives -0.5 + 0.5 = 0.
            case ZoomToFitCase.EdgeFrontRight:
                return new Autodesk.Revit.DB.XYZ(Math.Sqrt(2) * 0.5, Math.Sqrt(2) * 0.5, 0);

            case ZoomToFitCase.EdgeBackRight:
                return new Autodesk.Revit.DB.XYZ(-Math.Sqrt(2) * 0.5, Math.Sqrt(2) * 0.5, 0);

            case ZoomToFitCase.EdgeBackLeft:
                return new Autodesk.Revit.DB.XYZ(-Math.Sqrt(2) * 0.5, -Math.Sqrt(2) * 0.5, 0);

            case ZoomToFitCase.EdgeFrontLeft:
                return new Autodesk.Revit.DB.XYZ(Math.Sqrt(2) * 0.5, -Math.Sqrt(2) * 0.5, 0);

            // Each corner reuses the up vector of the vertical edge it sits on, so a top corner
            // and the bottom corner beneath it share one up vector. For CornerFrontRightTop, the
            // view (-1/3, 1/3, -1/3) dotted with (0.7071, 0.7071, 0) gives -0.2357 + 0.2357 = 0.
            case ZoomToFitCase.CornerFrontRightTop:
                return new Autodesk.Revit.DB.XYZ(Math.Sqrt(2) * 0.5, Math.Sqrt(2) * 0.5, 0);

            case ZoomToFitCase.CornerBackRightTop:
                return new Autodesk.Revit.DB.XYZ(-Math.Sqrt(2) * 0.5, Math.Sqrt(2) * 0.5, 0);

            case ZoomToFitCase.CornerBackLeftTop:
                return new Autodesk.Revit.DB.XYZ(-Math.Sqrt(2) * 0.5, -Math.Sqrt(2) * 0.5, 0);

            case ZoomToFitCase.CornerFrontLeftTop:
                return new Autodesk.Revit.DB.XYZ(Math.Sqrt(2) * 0.5, -Math.Sqrt(2) * 0.5, 0);

            case ZoomToFitCase.CornerFrontLeftBottom:
                return new Autodesk.Revit.DB.XYZ(Math.Sqrt(2) * 0.5, -Math.Sqrt(2) * 0.5, 0);

            case ZoomToFitCase.CornerFrontRightBottom:
                return new Autodesk.Revit.DB.XYZ(Math.Sqrt(2) * 0.5, Math.Sqrt(2) * 0.5, 0);

            case ZoomToFitCase.CornerBackRightBottom:
                return new Autodesk.Revit.DB.XYZ(-Math.Sqrt(2) * 0.5, Math.Sqrt(2) * 0.5, 0);

            case ZoomToFitCase.CornerBackLeftBottom:
                return new Autodesk.Revit.DB.XYZ(-Math.Sqrt(2) * 0.5, -Math.Sqrt(2) * 0.5, 0);

            // Values with no arm throw here, just as they do in the other two methods.
            default:
                throw new ArgumentOutOfRangeException(ResourceStrings.GetString(-1037882612), zoomToFit, null);
        }
    }
}
