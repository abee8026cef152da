namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The container's selection manager (registered for SelectionManager), handed to the list presenter's edit step.
/// </summary>
internal sealed class ViewSelectionManager : SelectionManager
{
}
