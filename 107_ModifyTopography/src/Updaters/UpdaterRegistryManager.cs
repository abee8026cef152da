/*
 * Registers and tears down the plugin's dynamic model updaters. RegisterOrEnableUpdaters first
 * removes any earlier registration of each updater. It then registers the updater for the given
 * document, or for the whole application when there is no valid document. Next it replaces the
 * updater's triggers with one for geometry changes of matching family instances and enables it.
 * DisableUpdaters undoes this for RepositioningReferencePointUpdater and HookCreationFloorUpdater
 * in the order triggers, disable, unregister. Every API call sits in its own try with an empty
 * catch, so a failing step is skipped and the rest still run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using ModifyTopography.Common.Settings;
using ModifyTopography.SelectionRegion.EditSketch;

namespace ModifyTopography.Updaters
{
    internal static class UpdaterRegistryManager
    {
        public static void RegisterOrEnableUpdaters(Document document, Autodesk.Revit.ApplicationServices.Application application)
        {
            try
            {
                // Constructing the updater also resets the static
                // RepositioningReferencePointUpdater.UpdaterId that DisableUpdaters later reads.
                var objectUpdaters = new List<IUpdater>
                {
                    new RepositioningReferencePointUpdater(application),
                };


                foreach (var updater in objectUpdaters)
                {
                    try
                    {
                        // Unregistering both application-wide and per document first lets this
                        // method run again without registering the same id twice.
                        UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
                    }
                    catch (Exception e)
                    {
                    }

                    if (document?.IsValidObject==true)
                    {
                        try
                        {
                            UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId(), document);
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }

                var infos = UpdaterRegistry.GetRegisteredUpdaterInfos()
                    .Where(x => objectUpdaters
                        .Select(updater => updater.GetUpdaterName()).Equals(x.UpdaterName)).ToList();
                foreach (var updater in objectUpdaters)
                {
                    try
                    {
                        // Registration is skipped only when infos already lists an updater of this
                        // name.
                        var isExist = infos.Any(x => x.UpdaterName.Equals(updater.GetUpdaterName()));

                        if (!isExist)
                        {
                            if (document?.IsValidObject==true)
                                UpdaterRegistry.RegisterUpdater(updater, document);


                            else
                                UpdaterRegistry.RegisterUpdater(updater);
                        }

                        //ADJUSTING INSTRUCTIONS OF THE CHANGES THAT TRIGGER THE UPDATER
                        var changeType = Element.GetChangeTypeGeometry();

                        if (updater.GetUpdaterName().Equals(RepositioningReferencePointUpdater.UpdaterName))
                            changeType = Element.GetChangeTypeGeometry();

                        // All old triggers are cleared before the new one is added, so repeated
                        // calls leave one trigger instead of piling them up.
                        UpdaterRegistry.RemoveAllTriggers(updater.GetUpdaterId());
                        
                        if (document?.IsValidObject==true)
                            UpdaterRegistry.RemoveDocumentTriggers(updater.GetUpdaterId(), document);

                        // The rule compares the instance's RBS_PARAM_FAMILY_NAME value, as an
                        // element id, with PluginSettings.AdaptivePointFS.Id. Together with the
                        // class filter, it limits the trigger to FamilyInstance elements that pass
                        // that rule.
                        var pvpParam = new ParameterValueProvider(new ElementId(BuiltInParameter.RBS_PARAM_FAMILY_NAME));

                        var idRule =
                            new FilterElementIdRule(pvpParam, new FilterNumericEquals(),
                                PluginSettings.AdaptivePointFS.Id);
                        
                        var filter =
                            new LogicalAndFilter(new List<ElementFilter>
                            {
                                new ElementParameterFilter(idRule),
                                new ElementClassFilter(typeof(FamilyInstance))
                            });

                        // The trigger is bound to the document when it is valid and
                        // application-wide otherwise, matching how the updater was registered
                        // above.
                        if (document?.IsValidObject==true)
                            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), document, filter, changeType);
                        else
                            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, changeType);
                        // Enabling comes last, once registration and the trigger are in place.
                        UpdaterRegistry.EnableUpdater(updater.GetUpdaterId());
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// With no document, or an invalid one, only the application-wide steps run: removing all
        /// triggers and disabling.
        /// </summary>
        public static void DisableUpdaters(Document doc = null)
        {
            try
            {
                if (doc?.IsValidObject == true)
                    UpdaterRegistry.RemoveDocumentTriggers(RepositioningReferencePointUpdater.UpdaterId, doc);
            }
            catch
            {
            }

            try
            {
                UpdaterRegistry.RemoveAllTriggers(RepositioningReferencePointUpdater.UpdaterId);
            }
            catch
            {
            }

            try
            {
                UpdaterRegistry.DisableUpdater(RepositioningReferencePointUpdater.UpdaterId);
            }
            catch
            {
            }

            try
            {
                if (doc?.IsValidObject == true)
                    UpdaterRegistry.UnregisterUpdater(RepositioningReferencePointUpdater.UpdaterId, doc);
            }
            catch
            {
            }

            // HookCreationFloorUpdater is taken down in the same order, using its own static id.
            if (doc?.IsValidObject == true)
            {
                try
                {
                    UpdaterRegistry.RemoveDocumentTriggers(HookCreationFloorUpdater.UpdaterId, doc);
                }
                catch
                {
                }
            }

            try
            {
                UpdaterRegistry.RemoveAllTriggers(HookCreationFloorUpdater.UpdaterId);
            }
            catch
            {
            }

            try
            {
                UpdaterRegistry.DisableUpdater(HookCreationFloorUpdater.UpdaterId);
            }
            catch
            {
            }

            try
            {
                if (doc?.IsValidObject == true)
                    UpdaterRegistry.UnregisterUpdater(HookCreationFloorUpdater.UpdaterId, doc);
            }
            catch
            {
            }
        }
    }
}
