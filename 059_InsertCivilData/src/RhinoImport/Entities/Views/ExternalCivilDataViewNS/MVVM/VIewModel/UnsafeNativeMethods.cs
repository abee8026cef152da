/*
 * Declares a P/Invoke binding into the native rhcommon_c library, plus an enum of native geometry
 * type codes.
 */
using System;
using System.Runtime.InteropServices;

namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
  static class UnsafeNativeMethods
  {
    /// <summary>
    /// Both arguments and the result are untyped IntPtr values, so managed code does no marshalling
    /// or null checking here, and the Cdecl convention must match the native export.
    /// </summary>
    [DllImport("rhcommon_c", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr ON_SubD_GetSurfaceBrep(IntPtr pConstSubD, IntPtr toBrepParameters);

    /// <summary>
    /// Every member has an explicit value, so adding or reordering members leaves the existing
    /// codes unchanged. The numbering skips some integers, such as 16 and 18, and Invalid is -1.
    /// </summary>
    internal enum OnGeometryTypeConsts
    {
      Invalid = -1, // for marshalling nullptr
      ON_Geometry = 0,
      ON_Curve = 1,
      ON_NurbsCurve = 2,
      ON_PolyCurve = 3,
      ON_PolylineCurve = 4,
      ON_ArcCurve = 5,
      ON_LineCurve = 6,
      ON_Mesh = 7,
      ON_Point = 8,
      ON_TextDot = 9,
      ON_Surface = 10,
      ON_Brep = 11,
      ON_NurbsSurface = 12,
      ON_RevSurface = 13,
      ON_PlaneSurface = 14,
      ON_ClippingPlaneSurface = 15,
      ON_Hatch = 17,
      ON_SumSurface = 19,
      ON_BrepFace = 20,
      ON_BrepEdge = 21,
      ON_InstanceReference = 23,
      ON_Extrusion = 24,
      ON_PointCloud = 26,
      ON_DetailView = 27,
      ON_Light = 32,
      ON_PointGrid = 33,
      ON_MorphControl = 34,
      ON_BrepLoop = 35,
      ON_BrepTrim = 36,
      ON_TextContent = 37,
      ON_Leader = 38,
      ON_SubD = 39,
      ON_DimLinear = 40,
      ON_DimAngular = 41,
      ON_DimRadial = 42,
      ON_DimOrdinate = 43,
      ON_Centermark = 44,
      ON_Text = 45,
    }
  }
}
