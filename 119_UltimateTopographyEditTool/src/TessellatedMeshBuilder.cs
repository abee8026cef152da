/*
 * Builds a single Revit Mesh from a list of tessellated faces through TessellatedShapeBuilder. It
 * returns null when the result holds no Mesh or when any step throws.
 */
using Autodesk.Revit.DB;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TessellatedMeshBuilder : IMeshBuilder
{
    public Mesh BuildMesh(System.Collections.Generic.IList<TessellatedFace> map)
    {
        try
        {
            var builderL = new TessellatedShapeBuilder();
            // All faces go into one connected face set, and passing true asks the builder to treat
            // it as a solid.
            builderL.OpenConnectedFaceSet(true);

            foreach (var t in map)
            {
                builderL.AddFace(t);
            }
            builderL.CloseConnectedFaceSet();
            builderL.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            // The AnyGeometry target with a Mesh fallback lets the build still produce a mesh when
            // a solid cannot be formed. Only the first Mesh among the resulting objects is
            // returned, so a result holding only a solid gives null.
            builderL.Fallback = TessellatedShapeBuilderFallback.Mesh;

            builderL.Build();
            var result = builderL.GetBuildResult()
                .GetGeometricalObjects()
                .FirstOrDefault(it => it is Mesh);

            return result as Mesh;
        }
        catch
        {
            return null;
        }
    }
}
