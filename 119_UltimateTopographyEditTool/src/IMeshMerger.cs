using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on MeshMerger, its implementation.
/// </summary>
internal interface IMeshMerger
{
    Autodesk.Revit.DB.Mesh MergeMeshes(IList<Autodesk.Revit.DB.Mesh> meshes);
}
