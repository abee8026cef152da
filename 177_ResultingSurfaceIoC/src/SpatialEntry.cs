/*
 * Bundles an item with a distance, a row and column index, and an RTree Rectangle as bounds. All
 * five values are fixed by the constructor and only read back through the getters, with nothing
 * checked or changed on the way.
 */
using RTree;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class SpatialEntry
{
    private readonly GridSpacingMode _item;
    private readonly double _distance;
    private readonly int _row;
    private readonly int _column;
    private readonly Rectangle _bounds;


    public SpatialEntry(GridSpacingMode item, double distance, int row, int column,
        Rectangle bounds)
    {
        _item = item;
        _distance = distance;
        _row = row;
        _column = column;
        _bounds = bounds;
    }

    public GridSpacingMode GetItem()
    {
        return _item;
    }

    public double GetDistance()
    {
        return _distance;
    }

    public int GetRow()
    {
        return _row;
    }
    public int GetColumn()
    {
        return _column;
    }

    public Rectangle GetBounds()
    {
        return _bounds;
    }

}
