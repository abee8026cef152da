/*
 * Builds one Revit Mesh from a list of tessellated faces by passing them to
 * TessellatedShapeBuilder as a single connected face set and returning the first Mesh among the
 * build results; an exception, or results with no Mesh, gives null.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MeshCreationUtilsNS;

/// <summary>
/// класс содержит функции создания Mesh на основе коллекции TessellatedFace
/// </summary>
internal class MeshCreationUtils : IMeshCreationUtils
{
    /// <inheritdoc />
    public Mesh Create(IList<TessellatedFace> tessFaces)
    {
        try
        {
            var builder = new TessellatedShapeBuilder();

            builder.OpenConnectedFaceSet(true);

            foreach (var tessellatedFace in tessFaces)
            {
                builder.AddFace(tessellatedFace);
            }

            builder.CloseConnectedFaceSet();

            // Salvage lets the builder keep what it can when the faces do not form the requested
            // shape.
            builder.Fallback = TessellatedShapeBuilderFallback.Salvage;

            builder.Target = TessellatedShapeBuilderTarget.Mesh;

            builder.Build();

            var geometricalObjects = builder.GetBuildResult().GetGeometricalObjects();

            var mesh = geometricalObjects.FirstOrDefault(x => x is Mesh) as Mesh;

            return mesh!;
        }
        catch
        {
            // Callers get null instead of an exception when the build fails.
            return null!;
        }
    }
}
