using g3;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB;
using ClipperLib = Clipper2Lib;
using trr = TriangulationResult.TriangleResult;
using pts = TriangulationResult.Point;
using vs = TriangulationResult.Vector;
using edt = TriangulationResult.EdgeDictionary;
using Curve = Autodesk.Revit.DB.Curve;
using Autodesk.Revit.DB.DirectContext3D;

/// <summary>
/// Holds no members in this part of the class.
/// </summary>
internal static class TriangleMeshCache
{
}
