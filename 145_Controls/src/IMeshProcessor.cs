using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// Returns the combined vertex list and facet list as one pair, so both come from the same call.
/// </summary>
internal interface IMeshProcessor
{
    (IList<XYZ> mesh_vertices, IList<PolymeshFacet> mesh_facets) ProcessMeshes(Document p0, IList<Mesh> p1);
}
