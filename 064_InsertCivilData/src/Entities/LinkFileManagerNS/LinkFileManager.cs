/*
 * Keeps the document's list of link files in Revit extensible storage, on a DataStorage element
 * whose entity has one array field of link-file entities. The schema GUID is picked once, in the
 * constructor, from the reported version. Each public method first makes sure that all schemas
 * exist. Add appends one entry, ResetLinkFiles replaces the whole list, and GetAllLinkFiles reads
 * it back. DeleteOrphaned combines the read and the reset: it drops link files whose elements are
 * all invalid, then posts a message.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using InsertCivilData.Common;
using InsertCivilData.Entities.LinkFileManagerNS.Storages.CrossSectionWithMaterialStorageNS;
using InsertCivilData.Entities.LinkFileManagerNS.Storages.LinkElementStorageNS;
using InsertCivilData.Entities.LinkFileManagerNS.Storages.LinkFileStorageNS;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MessagesManagerNS;
using InsertCivilData.Entities.VersionCheckerNS;
using InsertCivilData.IoC;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InsertCivilData.Entities.LinkFileManagerNS;

internal class LinkFileManager : ILinkFileManager {
	private readonly ILinkFileStorage _linkFileStorage;
	private readonly ILinkElementStorage _linkElementStorage;
	private readonly ICrossSectionStorage _crossSectionStorage;
	private const string BaseName = "LinkFileManager";
	/// <summary>
	/// Set once from the version in the constructor, so every schema lookup and DataStorage search
	/// in this instance uses the same GUID.
	/// </summary>
	private readonly Guid _guid;
	private readonly Guid _guid2024 = new( "BA148B4F-D766-4700-A67B-EE0F1459D5B7" );
	private readonly Guid _guid2023 = new( "EAD6E74C-44E3-4ca6-A1C5-B743F2567848" );
	private readonly string _schemaName;

	private enum Field {
		LinkFiles
	}

	public LinkFileManager( ILinkFileStorage linkFileStorage, ILinkElementStorage linkElementStorage,
		ICrossSectionStorage crossSectionStorage, IVersionChecker versionChecker ) {
		_linkFileStorage = linkFileStorage;
		_linkElementStorage = linkElementStorage;
		_crossSectionStorage = crossSectionStorage;
		int? version = versionChecker.GetVersion();
		_guid = GetGuid( version );
		_schemaName = GetSchemaName( version );
	}

	private string GetSchemaName( int? version ) =>
		version > 2023 ? $"{BaseName}_{3111760931}"
		: $"{BaseName}_{3111760931}";

	/// <summary>
	/// A null version falls back to the 2023 GUID, and so does any version up to 2023; for example,
	/// 2024 gives _guid2024 and 2023 gives _guid2023.
	/// </summary>
	private Guid GetGuid( int? version ) =>
		version is null ? _guid2023 :
		version > 2023 ? _guid2024 : _guid2023;

	/// <summary>
	/// Sub-schemas are ensured every call, and first, because the array field below refers to the
	/// link-file schema by GUID.
	/// </summary>
	private Schema GetOrCreateSchema() {
		CheckSubSchemas();
		var schema = Schema.Lookup( _guid );
		// A schema that was found but is no longer a valid object is rebuilt, the same as a
		// missing one.
		if( schema is null || !schema.IsValidObject ) {
			schema = CreateSchema();
		}
		return schema;
	}

	private void CheckSubSchemas() {
		_crossSectionStorage.GetOrCreateSchema();
		_linkElementStorage.GetOrCreateSchema();
		_linkFileStorage.GetOrCreateSchema();
	}

	private Schema CreateSchema() {
		SchemaBuilder schemaBuilder = new( _guid );
		schemaBuilder.SetReadAccessLevel( AccessLevel.Public );
		schemaBuilder.SetWriteAccessLevel( AccessLevel.Public );
		schemaBuilder.SetSchemaName( _schemaName );
		// Every item in the array must be an entity of the link-file schema, so that schema has to
		// exist before Finish is called.
		schemaBuilder.AddArrayField( $"{Field.LinkFiles}", typeof( Entity ) ).SetSubSchemaGUID( _linkFileStorage.Guid );
		return schemaBuilder.Finish();
	}

	private Element GetOrCreateDataStorage( Document doc, Schema schema ) =>
		GetDataStorage( doc, schema ) ?? CreateDataStorage( doc, schema );

	/// <summary>
	/// Takes the first DataStorage that carries a valid entity for this schema. Any further
	/// matching elements are ignored.
	/// </summary>
	private Element GetDataStorage( Document doc, Schema schema ) =>
		new FilteredElementCollector( doc ).OfClass( typeof( DataStorage ) )
			.FirstOrDefault( x => x.GetEntity( schema ).IsValid() );

	/// <summary>
	/// Creating the element changes the document, so this needs an open transaction. Storing an
	/// empty entity right away lets GetDataStorage find this element next time.
	/// </summary>
	private Element CreateDataStorage( Document doc, Schema schema ) {
		Element dataStorage = DataStorage.Create( doc );
		Entity entity = new( schema );
		dataStorage.SetEntity( entity );
		return dataStorage;
	}

	public void Add( Document doc, LinkFile linkFile ) {
		Schema schema = GetOrCreateSchema();
		Element dataStorage = GetOrCreateDataStorage( doc, schema );
		Entity oldEntity = dataStorage.GetEntity( schema );
		// The list is changed locally, and Entity changes reach the element only through the Set
		// and SetEntity calls below.
		var linkFilesTanks = oldEntity.Get<IList<Entity>>( $"{Field.LinkFiles}" );
		var linkFileEntity = _linkFileStorage.CreateEntity( linkFile );
		linkFilesTanks.Add( linkFileEntity );

		oldEntity.Set( $"{Field.LinkFiles}", linkFilesTanks );
		dataStorage.SetEntity( oldEntity );
	}

	public IList<LinkFile> GetAllLinkFiles( Document doc ) {
		Schema schema = GetOrCreateSchema();
		// Reading uses GetDataStorage and not GetOrCreate, so a read never adds an element. A
		// document without one gives an empty list.
		var dataStorage = GetDataStorage( doc, schema );
		if( dataStorage is null ) {
			return new List<LinkFile>();
		}
		// Entries that the link-file storage cannot turn into a LinkFile come back as null and are
		// left out.
		return dataStorage.GetEntity( schema ).Get<IList<Entity>>( $"{Field.LinkFiles}" )
			.Select( s => CreateLinkFile( doc, s ) ).Where( x => x is not null ).ToList();
	}

	public void DeleteOrphaned( Document doc ) {
		var linkFiles = GetAllLinkFiles( doc );
		var filesWithoutValidEntities = GetLinkFilesWithoutValidEntities( linkFiles );
		if( !filesWithoutValidEntities.Any() )
			return;
		// Except removes the same LinkFile instances that were collected from linkFiles just
		// above.
		var linkFilesToSave = linkFiles.Except( filesWithoutValidEntities ).ToList();
		ResetLinkFiles( doc, linkFilesToSave );
		// The message is posted only when at least one file was removed, because of the early
		// return above.
		IoCContainer.ResolveMain<IMessagesManager>().Post( doc, Messages.LinkFileDeleted );
	}

	public void ResetLinkFiles( Document doc, List<LinkFile> linkFiles ) {
		Schema schema = GetOrCreateSchema();
		var dataStorage = GetOrCreateDataStorage( doc, schema );
		// A fresh entity replaces the previous content completely, so an empty linkFiles list
		// stores an empty array.
		Entity newEntity = new( schema );
		IList<Entity> linkFilesEntities = linkFiles.Select( _linkFileStorage.CreateEntity ).ToList();
		newEntity.Set( $"{Field.LinkFiles}", linkFilesEntities );
		dataStorage.SetEntity( newEntity );
	}

	private IList<LinkFile> GetLinkFilesWithoutValidEntities( IList<LinkFile> allLinkFiles ) =>
		allLinkFiles.Where( x =>
				x.LinkElements.SelectMany( s => s.ElementIds ).All( y => y.Equals( ElementId.InvalidElementId ) ) )
			.ToList();

	private LinkFile CreateLinkFile( Document doc, Entity linkFileEntity ) =>
		_linkFileStorage.GetLinkFileFromEntity( doc, linkFileEntity );
}
