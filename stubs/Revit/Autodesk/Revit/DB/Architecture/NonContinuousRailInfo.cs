// Stand-in for the host (Revit API): one rail of a railing type: its profile, height and offset.
namespace Autodesk.Revit.DB.Architecture
{
    public class NonContinuousRailInfo
    {
        public double Height { get; set; }

        public string Name { get; set; } = string.Empty;

        public double Offset { get; set; }

        public ElementId ProfileId { get; set; } = ElementId.InvalidElementId;
    }
}
