/// <summary>
/// Immutable pair of a row and a column index; ToString places two string-table pieces before Row
/// and before Column.
/// </summary>
internal readonly struct IndexPair
{
    public readonly int Row;
    public readonly int Column;

    public IndexPair(int row, int column)
    {
        Row = row;
        Column = column;
    }

    public override string ToString()
    {
        return $"{StringTable.Get(-1649596271)}{Row}{StringTable.Get(-1649596263)}{Column}";
    }
}
