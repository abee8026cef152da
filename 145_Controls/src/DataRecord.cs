using Controls;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Immutable settings record. Only Mode is exposed; the other constructor values stay private.
/// </summary>
internal sealed class DataRecord
{
    private readonly PointSettingsMode mode;
    private readonly SplitMethod topoPointDecider;
    private readonly int count;
    private readonly double pointMaxZ;
    private readonly bool isTriMaxMin;
    public DataRecord(PointSettingsMode mode, SplitMethod topoPointDecider, int count, double pointMaxZ)
    {
        this.mode = mode;
        this.topoPointDecider = topoPointDecider;
        this.count = count;
        this.pointMaxZ = pointMaxZ;
    }
    public PointSettingsMode Mode => mode;
}
