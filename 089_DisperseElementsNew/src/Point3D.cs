/*
 * Mutable holder of three double coordinates; the parameterless constructor leaves all three at
 * zero.
 */
namespace DisperseElementsNew.Common; // 077/153 name System.Windows.Media.Media3D.Point3D by a global alias

internal sealed class Point3D
{
    public Point3D()
    {
    }

    public Point3D(double x, double y, double z)
    {
        X = x; Y = y; Z = z;
    }

    public double X { get; set; }

    public double Y { get; set; }

    public double Z { get; set; }
}
