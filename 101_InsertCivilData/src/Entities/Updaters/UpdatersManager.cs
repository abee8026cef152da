/*
 * Holds the add-in's Revit updaters and applies register, unregister, enable and disable to each
 * of them. RegisterAll builds a list holding one LinkElementDeleteUpdater and registers it. The
 * other calls act on that same list.
 */
using Autodesk.Revit.UI;
using InsertCivilData.Entities.Updaters.RevitUpdaters;
using InsertCivilData.Entities.Updaters.RevitUpdaters.UpdatersEntities;
using System.Collections.Generic;

namespace InsertCivilData.Entities.Updaters
{
    internal class UpdatersManager : IUpdatersManager
    {
        private IList<IRevitUpdater> _updaters;
        public UpdatersManager()
        {
        }

        public void RegisterAll(UIControlledApplication uiControlledApplication)
        {
            // Each call replaces the list, so updaters made by an earlier call are no longer
            // reached by later calls.
            _updaters = CreateUpdaters(uiControlledApplication);
            RegisterAllUpdaters();
        }

        private void RegisterAllUpdaters()
        {

            // Until RegisterAll runs the list is null and an empty list is used instead, so these
            // calls do nothing.
            foreach (var updater in _updaters ?? new List<IRevitUpdater>())
            {
                updater.Register();
            }
        }

        private IList<IRevitUpdater> CreateUpdaters(UIControlledApplication uiControlledApplication)
        {
            return new List<IRevitUpdater>() { new LinkElementDeleteUpdater(uiControlledApplication) };
        }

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
    }
}
