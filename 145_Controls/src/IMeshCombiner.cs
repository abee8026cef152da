using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IMeshCombiner
{
    /// <summary>
    /// Returns one mesh from a list of meshes.
    /// </summary>
    Mesh CombineMeshes(IList<Mesh> p0);
}
