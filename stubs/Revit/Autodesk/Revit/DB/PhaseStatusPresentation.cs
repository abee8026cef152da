// Stand-in for the host (Revit API): how a phase filter shows elements of one phase status.
namespace Autodesk.Revit.DB
{
    public enum PhaseStatusPresentation
    {
        DontShow,
        ShowByCategory,
        ShowOverriden
    }
}
