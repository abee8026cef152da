/*
 * Builds one Revit geometry object from tessellated faces: faces for which DoesItContainEdges is
 * true go into a single connected face set. The builder then asks for a solid and falls back to
 * salvage.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

internal static class TessellatedGeometryBuilder
{
    internal static GeometryObject BuildTessellatedGeometry(List<TessellatedFace> tessellatedFaces)
    {
        var tessellatedShapeBuilder = new TessellatedShapeBuilder();
        tessellatedFaces = tessellatedFaces.Where(a => a.DoesItContainEdges()).ToList();
        tessellatedShapeBuilder.OpenConnectedFaceSet(true);
        tessellatedFaces.ForEach(a => tessellatedShapeBuilder.TryToAddFace(a));
        tessellatedShapeBuilder.CloseConnectedFaceSet();
        tessellatedShapeBuilder.Target = TessellatedShapeBuilderTarget.Solid;
        tessellatedShapeBuilder.Fallback = TessellatedShapeBuilderFallback.Salvage;
        tessellatedShapeBuilder.Build();
        var buildResult = tessellatedShapeBuilder.GetBuildResult();
        if (!buildResult.AreObjectsAvailable)
        {
            return null;
        }
        // Only the first built object is returned, even if salvage produced several; null means
        // nothing could be built.
        return buildResult.GetGeometricalObjects().First();
    }
}
