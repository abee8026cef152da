namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal enum PlantingLayout
{
    /// <summary>
    /// Layout patterns that can be chosen for working out plant counts from spacing.
    /// </summary>
    Dense = 0,
    Triangular = 1,
    Rectangular = 2,
}
