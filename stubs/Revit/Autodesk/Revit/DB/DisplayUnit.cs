// Stand-in for the host (Revit API): the system of measurement a document displays its units in.
namespace Autodesk.Revit.DB
{
    public enum DisplayUnit
    {
        METRIC = 1,
        IMPERIAL = 2
    }
}
