/*
 * Declares register, unregister, enable, and disable for a single updater.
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
