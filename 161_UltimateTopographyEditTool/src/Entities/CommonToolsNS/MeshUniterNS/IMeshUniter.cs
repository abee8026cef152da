/*
 * Unite takes a Document and a list of meshes and returns a named tuple of XYZ vertices and
 * PolymeshFacet facets.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MeshUniterNS
{
    internal interface IMeshUniter
    {
        (IList<XYZ> vertices, IList<PolymeshFacet> facets) Unite(Document doc, IList<Mesh> meshes);
    }
}
