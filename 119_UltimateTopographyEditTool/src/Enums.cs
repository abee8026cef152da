/*
 * Declares the tool's internal enumerations, which name choices such as highlight behaviour,
 * direction, graphic kind, sketch edit mode, reference matching, end selection, range bound and
 * point set kind. Every member has an explicit value, numbered from zero in declaration order.
 */
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal enum HighlightMode
{
    Unhighlight = 0,
    HighlightNew = 1,
    Invert = 2,
    AddToHighlighted = 3,
}

internal enum Direction2
{
    Left = 0,
    Right = 1,
    Up = 2,
    Down = 3,
}

internal enum GraphicKind
{
    DirectShape = 0,
    TemporaryGraphic = 1,
}

internal enum SketchEditMode
{
    Undefined = 0,
    ReconsiderSketch = 1,
    EditSketch = 2,
    EditType = 3,
}

internal enum ReferenceMatchMode
{
    Ini = 0,
    Restart = 1,
    MatchReferenceSurfaceIndividualy = 2,
}

internal enum EndSelection
{
    FirstEnd = 0,
    SecondEnd = 1,
    BothEnds = 2,
}

internal enum RangeBound
{
    Min = 0,
    Max = 1,
}

internal enum PointSetKind
{
    InternalPoints = 0,
    BorderPoints = 1,
    SplitLines = 2,
}
