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
