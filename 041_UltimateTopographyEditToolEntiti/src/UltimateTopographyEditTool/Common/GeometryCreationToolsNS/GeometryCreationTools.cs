/*
 * Builds one geometry object from tessellated faces with Revit's TessellatedShapeBuilder,
 * returning null when the build yields nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Common.GeometryCreationToolsNS;

internal static class GeometryCreationTools
{
    internal static GeometryObject? GeometryObjectFromFaces(List<TessellatedFace> facesList)
    {
        var builder = new TessellatedShapeBuilder();
        // Null faces are skipped.
        facesList = facesList.Where(x => x != null).ToList();
        builder.Target = TessellatedShapeBuilderTarget.AnyGeometry;
        // All faces share one face set opened as a solid; the Mesh fallback allows a mesh result
        // instead.
        builder.OpenConnectedFaceSet(true);
        facesList.ForEach(x => builder.AddFace(x));
        builder.CloseConnectedFaceSet();
        builder.Fallback = TessellatedShapeBuilderFallback.Mesh;
        builder.Build();
        var result = builder.GetBuildResult();
        return result.AreObjectsAvailable 
            ? result.GetGeometricalObjects().First() 
            : null;
    }
}
