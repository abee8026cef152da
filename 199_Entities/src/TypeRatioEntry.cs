namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// One plant type's share in a mix, given both as an amount and as a percent.
/// </summary>
internal sealed class TypeRatioEntry
{
    public string TypeId { get; set; }

    public int RatioAmount { get; set; }

    public double RatioPercent { get; set; }

    public double NoOverlap { get; set; }

    public double Density { get; set; }
}
