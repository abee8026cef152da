/// <summary>
/// The modes of the editing session; None ends it.
/// </summary>
internal enum SessionContext
{
    None,
    MakePt,
    DelPt,
    PtElevUp,
    PtChangeElev,
    PtMoveHorizontal,
    Line,
    TriangleDel
}
