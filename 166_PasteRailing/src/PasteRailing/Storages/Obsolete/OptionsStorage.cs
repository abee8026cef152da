/*
 * Reads, writes and migrates wall railing options kept in an extensible-storage entity on a
 * DataStorage element. Get and Save find the schema through GetSchema and find or create the
 * holding element through GetElemWithEntity. SubstituteStorage copies the options into
 * OptionsStorageV2, then strips this schema's entities from every element that carries them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using PasteRailing.MainLogic;

using System;
using System.Collections.Generic;
using System.Linq;

namespace PasteRailing.Storages.Obsolete;
/// <summary>
/// Not used anymore. Was substituted by OptionsStorageV2
/// </summary>
[Obsolete("Not used anymore. Was substituted by OptionsStorageV2" , false)]
public partial class OptionsStorage : IObsoleteStorage {
	public static readonly string Guid = "f593907d-36b6-4ec5-b4e2-2cb2e8f3f70f";

	private static Guid _guid = new Guid(Guid);

	/// <summary>
	/// Schema.Lookup returns a schema already registered in the session, so the schema is built
	/// only when it is missing or invalid.
	/// </summary>
	private static Schema GetSchema() {
		Schema schema = Schema.Lookup(_guid);

		if(schema is null || !schema.IsValidObject) {
			schema = CreateSchema();
		}

		return schema;
	}

	/// <summary>
	/// Creates schema with single Guid
	/// </summary>
	public static Schema CreateSchema() {
		SchemaBuilder schemaBuilder = new SchemaBuilder(_guid);
		schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
		schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
		schemaBuilder.SetSchemaName("WallRailingSettings");

		// The railing type is stored as an integer element id even though the options carry a
		// unique id, so Get and Save convert between the two.
		schemaBuilder.AddSimpleField(fName_RailingTypeUniqueId, typeof(int));
		// Lengths are read and written in feet, Revit's internal length unit, so values pass
		// through unconverted.
		schemaBuilder.AddSimpleField(fName_OffsetEnd, typeof(double)).SetSpec(SpecTypeId.Length);
		schemaBuilder.AddSimpleField(fName_OffsetPath, typeof(double)).SetSpec(SpecTypeId.Length);
		schemaBuilder.AddSimpleField(fName_JoinRailing, typeof(bool));
		schemaBuilder.AddSimpleField(fName_DeleteExisting, typeof(bool));

		Schema schema = schemaBuilder.Finish();
		return schema;
	}

	public static WallRailingOptions Get(Document doc) {
		Schema schema = GetSchema();
		Element element = GetElemWithEntity(doc , schema);

		 WallRailingOptions options;

		if(element is null) {
			options = WallRailingOptions.CreateDefault(doc);
		} else {
			var entity = element.GetEntity(schema);
			options = Get(doc , entity);
		}

		return options;
	}

	/// <summary>
	/// Example: a stored id of 12345 is looked up with doc.GetElement. If a valid element has that
	/// id, its UniqueId is kept; otherwise the type becomes an empty string.
	/// </summary>
	private static WallRailingOptions Get(Document doc , Entity entity) {
		int railingTypeId = entity.Get<int>(fName_RailingTypeUniqueId);
		double offsetEnd = entity.Get<double>(fName_OffsetEnd , UnitTypeId.Feet);
		double offsetPath = entity.Get<double>(fName_OffsetPath , UnitTypeId.Feet);
		bool joinRailing = entity.Get<bool>(fName_JoinRailing);
		bool deleteExisting = entity.Get<bool>(fName_DeleteExisting);

		var options = new WallRailingOptions(offsetPath , offsetEnd , joinRailing , deleteExisting);

		var railingType = doc.GetElement(new ElementId(railingTypeId));
		options.RailingTypeUniqueId = railingType?.IsValidObject == true ? railingType.UniqueId : string.Empty;
		options.Document = doc;
		return options;
	}

	public static void Save(WallRailingOptions options) {
		Schema schema = GetSchema();
		Element element = GetElemWithEntity(options.Document , schema);

		var entity = new Entity(schema);

		// A unique id that resolves to no valid element is saved as the integer value of
		// InvalidElementId.
		var railingType = options.Document.GetElement(options.RailingTypeUniqueId);
		var railingTypeId = railingType?.IsValidObject == true ? railingType.Id.IntegerValue : ElementId.InvalidElementId.IntegerValue;
		entity.Set(fName_RailingTypeUniqueId , railingTypeId);

		entity.Set(fName_OffsetEnd , options.OffsetEnd , UnitTypeId.Feet);
		entity.Set(fName_OffsetPath , options.OffsetPath , UnitTypeId.Feet);
		entity.Set(fName_JoinRailing , options.JoinRailing);
		entity.Set(fName_DeleteExisting , options.DeleteExisting);

		element.SetEntity(entity);
	}

	/// <summary>
	/// When no DataStorage holds an entity of this schema, a new one is created. That writes to the
	/// document, so an open transaction is needed.
	/// </summary>
	private static Element GetElemWithEntity(Document doc , Schema schema) {
		var element = GetElement(doc , schema) ?? CreateElement(doc , schema);
		return element;
	}

	private static Element GetElement(Document doc , Schema schema) {
		var dataStores = new FilteredElementCollector(doc).OfClass(typeof(DataStorage));
		// The first DataStorage with a valid entity wins, and any others are ignored.
		var element = dataStores.FirstOrDefault(elem => elem.IsValidObject && elem.GetEntity(schema).IsValid());
		return element;
	}

	private static Element CreateElement(Document doc , Schema schema) {
		var storage = DataStorage.Create(doc);
		var entity = new Entity(schema);
		storage.SetEntity(entity);
		return storage;
	}

	public bool IsSubstitutionNeeded(Document doc) {
		// ExtensibleStorageFilter matches any element carrying an entity of this schema, not only
		// DataStorage.
		var filter = new ExtensibleStorageFilter(_guid);
		var elements = new FilteredElementCollector(doc).WherePasses(filter);
		bool elementWithStorageExist = elements.Any();

		return elementWithStorageExist;
	}

	public void SubstituteStorage(Document doc) {
		// The options are saved to the new storage before the old entities are deleted, so the
		// values survive the migration.
		var options = Get(doc);
		OptionsStorageV2.Save(options);
		DeleteOldDataInElements(doc);
	}

	private void DeleteOldDataInElements(Document doc) {
		var elements = GetWithAnyOptions(doc);
		var schema = GetSchema();

		foreach(var elem in elements) {
			elem.DeleteEntity(schema);
		}
	}

	private IList<Element> GetWithAnyOptions(Document doc) {
		var filter = new ExtensibleStorageFilter(_guid);
		var elements = new FilteredElementCollector(doc).WherePasses(filter).ToList();
		return elements;
	}
}
