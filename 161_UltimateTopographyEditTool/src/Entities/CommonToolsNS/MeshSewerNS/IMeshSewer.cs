/*
 * Takes a list of Revit meshes and returns one Mesh from Sew.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MeshSewerNS
{
    internal interface IMeshSewer
    {
        Mesh Sew(IList<Mesh> meshes);
    }
}
