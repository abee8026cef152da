/*
 * Builds one closed shape from tessellated faces with Revit's TessellatedShapeBuilder and skips
 * null faces. It asks for a solid but allows salvage, and returns the first resulting geometry
 * object, or null when nothing could be built.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal static class FaceSetBuilder2
{
    internal static GeometryObject BuildSolid(List<TessellatedFace> a)
    {
        TessellatedShapeBuilder shapeBuilder = new TessellatedShapeBuilder();
        a = a.Where<TessellatedFace>(face => face != null).ToList<TessellatedFace>();
        shapeBuilder.OpenConnectedFaceSet(true);
        a.ForEach(new System.Action<TessellatedFace>(shapeBuilder.AddFace));
        shapeBuilder.CloseConnectedFaceSet();
        shapeBuilder.Target = TessellatedShapeBuilderTarget.Solid;
        // Salvage lets the builder return partial geometry instead of failing, so the result may
        // not be a true solid.
        shapeBuilder.Fallback = TessellatedShapeBuilderFallback.Salvage;
        shapeBuilder.Build();
        TessellatedShapeBuilderResult buildResult = shapeBuilder.GetBuildResult();
        return !buildResult.AreObjectsAvailable ? (GeometryObject)null : buildResult.GetGeometricalObjects().First<GeometryObject>();
    }
}
