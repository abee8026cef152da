/*
 * Persists the floor hole caps settings in a Revit extensible storage entity and reads them back.
 * Save writes five fields into one entity on a DataStorage element inside a single transaction,
 * and hands the side offset separately to a SideOffsetSettingsFactory. GetSettings reads the same
 * fields and takes the side offset back from that factory. GetOptions wraps the loaded settings
 * for visualization.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using RevitFloorHoleCaps.Entities.ExtensibleStorage.SettingsStorage;
using RevitFloorHoleCaps.Entities.Holes;
using RevitFloorHoleCaps.IoC;
using System;
using System.Linq;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

sealed partial class ExtensibleStorageSettingsStore : ISettingsStorage {

	readonly SideOffsetSettingsFactory cache;
	/// <summary>
	/// Reassigned on every Save and GetSettings call, so it holds whichever schema was last created
	/// or looked up.
	/// </summary>
	Schema scheme;
	readonly Guid BasicAddInUniqIDGuid;
	readonly Guid LevelStorageUniqIDGuid;
	readonly Guid AppRegGuId;
	readonly string fieldName;

	public ExtensibleStorageSettingsStore(FeatureFlags featureFlags, SideOffsetSettingsFactory cache) {

		this.BasicAddInUniqIDGuid = new Guid("5E2D019B-B95B-4E1E-A67B-E75D3037D4C0");
		this.LevelStorageUniqIDGuid = new Guid("5E2D019B-B95B-4E1E-A67B-E75D3037D4C1");
		int? version = featureFlags.Version();
		// The schema GUID and the field name both depend on the reported version, so stores built
		// with different versions look up different schemas.
		this.AppRegGuId = GetAppRegGuid(version);
		this.fieldName = GetFieldName(version);
		this.cache = cache;
	}
	public void Save(Document document, FloorHoleCapsSettings settings) {

		using var transaction = new Transaction(document);
		transaction.Start("Сохранение");
		// The side offset is kept through the factory rather than in the entity. It is stored
		// after the transaction starts, so any document change it makes belongs to this commit.
		this.cache.Store(document, new SideOffsetSettings(settings.SideOffset));
		this.scheme = GetOrCreateSchema();

		var dataStorage = GetOrCreatedDataStorage(document);

		var entity = new Entity(this.scheme);
		entity.Set(FloorTypeIndexSchemaFieldName, settings.FloorTypeId);
		// Lengths are written and read with UnitTypeId.Feet on both sides, so the value comes back
		// as it was saved.
		entity.Set(ElevationSchemaFieldName, settings.RelatedElevation, UnitTypeId.Feet);
		entity.Set(OffsetFromLevelSchemeFieldName, settings.OffsetFromLevel, UnitTypeId.Feet);
		entity.Set(IncludeInteriorPointsFieldName, settings.IncludeInteriorPoints);
		entity.Set(LevelTypeIndexSchemaFieldName, settings.SelectedLevelId);
		dataStorage.SetEntity(entity);

		transaction.Commit();
	}
	public FloorHoleCapsSettings GetSettings(Document document) {

		DataStorage element = FindDataStorageElement(document);
		// With no storage element yet, defaults are returned: invalid floor type and level ids,
		// zero lengths and side offset, and interior points included.
		if (element == null) return new FloorHoleCapsSettings(ElementId.InvalidElementId, default, true, ElementId.InvalidElementId, default, default);

		this.scheme = Schema.Lookup(this.AppRegGuId);
		var entity = element.GetEntity(this.scheme);
		if (HasSchema(entity) == false) return new FloorHoleCapsSettings(ElementId.InvalidElementId, default, true, ElementId.InvalidElementId, default, default);

		var floorIndex = entity.Get<ElementId>(FloorTypeIndexSchemaFieldName);
		var elevation = entity.Get<double>(ElevationSchemaFieldName, UnitTypeId.Feet);
		var offsetFromLevel = entity.Get<double>(OffsetFromLevelSchemeFieldName, UnitTypeId.Feet);
		var includeInterior = entity.Get<bool>(IncludeInteriorPointsFieldName);
		var levelIndex = entity.Get<ElementId>(LevelTypeIndexSchemaFieldName);

		// Resolves the factory from the container here, not from the injected cache field that
		// Save uses.
		var newSettings = IoCContainer.ResolveMain<SideOffsetSettingsFactory>().Retreive(document);
		return new FloorHoleCapsSettings(floorIndex, elevation, includeInterior, levelIndex, offsetFromLevel, newSettings.SideOffset);
	}

	public FloorHoleCapsCreationOptionsWithVisualization GetOptions(Document doc) {

		var storage = GetSettings(doc);

		var newSettings = GetSideOffsetSettings(doc);
		// Overrides the side offset loaded by GetSettings with the value from
		// GetSideOffsetSettings.
		storage.SideOffset = newSettings.SideOffset;

		return new FloorHoleCapsCreationOptionsWithVisualization(storage);
	}
}
