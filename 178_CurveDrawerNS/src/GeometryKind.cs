namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// How a preview geometry is built and drawn: lines, points, a list, fixed or scaled, dashed, dotted or solid, with or without tessellation.
/// </summary>
internal enum GeometryKind
{
    Default,
    Line,
    Point,
    List,
    Fixed,
    Scaled,
    MovablePoints,
    SelectionTValueOnly,
    NoTessellation,
    AdditionalEnvGeometry,
    DashedLine,
    DottedLine,
    SolidLine
}
