// Stand-in for the host (Revit API): the options of a 3DM file import.
namespace Autodesk.Revit.DB
{
    public class ImportOptions3DM
    {
    }
}
