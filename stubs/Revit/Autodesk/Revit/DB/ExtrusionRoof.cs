// Stand-in for the host (Revit API): a roof extruded from a profile, held as a roof element.
namespace Autodesk.Revit.DB
{
    public class ExtrusionRoof : RoofBase
    {
    }
}
