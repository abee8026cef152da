// Stand-in for the host (Revit API): the two ends of a datum (a grid or a level).
namespace Autodesk.Revit.DB
{
    public enum DatumEnds
    {
        End0,
        End1
    }
}
