using Autodesk.Revit.UI;
using PasteCurb.Common.DTOClasses;

namespace PasteCurb.Entities.InterfaceMangerNS
{
    public interface IInterfaceManager
    {
        void SetViewsVisibility(UIApplication uiapp);

        HighliteOptions GetOptions(UIApplication uiapp);

        void ResetThinLines();
    }
}
