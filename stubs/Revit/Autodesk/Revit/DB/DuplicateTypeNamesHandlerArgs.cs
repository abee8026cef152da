// Stand-in for the host (Revit API): the clashing type names a copy hands its handler.
namespace Autodesk.Revit.DB
{
    public class DuplicateTypeNamesHandlerArgs
    {
    }
}
