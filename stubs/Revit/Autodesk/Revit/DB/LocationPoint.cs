// Stand-in for the host (Revit API): the location of an element placed at one point.
namespace Autodesk.Revit.DB
{
    public class LocationPoint : Location
    {
        public LocationPoint(XYZ point)
        {
            Point = point;
        }

        public override bool Move(XYZ translation)
        {
            Point = Point + translation;
            return true;
        }

        public XYZ Point { get; set; }

        public double Rotation { get; set; }
    }
}
