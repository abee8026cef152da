using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitSectionPropertyLines.Entities.SynchronisationManagerNS;
using RevitSectionPropertyLines.Entities.Updaters.UpdatersEntities;

namespace RevitSectionPropertyLines.Entities.Updaters.UpdatersManagerNS
{
    /// <summary>
    /// Starts the sync-with-central watch that the updaters read, the property line sketch updater
    /// and the tool's updaters, and stops them all again.
    /// </summary>
    internal class UpdatersManager : IUpdatersManager
    {
        private readonly ISynchronisationManager _synchronisationManager;
        private readonly IPropertyLineProjectedSketchUpdater _sketchUpdater;
        private UIControlledApplication _application;
        private IList<IRevitUpdater> _updaters;

        public UpdatersManager(ISynchronisationManager synchronisationManager,
            IPropertyLineProjectedSketchUpdater sketchUpdater)
        {
            _synchronisationManager = synchronisationManager;
            _sketchUpdater = sketchUpdater;
        }

        public void Register(UIControlledApplication application)
        {
            _application = application;
            _synchronisationManager.Register(application);
            _sketchUpdater.Initialize(application);

            _updaters = new List<IRevitUpdater>
            {
                new PropertyLineAddUpdater(),
                new PropertyLineChangeUpdater(),
                new PropertyLineDeleteUpdater(),
                new SectionPropertyLineChangeUpdater(),
                new SectionViewChangeUpdater()
            };
            foreach (var updater in _updaters)
                updater.Register(application);
        }

        /// <summary>
        /// Before Register there is nothing to stop.
        /// </summary>
        public void Unregister()
        {
            if (_application == null) return;

            foreach (var updater in _updaters)
                updater.Unregister();
            UpdaterRegistry.UnregisterUpdater(_sketchUpdater.GetUpdaterId());
            _synchronisationManager.Unregister(_application);
        }
    }
}
