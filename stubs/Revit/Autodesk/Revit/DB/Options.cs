// Stand-in for the host (Revit API): the options of a geometry request.
namespace Autodesk.Revit.DB
{
    public class Options
    {
    }
}
