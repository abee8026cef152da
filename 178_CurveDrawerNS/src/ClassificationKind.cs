namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// What a sketch check finds (valid, empty, open ends, intersecting lines, an invalid region) and which message table a text comes from.
/// </summary>
internal enum ClassificationKind
{
    None,
    Valid,
    Empty,
    OpenEnds,
    Intersecting,
    InvalidRegion,
    SketchCommand,
    SketchError,
    SketchMessage,
    SketchingTool
}
