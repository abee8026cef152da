/// <summary>
/// What an edge of the triangulated region is: its outer boundary, a hole's rim, a breakline, a
/// constraint edge, or an internal edge.
/// </summary>
internal enum EdgeKind
{
    Internal,
    Constraint,
    Boundary,
    Hole,
    Breakline
}
