using System.Windows.Forms;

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
