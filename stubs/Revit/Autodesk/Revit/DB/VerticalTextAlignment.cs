// Stand-in for the host (Revit API): how a text note's lines are aligned up and down.
namespace Autodesk.Revit.DB
{
    public enum VerticalTextAlignment
    {
        Top = 8,
        Middle = 16,
        Bottom = 32
    }
}
