/*
 * Wraps a topography surface's mesh as a single add-face area, with one MeshSubArea under the
 * given transform. A null element, a non-topography element, or geometry without a mesh gives an
 * empty list.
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
            return new List<AddFaceArea>();

        if (element is not TopographySurface topo)
            return new List<AddFaceArea>();

        Mesh mesh = GetMesh(topo);
        if (mesh is null)
            return new List<AddFaceArea>();

        MeshSubArea meshSubArea = new MeshSubArea(mainDocument, mesh, transform);
        AddFaceArea addFaceArea = new AddFaceArea(mainDocument, new List<ISubArea> { meshSubArea });
        return new List<AddFaceArea> { addFaceArea };
    }

    private Mesh GetMesh(TopographySurface topo)
    {
        GeometryElement topoGeom = topo.get_Geometry(new Options());
        // Only the first Mesh found in the geometry is used, and any later meshes or other objects
        // are ignored.
        return topoGeom.FirstOrDefault(x => x is Mesh) as Mesh;
    }
}
