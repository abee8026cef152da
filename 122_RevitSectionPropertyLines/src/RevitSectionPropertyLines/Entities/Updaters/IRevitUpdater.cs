using Autodesk.Revit.UI;

namespace RevitSectionPropertyLines.Entities.Updaters
{
    /// <summary>
    /// One of the tool's updaters: registers itself with its trigger and unregisters again.
    /// </summary>
    public interface IRevitUpdater
    {
        void Register(UIControlledApplication uiControlledApplication);

        void Unregister();
    }
}
