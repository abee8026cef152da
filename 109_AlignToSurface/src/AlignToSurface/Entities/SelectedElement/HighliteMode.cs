namespace AlignToSurface.Entities.SelectedElement;

/// <summary>
/// How a picked host is highlighted, after the display styles of the open views: by view overrides, by painted faces, or
/// both.
/// </summary>
public enum HighliteMode
{
    StandardOnly,
    RealisticOnly,
    StandardAndRealistic
}
