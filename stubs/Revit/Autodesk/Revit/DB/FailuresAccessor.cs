// Stand-in for the host (Revit API): the failures a transaction raised, as a preprocessor sees them.
namespace Autodesk.Revit.DB
{
    public class FailuresAccessor
    {
    }
}
