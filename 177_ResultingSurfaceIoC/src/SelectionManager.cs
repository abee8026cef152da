namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The selection of the view that the rectangle pick step works with.
/// </summary>
internal interface SelectionManager
{
}
