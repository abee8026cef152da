namespace CurveDrawerNS.Misc;

/// <summary>
/// The line styles of the drawer's graphics: the preview, dimensions, additional geometry and background lines.
/// </summary>
public enum LineStyle
{
    Preview,
    Dimension,
    AdditionalGeometry,
    BackgroundLine
}
