namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
/// <summary>
/// Holds one outline with its depth and area. Nothing here keeps the area in step with the outline;
/// the caller sets both.
/// </summary>
internal sealed class PolygonEntry
{
    private int depth;

    private Clipper2Lib.Path64 outline;

    private double area;

    public int Depth2()
    {
        return depth;
    }

    public void Depth2(int value)
    {
        depth = value;
    }

    public Clipper2Lib.Path64 GetOutline()
    {
        return outline;
    }

    public void Outline2(Clipper2Lib.Path64 value)
    {
        outline = value;
    }

    public double GetArea()
    {
        return area;
    }

    public void Area2(double value)
    {
        area = value;
    }
}
