/*
 * Reacts to edits of railing types used by curbs. For types whose profile changed and that have
 * railings with opening links, it offsets those railings, records the new profile info and
 * replaces their openings. For types left without a profile, it deletes the linked openings,
 * clears the curb storages and posts a message. SetData must run first to supply the document and
 * modified ids. Execute filters those ids before the transaction, reads profile data into three
 * dictionaries, and SetStorages writes them back once the transaction has started.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Filters;
using PasteCurb.Common.RailingTypeManagerNS;
using PasteCurb.Entities.CurbCreatorNS.OpeningCreatorNS;
using PasteCurb.Entities.CurbCreatorNS.RailingCreatorNS;
using PasteCurb.Entities.StoragesClearerNS;
using PasteCurb.Entities.Storages;
using PasteCurb.Messages;
using PasteCurb.Utils.TransactionManagerNS;

namespace PasteCurb.Events.CheckProfileInRailingTypeEventNS
{
    public class CheckProfileInRailingTypeHandler : IExternalEventHandler
    {
        private readonly IRailingCreator _railingCreator = new RailingCreator();
        private readonly IOpeningCreator _railingToOpeningCreator = new OpeningCreator();
        private readonly IStoragesClearer _storageClearer = new StoragesClearer();
        private Document _document;
        private IList<ElementId> _modifiedElementIds;
        /// <summary>
        /// Keyed by railing type id; each pair holds info from the type's current profile and from
        /// the profile id previously stored on the type, and is looked up for each railing by its
        /// type id.
        /// </summary>
        private Dictionary<ElementId, ProfileInfoPair> _railingTypeIdInfoPairsDict;
        /// <summary>
        /// Pending writes for SetStorages: the info to store on each profile symbol, and the new
        /// profile id to store on each railing type.
        /// </summary>
        private Dictionary<FamilySymbol, ProfileInfo> _railingTypesInfoDict;
        private Dictionary<Element, ElementId> _railingTypesProfilesDict;

        public void Execute(UIApplication app)
        {
            // Types whose profile was removed; isExists tells Execute to take the cleanup path
            // after the offset pass.
            var slabsAndRoofsModifiedType = GetSlabsAndRoofsIdsModifiedType(out var isExists);
            var railings = GetRailings();
            // A type without a profile can still differ from its stored profile, so it is dropped
            // here and handled only by ReturnSlabsAndRoofsType.
            railings = RemoveModifiedSlabsAndRoofs(railings, slabsAndRoofsModifiedType);

            // With neither changed nor profile-less types, this returns before any transaction is
            // opened.
            if (!railings.Any() && !slabsAndRoofsModifiedType.Any())
                return;

            // Must run before SetStorages, which overwrites the stored profile id that this step
            // reads as the previous profile.
            _railingTypeIdInfoPairsDict = GetRailingTypeIdInfoPairsDict(railings);

            using (var transaction = new Transaction(_document))
            {
                transaction.Start(Labels.RemoveCurbTransaction);

                TransactionManager.SetModalWarnings(transaction, false);

                SetStorages();

                // Collects the curb railing instances whose type is one of the changed railing
                // types.
                var slabsAndRoofs = GetSlabsAndRoofs(railings);

                OffsetRailingsAndCreateOpenings(slabsAndRoofs);

                // The cleanup runs inside the same transaction, so both passes commit together.
                if (isExists)
                    ReturnSlabsAndRoofsType(slabsAndRoofsModifiedType);

                transaction.Commit();
            }
        }

        /// <summary>
        /// Receives the profile-less railing type ids, removes openings and storage from their
        /// curbs, then posts MessageRailingTypeIsInvalid.
        /// </summary>
        private void ReturnSlabsAndRoofsType(IList<ElementId> slabsAndRoofsModifiedType)
        {
            var slabsAndRoofsModified = slabsAndRoofsModifiedType.Select(_document.GetElement).ToList();

            ReplaceRailingsAndReplaceOpenings(slabsAndRoofsModified);

            MessageRailingTypeIsInvalid.Post(_document);
        }

        private IList<ElementId> GetSlabsAndRoofsIdsModifiedType(out bool isExists)
        {
            var slabsAndRoofsModifiedType = GetSlabsAndRoofsModifiedType();
            isExists = slabsAndRoofsModifiedType.Any();

            return slabsAndRoofsModifiedType
                .Select(x => x.Id)
                .ToList();
        }

        private IList<Element> RemoveModifiedSlabsAndRoofs(IList<Element> slabsAndRoofs,
            IEnumerable<ElementId> slabsAndRoofsTypeSource)
        {
            return slabsAndRoofs
                .Where(x => !slabsAndRoofsTypeSource.Contains(x.Id))
                .ToList();
        }

        private void ReplaceRailingsAndReplaceOpenings(List<Element> railings)
        {
            // The linked opening ids are read from each curb here, before its storages are cleared
            // at the end.
            var curbs = GetRailings(railings.Select(x => x.Id));

            var railingsWithOpeningsId = GetRailingsWithOpeningsId(curbs);

            if (railingsWithOpeningsId.Any())
                _document.Delete(railingsWithOpeningsId);

            railings.ForEach(RailingTypeStorageV2.Clear);

            curbs.ForEach(_storageClearer.ClearRailing);
        }

        /// <summary>
        /// Flattens the linked id strings of all given curbs and drops repeats, keeping only ids
        /// that resolve to family instances; e.g. two curbs linked to the same opening yield its id
        /// once.
        /// </summary>
        private List<ElementId> GetRailingsWithOpeningsId(IEnumerable<Element> railings)
        {
            return railings
                .ToList()
                .SelectMany<Element, string>(RailingToOpeningIdentityStorageV2.GetLinkedElementsId)
                .Distinct()
                .Select(_document.GetElement)
                .Where(x => x is FamilyInstance)
                .Select(x => x.Id)
                .ToList();
        }

        /// <summary>
        /// Returns curb-filtered elements whose type id is in railingTypeIds; Contains is checked
        /// for every element, so the cost grows with both counts.
        /// </summary>
        private List<Element> GetRailings(IEnumerable<ElementId> railingTypeIds)
        {
            return new FilteredElementCollector(_document)
                .WherePasses(FiltersFactory.CurbFilter)
                .Where(x => railingTypeIds.Contains(x.GetTypeId()))
                .ToList();
        }

        /// <summary>
        /// Two modified types sharing one profile symbol keep one entry in _railingTypesInfoDict.
        /// </summary>
        private Dictionary<ElementId, ProfileInfoPair> GetRailingTypeIdInfoPairsDict(IList<Element> railings)
        {
            var railingTypeIdInfoPairsDict = new Dictionary<ElementId, ProfileInfoPair>();

            _railingTypesInfoDict = new Dictionary<FamilySymbol, ProfileInfo>();

            _railingTypesProfilesDict = new Dictionary<Element, ElementId>();

            foreach (var railing in railings)
            {
                // The profile currently set on the railing type.
                var profileId = RailingTypeManager.GetProfileId(railing as RailingType);

                var profile = _document.GetElement(profileId) as FamilySymbol;

                var profileInfo = RailingTypeManager.GetInfo(profile);

                // The profile recorded earlier, kept as a string id and resolved with GetElement.
                var infoTypId = RailingTypeStorageV2.Get(railing);

                var typeInfo = RailingTypeManager.GetInfo(_document.GetElement(infoTypId) as FamilySymbol);

                var profileInfoPair = new ProfileInfoPair(profileInfo, typeInfo);

                // Add throws if the same railing type id occurs twice in the list.
                railingTypeIdInfoPairsDict.Add(railing.Id, profileInfoPair);
                _railingTypesInfoDict[profile] = profileInfo;
                _railingTypesProfilesDict.Add(railing, profileId);
            }

            return railingTypeIdInfoPairsDict;
        }

        private void OffsetRailingsAndCreateOpenings(IList<Element> roofsAndSlabs)
        {
            for (var i = 0; i < roofsAndSlabs.ToList().Count; i++)
            {
                // Each railing here came from a type in the dictionary, so the lookup below finds
                // its pair.
                var railing = roofsAndSlabs[i] as Railing;

                var profileInfoPair = _railingTypeIdInfoPairsDict[railing.GetTypeId()];

                _railingCreator.OffsetRailing(railing, profileInfoPair);

                // Offsets the railing for the profile change, marks it, and stores the current
                // profile info on it.
                StorageCurbSketchLinesV2.Mark(railing);

                RailingProfileStorage.Set(railing, profileInfoPair.CurrentInfo);

                var linkedElements = RailingToOpeningIdentityStorageV2.GetLinkedElementsId(railing)
                    .Select(_document.GetElement)
                    .Where(x => x is FamilyInstance)
                    .ToList();

                var linkedElementsIds = linkedElements
                    .Select(x => x.Id)
                    .ToList();

                // Old opening family instances are removed so the railing keeps none sized for the
                // previous profile before new ones are created with CurrentInfo.Width.
                if (linkedElementsIds.Any())
                    _document.Delete(linkedElementsIds);

                var newOpenings = _railingToOpeningCreator.Create(railing, profileInfoPair.CurrentInfo.Width);

                RailingToOpeningIdentityStorageV2.LinkElements(railing, newOpenings.Select(x => x as Element).ToList());
            }
        }

        private IList<Element> GetSlabsAndRoofs(IList<Element> railings)
        {
            return railings
                .SelectMany(GetRoofsAndSlabsOnElement)
                .ToList();
        }

        /// <summary>
        /// Builds a fresh collector for each type and returns curb railings whose type id equals
        /// the given type's id.
        /// </summary>
        private IEnumerable<Element> GetRoofsAndSlabsOnElement(Element element)
        {
            var collector = new FilteredElementCollector(_document)
                .OfClass(typeof(Railing))
                .WherePasses(FiltersFactory.CurbFilter);

            return collector
                .Where(x => x.GetTypeId().Equals(element.Id));
        }

        /// <summary>
        /// Modified railing types whose profile differs from the stored one and that have at least
        /// one railing carrying opening link storage.
        /// </summary>
        private IList<Element> GetRailings()
        {
            return _modifiedElementIds
                .Select(_document.GetElement)
                .Where(x => x is RailingType)
                .Where(UpdateIsChanged)
                .Where(InterferesRailingsExists)
                .ToList();
        }

        /// <summary>
        /// True when some railing with RailingToOpeningIdentityStorageV2 data is of this type; a
        /// new collector is built on each call.
        /// </summary>
        private bool InterferesRailingsExists(Element element)
        {
            var cr = new FilteredElementCollector(_document)
                .OfClass(typeof(Railing))
                .WherePasses(new ExtensibleStorageFilter(RailingToOpeningIdentityStorageV2.Guid));

            return cr.Any(x => x.GetTypeId().Equals(element.Id));
        }

        /// <summary>
        /// A missing stored id, or one that no longer resolves, gives null, which never equals the
        /// current id, so the type counts as changed; e.g. a stored id pointing to a deleted symbol
        /// returns true.
        /// </summary>
        private bool UpdateIsChanged(Element element)
        {
            var profileId = RailingTypeManager.GetProfileId(element as RailingType);

            var profileIdOutermostIntStorage = RailingTypeStorageV2.Get(element);

            var storedProfile = string.IsNullOrEmpty(profileIdOutermostIntStorage)
                ? null
                : _document.GetElement(profileIdOutermostIntStorage);

            return !profileId.Equals(storedProfile?.Id);
        }

        /// <summary>
        /// Modified railing types whose profile id is InvalidElementId, that is, types with no
        /// profile.
        /// </summary>
        private IList<Element> GetSlabsAndRoofsModifiedType()
        {
            return _modifiedElementIds
                .Select(_document.GetElement)
                .Where(x => x is RailingType)
                .Cast<RailingType>()
                .Where(x => RailingTypeManager.GetProfileId(x) == ElementId.InvalidElementId)
                .Cast<Element>()
                .ToList();
        }

        /// <summary>
        /// Runs inside the transaction; after these writes, a later run compares each type's
        /// profile against the value stored here.
        /// </summary>
        private void SetStorages()
        {
            foreach (var infoKeyPair in _railingTypesInfoDict)
                RailingProfileStorage.Set(infoKeyPair.Key, infoKeyPair.Value);

            foreach (var profileKeyPair in _railingTypesProfilesDict)
                RailingTypeStorageV2.Set(profileKeyPair.Key, profileKeyPair.Value);
        }

        public string GetName() => Labels.CheckProfileInRailingTypeHandlerName;

        /// <summary>
        /// Must be called before Execute; keeps the document and modified ids for that run.
        /// </summary>
        public void SetData(UpdaterData data)
        {
            _document = data.GetDocument();

            _modifiedElementIds = data.GetModifiedElementIds().ToList();
        }
    }
}
