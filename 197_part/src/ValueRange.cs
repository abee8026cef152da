/*
 * Holds the minimum, maximum and average Z of one range, together with a range kind and a Revit
 * category, fixed at construction.
 */
#region Namespaces

using Autodesk.Revit.DB;

#endregion

internal sealed class ValueRange
{
    private readonly double _minZ;
    private readonly double _maxZ;
    private readonly double _avgZ;
    private readonly ValueRangeKind _meshTypeEnum;
    private readonly BuiltInCategory _boltInCategory;

    public ValueRange(double minZ, double maxZ, double avgZ, ValueRangeKind type, BuiltInCategory boltInCategory)
    {
        _minZ = minZ;
        _maxZ = maxZ;
        _avgZ = avgZ;
        _meshTypeEnum = type;
        _boltInCategory = boltInCategory;
    }


    public double GetMinimumValue()
    {
        return _minZ;
    }

    public double GetMaximumValue()
    {
        return _maxZ;
    }

    public double GetInterval()
    {
        // Returns the stored average Z.
        return _avgZ;
    }

    public ValueRangeKind Type => _meshTypeEnum;


    public BuiltInCategory GetCategory()
    {
        return _boltInCategory;
    }
}
