namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using System.Collections.Generic;

/// <summary>
/// Joins the generated triangles with the existing topography triangles along the given border
/// sets.
/// </summary>
internal interface ITriangleJoiner
{
  IList<ITriangle> JoinTriangles(Document doc, IList<ITriangle> triangles, IList<TriangleBorderSet> borderSets, ExcavationOptions options, List<ITriangle> existingTriangles);
}
