using Autodesk.Revit.DB;

namespace AI.RevitFloorIsogypsumGenerator.Services.Implementation
{
    public class RevitUpdaterRegistrator : IUpdaterRegistrator
    {
        /// <summary>
        /// Registers the updater for every document, triggered by its own filter and change type.
        /// </summary>
        public void RegisterUpdater(IElementUpdater updater)
        {
            UpdaterRegistry.RegisterUpdater(updater, true);
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), updater.GetFilter(), updater.GetChangeType());
        }
    }
}
