/*
 * Keeps a list of link-file records in a document's extensible storage, held as an array of
 * sub-entities on a single DataStorage element. The host version chosen at construction picks the
 * schema GUID and name. Each public method first ensures the cross-section, link-element and
 * link-file schemas exist, and then this schema. Add appends one record, GetAllLinkFiles reads the
 * records back through the link-file storage, and ResetLinkFiles replaces the whole array.
 * DeleteOrphaned combines these: it reads every record, drops those whose element ids are all
 * invalid, and rewrites the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using InsertCivilData.Entities.LinkFileManagerNS.Storages.CrossSectionWithMaterialStorageNS;
using InsertCivilData.Entities.LinkFileManagerNS.Storages.LinkElementStorageNS;
using InsertCivilData.Entities.LinkFileManagerNS.Storages.LinkFileStorageNS;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MessagesManagerNS;
using InsertCivilData.Entities.VersionCheckerNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.LinkFileManagerNS;

internal class LinkFileManager : ILinkFileManager
{
    private const string BaseName = "LinkFileManager";
    /// <summary>
    /// Chosen once from the host version and used for both lookup and creation of the schema.
    /// </summary>
    private readonly Guid _guid;
    private readonly Guid _guid2024 = new("b243dd83-7a3b-483f-bd4d-5fe071790142");
    private readonly Guid _guid2023 = new("b243dd83-7a3b-483f-bd4d-5fe071790131");
    private readonly ILinkElementStorage _linkElementStorage;
    private readonly ILinkFileStorage _linkFileStorage;
    private readonly ICrossSectionStorage _crossSectionStorage;
    private readonly string _schemaName;

    public LinkFileManager(
        ILinkFileStorage linkFileStorage,
        ILinkElementStorage linkElementStorage,
        ICrossSectionStorage crossSectionStorage,
        IVersionChecker versionChecker)
    {
        _linkFileStorage = linkFileStorage;
        _linkElementStorage = linkElementStorage;
        _crossSectionStorage = crossSectionStorage;
        var version = versionChecker.GetVersion();
        // The GUID and schema name use the same version threshold, so they always switch together.
        _guid = GetGuid(version);
        _schemaName = GetSchemaName(version);
    }

    /// <summary>
    /// Hosts after 2023 get the "_V2" name; a null version falls back to the older name, same as
    /// 2023 and earlier.
    /// </summary>
    private string GetSchemaName(int? version)
    {
        if (version == null)
            return "SmartPolylineLinkFileManager";
        return version > 2023 ?
            BaseName + "_V2" :
            "SmartPolylineLinkFileManager";
    }

    private Guid GetGuid(int? version)
    {
        // Same rule as the schema name: a null version is treated like 2023 and earlier. For
        // example, 2024 gives _guid2024 and 2022 gives _guid2023.
        if (version == null)
            return _guid2023;
        return version > 2023 ?
            _guid2024 :
            _guid2023;
    }

    private Schema GetOrCreateSchema()
    {
        // Sub-schemas are ensured on every call, including when this schema already existed, so
        // the storages they belong to can build entities afterwards; they come first because this
        // schema's array field names the link-file schema.
        CheckSubSchemas();

        var schema = Schema.Lookup(_guid);
        if (schema == null || !schema.IsValidObject)
            schema = CreateSchema();

        return schema;
    }

    private void CheckSubSchemas()
    {
        // Each before the schema that names it: cross-section, link element, link file.
        _crossSectionStorage.GetOrCreateSchema();
        _linkElementStorage.GetOrCreateSchema();
        _linkFileStorage.GetOrCreateSchema();
    }

    private Schema CreateSchema()
    {
        var schemaBuilder = new SchemaBuilder(_guid);

        // Vendor access limits reading and writing of these entities to add-ins registered under
        // the schema's vendor.
        schemaBuilder.SetReadAccessLevel(AccessLevel.Vendor);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);
        schemaBuilder.SetSchemaName(_schemaName);
        // The field name comes from the enum via nameof, so renaming the enum member changes the
        // stored field name that Get and Set look up.
        schemaBuilder.AddArrayField(nameof(Field.LinkFiles), typeof(Entity))
            .SetSubSchemaGUID(_linkFileStorage.Guid);

        return schemaBuilder.Finish();
    }

    private Element GetOrCreateDataStorage(Document doc, Schema schema)
    {
        return GetDataStorage(doc, schema) ?? CreateDataStorage(doc, schema);
    }

    private Element GetDataStorage(Document doc, Schema schema)
    {
        // Takes the first DataStorage element that carries a valid entity for this schema.
        // Elements without it return an invalid entity and are skipped. Returns null when none
        // match.
        return new FilteredElementCollector(doc)
            .OfClass(typeof(DataStorage))
            .FirstOrDefault(x=>x.GetEntity(schema).IsValid());
    }

    private Element CreateDataStorage(Document doc, Schema schema)
    {
        // Creates a new element, so this must run inside an open transaction. The empty entity
        // starts with an empty LinkFiles array.
        var dataStorage = (Element)DataStorage.Create(doc);
        var entity = new Entity(schema);
        dataStorage.SetEntity(entity);

        return dataStorage;
    }

    public void Add(Document doc, LinkFile linkFile)
    {
        var schema = GetOrCreateSchema();
        // Unlike GetAllLinkFiles, this creates the storage element on first use.
        var dataStorage = GetOrCreateDataStorage(doc, schema);
        var entity = dataStorage.GetEntity(schema);
        var entities = entity.Get<IList<Entity>>(nameof(Field.LinkFiles));
        var linkFileEntity = _linkFileStorage.CreateEntity(linkFile);
        entities.Add(linkFileEntity);
        // The grown list is written back and the entity reapplied to the element so that the added
        // record reaches the document.
        entity.Set(nameof(Field.LinkFiles), entities);
        dataStorage.SetEntity(entity);
    }

    public IList<LinkFile> GetAllLinkFiles(Document doc)
    {
        var schema = GetOrCreateSchema();
        var filterStorage = GetDataStorage(doc, schema);
        // No storage element yet means nothing has been added, so an empty list is returned
        // without creating anything.
        if (filterStorage == null)
            return new List<LinkFile>();

        var entity = filterStorage.GetEntity(schema);
        var entities = entity.Get<IList<Entity>>(nameof(Field.LinkFiles));
        var result = entities
            .Select(s => CreateLinkFile(doc, s))
            .Where(x=>x != null)
            .ToList();
        
        return result;
    }
    
    public void DeleteOrphaned(Document doc)
    {
        var allLinkFiles = GetAllLinkFiles(doc);
        var orphanedLinkFiles = GetLinkFilesWithoutValidEntities(allLinkFiles);
        if (!orphanedLinkFiles.Any())
            return;

        var linkFiles = allLinkFiles
            .Except(orphanedLinkFiles)
            .ToList();
        ResetLinkFiles(doc, linkFiles);
        IoCContainer.ResolveMain<IMessagesManager>().Post(doc, Messages.LinkFileDeleted);
    }
    
    public void ResetLinkFiles(Document doc, List<LinkFile> linkFiles)
    {
        var schema = GetOrCreateSchema();
        var dataStorage = GetOrCreateDataStorage(doc, schema);
        // A fresh entity replaces the stored one entirely. An empty list leaves an empty array,
        // and records are not merged with the existing ones.
        var entity = new Entity(schema);
        IList<Entity> entities = linkFiles
            .Select(_linkFileStorage.CreateEntity)
            .ToList();
        
        entity.Set(nameof(Field.LinkFiles), entities);
        dataStorage.SetEntity(entity);
    }
    
    private IList<LinkFile> GetLinkFilesWithoutValidEntities(IList<LinkFile> allLinkFiles)
    {
        var result = allLinkFiles
            .Where(x => x.LinkElements
                .SelectMany(s => s.ElementIds)
                .All(y=>y.Equals(ElementId.InvalidElementId)))
            .ToList();
        
        return result;
    }
    
    private LinkFile CreateLinkFile(Document doc, Entity linkFileEntity)
    {
        return _linkFileStorage.GetLinkFileFromEntity(doc, linkFileEntity);
    }

    private enum Field
    {
        LinkFiles
    }
}
