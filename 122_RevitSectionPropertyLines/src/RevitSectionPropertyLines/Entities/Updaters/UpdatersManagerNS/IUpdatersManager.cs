using Autodesk.Revit.UI;

namespace RevitSectionPropertyLines.Entities.Updaters.UpdatersManagerNS
{
    /// <summary>
    /// Registers the tool's updaters together at start and unregisters them at shutdown.
    /// </summary>
    public interface IUpdatersManager
    {
        void Register(UIControlledApplication application);

        void Unregister();
    }
}
