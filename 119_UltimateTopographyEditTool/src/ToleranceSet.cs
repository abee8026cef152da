/*
 * Immutable holder for a distance, a count, a maximum angle deviation, an isogyps type and a
 * built-in category. The ordinal getters return, in order, the distance, the count and the angle
 * deviation.
 */
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ToleranceSet
{
    private readonly double _distance;
    /// <summary>
    /// The count is stored and returned as a double.
    /// </summary>
    private readonly double _count;
    private readonly double _maxAngleDeviation;
    private readonly UltimateTopographyEditTool.Common.EnumsNS.IsogypsType _type;
    private readonly BuiltInCategory _buildInCategory;

    public ToleranceSet(double distance, double count, double maxAngleDeviation, 
        UltimateTopographyEditTool.Common.EnumsNS.IsogypsType type, BuiltInCategory buildInCategory)
    {
        _distance = distance;
        _count = count;
        _maxAngleDeviation = maxAngleDeviation;
        _type = type;
        _buildInCategory = buildInCategory;
    }

    /// <summary>
    /// The first tolerance is the distance passed to the constructor.
    /// </summary>
    public double GetFirstTolerance()
    {
        return _distance;
    }

    /// <summary>
    /// The second tolerance is the count passed to the constructor.
    /// </summary>
    public double GetSecondTolerance()
    {
        return _count;
    }

    /// <summary>
    /// The third tolerance is the maximum angle deviation.
    /// </summary>
    public double GetThirdTolerance()
    {
        return _maxAngleDeviation;
    }

    public UltimateTopographyEditTool.Common.EnumsNS.IsogypsType Type => _type;

    public BuiltInCategory GetCategory()
    {
        return _buildInCategory;
    }
}
