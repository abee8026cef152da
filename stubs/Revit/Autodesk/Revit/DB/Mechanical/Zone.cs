// Stand-in for the host (Revit API): an HVAC zone, made of spaces.
namespace Autodesk.Revit.DB.Mechanical
{
    public class Zone : Element
    {
        /// <summary>Stand-in only: the curves that outline the zone.</summary>
        public CurveArray Boundary { get; } = new CurveArray();

        public SpaceSet Spaces { get; } = new SpaceSet();
    }
}
