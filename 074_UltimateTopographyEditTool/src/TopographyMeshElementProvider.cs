/*
 * Turns a topography surface into one element group for geometry matching. CollectParts returns an
 * empty list for a null element, for any element that is not a TopographySurface, or for a surface
 * with no mesh. Otherwise it returns a single ElementGroup holding a TopographyMeshBuilder over
 * that mesh, the document and the given transform.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyMeshElementProvider :
    MeshElementProviderBase, IPartCollector
{
    public IList<ElementGroup> CollectParts(
        Document document,
        Element element,
        Transform transform)
    {
        if (element == null)
            return new List<ElementGroup>();

        if (!(element is TopographySurface topography))
            return new List<ElementGroup>();

        var mesh = GetMesh(topography);
        if (mesh == null)
            return new List<ElementGroup>();

        var triangle = new TopographyMeshBuilder(document, mesh, transform);
        var geometric = new ElementGroup(document, new List<IGeometryMatcher>() { triangle });

        return new List<ElementGroup>() { geometric };
    }

    private Mesh GetMesh(
        TopographySurface topography)
    {
        // Takes the first Mesh in the surface's geometry; a null here makes CollectParts return an
        // empty list.
        return topography
            .get_Geometry(new Options())
            .FirstOrDefault(x => x is Mesh) as Mesh;
    }
}
