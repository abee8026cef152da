/*
 * Cursor provider that keeps one Windows Forms Cursor for each CursorKind.
 */
using System.Collections.Generic;
using System.Windows.Forms;

internal sealed class CursorMap : CursorProviderBase
{
    private Dictionary<CursorKind, Cursor> _cursors;
}
