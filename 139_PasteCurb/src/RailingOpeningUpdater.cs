/*
 * Deletes openings left behind when the curb railings they were cut for are removed. Revit calls
 * Execute after an element matching the curb filter is deleted. Execute stores the document and
 * collects family instances that carry the railing-to-opening storage, are hosted on a Railing,
 * and have at least one linked element that no longer resolves to a valid element. It then deletes
 * them in a single call. Nothing runs while the synchronisation manager reports an active
 * synchronisation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using PasteCurb.Common.Filters;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Entities.Storages;
using PasteCurb.Entities.SynchronisationManagerNS;
using PasteCurb.IoC;
using PasteCurb.Updaters;

internal sealed class RailingOpeningUpdater : IRevitUpdater, IUpdater
{
    private Document _modifiedDocument;

    /// <summary>
    /// The GUID is constant, so the separate instances built in RegisterUpdater and
    /// UnregisterUpdater report the same UpdaterId for a given add-in id.
    /// </summary>
    private readonly Guid _updaterGuid = new Guid("30d4723a-d85d-4765-83a6-682b262813f1");
    private readonly UpdaterId _updaterId;

    public RailingOpeningUpdater(AddInId addInId)
    {
        _updaterId = new UpdaterId(addInId, _updaterGuid);
    }

    public ElementFilter Filter => FiltersFactory.CurbFilter;

    public ChangeType ChangeType => Element.GetChangeTypeElementDeletion();

    public void Execute(UpdaterData data)
    {
        if(IoCContainer.MainResolve<ISynchronisationManager>().IsSynchronisationActive) return;

        _modifiedDocument = data.GetDocument();

        var openingsId = FindOpeningsIdForClear();

        if(openingsId.Any())
            _modifiedDocument.Delete(openingsId);
    }

    private IList<ElementId> FindOpeningsIdForClear()
    {
        // The ids are materialised with ToList before Execute deletes them, so the collector is
        // not still being enumerated while the document changes.
        var openings = new FilteredElementCollector(_modifiedDocument).OfClass(typeof(FamilyInstance))
                                                                      .WherePasses(new ExtensibleStorageFilter(RailingToOpeningIdentityStorageV2.Guid))
                                                                      .Where(x => x is FamilyInstance && ((FamilyInstance)x).Host is Railing).Where(IsLinkedRailingDeleted)
                                                                      .Where(x => x.IsValidObject)
                                                                      .Select(x => x.Id).ToList();

        return openings;
    }

    private bool IsLinkedRailingDeleted(Element arg)
    {
        // True as soon as any linked id fails. For example, an opening linked to railings 101 and
        // 202, where 202 was just deleted, gets null for 202 and is selected. An opening with no
        // linked ids yields false and is kept.
        return RailingToOpeningIdentityStorageV2.GetLinkedElementsId(arg)
                                                .Select(_modifiedDocument.GetElement)
                                                .Any(x => x == null || !x.IsValidObject);
    }

    public static void RegisterUpdater(UIControlledApplication application)
    {
        RevitUpdaterRegister.Register(new RailingOpeningUpdater(application.ActiveAddInId));
    }

    public static void UnregisterUpdater(UIControlledApplication application)
    {
        RevitUpdaterRegister.Unregister(new RailingOpeningUpdater(application.ActiveAddInId));
    }

    public UpdaterId GetUpdaterId()
    {
        return _updaterId;
    }

    public ChangePriority GetChangePriority()
    {
        return ChangePriority.FloorsRoofsStructuralWalls;
    }

    public string GetUpdaterName() => "Opening Updater";

    public string GetAdditionalInformation()
    {
        return IoCContainer.MainResolve<ILocalizationService>()
                           .Translate2(MultiLangKey.DeleteOpeningsName);
    }
}
