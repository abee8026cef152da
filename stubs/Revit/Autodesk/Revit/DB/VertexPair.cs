// Stand-in for the host (Revit API): a pair of profile vertices that a swept blend joins (the callers hand none).
namespace Autodesk.Revit.DB
{
    public class VertexPair
    {
    }
}
