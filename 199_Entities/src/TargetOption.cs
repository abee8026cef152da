namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal enum TargetOption
{
    /// <summary>
    /// The members carry only numeric identity, and the values start at 1 rather than 0.
    /// </summary>
    Target1 = 1,
    Target2 = 2,
    Target3 = 3,
    Target4 = 4,
    Target5 = 5,
    Target6 = 6,
    Target7 = 7,
    Target8 = 8,
}
