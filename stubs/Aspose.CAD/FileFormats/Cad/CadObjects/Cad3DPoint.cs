// Stand-in for Aspose.CAD: a point or direction of a drawing.
namespace Aspose.CAD.FileFormats.Cad.CadObjects
{
    public class Cad3DPoint
    {
        public Cad3DPoint(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }
    }
}
