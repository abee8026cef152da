/*
 * Turns a TopographySurface into one geometry tester for the document. CollectInstances returns an
 * empty list for a null element, a non-topography element or geometry without a mesh; otherwise it
 * returns one ElementSet2 holding one MeshItem built from the document, mesh and transform.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyMeshProvider : MeshProviderBase , IInstanceCollector {
  public TopographyMeshProvider() { }

  public IList<ElementSet2> CollectInstances( Document document, Element element,
                                              Transform transform ) {
    if ( element == null ) return new List<ElementSet2>();

    TopographySurface topoSurface = element as TopographySurface;
    if ( topoSurface == null ) return new List<ElementSet2>();

    Mesh mesh = this.GetMesh( topoSurface );
    if ( mesh == null ) return new List<ElementSet2>();

    MeshItem meshItem = new MeshItem( document, mesh, transform );
    ElementSet2 elementSet = new ElementSet2( document, new List<IGeometryTester> { meshItem } );
    return new List<ElementSet2> { elementSet };
  }

  private Mesh GetMesh( TopographySurface topoSurface ) {
    // Uses default Options and takes only the first Mesh in the geometry; any further meshes are
    // ignored.
    GeometryObject geoObj
        = topoSurface.get_Geometry( new Options() ).FirstOrDefault( geometry => geometry is Mesh );
    Mesh mesh = geoObj as Mesh;
    return mesh;
  }
}
