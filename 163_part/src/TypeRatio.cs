/*
 * Plain mutable data for one type: each property reads and writes its own field with no checks, so
 * any value, including a null TypeId or negative amounts, is kept as set.
 */
namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class TypeRatio
{
    private string _typeId;
    private int _ratioAmount;
    private double _ratioPercent;
    private double _noOverlap;
    private double _density;

    /// <summary>
    /// Leaves the numbers at 0 and TypeId null until they are set.
    /// </summary>
    public TypeRatio() { }

    public string TypeId
    {
        get { return _typeId; }
        set { _typeId = value; }
    }
    public int RatioAmount
    {
        get { return _ratioAmount; }
        set { _ratioAmount = value; }
    }
    public double RatioPercent
    {
        get { return _ratioPercent; }
        set { _ratioPercent = value; }
    }
    public double NoOverlap
    {
        get { return _noOverlap; }
        set { _noOverlap = value; }
    }
    public double Density
    {
        get { return _density; }
        set { _density = value; }
    }
}
