// Stand-in for the host (Revit API): how a text note's lines line up.
namespace Autodesk.Revit.DB
{
    public enum HorizontalTextAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
    }
}
