namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// What the drawing session does next: draw, select or modify curves, move them, undo or redo, set the work plane or close.
/// </summary>
internal enum ModifyMode
{
    DrawCurve,
    CurveSelection,
    Modify,
    ModifySelectedCurve,
    ModifyByControlPoint,
    MoveByArrow,
    MoveByPressedMouse,
    UndoLast,
    RedoLast,
    SetWorkPlane,
    Close
}
