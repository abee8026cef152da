namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The keys that the drawing session reacts to and the arrows: none, Tab, Delete, whether selection is allowed, and the four arrow keys.
/// </summary>
internal enum ArrowKey
{
    None,
    Tab,
    Delete,
    SelectionAllowed,
    Left,
    Up,
    Right,
    Down
}
