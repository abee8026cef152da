using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class PredicateHolder
{
    /// <summary>
    /// Starts enabled, so a new holder applies markerPredicate until something turns it off.
    /// </summary>
    bool isEnabled = true;
    /// <summary>
    /// Defaults to the AcceptsMarker method group, which must be static because a field initializer
    /// cannot refer to the instance.
    /// </summary>
    Func<CanvasPointMarker, bool> markerPredicate = AcceptsMarker;

    public PredicateHolder()
    {
    }
}
