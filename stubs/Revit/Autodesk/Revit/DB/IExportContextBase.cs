// Stand-in for the host (Revit API): the base that the export contexts name beside IExportContext.
namespace Autodesk.Revit.DB
{
    public interface IExportContextBase
    {
    }
}
