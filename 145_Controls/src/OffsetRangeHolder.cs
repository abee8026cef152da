namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal sealed partial class OffsetRangeHolder
{
    private PointBaseKind pointBaseKind;
    private double offset;

    /// <summary>
    /// Both inputs are validated and then copied into the fields.
    /// </summary>
    public OffsetRangeHolder(PointBaseKind pointBaseKind, double offset)
    {
        ValidateInput(pointBaseKind);
        ValidateInput(offset);
        this.pointBaseKind = pointBaseKind;
        this.offset = offset;
    }
}
