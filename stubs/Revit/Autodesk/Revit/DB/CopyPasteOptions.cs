// Stand-in for the host (Revit API): the options of a copy between documents.
namespace Autodesk.Revit.DB
{
    public class CopyPasteOptions
    {
    }
}
