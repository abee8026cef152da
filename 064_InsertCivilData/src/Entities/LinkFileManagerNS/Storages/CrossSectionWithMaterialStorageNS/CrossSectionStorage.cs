/*
 * Converts cross-section elements to and from entities of their own extensible-storage schema,
 * whose GUID and name depend on the version. LinkFileManager calls GetOrCreateSchema before
 * building its own schema. Get reads an entity only if it matches this instance's GUID. The
 * nullable IsSelected value is stored as two bool fields.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.VersionCheckerNS;
using System;

namespace InsertCivilData.Entities.LinkFileManagerNS.Storages.CrossSectionWithMaterialStorageNS;

internal class CrossSectionStorage : ICrossSectionStorage {
	private enum Field {
		Name,
		MaterialId,
		CategoryId,
		CivilElementType,
		IsSelectedHasValue,
		IsSelectedValue,
	}

	private const string BaseName = "CrossSectionStorage";
	private readonly Guid _guid;
	private readonly Guid _guid2024 = new( "B08F3037-002E-4A77-86A0-0D00D1E55A8C" );
	private readonly Guid _guid2023 = new( "F45FDF77-B60A-428d-BBE7-40412F011616" );
	private readonly string _schemaName;

	public CrossSectionStorage( IVersionChecker versionChecker ) {
		int? version = versionChecker.GetVersion();
		_guid = GetGuid( version );
		_schemaName = GetSchemaName( version );
	}

	public Guid Guid => _guid;

	/// <summary>
	/// A null version fails the &gt; 2023 test, so it gets the second name, the same as 2023 and
	/// earlier.
	/// </summary>
	private string GetSchemaName( int? version ) =>
		version > 2023 ? $"{BaseName}_{3111760966}"
		: $"{BaseName}_{3111760944}";
	private Guid GetGuid( int? version ) =>
		version is null ? _guid2023 :
		version > 2023 ? _guid2024 : _guid2023;

	public Schema GetOrCreateSchema() {
		var schema = Schema.Lookup( _guid );
		if( schema is null || !schema.IsValidObject ) {
			schema = CreateSchema();
		}
		return schema;
	}

	private Schema CreateSchema() {
		SchemaBuilder schemaBuilder = new( _guid );
		schemaBuilder.SetReadAccessLevel( AccessLevel.Public );
		schemaBuilder.SetWriteAccessLevel( AccessLevel.Public );
		schemaBuilder.SetSchemaName( _schemaName );
		schemaBuilder.AddSimpleField( $"{Field.Name}", typeof( string ) );
		schemaBuilder.AddSimpleField( $"{Field.MaterialId}", typeof( ElementId ) );
		schemaBuilder.AddSimpleField( $"{Field.CategoryId}", typeof( ElementId ) );
		schemaBuilder.AddSimpleField( $"{Field.CivilElementType}", typeof( int ) );
		schemaBuilder.AddSimpleField( $"{Field.IsSelectedHasValue}", typeof( bool ) );
		schemaBuilder.AddSimpleField( $"{Field.IsSelectedValue}", typeof( bool ) );
		return schemaBuilder.Finish();
	}

	/// <summary>
	/// Any entity that IsValidEntity rejects gives null instead of an exception, so the caller must
	/// handle null.
	/// </summary>
	public CrossSectionElement Get( Entity entity ) {
		if( !IsValidEntity( entity ) ) {
			return null;
		}
		var name = entity.Get<string>( $"{Field.Name}" );
		var materialId = entity.Get<ElementId>( $"{Field.MaterialId}" );
		var categoryId = entity.Get<ElementId>( $"{Field.CategoryId}" );
		CivilElementType civilElementType = (CivilElementType)entity.Get<int>( $"{Field.CivilElementType}" );
		// The value flag decides the result: stored (false, true) reads back as null, and (true,
		// false) reads back as false.
		bool? isSelected = !entity.Get<bool>( $"{Field.IsSelectedHasValue}" )
			? null
			: entity.Get<bool>( $"{Field.IsSelectedValue}" );
		return new CrossSectionElement( name, civilElementType, materialId, categoryId, isSelected );
	}

	public Entity CreateEntity( CrossSectionElement crossSectionElement ) {
		Entity entity = new( GetOrCreateSchema() );
		entity.Set( $"{Field.Name}", crossSectionElement.Name );
		// Only the element ids of the material and category are stored; Get passes these ids back
		// to the constructor.
		entity.Set( $"{Field.MaterialId}", crossSectionElement.Material.Id );
		entity.Set( $"{Field.CategoryId}", crossSectionElement.Category.Id );
		entity.Set( $"{Field.CivilElementType}", (int)crossSectionElement.CivilElementType );
		entity.Set( $"{Field.IsSelectedHasValue}", crossSectionElement.IsSelected is not null );
		// When IsSelected is null, IsSelectedValue keeps its default, and Get never reads it
		// because the flag is false.
		if( crossSectionElement.IsSelected is not null ) {
			entity.Set( $"{Field.IsSelectedValue}", crossSectionElement.IsSelected.Value );
		}
		return entity;
	}

	private bool IsValidEntity( Entity entity ) =>
		entity != null && entity.IsValid() && entity.IsValidObject && entity.SchemaGUID.Equals( Guid );
}
