namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Where a pick loop stands: nothing yet, picking, a preview, a mouse move, an entered value, completion or cancellation, and the rotation tool's steps.
/// </summary>
internal enum PickStatus
{
    None,
    Start,
    Picking,
    Sketching,
    Preview,
    Update,
    MouseMoved,
    Enter,
    AngleEntered,
    ManualClickOnPoint,
    ChangeMode,
    PickCenter,
    ResetCenter,
    PlaceRotationPoint,
    DefaultRotationPoint,
    SetFixedRotationalAngle,
    Completed,
    Cancelled
}
