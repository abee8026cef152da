namespace ResultingSurfaceIoC;

/// <summary>
/// The part of the excavation a triangle belongs to: its bottom, its slopes (the profile's own, added or backward), a
/// vertical face, or a triangle that faces down.
/// </summary>
internal enum TriType
{
    Undefined,
    Bottom,
    Slope,
    AdditionalSlope,
    BackwardSlope,
    Vertical,
    UpsideDown
}
