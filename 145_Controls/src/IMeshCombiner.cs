using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IMeshCombiner
{
    /// <summary>
    /// Returns one mesh from a list of meshes.
    /// </summary>
    Mesh CombineMeshes(IList<Mesh> p0);
}
