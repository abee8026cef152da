// Stand-in for the host (Revit API): the leader of a datum end in a view: its anchor, elbow and end points.
namespace Autodesk.Revit.DB
{
    public class Leader
    {
        public XYZ Anchor { get; set; }

        public XYZ Elbow { get; set; }

        public XYZ End { get; set; }
    }
}
