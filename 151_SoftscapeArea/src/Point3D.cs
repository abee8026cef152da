namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
/// <summary>
/// Plain mutable holder of three coordinates; the parameterless constructor leaves all at zero.
/// </summary>
internal class Point3D
{
    private double x;
    private double y;
    private double z;

    public Point3D()
    {
    }

    public Point3D(double x, double y, double z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    public double X
    {
        get { return x; }
        set { x = value; }
    }

    public double Y
    {
        get { return y; }
        set { y = value; }
    }

    public double Z
    {
        get { return z; }
        set { z = value; }
    }
}
