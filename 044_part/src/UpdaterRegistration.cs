/*
 * Registers four Revit dynamic updaters and removes them again. Each updater is bound to a trigger
 * that fires for FamilyInstances whose type is RevitSession.WallSymbol, and each has its own
 * change type. RegisterUpdaters clears old registrations and triggers, registers the updaters
 * again, then enables them. When the document is valid, every registry call is made for that
 * document; otherwise the application-level overloads are used. UnregisterUpdaters works from
 * static id fields on the updater classes. Exceptions are caught separately for each updater, so a
 * failure with one never stops the others.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

static class UpdaterRegistration
{
    /// <summary>
    /// 必要なUpdaterを登録する。
    /// </summary>
    public static void RegisterUpdaters(Document doc, Application app)
    {
        List<IUpdater> updaters = new List<IUpdater>()
        {
            new WallRailingUpdater(app),
            new DeletionUpdater(app),
            new ParameterSyncUpdater(app),
            new DocumentUpdater(app)
        };

        //----------------Updaterを解除----------------
        List<UpdaterInfo> registeredUpdaters = UpdaterRegistry.GetRegisteredUpdaterInfos()
                                                              .Where(info => updaters.Select(x => x.GetUpdaterName()).Contains(info.UpdaterName)).ToList();
        // The unregister pass runs only if at least one of the four names is already in the
        // registry. It then tries all four, and an updater that was not registered just throws
        // into the empty catch.
        if(registeredUpdaters.Count > 0)
        {
            foreach (IUpdater updater in updaters)
            {
                try
                {
                    UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
                }
                catch(Exception ex)
                {
                    //後処理のため、何もしない。
                }

                // A document-scoped registration is removed separately from the application-level
                // one.
                if(doc?.IsValidObject == true)
                {
                    try
                    {
                        UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId(), doc);
                    }
                    catch(Exception ex)
                    {

                    }
                }
            }
        }
        //---------------------------------------------------

        //----------------Updaterを登録----------------
        foreach (IUpdater updater in updaters)
        {
            try
            {
                // An updater still in the registry after the unregister loop is not registered
                // again here, so when unregistering fails silently it keeps its old registration
                // and only gets new triggers.
                if (doc?.IsValidObject == true
                        ? !UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId(), doc)
                        : !UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
                {
                    if (doc?.IsValidObject == true)
                    {
                        UpdaterRegistry.RegisterUpdater(updater, doc);
                    }
                    else
                    {
                        UpdaterRegistry.RegisterUpdater(updater);
                    }
                }

                //----------------UpdaterのChangeType定義----------------
                ChangeType changeType = Element.GetChangeTypeGeometry();
                if (updater.GetUpdaterName().Equals(WallRailingUpdater.UpdaterName))
                {
                    changeType = Element.GetChangeTypeGeometry();
                }
                else if (updater.GetUpdaterName().Equals(DeletionUpdater.UpdaterName))
                {
                    changeType = Element.GetChangeTypeElementDeletion();
                }
                else if (updater.GetUpdaterName().Equals(ParameterSyncUpdater.UpdaterName))
                {
                    // If RevitSession.Parameters is empty, First or Last throws into the outer
                    // catch. The updater then stays registered but gets no trigger and is not
                    // enabled.
                    changeType = Element.GetChangeTypeParameter(RevitSession.Parameters.First());
                }
                else if (updater.GetUpdaterName().Equals(DocumentUpdater.UpdaterName))
                {
                    changeType = Element.GetChangeTypeParameter(RevitSession.Parameters.Last());
                }
                //-------------------------------------------------------

                UpdaterRegistry.RemoveAllTriggers(updater.GetUpdaterId());
                
                if(doc?.IsValidObject == true)
                {
                    UpdaterRegistry.RemoveDocumentTriggers(updater.GetUpdaterId(), doc);
                }

                //----------------特定のElementId+FamilyInstanceが変更された場合、フィルタ（Trigger）を通知----------------
                ParameterValueProvider filterValueProvider = new ParameterValueProvider(new ElementId(BuiltInParameter.SYMBOL_ID_PARAM));
                FilterElementIdRule filterRule = new FilterElementIdRule(filterValueProvider, new FilterNumericEquals(), RevitSession.WallSymbol.Id);
                List<ElementFilter> filterList = new List<ElementFilter>();
                filterList.Add(new ElementParameterFilter(filterRule));
                filterList.Add(new ElementClassFilter(typeof(FamilyInstance)));
                LogicalAndFilter and_filter = new LogicalAndFilter(filterList);
                
                // The trigger is added at the same scope used for registration, document or
                // application.
                if (doc?.IsValidObject == true)
                {
                    UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), doc, and_filter, changeType);
                }
                else
                {
                    UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), and_filter, changeType);
                }

                // An updater disabled by UnregisterUpdaters, or earlier, is switched back on here
                // so its trigger takes effect.
                if (!UpdaterRegistry.IsUpdaterEnabled(updater.GetUpdaterId()))
                {
                    UpdaterRegistry.EnableUpdater(updater.GetUpdaterId());
                }
            }
            catch(Exception ex)
            {
                
            }
        }
        //---------------------------------------------------
    }

    /// <summary>
    /// Updaterを解除する。
    /// </summary>
    public static void UnregisterUpdaters(Document doc)
    {
        // For each updater the steps are: disable, then unregister from the document only when one
        // is valid, then null the static id. With no valid document the updater is only disabled
        // and remains registered.
        if(WallRailingUpdater.RegisteredUpdaterId != null)
        {
            try
            {
                UpdaterRegistry.DisableUpdater(WallRailingUpdater.RegisteredUpdaterId);

                if (doc?.IsValidObject == true)
                {
                    UpdaterRegistry.UnregisterUpdater(WallRailingUpdater.RegisteredUpdaterId, doc);
                }
            }
            catch
            {

            }

            // The id is cleared even if a registry call threw. A second call to UnregisterUpdaters
            // therefore skips this updater.
            WallRailingUpdater.RegisteredUpdaterId = null;
        }

        if (DeletionUpdater.RegisteredUpdaterId != null)
        {
            try
            {
                UpdaterRegistry.DisableUpdater(DeletionUpdater.RegisteredUpdaterId);

                if (doc?.IsValidObject == true)
                {
                    UpdaterRegistry.UnregisterUpdater(DeletionUpdater.RegisteredUpdaterId, doc);
                }
            }
            catch
            {

            }

            DeletionUpdater.RegisteredUpdaterId = null;
        }

        if (ParameterSyncUpdater.RegisteredUpdaterId != null)
        {
            try
            {
                UpdaterRegistry.DisableUpdater(ParameterSyncUpdater.RegisteredUpdaterId);

                if (doc?.IsValidObject == true)
                {
                    UpdaterRegistry.UnregisterUpdater(ParameterSyncUpdater.RegisteredUpdaterId, doc);
                }
            }
            catch
            {

            }

            ParameterSyncUpdater.RegisteredUpdaterId = null;
        }

        // DocumentUpdater keeps its id in UpdaterIdentity rather than RegisteredUpdaterId, but the
        // disable, unregister and clear steps are the same.
        if (DocumentUpdater.UpdaterIdentity != null)
        {
            try
            {
                UpdaterRegistry.DisableUpdater(DocumentUpdater.UpdaterIdentity);

                if (doc?.IsValidObject == true)
                {
                    UpdaterRegistry.UnregisterUpdater(DocumentUpdater.UpdaterIdentity, doc);
                }
            }
            catch
            {

            }

            DocumentUpdater.UpdaterIdentity = null;
        }
    }
}
