/*
 * A dynamic model updater that reacts to any change of elements passing the curb sketch line
 * filter, keeping railing storages and the openings it creates in step with them. Execute does
 * nothing while synchronisation is active. Otherwise it branches on whether a ribbon tab named
 * "Modify | Curb Creation" exists. In that mode it posts a detach message and clears storages and
 * links for the affected railings. Outside it, it clears railings without openings, deletes and
 * recreates the dependent openings of affected railings, and clears storage for the rest. Sketch
 * lines map to railings through StorageCurbSketchLinesV2, and railings map to linked elements
 * through RailingToOpeningIdentityStorageV2.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using PasteCurb.Common.Filters;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Entities.CurbCreatorNS.OpeningCreatorNS;
using PasteCurb.Entities.StoragesClearerNS;
using PasteCurb.Entities.Storages;
using PasteCurb.IoC;
using PasteCurb.Updaters;
using PasteCurb.Messages;
using System.Collections.Generic;
using System.Linq;
using PasteCurb.Entities.SynchronisationManagerNS;

internal sealed class RailingUpdater : IRevitUpdater, IUpdater
{
    private Document _document;
    private readonly UpdaterId _updaterId;
    /// <summary>
    /// Fixed, so every instance reports the same UpdaterId, including the new instance built by
    /// UnregisterUpdater.
    /// </summary>
    private readonly System.Guid _guid = new System.Guid("246AEA82-88A9-433C-A147-D73BB7C15326");
    private IOpeningCreator _selfCreator = new OpeningCreator();
    private IStoragesClearer _storagesClearer = new StoragesClearer();

    public RailingUpdater(AddInId id)
    {
        _updaterId = new UpdaterId(id, _guid);
    }

    public ElementFilter Filter => FiltersFactory.CurbSketchLine;

    public ChangeType ChangeType => Element.GetChangeTypeAny();

    public void Execute(UpdaterData data)
    {
        if (IoCContainer
            .MainResolve<ISynchronisationManager>()
            .IsSynchronisationActive)
        {
            return;
        }

        _document = data.GetDocument();

        // An exact, case-sensitive match against the Name of each ribbon tab, via string.Equals.
        if (RibbonTabNameIs("Modify | Curb Creation"))
        {
            ModifyCurbMod(data);
        }
        else
        {
            // Runs over the whole document, not only the changed elements, before the modified
            // elements are handled.
            _storagesClearer.ClearAllRailingsWithoutOpeningsInDocument(data.GetDocument());
            HandleDefaultModification(data);
        }
    }


    private bool RibbonTabNameIs(string currentCategoryName)
    {
        return ComponentManager.Ribbon.Tabs.Any(t => t.Name.Equals(currentCategoryName));
    }

    private void ModifyCurbMod(UpdaterData data)
    {
        _document = data.GetDocument();
        MessageDetachFromUpdating.PostAndCreateFakeTopo(_document);
        ClearAllOpeningsForModifyingCurbMode(data);
    }

    private void ClearAllOpeningsForModifyingCurbMode(UpdaterData data)
    {
        var modifiedCurbSketchLines = Get(data);
        var railings = FindRailings(modifiedCurbSketchLines);
        var railingsWithDependents = FindRailingsWithDependents(railings);
        // The storages of the railings are cleared first, then the identity storage for their
        // linked elements. No openings are recreated in this mode.
        railings.ForEach(_storagesClearer.ClearRailing);
        RailingToOpeningIdentityStorageV2.Clear(railingsWithDependents);
    }


    private List<Element> FindRailingsWithDependents(IEnumerable<Element> railings)
    {
        // Distinct keeps an element linked to several modified railings from appearing twice.
        var list = railings
            .SelectMany(RailingToOpeningIdentityStorageV2.GetLinkedElementsId)
            .Distinct()
            .Select(_document.GetElement)
            .ToList();
        return list;
    }

    private List<Element> FindRailings(IEnumerable<Element> modifiedCurbSketchLines)
    {
        // Several modified sketch lines of one railing collapse to a single railing: four edited
        // lines of railing R give one R.
        var list = modifiedCurbSketchLines
            .Select(StorageCurbSketchLinesV2.GetRailingId)
            .Distinct()
            .Select(_document.GetElement)
            .ToList();
        return list;
    }

    private IEnumerable<Element> Get(UpdaterData data)
    {
        return data.GetModifiedElementIds().Select(_document.GetElement);
    }

    private void HandleDefaultModification(UpdaterData data)
    {
        var railings = GetModifiedCurbSketchLines(data);
        var railingsWithDependents = GetRailingsWithDependents(railings);
        RecreateSelfOpenings(railingsWithDependents);
        // Railings that have no linked elements, or whose linked elements all fail MyFilter, only
        // get their storages cleared.
        railings.Except(railingsWithDependents).ToList().ForEach(_storagesClearer.ClearRailing);
    }

    private IList<Element> GetRailingsWithDependents(IList<Element> railings)
    {
        return railings.Where(HasDependentElements).ToList();
    }

    private bool HasDependentElements(Element railing)
    {
        return RailingToOpeningIdentityStorageV2.GetLinkedElementsId(railing)
            .Select(_document.GetElement)
            .Any(RevitUpdaterRegister.MyFilter);
    }

    private void RecreateSelfOpenings(IList<Element> hostRailings)
    {
        foreach (var railing in hostRailings)
        {
            var dependentIds = RailingToOpeningIdentityStorageV2.GetLinkedElementsId(railing)
                .Select(_document.GetElement).Where(RevitUpdaterRegister.MyFilter)
                .Select(element => element.Id).ToList();
            // Existing matching dependents are deleted before new ones are created, so each run
            // replaces the openings rather than adding more.
            if (dependentIds.Any())
            {
                _document.Delete(dependentIds);
            }
            var profile = RailingProfileStorage.Get(railing);
            // The new openings are sized from the width stored in the railing's profile, then
            // linked back and made dependent on the railing.
            var newDependents =
                _selfCreator.Create(railing as Railing, profile.Width).ToList();
            RailingToOpeningIdentityStorageV2.LinkElements(railing, newDependents);
            newDependents.ForEach(dependent => dependent.DependsOn(railing));
        }
    }

    private IList<Element> GetModifiedCurbSketchLines(UpdaterData data)
    {
        // Returns the distinct railings recorded for the modified sketch lines.
        return data
                    .GetModifiedElementIds()
                    .Select(_document.GetElement)
                    .Select(StorageCurbSketchLinesV2.GetRailingId)
                    .Distinct()
                    .Select(_document.GetElement)
                    .ToList();
    }

    public static void RegisterUpdater(UIControlledApplication application)
    {
        RevitUpdaterRegister.Register(new RailingUpdater(application.ActiveAddInId));
    }

    public static void UnregisterUpdater(UIControlledApplication application)
    {
        RevitUpdaterRegister.Unregister(new RailingUpdater(application.ActiveAddInId));
    }

    public UpdaterId GetUpdaterId()
    {
        return _updaterId;
    }

    public ChangePriority GetChangePriority()
    {
        return ChangePriority.FloorsRoofsStructuralWalls;
    }

    public string GetUpdaterName()
    {
        return "Rail Curb Updater";
    }

    public string GetAdditionalInformation()
    {
        return IoCContainer.MainResolve<ILocalizationService>().Translate2(MultiLangKey.PreventCurbName);
    }
}
