/*
 * Builds and reads per-railing extensible-storage entities under an older schema. Each entity
 * records a railing's id, type id and host id, the offsets and join flag it was made with, and the
 * ids of its source walls. CreateEntity fills an entity from a railing and options but does not
 * attach it to any element, while the Get methods read single values back from an entity.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;

using PasteRailing.MainLogic;

using System;
using System.Collections.Generic;
using System.Linq;

namespace PasteRailing.Storages.Obsolete;
/// <summary>
/// Not used anymore. Was substituted by RailingExtendedOptionsStorageV2
/// </summary>
[Obsolete("Not used anymore. Was substituted by RailingExtendedOptionsStorageV2" , false)]
public partial class RailingExtendedOptionsStorage {

	public static readonly string Guid = "072d9581-ca7c-400e-8ac6-ee05cfbb5c10";

	private static Guid _guid = new Guid(Guid);

	private static Schema GetSchema() {
		Schema schema = Schema.Lookup(_guid);

		if(schema is null || !schema.IsValidObject) {
			schema = CreateSchema();
		}

		return schema;
	}

	public static Schema CreateSchema() {

		SchemaBuilder schemaBuilder = new SchemaBuilder(_guid);
		schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
		schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);

		schemaBuilder.SetSchemaName("RailingOptionsMemory2");

		// Element ids are stored as 64-bit values, and the readers cast them back to int before
		// building an ElementId. fName_RailingTypeUniqueId holds a type's element id, not a unique
		// id.
		schemaBuilder.AddSimpleField(fName_RailingtId, typeof(long));
		schemaBuilder.AddSimpleField(fName_RailingTypeUniqueId, typeof(long));
		schemaBuilder.AddSimpleField(fName_OffsetEnd, typeof(double)).SetSpec(SpecTypeId.Length);
		schemaBuilder.AddSimpleField(fName_OffsetPath, typeof(double)).SetSpec(SpecTypeId.Length);
		schemaBuilder.AddSimpleField(fName_JoinRailing, typeof(bool));
		schemaBuilder.AddArrayField(fName_WallIds, typeof(long));
		schemaBuilder.AddSimpleField(fName_HostId, typeof(long));

		Schema schema = schemaBuilder.Finish();
		return schema;
	}


	public static Entity CreateEntity(Railing railing , IList<long> parentWalls , WallRailingOptions options) {
		var schema = GetSchema();
		Entity entity = new Entity(schema);

		entity.Set(fName_RailingtId , (long)railing.Id.IntegerValue);
		entity.Set(fName_RailingTypeUniqueId , (long)railing.GetTypeId().IntegerValue);
		entity.Set(fName_HostId , (long)railing.HostId.IntegerValue);

		entity.Set(fName_OffsetEnd , options.OffsetEnd , UnitTypeId.Feet);
		entity.Set(fName_OffsetPath , options.OffsetPath , UnitTypeId.Feet);
		entity.Set(fName_JoinRailing , options.JoinRailing);
		entity.Set(fName_WallIds , parentWalls);

		return entity;
	}

	/// <summary>
	/// Resolves the stored type id to its UniqueId, or to an empty string when no valid element has
	/// that id. DeleteExisting is always false here, and the options' Document is not set.
	/// </summary>
	public static WallRailingOptions GetOptions(Document doc , Entity entity) {
		int railingTypeId = (int)entity.Get<long>(fName_RailingTypeUniqueId);
		double offsetEnd = entity.Get<double>(fName_OffsetEnd , UnitTypeId.Feet);
		double offsetPath = entity.Get<double>(fName_OffsetPath , UnitTypeId.Feet);
		bool joinRailing = entity.Get<bool>(fName_JoinRailing);

		var railingType = doc.GetElement(new ElementId(railingTypeId));
		var railingTypeUniqueId = railingType?.IsValidObject == true ? railingType.UniqueId : string.Empty;
		WallRailingOptions options = new WallRailingOptions(offsetPath , offsetEnd , joinRailing , false) {
			RailingTypeUniqueId = railingTypeUniqueId
		};

		return options;
	}

	public static ElementId GetRailingId(Entity entity) {
		ElementId railingId = new ElementId((int)entity.Get<long>(fName_RailingtId));
		return railingId;
	}

	public static IList<ElementId> GetWallIds(Entity entity) {
		// Each stored wall id is converted in order, so an empty stored list gives an empty list.
		IList<ElementId> wallIds = entity.Get<IList<long>>(fName_WallIds).Select(id => new ElementId((int)id)).ToList();
		return wallIds;
	}

	public static ElementId GetHostId(Entity entity) {
		ElementId hostId = new ElementId((int)entity.Get<long>(fName_HostId));
		return hostId;
	}
}
