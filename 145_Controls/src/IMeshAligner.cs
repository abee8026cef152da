using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.StaticClasses.PublicAlignerNS;

/// <summary>
/// The ids and meshes are passed as separate lists.
/// </summary>
internal interface IMeshAligner
{
    void AlignMeshes(UIApplication uiapp, IList<ElementId> ids, IList<Mesh> meshes, AlignSettings settings);
}
