/*
 * Registers a Revit dynamic updater that runs on any change to railings carrying the identity
 * extensible-storage schema. Unless synchronisation is active, Execute checks each modified
 * railing's host through the journal. If any host is invalid it prompts the user once, then either
 * removes journal records and identity storage or passes the document to the message's Throw.
 * Initialise registers the updater and its trigger; Unregister builds an instance only to recover
 * the same fixed id and unregister it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;

using PasteRailing.Messages;
using PasteRailing.Storages;

using PasteRailing.SynchronisationManagerNS;


namespace PasteRailing.Updaters;

internal class RailingChangeHostUpdater : IUpdater
{
    #region Fields

    private readonly UpdaterId _updaterId;

    private Document _doc;
    const string Guid = "2300BD86-2DDD-429A-9C5E-03CC6C899595";

    #endregion

    /// <summary>
    /// A new filter is built on each read; it matches only Railing elements with an identity-schema
    /// entity attached, so unmarked railings never fire this updater.
    /// </summary>
    private ElementFilter Filter =>
        new LogicalAndFilter(
            new ElementClassFilter(typeof(Railing)),
            new ExtensibleStorageFilter(new System.Guid(RailingIdentityStorageV2.Guid)));

    private ChangeType ChangeType => Element.GetChangeTypeAny();


    public RailingChangeHostUpdater(AddInId appAddInId)
    {
        this._updaterId = new UpdaterId(appAddInId, new System.Guid(Guid));
    }

    public void Execute(UpdaterData data)
    {
        // Changes made while synchronisation runs pass through unchecked.
        if (SynchronisationManager.IsSynchronisationActive) return;
        
        _doc = data.GetDocument();
        var ids = data.GetModifiedElementIds();
        // The journal calls take unique id strings, so each modified element id is resolved to its
        // element first.
        var uniqueIds = ids.Select(_doc.GetElement).Select(s => s.UniqueId).ToList();
        bool anyInvalid = uniqueIds.Any(x => RailingJournalV2.IsRailingHostValid(_doc, x) == false);
        bool allValid = anyInvalid == false;
        // Example: three modified railings with one invalid host make anyInvalid true, giving one
        // prompt for all three; with no invalid host the method returns here.
        if (allValid) return;

        // On acceptance, records and identity entities are removed for every modified railing, not
        // only those with invalid hosts.
        var returnOk = DetachRailingMessage.ShowDeleteMessage();
        if (returnOk)
        {
            {
                RailingJournalV2.Delete(_doc, uniqueIds);

                RailingIdentityStorageV2.Remove(ids.Select(_doc.GetElement).ToList());
                RailingIdentityStorageV2.Remove(data.GetModifiedElementIds().Select(_doc.GetElement).ToList());
            }
        }
        else
        {
            DetachRailingMessage.Throw(_doc);
        }
    }

    #region SettingUp

    public static void Initialise(UIControlledApplication uiapplication)
    {
        var change = new RailingChangeHostUpdater(uiapplication.ActiveAddInId);
        // Passing true registers the updater as optional; the trigger pairs the schema filter with
        // any change type.
        UpdaterRegistry.RegisterUpdater(change, true);
        UpdaterRegistry.AddTrigger(change.GetUpdaterId(), change.Filter, change.ChangeType);
    }

    public static void Unregister(UIControlledApplication uiapplication)
    {
        var change = new RailingChangeHostUpdater(uiapplication.ActiveAddInId);
        UpdaterRegistry.UnregisterUpdater(change.GetUpdaterId());
    }

    #endregion

    #region Updater Methods

    public UpdaterId GetUpdaterId() => _updaterId;

    public ChangePriority GetChangePriority() => ChangePriority.Annotations;

    public string GetUpdaterName() => "ChangeHostUpdater";

    public string GetAdditionalInformation() => string.Empty;

    #endregion
}
