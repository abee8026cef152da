/*
 * Reacts to railing changes reported by an updater: SetData stores the document and modified
 * element ids, and Execute, run later through an external event, splits the modified railings into
 * curbs whose type is still suitable and all the rest. For suitable curbs it re-offsets the
 * railing from the old profile to the new type's profile, rebuilds its associated openings at the
 * new width and writes the new profile and type data into the storages. For the rest it deletes
 * their linked openings, clears their railing storages and posts a warning. All edits run in one
 * transaction, and _profileDict, filled in Execute, is what CheckSuitableRailings reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Exceptions;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Filters.FiltersFactory;
using PasteCurb.Common.RailingTypeManagerNS;
using PasteCurb.Common.SingleTonesNS;
using PasteCurb.Entities.CurbCreatorNS.OpeningCreatorNS;
using PasteCurb.Entities.CurbCreatorNS.RailingCreatorNS;
using PasteCurb.Entities.Storages;
using PasteCurb.Entities.StoragesClearerNS;
using PasteCurb.Messages;
using PasteCurb.Utils.TransactionManagerNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

namespace PasteCurb.Events.CheckRailingTypeInCurbEventNS
{
    public class CheckRailingTypeInCurbHandler : IExternalEventHandler
    {
        /// <summary>
        /// Set by SetData and read by Execute, so SetData must run before the event fires.
        /// </summary>
        private Document _document;
        private IList<ElementId> _modifiedElements;
        /// <summary>
        /// Profile info per suitable railing type id, rebuilt on every Execute before any curb is
        /// processed.
        /// </summary>
        private Dictionary<ElementId, ProfileInfo> _profileDict;
        /// <summary>
        /// Created directly with new, not taken from IoCContainer.
        /// </summary>
        private IRailingCreator _railingCreator = new RailingCreator();
        private IOpeningCreator _openingCreator = new OpeningCreator();
        private IStoragesClearer _storagesClearer = new StoragesClearer();

        public CheckRailingTypeInCurbHandler() { }

        public void Execute(UIApplication app)
        {
            var railings = GetRailingIds(_modifiedElements);
            var railingTypesIds = GetUpdatedRailingsTypesId(railings);
            var suitableRailings = GetSuitableRailings(railings, railingTypesIds);
            // Every modified railing not in the suitable list, whether its type failed
            // IsSuitableType or the element failed CurbFilter; Except matches the same Element
            // objects taken from railings.
            var invalidCurbs = railings.Except(suitableRailings).ToList();

            // Built before the early return; every suitable railing's type is in railingTypesIds,
            // so the lookups in CheckSuitableRailings always find their key.
            _profileDict = GetProfilesForTypes(railingTypesIds);

            if (!suitableRailings.Any() && !invalidCurbs.Any()) return;

            using (var transaction = new Transaction(_document))
            {
                transaction.Start("checkRailingTypeInCurb");
                TransactionManager.SetModalWarnings(transaction, false);

                // Suitable curbs are updated before invalid ones are stripped, both inside the one
                // transaction, so they commit together.
                CheckSuitableRailings(suitableRailings);
                if (invalidCurbs.Any()) MakeInvalidCurbs(invalidCurbs);

                transaction.Commit();
            }
        }

        /// <summary>
        /// Deletes only the linked AssociatedOpening elements, then clears each curb's railing
        /// storages and posts the invalid-type message once.
        /// </summary>
        private void MakeInvalidCurbs(List<Element> invalidCurbs)
        {
            var openingIds = GetOpeningIds(invalidCurbs);
            if (openingIds.Any()) _document.Delete(openingIds);
            invalidCurbs.ForEach(_storagesClearer.ClearRailing);
            MessageRailingTypeIsInvalid.Post(_document);
        }

        // filter for delete opening only if it attached to railing
        private List<ElementId> GetOpeningIds(IEnumerable<Element> curbs)
        {
            // Distinct keeps an opening linked to several curbs from being listed twice; ids that
            // no longer resolve give null from GetElement, which fails the AssociatedOpening test
            // and is dropped.
            return curbs.ToList()
                        .SelectMany(RailingToOpeningIdentityStorageV2.GetLinkedElementsId)
                        .Distinct()
                        .Select(_document.GetElement)
                        .Where(opening => opening is AssociatedOpening)
                        .Select(opening => opening.Id)
                        .ToList();
        }

        //create dict profiles to change info
        private Dictionary<ElementId, ProfileInfo> GetProfilesForTypes(IList<RailingType> unSuitableRailings)
        {
            var dict = new Dictionary<ElementId, ProfileInfo>();
            // Execute passes the types that passed IsSuitableType; ContainsKey makes sure each id
            // is added once, so a repeated type is read by GetInfo only once.
            foreach (var railingType in unSuitableRailings)
            {
                var key = railingType.Id;
                if (!dict.ContainsKey(key))
                {
                    var info = RailingTypeManager.GetInfo(railingType);
                    dict.Add(key, info);
                }
            }
            return dict;
        }

        private void CheckSuitableRailings(IList<Element> suitableRailings)
        {
            foreach (var curb in suitableRailings)
            {
                var railing = _document.GetElement(curb.GetTypeId()) as RailingType;

                var profileId = RailingTypeManager.GetProfileId(railing);
                var profileSymbol = _document.GetElement(profileId) as FamilySymbol;

                // New profile info for the curb's current type, while RailingProfileStorage on the
                // curb still holds the profile it was last built with.
                var actualProfileInfo = _profileDict[railing.Id];
                var curvedProfileInfo = RailingProfileStorage.Get(curb);
                var profilePair = new ProfileInfoPair(actualProfileInfo, curvedProfileInfo);

                // OffsetRailing needs old and new profile together, which is why the storages are
                // written only after this call: setting RailingProfileStorage on the curb first
                // would make both halves of the pair the same.
                _railingCreator.OffsetRailing(curb as Railing, profilePair);
                StorageCurbSketchLinesV2.Mark(curb);
                ResizeAssociatedOpenings(curb as Railing, actualProfileInfo.Width);

                // Records the new profile on the profile symbol and the curb, the profile id on
                // the type and the type id on the curb, ready for the next comparison.
                RailingProfileStorage.Set(profileSymbol, actualProfileInfo);
                RailingProfileStorage.Set(curb,          actualProfileInfo);
                RailingTypeStorageV2.Set(railing,        profileId);
                StorageRailingTypeIdToCurb.Set(curb,     railing.Id);
            }
        }

        // resize associated opening of railing
        private void ResizeAssociatedOpenings(Railing railing, double width)
        {
            // New openings are created first, and the old ids come from links stored before
            // LinkElements below, so the fresh openings are never in the delete list.
            var openings = _openingCreator.Create(railing, width);

            // Get old associated opening
            var oldOpeningIds = RailingToOpeningIdentityStorageV2.GetLinkedElementsId(railing)
                                                                .Select(_document.GetElement)
                                                                .Where(x => x is AssociatedOpening)
                                                                .Select(x => x.Id).ToList();

            // If Exist delete it
            if (oldOpeningIds.Any()) _document.Delete(oldOpeningIds);

            RailingToOpeningIdentityStorageV2.LinkElements(railing, openings.Cast<Element>().ToList());
            // Pinned, which in Revit keeps the openings from being moved by hand in the UI.
            openings.Cast<Element>().ToList().ForEach(x=>x.Pinned = true);
        }

        //get modified elements
        public void SetData(UpdaterData data)
        {
            // The ids are copied into a list, so Execute works on this snapshot.
            _document = data.GetDocument();
            _modifiedElements = data.GetModifiedElementIds().ToList();
        }

        public string GetName()
        {
            // Name Revit uses for this external event handler.
            return "checkRailingTypeInCurbs";
        }

        //filtering by elements types
        private IList<RailingType> GetUpdatedRailingsTypesId(IList<Element> e) =>
            e.Select(x => x.GetTypeId())
             .Distinct()
             .Select(_document.GetElement)
             .Cast<RailingType>()
             .Where(RailingTypeManager.IsSuitableType)
             .ToList<RailingType>();

        /// <summary>
        /// Keeps railings whose type is in the suitable list and that pass CurbFilter; e.g.
        /// railings A and B of suitable type T where only A passes the filter give just A, and B
        /// lands among the invalid curbs in Execute.
        /// </summary>
        private IList<Element> GetSuitableRailings(IList<Element> railings, IList<RailingType> railingTypes)
        {
            var typeIds = railingTypes.Select(x => x.Id);
            return railings.Where(x => typeIds.Contains(x.GetTypeId()))
                           .Where(x => CurbFilter.PassesFilter(x))
                           .ToList();
        }

        /// <summary>
        /// Returns Element objects, not ids; ids that resolve to null or to non-Railing elements
        /// are dropped by the is test.
        /// </summary>
        private IList<Element> GetRailingIds(IList<ElementId> ids)
        {
            var railings = ids.Select(_document.GetElement)
                              .Where(x => x is Railing)
                              .ToList();
            return railings;
        }
    }
}
