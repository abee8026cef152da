/*
 * Builds the plugin's four document updaters and registers them. It then lets callers switch them
 * on or off one by one or by group, and read results from two of them. RegisterAll must be called
 * first, because SetUpdaterEnable, the getters and the enable and disable helpers read _updaters
 * directly. Once registered, updaters in the user-handled group start enabled and those in the
 * plugin-handled group start disabled. The plugin has to turn on the plugin-handled ones itself
 * before they record anything.
 */
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.UpdatersNS.UpdatersEntities;

namespace UltimateTopographyEditTool.Entities.UpdatersNS
{
    internal class UpdatersManager : IUpdatersManager
    {
        private IList<RevitUpdater> _updaters;

        public void RegisterAll(UIControlledApplication uiControlledApplication)
        {
            _updaters = CreateUpdaters(uiControlledApplication);
            RegisterAllUpdaters();
        }

        private IList<RevitUpdater> CreateUpdaters(UIControlledApplication uiControlledApplication)
        {
            // Lookups by type take the first match, so each entry needs its own UpdaterType.
            return new List<RevitUpdater>()
            {
                new IsInSketchModeUpdater(uiControlledApplication),
                new NewToposolidUpdater(uiControlledApplication),
                new SketchIntermediateToposolidCreationUpdater(uiControlledApplication),
                new CheckShaftAffectedElementsUpdater(uiControlledApplication),
            };
        }

        private void RegisterAllUpdaters()
        {
            foreach (RevitUpdater updater in _updaters ?? new List<RevitUpdater>())
            {
                updater.Register();
            }

            // These run after every updater is registered. An updater in any other group keeps its
            // default state.
            EnableAllUserHandlePlugins();
            DisableAllPluginHandlePlugins();
        }

        public void UnregisterAll()
        {
            foreach (RevitUpdater updater in _updaters ?? new List<RevitUpdater>())
            {
                updater.Unregister();
            }
        }

        public void SetUpdaterEnable(UpdaterType type, bool value)
        {
            // If no updater has this type, the call does nothing.
            var updater = _updaters.FirstOrDefault(x => x.Type.Equals(type));

            if (updater is null)
            {
                return;
            }

            updater.SetIsEnabled(value);
        }

        public void SetGroupEnable(UpdaterGroup grop, bool value)
        {
            // If _updaters is null, this gives null and the loop below uses an empty list instead.
            // A call made before RegisterAll therefore does nothing.
            List<RevitUpdater> updaterList = _updaters?.Where(x => x.Group.Equals(grop)).ToList() ?? null;

            foreach (RevitUpdater updater in updaterList ?? new List<RevitUpdater>())
            {
                updater.SetIsEnabled(value);
            }
        }

        public Autodesk.Revit.DB.ElementId GetIntermediateSketchCreatedElementId()
        {
            var updater = GetUpdaterByType(UpdaterType.SketchIntermediateToposolidCreationUpdater);
            if (updater is null)
            {
                return Autodesk.Revit.DB.ElementId.InvalidElementId;
            }

            var sketchIntermediateUpdater = updater as SketchIntermediateToposolidCreationUpdater;

            // The type check guards the cast. If the updater under this type is of another class,
            // or reports a null ID, the result becomes InvalidElementId, so callers compare
            // against that and never against null.
            Autodesk.Revit.DB.ElementId elementId = updater is SketchIntermediateToposolidCreationUpdater
                ? sketchIntermediateUpdater.GetCreatedElementId()
                : null;

            elementId ??= Autodesk.Revit.DB.ElementId.InvalidElementId;
            return elementId;
        }

        public IList<Autodesk.Revit.DB.ElementId> GetShaftDeleteModifiedElements()
        {
            var updater = GetUpdaterByType(UpdaterType.CheckShaftAffectedElementsUpdater);

            var shaftUpdater = updater as ICheckShaftAffectedElementsUpdater;

            // A missing updater gives an empty list, so callers never get null.
            if (shaftUpdater is null)
            {
                return new List<Autodesk.Revit.DB.ElementId>();
            }

            // This is the list the updater holds right now. A later Execute swaps in a new list,
            // so the caller's reference keeps the older IDs.
            return shaftUpdater.GetChangedIds();
        }

        private RevitUpdater GetUpdaterByType(UpdaterType type)
        {
            return _updaters.FirstOrDefault(x => x.Type.Equals(type));
        }

        private void EnableAllUserHandlePlugins()
        {
            foreach (var updater in _updaters)
            {
                if (!updater.Group.Equals(UpdaterGroup.UserHandlePlugin))
                {
                    continue;
                }

                updater.SetIsEnabled(true);
            }
        }

        private void DisableAllPluginHandlePlugins()
        {
            foreach (var updater in _updaters)
            {
                if (!updater.Group.Equals(UpdaterGroup.PluginHandlePlugin))
                {
                    continue;
                }

                updater.SetIsEnabled(false);
            }
        }
    }
}
