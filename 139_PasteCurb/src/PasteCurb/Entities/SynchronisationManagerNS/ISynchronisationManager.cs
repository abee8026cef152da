using Autodesk.Revit.UI;

namespace PasteCurb.Entities.SynchronisationManagerNS
{
    public interface ISynchronisationManager
    {
        bool IsSynchronisationActive { get; }

        void Register(UIControlledApplication uiControlledApplication);
    }
}
