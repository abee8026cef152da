/*
 * Rebuilds curbs and their openings when railing profile families change. SetUpdateData must run
 * before Execute, because it supplies the modified ids and the document that every other method
 * reads. Execute records profiles whose current info differs from the stored info, maps them to
 * suitable railing types and then to curb railings, and separately collects types whose modified
 * profile passes IsExistsProfileInHost. MainTask then offsets the curbs and recreates their
 * openings, and strips openings and storage from curbs of the second set, all inside one
 * transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Filters;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Common.RailingTypeManagerNS;
using PasteCurb.Entities.CurbCreatorNS.OpeningCreatorNS;
using PasteCurb.Entities.CurbCreatorNS.RailingCreatorNS;
using PasteCurb.Entities.StoragesClearerNS;
using PasteCurb.Entities.Storages;
using PasteCurb.Messages;
using PasteCurb.Utils.TransactionManagerNS;
using PasteCurb.IoC;

namespace PasteCurb; // the paste curb tool's own handler: 046 holds another global class of the same name

internal sealed class RailingPasteHandler : IExternalEventHandler
{
    private IList<ElementId> _modifiedElements;
    private Document _modifiedDocument;

    /// <summary>
    /// Rebuilt at the start of each Execute and filled only by IsProfileInfoChanged.
    /// ChangeCurbsProfileInfo and RecreateOpenings index it by a curb type's profile id. That key
    /// is present because curbs are chosen only from types whose profile produced an entry.
    /// </summary>
    private Dictionary<ElementId, ProfileInfoPair> infoPairs;

    private readonly IOpeningCreator _openingCreator = new OpeningCreator();
    private readonly IRailingCreator _railingCreator = new RailingCreator();
    private readonly IStoragesClearer _storagesClearer = new StoragesClearer();

    public void Execute(UIApplication uiApp)
    {
        infoPairs = new Dictionary<ElementId, ProfileInfoPair>();

        var changedProfilesElementsId = GetChangedProfilesElementsId();
        var railingTypeElementsId = GetRailingTypesElementsId(changedProfilesElementsId);
        var suitableForOpeningCreationRailingsTypesId = GetSuitableForOpeningCreationRailingsTypesId(railingTypeElementsId);

        // This list does not depend on the changed-profile results: a type qualifies whenever its
        // profile id is among the modified ids, even if the stored profile info still matches.
        var railingsTypeElementsId = GetRailingTypesElementsId();
        var suitableForOpeningCreationRailings = GetSuitableForOpeningCreationRailings(suitableForOpeningCreationRailingsTypesId);

        // Returns without opening a transaction when there are no curbs to rebuild and no types to
        // clear.
        if(!suitableForOpeningCreationRailings.Any() && !railingsTypeElementsId.Any())
            return;

        MainTask(suitableForOpeningCreationRailings, railingsTypeElementsId);
    }


    private IList<ElementId> GetRailingTypesElementsId()
    {
        var types = new FilteredElementCollector(_modifiedDocument)
            .OfClass(typeof(RailingType))
            .Cast<RailingType>();

        var railingTypesId = types
            .Where(IsProfileModified)
            .Where(x => x.IsExistsProfileInHost())
            .Select(x => x.Id)
            .ToList();

        return railingTypesId;
    }

    private IList<ElementId> GetRailingTypesElementsId(IList<ElementId> closesIds)
    {
        return new FilteredElementCollector(_modifiedDocument)
            .OfClass(typeof(RailingType))
            .Cast<RailingType>()
            .Where(x => closesIds.Contains(x.GetProfileId()))
            .Select(x => x.Id)
            .ToList();
    }

    private IList<ElementId> GetChangedProfilesElementsId()
    {
        return _modifiedElements
            .Select(_modifiedDocument.GetElement)
            .Where(IsProfileInfoChanged)
            .Select(x => x.Id)
            .ToList();
    }

    private bool IsProfileInfoChanged(Element element)
    {
        var currentInfo = RailingTypeManager.GetInfo(element as FamilySymbol);
        var storedInfo = RailingProfileStorage.Get(element);

        var infoPair = new ProfileInfoPair(currentInfo, storedInfo);

        // Only a differing pair is recorded, so the keys of infoPairs are exactly the ids this
        // method reports as changed.
        if(infoPair.AreEqual())
            return false;

        infoPairs.Add(element.Id, infoPair);
        return true;
    }

    private bool IsProfileModified(RailingType railingType)
    {
        var profileId = railingType.GetProfileId();

        return _modifiedElements.Contains(profileId);
    }

    private IList<ElementId> GetSuitableForOpeningCreationRailingsTypesId(IList<ElementId> railingTypeElementsId)
    {
        return railingTypeElementsId
            .Select(_modifiedDocument.GetElement)
            .Cast<RailingType>()
            .Where(RailingTypeManager.IsSuitableType)
            .Select(x => x.Id)
            .ToList();
    }

    private IList<Railing> GetSuitableForOpeningCreationRailings(IList<ElementId> elementIds)
    {
        return new FilteredElementCollector(_modifiedDocument)
            .OfClass(typeof(Railing))
            .WherePasses(FiltersFactory.CurbFilter)
            .Cast<Railing>()
            .Where(x => elementIds.Contains(x.GetTypeId()))
            .ToList();
    }

    private void MainTask(IList<Railing> curbs, IList<ElementId> types)
    {
        using(var transaction = new Transaction(_modifiedDocument))
        {
            TransactionManager.SetModalWarnings(transaction, false);

            transaction.Start(IoCContainer.MainResolve<ILocalizationService>().Translate2(MultiLangKey.ChangeRailingOpeningHeightCommandName));

            // Curbs with a changed profile are rebuilt before openings of the listed types are
            // removed. A transaction disposed without Commit is rolled back, so an exception here
            // leaves the document unchanged.
            ChangeCurbsProfileInfo(curbs);
            if(types.Any())
                RemoveCurbsOpeningForIncorrectRailingType(types);

            transaction.Commit();
        }
    }

    private List<Element> GetRailingsHaveIncorrectTypes(
        IList<ElementId> types)
    {
        var elementsForClearRailings = new FilteredElementCollector(_modifiedDocument)
            .WherePasses(FiltersFactory.CurbFilter)
            .Where(x => types.Contains(x.GetTypeId()))
            .ToList();

        return elementsForClearRailings;
    }

    /// <summary>
    /// Receives the types from the parameterless GetRailingTypesElementsId. It posts a message,
    /// clears each type's storage, and then removes the openings and storage of every curb of those
    /// types.
    /// </summary>
    private void RemoveCurbsOpeningForIncorrectRailingType(IList<ElementId> types)
    {
        MessageRailingTypeIsInvalid.Post(_modifiedDocument);

        ClearRailingTypes(types);
        RemoveOldOpeningsForCurbs(types);
    }

    private void RemoveOldOpeningsForCurbs(IList<ElementId> types)
    {
        var elementsForClearRailings = GetRailingsHaveIncorrectTypes(types);

        // Distinct removes ids shared by several curbs, and the null and validity check drops
        // openings that are already gone. For example, curbs linked to {5,6} and {6,7}, with 7
        // already deleted, give [5,6].
        var storageIds = elementsForClearRailings.SelectMany(RailingToOpeningIdentityStorageV2.GetLinkedElementsId)
                                                 .Distinct()
                                                 .Select(_modifiedDocument.GetElement)
                                                 .Where(x => x != null && x.IsValidObject)
                                                 .Select(x => x.Id)
                                                 .ToList();

        if(storageIds.Any())
            _modifiedDocument.Delete(storageIds);

        elementsForClearRailings.ForEach(_storagesClearer.ClearRailing);
    }

    private void ClearRailingTypes(IList<ElementId> types)
    {
        types.Select(_modifiedDocument.GetElement).ToList()
             .ForEach(RailingTypeStorageV2.Clear);
    }

    private void ChangeCurbsProfileInfo(IList<Railing> curbs)
    {
        foreach(var curb in curbs)
        {
            // For each curb: offset it using the old/new info pair, mark its sketch lines, store
            // the new profile info on it, then rebuild its openings. RecreateOpenings repeats the
            // same profile lookup.
            var profileId = (_modifiedDocument.GetElement(curb.GetTypeId()) as RailingType)
               .GetProfileId();

            _railingCreator.OffsetRailing(curb, infoPairs[profileId]);

            StorageCurbSketchLinesV2.Mark(curb);

            RailingProfileStorage.Set(curb, infoPairs[profileId].CurrentInfo);

            RecreateOpenings(curb);
        }
    }

    private void RecreateOpenings(Railing railing)
    {
        var profileId = (_modifiedDocument.GetElement(railing.GetTypeId()) as RailingType).GetProfileId();

        // New openings are created from the current width first. The old links are read before
        // LinkElements, so that list still holds only the previous openings, which are then
        // deleted.
        var newOpenings = _openingCreator.Create(railing, infoPairs[profileId].CurrentInfo.Width);

        var storageIds = RailingToOpeningIdentityStorageV2.GetLinkedElementsId(railing).Select(_modifiedDocument.GetElement)
                                                          .Where(x => x != null && x.IsValidObject)
                                                          .Select(x => x.Id)
                                                          .ToList();

        if(storageIds.Any())
            _modifiedDocument.Delete(storageIds);

        RailingToOpeningIdentityStorageV2.LinkElements(railing, newOpenings.ToList());

        // Each new opening receives the same current profile info that was stored on its curb.
        newOpenings.ToList().ForEach(opening => RailingProfileStorage.Set(opening, infoPairs[profileId].CurrentInfo));
    }

    public void SetUpdateData(UpdaterData data)
    {
        // ToList copies the ids, so Execute works on the set from the most recent SetUpdateData
        // call.
        _modifiedElements = data.GetModifiedElementIds().ToList();
        _modifiedDocument = data.GetDocument();
    }

    public string GetName()
    {
        return "Event Handler for changing opening height";
    }
}
