/*
 * Holds a lookup from each cursor kind to its Windows Forms cursor.
 */
using System.Collections.Generic;
using System.Windows.Forms;

internal sealed partial class CursorProvider : ICursorProvider
{
    private Dictionary<CursorKind, Cursor> m_cursors;
}
