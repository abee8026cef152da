/*
 * Keeps a list of UniqueId strings of other elements on a Revit element, in an extensible-storage
 * entity. The entity's schema is found by a fixed GUID, or built on first use. RecordHostedElement
 * appends ids, and GetHostedElements resolves them back to live elements. The prune methods
 * rewrite the list to drop ids that no longer resolve; one of them also keeps only filled regions
 * owned by a given view. Every public method refreshes the shared static schema through
 * GetIdentitySchema first, and the writing methods change elements, so Revit requires an open
 * transaction around them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using FilledRegionMy.Common;

namespace FilledRegionMy.Common; // the filled-region tool's own storage: 121 holds another class of the same name

internal sealed class IdentityStorage
{
	/// <summary>
	/// Shared schema cache; each public method reassigns it through GetIdentitySchema instead of
	/// relying on an earlier value.
	/// </summary>
	private static Schema _s_metricSchema;

	public static Schema GetIdentitySchema()
	{
		// Schema.Lookup gives null when no schema with this GUID is loaded in the session; a null
		// or invalidated schema leads to a fresh build.
		_s_metricSchema = Schema.Lookup(new System.Guid(Data.IdentityStorageGuid));
		if (_s_metricSchema == null || !_s_metricSchema.IsValidObject)
		{
			CreateElementMetricSchema();
		}
		return _s_metricSchema;
	}
	private static void CreateElementMetricSchema()
	{
		SchemaBuilder builder = new SchemaBuilder(new Guid(Data.IdentityStorageGuid));
		builder.SetReadAccessLevel(AccessLevel.Public);
		builder.SetWriteAccessLevel(AccessLevel.Public);
		builder.SetSchemaName("ElementMetricissesInfo");
		// The only field holds the UniqueId list, and every read and write in this class uses this
		// exact name.
		builder.AddArrayField("ElementMetric", typeof(string));
		_s_metricSchema = builder.Finish();
	}
	public static void RecordHostedElement(Element changeElement, Element elementOnBoard)
	{
		_s_metricSchema = GetIdentitySchema();
		Entity storedUniqueId = elementOnBoard.GetEntity(_s_metricSchema);
		if(storedUniqueId == null || !storedUniqueId.IsValidObject || storedUniqueId.Schema == null )
		{
			Entity entity = new Entity(_s_metricSchema);
			IList<string> uniqueIdList = new List<string>{ changeElement.UniqueId };
			entity.Set("ElementMetric", uniqueIdList);
			elementOnBoard.SetEntity(entity);

		}
		else
		{
			// The id is appended without checking whether it is already present, so recording the
			// same element twice stores it twice. The changed entity must be set back on the
			// element to persist.
			IList<string> uniqueIdList = storedUniqueId.Get<IList<string>>("ElementMetric");
			uniqueIdList.Add(changeElement.UniqueId);
			storedUniqueId.Set("ElementMetric", uniqueIdList);
			elementOnBoard.SetEntity(storedUniqueId);
		}
		
	}
	public static List<Element> GetHostedElements(Element ElementBoard)
	{
		_s_metricSchema = GetIdentitySchema();
		Entity storedUniquId = ElementBoard.GetEntity(_s_metricSchema);
		List<Element> result;
		if (storedUniquId == null || !storedUniquId.IsValidObject || storedUniquId.Schema == null)
		{
			result = new List<Element>();
		}
		else
		{
			IList<string> uniqueIdList = storedUniquId.Get<IList<string>>("ElementMetric");
			Document doc = ElementBoard.Document;
			// Each stored UniqueId goes through Document.GetElement(string). Ids of deleted
			// elements give null and are dropped, so the result can be shorter than the stored
			// list.
			result = uniqueIdList.Select(doc.GetElement).Where(e => e is not null).ToList();
		}
		return result;
	}
	public static void DeleteIdentityEntity(Element ElementBoard)
	{
		_s_metricSchema = GetIdentitySchema();
		ElementBoard.DeleteEntity(_s_metricSchema);
	}
	public static void DeleteIdentities(List<Element> MetricsList)
	{
		MetricsList.ForEach(DeleteIdentityEntity);
	}
	public static void PruneHostedElements(Element ElementBoard)
	{
		IdentityStorage._s_metricSchema = IdentityStorage.GetIdentitySchema();
		Entity storedUniqueId = ElementBoard.GetEntity(IdentityStorage._s_metricSchema);
		bool flag = storedUniqueId.Schema == null;
		if (!flag)
		{
			// Element ids of the stored entries that still resolve, in stored order.
			IList<ElementId> existElementIds = (from u in storedUniqueId.Get<IList<string>>("ElementMetric").Select(new Func<string, Element>(ElementBoard.Document.GetElement)).Where((Element element) => element is not null).Select(new Func<Element, ElementId>(element => element.Id))
												where u != null
												select u).ToList<ElementId>();
			List<Element> storagedElements = (from element in IdentityStorage.GetHostedElements(ElementBoard)
											  where element is not null
											  select element).ToList<Element>();
			// Keeps each resolved id that is also among the hosted elements and maps it back to
			// its UniqueId, so stored [A, B, C] with B deleted becomes [A, C].
			List<string> storageListToSet = (from id in existElementIds
											 where storagedElements.Select(new Func<Element, ElementId>(el => el.Id)).Contains(id)
											 select id into el
											 select storagedElements.FirstOrDefault((Element elem) => elem.Id == el) into elem
											 select elem.UniqueId).ToList<string>();
			bool isAny = storageListToSet.Any<string>();
			// When nothing resolves, the list is left as it was instead of being written empty, so
			// stored [A, B] with both deleted stays [A, B].
			if (isAny)
			{
				storedUniqueId.Set<IList<string>>("ElementMetric", storageListToSet);
				ElementBoard.SetEntity(storedUniqueId);
			}
		}
	}
	public static void PruneAllHostedElements(List<Element> boards)
	{
		boards.ForEach(PruneHostedElements);
	}
	public static void RecordFilledRegionsInView(Element filledRegionFrom, View view)
	{
		IdentityStorage._s_metricSchema = IdentityStorage.GetIdentitySchema();
		Entity storedElementIdEntity = filledRegionFrom.GetEntity(IdentityStorage._s_metricSchema);
		bool flag = storedElementIdEntity.Schema == null;
		if (!flag)
		{
			IList<ElementId> existElementIds = (from u in storedElementIdEntity.Get<IList<string>>("ElementMetric").Select(new Func<string, Element>(filledRegionFrom.Document.GetElement)).Where((Element element) => element is not null).Select(new Func<Element, ElementId>(element => element.Id))
												where u != null
												select u).ToList<ElementId>();
			// Only FilledRegion elements whose OwnerViewId equals the given view pass; other
			// element kinds and regions drawn in other views are left out.
			List<Element> regionsInView = (from FilledRegion region in IdentityStorage.GetHostedElements(filledRegionFrom).Where((Element element) => element is FilledRegion)
										   where region is not null
										   where region.OwnerViewId == view.Id
										   select region).Cast<Element>().ToList<Element>();
			List<string> uniqueIdList = (from id in existElementIds
										 where regionsInView.Select(new Func<Element, ElementId>(el => el.Id)).Contains(id)
										 select id into el
										 select regionsInView.FirstOrDefault((Element elem) => elem.Id == el) into elem
										 select elem.UniqueId).ToList<string>();
			bool isAny = uniqueIdList.Any<string>();
			// A fresh entity replaces the stored one, so [R1 in view V, R2 in view W] becomes [R1]
			// for view V. With no match, the entity stays unchanged.
			if (isAny)
			{
				Entity entity = new Entity(IdentityStorage._s_metricSchema);
				Field field = IdentityStorage._s_metricSchema.GetField("ElementMetric");
				entity.Set<IList<string>>(field, uniqueIdList);
				filledRegionFrom.SetEntity(entity);
			}
		}
	}
	public static void AssignViewToElements(List<Element> elementList, View view)
	{
		elementList.ForEach(origElement => RecordFilledRegionsInView(origElement, view));
	}
}
