using Autodesk.Revit.UI;

namespace PasteCurb.Entities.SelectionProviderNS
{
    public interface ISelectionProvider
    {
        void Start(UIApplication uiApp);

        void InitEvent();
    }
}
