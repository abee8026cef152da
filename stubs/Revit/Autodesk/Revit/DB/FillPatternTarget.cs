// Stand-in for the host (Revit API): whether a fill pattern is a drafting or a model pattern.
namespace Autodesk.Revit.DB
{
    public enum FillPatternTarget
    {
        Drafting = 0,
        Model = 1
    }
}
