// Stand-in for the host (Revit API): a railing.
namespace Autodesk.Revit.DB.Architecture
{
    public class Railing : Element
    {
    }
}
