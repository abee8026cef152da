using Autodesk.Revit.UI;

namespace PasteCurb.Entities.SelectionWindowNS
{
    public interface ISelectionWindow
    {
        void Show(UIApplication uiApplication);
    }
}
