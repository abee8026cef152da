/*
 * Rebuilds the curbs placed with railing types whose profile has been modified. SetData stores the
 * document and the modified ids, and Execute then splits the modified types into two groups. One
 * group holds types whose profile id is invalid. The other holds types whose profile differs from
 * the stored one and that have a placed railing linked to openings. In one transaction it records
 * the new profiles, offsets each placed curb railing of a changed type and replaces its openings.
 * For invalid types it deletes the linked elements, clears their stored data and posts a message.
 */
using System;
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
using PasteCurb.Entities.Storages;
using PasteCurb.Entities.StoragesClearerNS;
using PasteCurb.Messages;
using PasteCurb.Utils.TransactionManagerNS;

namespace PasteCurb.Events.CheckProfileInRailingTypeEventNS
{
	public class CheckProfileInRailingTypeHandler : IExternalEventHandler
	{
		/// <summary>
		/// _document and _elementIds are set only by SetData, which must run before Execute.
		/// </summary>
		private Document _document;
		private IList<ElementId> _elementIds;
		/// <summary>
		/// Keyed by railing type id; ProceedElements looks up each placed railing's type here.
		/// </summary>
		private Dictionary<ElementId, ProfileInfoPair> _profileInfoPairsCache;
		/// <summary>
		/// This and _elementProfilesCache are filled by CreateProfileInfoPairCache and written to
		/// storage by StoreRailingProfiles.
		/// </summary>
		private Dictionary<FamilySymbol, ProfileInfo> _profileInfoCache;
		private Dictionary<Element, ElementId> _elementProfilesCache;
		private readonly IRailingCreator _railingCreator = new RailingCreator();
		private readonly IOpeningCreator _openingCreator = new OpeningCreator();
		private readonly IStoragesClearer _clearerStorages = new StoragesClearer();

		public void Execute(UIApplication app)
		{
			IList<Element> railings;
			// These are types whose profile id is InvalidElementId; they are kept out of the
			// rebuild and handled separately at the end.
			IList<ElementId> _full_features_toolInvalidRailingTypes = GetFullFeaturesToolInvalidProfiles(out bool hasFullFeaturesToolInvalidRailingTypes);
			railings = GetRailings();
			railings = GetRailingsFromFullFeaturesToolInvalidRailingTypes(railings, _full_features_toolInvalidRailingTypes);
			// There is nothing to do when no type changed its profile and none is invalid, and no
			// transaction is opened in that case.
			if (!railings.Any() && !_full_features_toolInvalidRailingTypes.Any())
			{
				return;
			}
			// This must run before StoreRailingProfiles, because it reads the previously stored
			// base profile id that StoreRailingProfiles then overwrites with the current one.
			_profileInfoPairsCache = CreateProfileInfoPairCache(railings);
			using (Transaction t = new Transaction(_document))
			{
				_ = t.Start("CheckProfileInRailingType");
				TransactionManager.SetModalWarnings(t, false);
				StoreRailingProfiles();
				// Expands the changed types into the placed, curb-filtered railings of those
				// types.
				IList<Element> curbRailings = GetRailingsFromFullFeaturesToolInvalidRailingTypes(railings);
				ProceedElements(curbRailings);
				if (hasFullFeaturesToolInvalidRailingTypes)
				{
					NotifyAboutInvalidProfiles(_full_features_toolInvalidRailingTypes);
				}
				_ = t.Commit();
			}
		}

		private void NotifyAboutInvalidProfiles(IList<ElementId> _full_features_toolInvalidRailingTypes)
		{
			// Runs inside Execute's transaction, so these deletions commit together with the
			// rebuilt curbs.
			RemoveAllOpeningsForRailings(_full_features_toolInvalidRailingTypes.Select(_document.GetElement).ToList());
			MessageRailingTypeIsInvalid.Post(_document);
		}

		private IList<Element> GetRailingsFromFullFeaturesToolInvalidRailingTypes(IList<Element> railings, IEnumerable<ElementId> invalidRailingTypes)
		{
			return railings.Where(_ => !invalidRailingTypes.Contains(_.Id)).ToList();
		}

		private IList<ElementId> GetFullFeaturesToolInvalidProfiles(out bool hasFullFeaturesToolInvalidRailingTypes)
		{
			List<Element> _full_features_toolInvalidProfiles = GetFullFeaturesToolInvalidProfiles();
			hasFullFeaturesToolInvalidRailingTypes = _full_features_toolInvalidProfiles.Any();
			return _full_features_toolInvalidProfiles.Select(_ => _.Id).ToList();
		}

		private void RemoveAllOpeningsForRailings(List<Element> railings)
		{
			// Finds curb-filtered elements whose type is one of the invalid types, then deletes
			// the still-existing elements linked to them through
			// RailingToOpeningIdentityStorageV2.
			List<Element> openingsToClear = GetOpenings(railings.Select(_ => _.Id));
			List<ElementId> elementsToRemove = GetElementIdsFromElements(openingsToClear);
			if (elementsToRemove.Any())
			{
				_ = _document.Delete(elementsToRemove);
			}

			// Stored data is cleared after the deletion, first on the types and then on each found
			// element.
			railings.ForEach(RailingTypeStorageV2.Clear);
			openingsToClear.ForEach(_clearerStorages.ClearRailing);
		}

		private List<ElementId> GetElementIdsFromElements(IEnumerable<Element> collection)
		{
			// A linked id shared by several elements is kept once by Distinct, and ids that no
			// longer resolve to an element are dropped so Delete receives only live ids.
			return collection
				.SelectMany(RailingToOpeningIdentityStorageV2.GetLinkedElementsId)
				.Distinct()
				.Select(_document.GetElement)
				.Where(_ => _ != null)
				.Select(_ => _.Id)
				.ToList();
		}

		private List<Element> GetOpenings(IEnumerable<ElementId> railings)
		{
			return new FilteredElementCollector(_document)
				.WherePasses(FiltersFactory.CurbFilter)
				.Where(_ => railings.Contains(_.GetTypeId()))
				.ToList();
		}

		private void StoreRailingProfiles()
		{
			foreach (KeyValuePair<FamilySymbol, ProfileInfo> type in _profileInfoCache)
			{
				RailingProfileStorage.Set(type.Key, type.Value);
			}

			foreach (KeyValuePair<Element, ElementId> pair in _elementProfilesCache)
			{
				RailingTypeStorageV2.Set(pair.Key, pair.Value);
			}
		}

		private Dictionary<ElementId, ProfileInfoPair> CreateProfileInfoPairCache(IList<Element> railings)
		{
			Dictionary<ElementId, ProfileInfoPair> profileInfoPairsDictionary = new Dictionary<ElementId, ProfileInfoPair>();
			_profileInfoCache = new Dictionary<FamilySymbol, ProfileInfo>();
			_elementProfilesCache = new Dictionary<Element, ElementId>();
			foreach (Element element in railings)
			{
				// Example: a type whose current profile is symbol A and whose stored id points to
				// symbol B yields the pair (info of A, info of B).
				ElementId profileId = RailingTypeManager.GetProfileId(element as RailingType);
				FamilySymbol profile = _document.GetElement(profileId) as FamilySymbol;
				ProfileInfo currentInfo = RailingTypeManager.GetInfo(profile);
				string profileBaseTypeId = RailingTypeStorageV2.Get(element);
				ProfileInfo baseInfo = RailingTypeManager.GetInfo(_document.GetElement(profileBaseTypeId) as FamilySymbol);
				ProfileInfoPair pair = new ProfileInfoPair(currentInfo, baseInfo);
				// Add throws on a duplicate key. A FamilySymbol shared by two changed types keeps
				// one entry in _profileInfoCache.
				profileInfoPairsDictionary.Add(element.Id, pair);
				_profileInfoCache[profile] = currentInfo;
				_elementProfilesCache.Add(element, profileId);
			}

			return profileInfoPairsDictionary;
		}

		private void ProceedElements(IList<Element> railings)
		{
			for (int index = 0; index < railings.ToList().Count; index++)
			{
				Railing railing = railings[index] as Railing;
				// The lookup succeeds because these railings come from GetCurbRailingsOfType over
				// the same types that were used to build the cache.
				ProfileInfoPair profileInfoPair = _profileInfoPairsCache[railing.GetTypeId()];
				_railingCreator.OffsetRailing(railing, profileInfoPair);
				StorageCurbSketchLinesV2.Mark(railing);
				RailingProfileStorage.Set(railing, profileInfoPair.CurrentInfo);

				// Old openings are deleted before new ones are created with the current profile
				// width; the new ones are then linked to the railing and pinned.
				List<ElementId> openings = RailingToOpeningIdentityStorageV2.GetLinkedElementsId(railing)
					.Select(_document.GetElement)
					.Where(_ => _ != null)
					.Select(_ => _.Id)
					.ToList();
				if (openings.Any())
				{
					_ = _document.Delete(openings);
				}

				IList<Element> newOpenings = _openingCreator.Create(railing, profileInfoPair.CurrentInfo.Width);
				RailingToOpeningIdentityStorageV2.LinkElements(railing, newOpenings.Cast<Element>().ToList());
				newOpenings.ToList().ForEach(_ => _.Pinned = true);
			}
		}

		private IList<Element> GetRailings()
		{
			// A type qualifies only if its profile changed and a placed railing of that type
			// carries the opening link storage.
			return _elementIds.Select(_document.GetElement)
				.Where(_ => _ is RailingType)
				.Where(IsProfileChanged)
				.Where(GetFullFeaturesToolInvalidRailingType)
				.ToList();
		}

		private IList<Element> GetRailingsFromFullFeaturesToolInvalidRailingTypes(IList<Element> railings)
		{
			return railings.SelectMany(GetCurbRailingsOfType).ToList();
		}

		private IEnumerable<Element> GetCurbRailingsOfType(Element railingType)
		{
			return new FilteredElementCollector(_document)
				.OfClass(typeof(Railing))
				.WherePasses(FiltersFactory.CurbFilter)
				.Where(_ => _.GetTypeId().Equals(railingType.Id));
		}

		private List<Element> GetFullFeaturesToolInvalidProfiles()
		{
			return _elementIds.Select(_document.GetElement)
				.Where(_ => _ is RailingType)
				.Cast<RailingType>()
				.Where(_ => RailingTypeManager.GetProfileId(_) == ElementId.InvalidElementId)
				.Cast<Element>()
				.ToList();
		}

		// True when a placed curb railing of this type is linked to openings.
		private bool GetFullFeaturesToolInvalidRailingType(Element element)
		{
			return new FilteredElementCollector(_document)
				.OfClass(typeof(Railing))
				.WherePasses(new ExtensibleStorageFilter(RailingToOpeningIdentityStorageV2.Guid))
				.Any(_ => _.GetTypeId().Equals(element.Id));
		}

		private bool IsProfileChanged(Element _)
		{
			// The current profile id is compared with the id string last stored on the type.
			ElementId actualProfileId = RailingTypeManager.GetProfileId(_ as RailingType);
			string storedProfileId = RailingTypeStorageV2.Get(_);
			return !actualProfileId.Equals(storedProfileId);
		}

		public string GetName()
		{
			return "StringStub";
		}

		public void SetData(UpdaterData data)
		{
			_document = data.GetDocument();
			_elementIds = data.GetModifiedElementIds().ToList();
		}
	}
}
