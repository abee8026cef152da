using Autodesk.Revit.UI;

namespace RevitSectionPropertyLines.Entities.SynchronisationManagerNS
{
    public interface ISynchronisationManager
    {
        bool IsSynchronisationActive { get; }

        void Register(UIControlledApplication uiControlledApplication);

        void Unregister(UIControlledApplication uiControlledApplication);
    }
}
