/*
 * Produces add-face areas for a topography surface by taking the first mesh in its geometry. That
 * mesh becomes a single area with one mesh sub-area. A null element, any other element type, or
 * geometry without a mesh gives an empty list.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS.AddFaceAreaAnalyserNS.TopographySurfaceAddFaceAreaAnalyserNS;

internal class TopographySurfaceAddFaceAreaAnalyser : ITopographySurfaceAddFaceAreaAnalyser
{
    public IList<AddFaceArea> Analyse(Document mainDocument, Element element, Transform transform)
    {
        if (element is null)
        {
            return new List<AddFaceArea>();
        }

        if (element is not TopographySurface topo)
        {
            return new List<AddFaceArea>();
        }

        var mesh = GetMesh(topo);
        if (mesh is null)
        {
            return new List<AddFaceArea>();
        }

        var subArea = new MeshSubArea(mainDocument, mesh, transform);
        var addFace = new AddFaceArea(mainDocument, new List<ISubArea> { subArea });
        return new List<AddFaceArea> { addFace };
    }

    private Mesh? GetMesh(TopographySurface topo)
    {
        // Only the first mesh is used; any later meshes in the geometry are ignored.
        return topo.get_Geometry(new Options()).FirstOrDefault(x => x is Mesh) as Mesh;
    }
}
