namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal sealed partial class OffsetRangeHolder
{
    private PointBaseKind pointBaseKind;
    private double offset;

    /// <summary>
    /// Both inputs are validated, but neither is copied into the fields, so the fields keep their
    /// default values.
    /// </summary>
    public OffsetRangeHolder(PointBaseKind pointBaseKind, double offset)
    {
        ValidateInput(pointBaseKind);
        ValidateInput(offset);
    }
}
