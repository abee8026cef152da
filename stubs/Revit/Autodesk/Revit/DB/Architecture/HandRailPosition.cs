// Stand-in for the host (Revit API): where a railing type places a handrail.
namespace Autodesk.Revit.DB.Architecture
{
    public enum HandRailPosition
    {
        None,
        Left,
        Right,
        LeftAndRight
    }
}
