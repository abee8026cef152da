/*
 * Contract for one updater that can be registered, unregistered, enabled and disabled.
 */
namespace InsertCivilData.Entities.Updaters.RevitUpdaters
{
    internal interface IRevitUpdater
    {
        void Register();
        void Unregister();
        void Enable();
        void Disable();
    }
}
