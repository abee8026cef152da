
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Whether the toposolid slab service may go on (ToposolidSlabService asks IsReady).
/// </summary>
internal interface IReadyCheck
{
    bool IsReady();
}
