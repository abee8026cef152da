namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal enum SurfaceLayerSide
{
    /// <summary>
    /// Chooses which face of a layered host is used, either the finish faces or the core faces, top
    /// or bottom.
    /// </summary>
    FinishTop = 0,
    FinishBot = 1,
    CoreTop = 2,
    CoreBot = 3,
}
