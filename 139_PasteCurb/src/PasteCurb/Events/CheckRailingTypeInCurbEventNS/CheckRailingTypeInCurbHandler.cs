/*
 * Reacts to curbs an updater has reported as modified. SetData captures the document and the
 * modified element ids, and Revit later calls Execute in a context where a transaction may be
 * opened. Execute splits the modified curbs into two groups: those whose railing type is a
 * suitable profile type and that pass the curb filter, and all the others. Suitable curbs are
 * offset from their stored old profile to the new one, get fresh openings, and have their storages
 * rewritten. The others lose their linked mullion openings and stored data, and a message is
 * posted. All these changes share one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using PasteCurb.Common;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Common.RailingTypeManagerNS;
using PasteCurb.Entities.Storages;
using PasteCurb.Entities.StoragesClearerNS;
using PasteCurb.IoC;
using PasteCurb.Messages;
using PasteCurb.Utils.TransactionManagerNS;
using PasteCurb.Entities.CurbCreatorNS.RailingCreatorNS;
using PasteCurb.Entities.CurbCreatorNS.OpeningCreatorNS;
using PasteCurb.Services;


namespace PasteCurb.Events.CheckRailingTypeInCurbEventNS
{
    public class CheckRailingTypeInCurbHandler : IExternalEventHandler
    {
        private Document _doc;
        /// <summary>
        /// Filled by SetData and read by Execute, so SetData has to be called before each event
        /// runs.
        /// </summary>
        private IList<ElementId> _modifiedElementIds;
        
        /// <summary>
        /// Rebuilt on every Execute from the suitable railing types and keyed by type id.
        /// RecreateRailings looks profiles up here, so it must be filled before that call.
        /// </summary>
        private Dictionary <ElementId, ProfileInfo> _profiles;
        private IRailingCreator _railingCreator = new RailingCreator();
        private IOpeningCreator _openingCreator = new OpeningCreator();
        private IStoragesClearer _allStoragesClearer = new StoragesClearer();
       

        public CheckRailingTypeInCurbHandler()
        {
        }

        public void Execute(UIApplication app)
        {
            var curbs = GetAllCurbs(_modifiedElementIds);
            var railings = GetAllRailings(curbs);
            var suitableRailings = GetSuitableRailings(curbs, railings);

            // Every modified curb not in the suitable list, whether its type failed IsSuitableType
            // or the curb failed the filter. Example: for curbs A, B and C where only A is
            // suitable, B and C end up here.
            var railingsWithWrongType = curbs.Except(suitableRailings).ToList();
            
            _profiles = GetProfiles(railings);

            // With nothing to recreate or clear, no transaction is opened.
            if (!suitableRailings.Any() && !railingsWithWrongType.AnyItems()) return;
            using (var transaction = new Transaction(_doc))
            {
                transaction.Start(IoCContainer.MainResolve<ILocalizationService>().Translate2(MultiLangKey.teSelectRailingTypeOnLoad));
                TransactionManager.SetModalWarnings(transaction, false);
                RecreateRailings(suitableRailings);
                if (railingsWithWrongType.AnyItems())
                    ClearRailingWithWrongType(railingsWithWrongType);

                transaction.Commit();
            }
        }

        private void ClearStorages(List<Element> curbs)
        {
            var railings = curbs
                .Select(x => x.GetTypeId())
                .Distinct()
                .Select(_doc.GetElement)
                .ToList();
            var openings = GetOpenings(curbs);
            
            curbs.ForEach(RailingProfileStorage.Clear);
            curbs.ForEach(StorageRailingTypeIdToCurb.Clear);
            railings.ForEach(RailingTypeStorageV2.Clear);
            curbs.ForEach(StorageCurbSketchLinesV2.Clear);
            RailingToOpeningIdentityStorageV2.Clear(curbs);
            RailingToOpeningIdentityStorageV2.Clear(openings);
        }


        private List<Element> GetOpenings(IEnumerable<Element> elems)
        {
            return elems.ToList()
                .SelectMany(RailingToOpeningIdentityStorageV2.GetLinkedElementsId)
                    .Distinct()
                    .Select(_doc.GetElement)
                    .ToList();
        }

        private void ClearRailingWithWrongType(List<Element> railingsWithWrongType)
        {
            // Only elements of the curtain wall mullion category that are linked to these curbs
            // are deleted; other linked elements stay.
            var openingsIds = GetOpeningsIds(railingsWithWrongType);

            if (openingsIds.AnyItems())
                _doc.Delete(openingsIds);

            // The opening ids were already materialised by ToList, so clearing the curbs' links
            // here does not change what was deleted above.
            railingsWithWrongType.ForEach(_allStoragesClearer.ClearRailing);
            MessageRailingTypeIsInvalid.Post(_doc);
        }

        /// <summary>
        /// Gathers the ids linked to each curb, drops duplicates and ids with no element, and keeps
        /// elements whose category is exactly curtain wall mullions.
        /// </summary>
        private List<ElementId> GetOpeningsIds(IEnumerable<Element> elems)
            => elems.ToList()
                .SelectMany(RailingToOpeningIdentityStorageV2.GetLinkedElementsId)
                .Distinct()
                .Select(_doc.GetElement)
                .Where(el => el != null && el.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CurtainWallMullions)
                .Select(x => x.Id)
                .ToList();

        /// <summary>
        /// Maps each railing type id to the profile data RailingTypeManager reads from it. A
        /// repeated type is looked up once and its first entry is kept, so Add never meets a
        /// duplicate key.
        /// </summary>
        private Dictionary<ElementId, ProfileInfo> GetProfiles(IList<RailingType> railingTypes)
        {
            var dict = new Dictionary<ElementId, ProfileInfo>();
            foreach (RailingType railingType in railingTypes)
            {
                var railingTypeId = railingType.Id;
                if (dict.ContainsKey(railingTypeId)) continue;

                var profileInfo = RailingTypeManager.GetInfo(railingType);
                dict.Add(railingTypeId, profileInfo);
            }

            return dict;
        }

        private IList<Element> GetSuitableRailings(IList<Element> curbs, IList<RailingType> railingTypes)
        {
            // Lazy sequence that is enumerated again for each curb tested below.
            var types = railingTypes.Select(x => x.Id);

            // A curb is kept only if its type is among the suitable railing types and it also
            // passes CurbFilter.
            return curbs
                .Where(x => types.Contains(x.GetTypeId()))
                .Where(PasteCurb.Common.Filters.FiltersFactory.CurbFilter.PassesFilter)
                .ToList();
        }

        private IList<Element> GetAllCurbs(IList<ElementId> ids)
        {
            return ids
                .Select(_doc.GetElement)
                .Where(x => x.IsCurb()).ToList();
        }

        /// <summary>
        /// Returns the distinct types of the given curbs that RailingTypeManager accepts. Every
        /// curb's type must be a RailingType, because Cast throws InvalidCastException on any other
        /// type.
        /// </summary>
        private IList<RailingType> GetAllRailings(IList<Element> elems)
        {
            return elems
                .Select(x => x.GetTypeId())
                .Distinct()
                .Select(_doc.GetElement)
                .Cast<RailingType>()
                .Where(RailingTypeManager.IsSuitableType)
                .ToList();
        }

        private void RecreateRailings(IList<Element> suitableCurbs)
        {
            foreach (var curb in suitableCurbs)
            {
                var railingType = _doc.GetElement(curb.GetTypeId()) as RailingType;
                ProfileInfo newProfileInfo;
                var profileId = RailingTypeManager.GetProfileId(railingType);
                var railingTypeProfile = _doc.GetElement(profileId) as FamilySymbol;

                // The curb's type passed IsSuitableType, so GetProfiles has already added an entry
                // for it.
                newProfileInfo = _profiles[railingType.Id];

                // Read before the Set calls below overwrite it, so the offset moves the curb from
                // its previous profile to the new one.
                var oldProfileInfo = RailingProfileStorage.Get(curb);
                var profileInfoPair = new ProfileInfoPair(newProfileInfo, oldProfileInfo);
                _railingCreator.OffsetRailing(curb as Railing, profileInfoPair);
                StorageCurbSketchLinesV2.Mark(curb);

                var railingWidth = newProfileInfo.Width;
                RecreateOpenings(curb as Railing, railingWidth);

                // Both the profile symbol and the curb now record the new profile, which serves as
                // the old profile on the next run.
                RailingProfileStorage.Set(railingTypeProfile, newProfileInfo);
                RailingProfileStorage.Set(curb, newProfileInfo);

                RailingTypeStorageV2.Set(railingType, profileId);
                StorageRailingTypeIdToCurb.Set(curb, railingType.Id);
            }
        }

        private void RecreateOpenings(Railing curb, double width)
        {
            // New openings are built before the old ones are found and deleted. The old ids still
            // come from the previous links, because LinkElements runs only afterwards.
            var newOpenings = _openingCreator.Create(curb, width);

            var oldOpeningsIds = RailingToOpeningIdentityStorageV2.GetLinkedElementsId(curb)
                .Select(_doc.GetElement)
                .Where(el => el != null && el.Category.IsClassOrSubClassOf(BuiltInCategory.OST_CurtainWallMullions))
                .Select(x => x.Id)
                .ToList();

            if (oldOpeningsIds.AnyItems())
                _doc.Delete(oldOpeningsIds);

            RailingToOpeningIdentityStorageV2.LinkElements(curb,newOpenings.Cast<Element>().ToList());
            newOpenings.ToList().ForEach(StorageCurbSketchLinesV2.Mark);
        }

        /// <summary>
        /// Captures the document and the ids the updater reports as modified. ToList copies them,
        /// so later changes to the updater data do not reach Execute.
        /// </summary>
        public void SetData(UpdaterData data)
        {
            _doc = data.GetDocument();
            _modifiedElementIds = data.GetModifiedElementIds().ToList();
        }

        /// <summary>
        /// Name by which Revit identifies this external event handler.
        /// </summary>
        public string GetName()
        {
            return "CheckRailingTypeInCurbEventHandler";
        }
    }
}
