/*
 * Returns the ids of host-object elements that carry an extensible-storage entity of the schema
 * and whose stored text contains the given substring. If the schema is not registered in the
 * session, an empty list comes back.
 */
namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

internal static class ElementFinder
{
internal static List<ElementId> FindElementsByStoredText(Document doc, string idtype_str)
{
	List<ElementId> list = new List<ElementId>();
	System.Guid schemaGuid = DocumentStorageHelper.GetSchemaGuid();
	Schema schema = Schema.Lookup(schemaGuid);
	if (schema == null)
	{
		return list;
	}
	ElementFilter elementFilter = new ExtensibleStorageFilter(schemaGuid);
	IList<Element> list2 = new FilteredElementCollector(doc).OfClass(typeof(HostObject)).WherePasses(elementFilter).ToElements();
	foreach (Element item in list2)
	{
		string text = DocumentStorageHelper.ReadString(item, StringLookup.Get(726361475));
		// Contains is ordinal and case-sensitive, so an empty idtype_str matches every element
		// whose text is non-empty.
		if (!string.IsNullOrEmpty(text) && text.Contains(idtype_str))
		{
			list.Add(item.Id);
		}
	}
	return list;
}
}
