/*
 * Contract that registers all updaters with a UIControlledApplication and unregisters, disables or
 * enables them together.
 */
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.Updaters
{
    internal interface IUpdatersManager
    {
        void RegisterAll(UIControlledApplication uiControlledApplication);
        void UnregisterAll();
        void DisableAll();
        void EnableAll();
    }
}
