// Stand-in for the host (Revit API): a placed imported or linked CAD file.
namespace Autodesk.Revit.DB
{
    public class ImportInstance : Instance
    {
    }
}
