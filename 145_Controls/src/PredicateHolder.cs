using System;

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
