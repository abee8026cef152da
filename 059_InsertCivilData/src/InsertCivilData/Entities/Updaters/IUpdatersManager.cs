/*
 * Declares bulk control of updaters: registering them with a UIControlledApplication, then
 * unregistering, disabling, or enabling them all.
 */
using Autodesk.Revit.DB;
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
