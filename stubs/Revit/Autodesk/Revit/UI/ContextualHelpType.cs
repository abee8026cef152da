// Stand-in for the host (Revit API): the kinds of contextual help.
namespace Autodesk.Revit.UI
{
    public enum ContextualHelpType
    {
        None = 0,
        Url = 1,
        ChmFile = 2,
        Context = 3,
        ContextId = 4,
    }
}
