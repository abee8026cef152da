/*
 * Declares registering and unregistering against a UIControlledApplication, plus a read-only flag
 * that reports whether synchronising is in progress.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.SynchronisationManagerNS
{
    public interface ISynchronisationManager
    {
        void Register(UIControlledApplication uiControlledApplication);
        bool IsSynchronising { get; }
        void UnRegister(UIControlledApplication uiControlledApplication);
    }
}
