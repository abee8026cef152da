// Stand-in for the host (Revit API): the sun settings of a view; they store what they are set to.
namespace Autodesk.Revit.DB
{
    public class SunAndShadowSettings
    {
        public double Altitude { get; set; }

        public double Azimuth { get; set; }

        public ElementId GroundPlaneLevelId { get; set; } = ElementId.InvalidElementId;

        public bool RelativeToView { get; set; }

        public SunAndShadowType SunAndShadowType { get; set; } = SunAndShadowType.StillImage;
    }
}
