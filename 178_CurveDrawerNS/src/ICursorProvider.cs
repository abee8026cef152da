using System.Windows.Forms;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Supplies the mouse cursor for each cursor kind.
/// </summary>
internal interface ICursorProvider
{
    void GetCursor();
    /// <summary>
    /// Returns a Windows Forms cursor, so it only applies to WinForms surfaces.
    /// </summary>
    Cursor GetCursor(CursorKind cursorKind);
}
