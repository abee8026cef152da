// Stand-in for the host (Revit API): a placed link to another model.
namespace Autodesk.Revit.DB
{
    public class RevitLinkInstance : Instance
    {
    }
}
