/*
 * Builds the plugin's four Revit updaters, registers them with Revit and controls which of them
 * run. RegisterAll must come first, because it fills the list every other method reads; it then
 * enables the user-handled group and disables the plugin-handled group. Afterwards callers switch
 * single updaters or whole groups on and off, and read results from two specific updaters.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.UpdatersNS.UpdatersEntities;

namespace UltimateTopographyEditTool.Entities.UpdatersNS
{
    internal class UpdatersManager : IUpdatersManager
    {
        /// <summary>
        /// Null until RegisterAll runs; the loops that use ?? treat that case as an empty list,
        /// while lookups by type need it set.
        /// </summary>
        private IList<RevitUpdater> _updaters;
        
        public void RegisterAll(UIControlledApplication uiControlledApplication)
        {
            _updaters = CreateUpdaters(uiControlledApplication);
            RegisterAllUpdaters();
        }

        private IList<RevitUpdater> CreateUpdaters(UIControlledApplication uiControlledApplication)
        {
            return new List<RevitUpdater>
            {
                new IsInSketchModeUpdater(uiControlledApplication),
                new NewToposolidUpdater(uiControlledApplication),
                new SketchIntermediateToposolidCreationUpdater(uiControlledApplication),
                new CheckShaftAffectedElementsUpdater(uiControlledApplication)
            };
        }

        /// <summary>
        /// Updaters that belong to neither group are not touched here and keep whatever enabled
        /// state they have after Register.
        /// </summary>
        private void RegisterAllUpdaters()
        {
            foreach (var revitUpdater in _updaters ?? new List<RevitUpdater>())
            {
                revitUpdater.Register();
            }
            EnableAllUserHandlePlugins();
            DisableAllPluginHandlePlugins();
        }

        public void UnregisterAll()
        {
            foreach (var revitUpdater in _updaters ?? new List<RevitUpdater>())
            {
                revitUpdater.Unregister();
            }
        }

        public void SetUpdaterEnable(UpdaterType type, bool value)
        {
            // Matches on Type, so if several updaters shared a type only the first would be
            // changed, and an unknown type is ignored.
            var updaterToEdit = _updaters.FirstOrDefault(x => x.Type.Equals(type));
            
            if (updaterToEdit == null)
                return;
            
            updaterToEdit.SetIsEnabled(value);
        }
        
        public void SetGroupEnable(UpdaterGroup grop, bool value)
        {
            var updatersToEdid = _updaters?
                .Where(x => x.Group.Equals(grop))
                .ToList() ?? new List<RevitUpdater>();
            foreach (var revitUpdater in updatersToEdid)
            {
                revitUpdater.SetIsEnabled(value);
            }
        }
        
        public ElementId GetIntermediateSketchCreatedElementId()
        {
            var updater = GetUpdaterByType(UpdaterType.SketchIntermediateToposolidCreationUpdater);
            if (updater == null)
                return ElementId.InvalidElementId;

            var sketchUpdater = updater as SketchIntermediateToposolidCreationUpdater;
            // If the updater found for that type is not of this class, the cast yields null and
            // the result also falls back to InvalidElementId.
            return (sketchUpdater?.GetCreatedElementId()) ?? ElementId.InvalidElementId;
        }
        
        /// <summary>
        /// Returns the Toposolid ids recorded by the last qualifying run of
        /// CheckShaftAffectedElementsUpdater, or a new empty list when no updater of that type
        /// exists. That updater starts disabled, so it only records changes while a caller has
        /// enabled it.
        /// </summary>
        public IList<ElementId> GetShaftDeleteModifiedElements()
        {
            var updater =
                GetUpdaterByType(UpdaterType.CheckShaftAffectedElementsUpdater) as ICheckShaftAffectedElementsUpdater;
            if (updater == null)
                return new List<ElementId>();

            return updater.GetChangedIds();
        }

        private RevitUpdater GetUpdaterByType(UpdaterType type)
        {
            return _updaters.FirstOrDefault(x => x.Type.Equals(type));
        }
        
        private void EnableAllUserHandlePlugins()
        {
            foreach (var revitUpdater in _updaters)
            {
                var updatersGroup = revitUpdater.Group;
                if (updatersGroup.Equals(UpdaterGroup.UserHandledPlugins))
                    revitUpdater.SetIsEnabled(true);
            }
        }
        private void DisableAllPluginHandlePlugins()
        {
            foreach (var revitUpdater in _updaters)
            {
                var updatersGroup = revitUpdater.Group;
                if (updatersGroup.Equals(UpdaterGroup.PluginHandledPlugins))
                    revitUpdater.SetIsEnabled(false);
            }
        }
    }
}
