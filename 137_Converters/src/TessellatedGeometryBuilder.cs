/*
 * Builds one geometry object from tessellated faces, asking Revit for a solid with a mesh as
 * fallback. Returns null when the builder produces nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

static class TessellatedGeometryBuilder
{
 internal static GeometryObject BuildGeometry(List<TessellatedFace> faces)
 {
  var tessellatedShapeBuilder = new TessellatedShapeBuilder();
  // Faces with a non-finite averaged normal are dropped; the caller's list itself is not changed.
  faces = faces.Where(t => t.NormalAveraged.IsFinite()).ToList();
  tessellatedShapeBuilder.OpenConnectedFaceSet(true);
  faces.ForEach(tessellatedShapeBuilder.AddFace);
  tessellatedShapeBuilder.CloseConnectedFaceSet();
  tessellatedShapeBuilder.Target = TessellatedShapeBuilderTarget.Solid;
  tessellatedShapeBuilder.Fallback = TessellatedShapeBuilderFallback.Mesh;
  tessellatedShapeBuilder.Build();
  var result = tessellatedShapeBuilder.GetBuildResult();
  // Only the first built object is returned.
  return result.AreObjectsAvailable ? result.GetGeometricalObjects().First() : null;
 }
}
