/*
 * Holds three preview geometries, an optional numeric value, the input tracker, the mode
 * controller and a native window handle, and raises Updated or Cancelled.
 */
using System;

internal sealed class ModelState
{
    private readonly ModeController _modeController;
    private readonly GeometryHelper _geometryHelper;
    private PreviewGeometry _firstGeometry;
    private readonly InputTracker _inputTracker;
    private PreviewGeometry _secondGeometry;
    /// <summary>
    /// Nullable, so this state can also hold no value at all.
    /// </summary>
    private double? _value;
    private PreviewGeometry _thirdGeometry;
    private readonly nint _windowHandle;

    public event Action Updated;
    public event Action Cancelled;
}
