// Stand-in for the host (Revit API): the base of every export context.
namespace Autodesk.Revit.DB
{
    public interface IExportContextBase
    {
    }
}
