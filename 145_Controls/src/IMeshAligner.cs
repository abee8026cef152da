using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.StaticClasses.PublicAlignerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// The ids and meshes are passed as separate lists.
/// </summary>
internal interface IMeshAligner
{
    void AlignMeshes(UIApplication uiapp, IList<ElementId> ids, IList<Mesh> meshes, AlignSettings settings);
}
