/*
 * A mutable holder for an origin point plus offset and distance values, read and written through
 * get/set method pairs; origin starts null and both numbers start at zero.
 */
using Autodesk.Revit.DB;

internal sealed class CurveOffsets
{
    private XYZ origin;
    private double offset = 0d;
    private double distance = 0d;

    public double GetOffset()
    {
        return offset;
    }

    public void SetOffset(double value)
    {
        offset = value;
    }

    public double GetDistance()
    {
        return distance;
    }

    public void SetDistance(double value)
    {
        distance = value;
    }

    public XYZ GetOrigin()
    {
        return origin;
    }

    public void SetOrigin(XYZ value)
    {
        origin = value;
    }
}
