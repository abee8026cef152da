// Stand-in for the host (Revit API): a level at its elevation.
namespace Autodesk.Revit.DB
{
    public class Level : Element
    {
        public double Elevation { get; set; }

        public double ProjectElevation => Elevation;
    }
}
