using System.Collections.Generic;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// A grid cell at a fixed row and column. The returned set is the live collection, so callers add
/// members to the cell directly.
/// </summary>
internal sealed class GridCell
{
    private readonly HashSet<IEditCommand> _members;
    private readonly int _row;
    private readonly int _column;

    public GridCell(int row, int column)
    {
        _members = new HashSet<IEditCommand>();
        _row = row;
        _column = column;
    }

    public HashSet<IEditCommand> GetCellMembers()
    {
        return _members;
    }
    public int GetRow()
    {
        return _row;
    }

    public int GetColumn()
    {
        return _column;
    }
}
