using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

/// <summary>
/// The schema half of the settings store: the field names, the schema of the running version and
/// the one data storage element that carries the settings.
/// </summary>
sealed partial class ExtensibleStorageSettingsStore
{
	const string FloorTypeIndexSchemaFieldName = "FloorTypeIndex";
	const string ElevationSchemaFieldName = "Elevation";
	const string OffsetFromLevelSchemeFieldName = "OffsetFromLevel";
	const string IncludeInteriorPointsFieldName = "IncludeInteriorPoints";
	const string LevelTypeIndexSchemaFieldName = "LevelTypeIndex";

	/// <summary>
	/// From 2024 the settings live under the second id, earlier versions (and an unknown one)
	/// under the first.
	/// </summary>
	Guid GetAppRegGuid(int? version) => version >= 2024 ? this.LevelStorageUniqIDGuid : this.BasicAddInUniqIDGuid;

	string GetFieldName(int? version) => version >= 2024 ? "FloorHoleCapsSettings2024" : "FloorHoleCapsSettings";

	Schema GetOrCreateSchema() {
		var schema = Schema.Lookup(this.AppRegGuId);
		if (schema != null) return schema;

		var builder = new SchemaBuilder(this.AppRegGuId);
		builder.SetSchemaName(this.fieldName);
		builder.SetReadAccessLevel(AccessLevel.Public);
		builder.SetWriteAccessLevel(AccessLevel.Public);
		builder.AddSimpleField(FloorTypeIndexSchemaFieldName, typeof(ElementId));
		builder.AddSimpleField(ElevationSchemaFieldName, typeof(double)).SetSpec(SpecTypeId.Length);
		builder.AddSimpleField(OffsetFromLevelSchemeFieldName, typeof(double)).SetSpec(SpecTypeId.Length);
		builder.AddSimpleField(IncludeInteriorPointsFieldName, typeof(bool));
		builder.AddSimpleField(LevelTypeIndexSchemaFieldName, typeof(ElementId));
		return builder.Finish();
	}

	DataStorage FindDataStorageElement(Document document) =>
		new FilteredElementCollector(document)
			.OfClass(typeof(DataStorage))
			.WherePasses(new ExtensibleStorageFilter(this.AppRegGuId))
			.Cast<DataStorage>()
			.FirstOrDefault();

	DataStorage GetOrCreatedDataStorage(Document document) => FindDataStorageElement(document) ?? DataStorage.Create(document);

	static bool HasSchema(Entity entity) => entity != null && entity.IsValid();

	SideOffsetSettings GetSideOffsetSettings(Document document) => this.cache.Retreive(document);
}
