// Stand-in for the host (Revit API): how a text note's lines are aligned across.
namespace Autodesk.Revit.DB
{
    public enum HorizontalTextAlignment
    {
        Left = 1,
        Center = 2,
        Right = 4
    }
}
