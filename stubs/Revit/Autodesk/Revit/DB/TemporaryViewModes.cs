// Stand-in for the host (Revit API): the temporary display modes of a view.
namespace Autodesk.Revit.DB
{
    public class TemporaryViewModes
    {
        public bool RevealHiddenElements { get; set; }
    }
}
