// Stand-in for the host (Revit API): where a point of the model stands in shared coordinates, and the angle to true north.
namespace Autodesk.Revit.DB
{
    public class ProjectPosition
    {
        public ProjectPosition(double eastWest, double northSouth, double elevation, double angle)
        {
            EastWest = eastWest;
            NorthSouth = northSouth;
            Elevation = elevation;
            Angle = angle;
        }

        public double Angle { get; set; }

        public double Elevation { get; set; }

        public double EastWest { get; set; }

        public double NorthSouth { get; set; }
    }
}
