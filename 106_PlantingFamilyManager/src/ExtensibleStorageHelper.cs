/*
 * Keeps one string per family symbol in an extensible-storage schema with a fixed GUID.
 * GetOrCreateSchema looks the schema up and, only when allowed, builds it with eleven string
 * fields. The get, set and remove methods all work through the first of those fields. Reads and
 * removal never create the schema, so they return empty or do nothing until a set has registered
 * it. Set and remove change the document, so they need an open transaction.
 */
namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

internal static class ExtensibleStorageHelper
{
public static Schema GetOrCreateSchema(Document doc, bool allowCreation)
{
	string text = StringLookup.Get(726345672);
	Schema schema = Schema.Lookup(new System.Guid(text));
	if (schema == null && allowCreation)
	{
		SchemaBuilder schemaBuilder = new SchemaBuilder(new System.Guid(text));
		schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
		schemaBuilder.AddSimpleField(StringLookup.Get(726344733), typeof(string));
		schemaBuilder.AddSimpleField(StringLookup.Get(726344705), typeof(string));
		schemaBuilder.AddSimpleField(StringLookup.Get(726344818), typeof(string));
		schemaBuilder.AddSimpleField(StringLookup.Get(726344803), typeof(string));
		schemaBuilder.AddSimpleField(StringLookup.Get(726344788), typeof(string));
		schemaBuilder.AddSimpleField(StringLookup.Get(726344773), typeof(string));
		schemaBuilder.AddSimpleField(StringLookup.Get(726344886), typeof(string));
		schemaBuilder.AddSimpleField(StringLookup.Get(726344871), typeof(string));
		schemaBuilder.AddSimpleField(StringLookup.Get(726344856), typeof(string));
		schemaBuilder.AddSimpleField(StringLookup.Get(726344841), typeof(string));
		schemaBuilder.AddSimpleField(StringLookup.Get(726344954), typeof(string));
		schemaBuilder.SetSchemaName(StringLookup.Get(726344938));
		schema = schemaBuilder.Finish();
	}
	return schema;
}

public static Guid GetSchemaGuid()
{
	return new System.Guid(StringLookup.Get(726345672));
}

/// <summary>
/// Returns string.Empty for a null id, an unregistered schema, an element that is not a
/// FamilySymbol, or a symbol with no entity for this schema.
/// </summary>
public static string GetStoredValue(Document doc, ElementId id)
{
	string result = string.Empty;
	if (id != (ElementId)null)
	{
		Schema schema = GetOrCreateSchema(doc, allowCreation: false);
		if (schema != null && doc.GetElement(id) is FamilySymbol familySymbol)
		{
			Field field = schema.GetField(StringLookup.Get(726344733));
			// GetEntity gives back an entity whose Schema is null when the symbol holds no data
			// for this schema, and that is how the absent case is detected here.
			if (familySymbol.GetEntity(schema).Schema != null)
			{
				Entity entity = familySymbol.GetEntity(schema);
				result = entity.Get<string>(field);
			}
		}
	}
	return result;
}

public static void SetStoredValue(Document doc, ElementId id, string familyname_str)
{
	if (id == (ElementId)null)
	{
		return;
	}
	Schema schema = GetOrCreateSchema(doc, allowCreation: true);
	if (schema != null && doc.GetElement(id) is FamilySymbol familySymbol)
	{
		Field field = schema.GetField(StringLookup.Get(726344733));
		Entity entity;
		// A symbol without data gets a fresh entity. An existing entity is reused, so the other
		// fields it holds survive when SetEntity writes it back.
		if (familySymbol.GetEntity(schema).Schema == null)
		{
			entity = new Entity(schema);
		}
		else
		{
			entity = familySymbol.GetEntity(schema);
		}
		entity.Set<string>(field, familyname_str);
		familySymbol.SetEntity(entity);
	}
}

public static void RemoveStoredValue(Document uidoc, ElementId id)
{
	if (!(id == (ElementId)null))
	{
		Schema schema = GetOrCreateSchema(uidoc, allowCreation: false);
		if (schema != null && uidoc.GetElement(id) is FamilySymbol familySymbol && familySymbol.GetEntity(schema).Schema != null)
		{
			familySymbol.DeleteEntity(schema);
		}
	}
}
}
