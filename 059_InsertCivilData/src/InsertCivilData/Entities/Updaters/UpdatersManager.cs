using Autodesk.Revit.UI;
using InsertCivilData.Entities.Updaters.RevitUpdaters;
using System.Collections.Generic;

namespace InsertCivilData.Entities.Updaters
{
    /// <summary>
    /// Creates the add-in's Revit updaters, registers them in one pass, and later unregisters,
    /// disables or enables them together. The list is built by RegisterAll, so the other bulk
    /// actions do nothing before it runs.
    /// </summary>
    internal class UpdatersManager : IUpdatersManager
    {
        #region Parameters

        /// <summary>
        /// Null until RegisterAll; each loop falls back to an empty list, so calls made before
        /// registration are no-ops.
        /// </summary>
        private IList<IRevitUpdater> _updaters;

        #endregion

        #region Initialization

        public UpdatersManager()
        {

        }

        #endregion

        #region Initialize methods

        /// <summary>
        /// Calling this twice builds and registers a second set of updater wrappers and replaces
        /// the stored list.
        /// </summary>
        public void RegisterAll(UIControlledApplication uiControlledApplication)
        {
            _updaters = CreateUpdaters(uiControlledApplication);
            RegisterAllUpdaters();
        }

        private void RegisterAllUpdaters()
        {
            foreach (var updater in _updaters ?? new List<IRevitUpdater>())
            {
                updater.Register();
            }
        }

        /// <summary>
        /// New updaters are added here to take part in every bulk action.
        /// </summary>
        private IList<IRevitUpdater> CreateUpdaters(UIControlledApplication uiControlledApplication)
        {
            IList<IRevitUpdater> updaters = new List<IRevitUpdater>
            {
                new RevitUpdaters.UpdatersEntities.LinkElementDeleteUpdater(uiControlledApplication),
            };

            return updaters;
        }

        #endregion

        #region Actions with updaters

        public void UnregisterAll()
        {
            foreach (var updater in _updaters ?? new List<IRevitUpdater>())
            {
                updater.Unregister();
            }
        }

        public void DisableAll()
        {
            foreach (var updater in _updaters ?? new List<IRevitUpdater>())
            {
                updater.Disable();
            }
        }

        public void EnableAll()
        {
            foreach (var updater in _updaters ?? new List<IRevitUpdater>())
            {
                updater.Enable();
            }
        }
        #endregion
    }
}
