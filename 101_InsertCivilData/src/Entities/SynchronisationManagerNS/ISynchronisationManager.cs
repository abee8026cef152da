/*
 * Public contract that is registered and unregistered with a UIControlledApplication and exposes
 * IsSynchronising as a read-only flag.
 */
using Autodesk.Revit.UI;
using InsertCivilData.Entities.Updaters.RevitUpdaters;

namespace InsertCivilData.Entities.SynchronisationManagerNS
{
    public interface ISynchronisationManager
    {
        void Register(UIControlledApplication uiControlledApplication);
        bool IsSynchronising { get; }
        void UnRegister(UIControlledApplication uiControlledApplication);
    }
}
