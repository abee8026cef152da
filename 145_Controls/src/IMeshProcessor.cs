using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Returns the combined vertex list and facet list as one pair, so both come from the same call.
/// </summary>
internal interface IMeshProcessor
{
    (IList<XYZ> mesh_vertices, IList<PolymeshFacet> mesh_facets) ProcessMeshes(Document p0, IList<Mesh> p1);
}
