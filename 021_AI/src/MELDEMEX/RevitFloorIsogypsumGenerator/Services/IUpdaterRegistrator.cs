/*
 * Declares one method that takes an IElementUpdater to register it.
 */
namespace AI.RevitFloorIsogypsumGenerator.Services
{
    public interface IUpdaterRegistrator
    {
        void RegisterUpdater(IElementUpdater updater);
    }
}
