namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Immutable pair of low and high values tied to one point kind.
/// </summary>
internal sealed class BoundaryOffset
{
    private readonly double lowValue;
    private readonly double highValue;
    private readonly PointBaseKind pointKind;
    public BoundaryOffset(double lowValue, double highValue, PointBaseKind pointKind)
    {
        this.lowValue = lowValue;
        this.highValue = highValue;
        this.pointKind = pointKind;
    }
}
