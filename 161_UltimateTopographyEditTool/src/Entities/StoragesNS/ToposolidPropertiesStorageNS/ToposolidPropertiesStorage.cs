/*
 * Stores toposolid settings (type, level, created phase and demolished phase) as one JSON string
 * inside a DataStorage element that carries an extensible storage entity keyed by a fixed GUID.
 * Save gets or creates the schema and the DataStorage, then replaces the entity with a serialised
 * PropertiesDTO. Get finds that DataStorage through the same GUID and reads the string back. It
 * then checks each stored id against the current document, and ids that no longer resolve to an
 * element of the expected kind fall back to a default. With no storage or no valid entity, Get
 * returns properties built only from the first toposolid type found.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using UltimateTopographyEditTool.Entities.MainPropertiesNS;

namespace UltimateTopographyEditTool.Entities.StoragesNS.ToposolidPropertiesStorageNS;

internal class ToposolidPropertiesStorage : IToposolidPropertiesStorage
{
    /// <summary>
    /// The same GUID names the schema and drives the storage filter, so changing it means data
    /// saved under the old value is no longer found.
    /// </summary>
    private System.Guid _guid = new("de431242-b457-4ea0-b99e-8152e974c53c");

    public ToposolidPropertiesBase? Get(Document doc)
    {
        if (doc == null)
        {
            return null;
        }

        var dataStorage = GetDataStorage(doc);
        if (dataStorage == null)
        {
            return CreatePropertiesFromFirstType(doc);
        }

        var schema = GetOrCreateSchema();
        var entity = dataStorage.GetEntity(schema);
        if (!IsValid(entity))
        {
            return CreatePropertiesFromFirstType(doc);
        }

        // The field name comes from the Field enum, so it matches the field that CreateSchema
        // registers.
        var data = entity.Get<string>(nameof(Field.Data));

        // Ids missing from the JSON stay 0 and then go through the same validity checks as any
        // other stored id.
        var propertiesDto = PropertiesDTO.GetFromString(data);

        var typeId = GetTypeId(doc, propertiesDto);
        var levelId = GetLevelId(doc, propertiesDto);
        var createdPhaseId = GetCreatedPhaseId(doc, propertiesDto);
        // The demolished phase is resolved last because it is checked against the already resolved
        // created phase.
        var demolishedPhaseId = GetDemolishedPhaseId(doc, propertiesDto, createdPhaseId);

        return new ToposolidPropertiesBase(doc.GetElement(typeId) as ToposolidType)
        {
            LevelId = levelId,
            PhaseCreated = createdPhaseId,
            PhaseDemolished = demolishedPhaseId
        };
    }

    /// <summary>
    /// Drops the demolished phase when it comes before the created phase in sequence. For example,
    /// created sequence 2 with demolished 1 gives an invalid id, while demolished 2 or 3 keeps the
    /// stored id.
    /// </summary>
    private ElementId GetDemolishedPhaseId(Document doc, PropertiesDTO propertiesDto, ElementId createdPhaseId)
    {
        var demolishedPhase = doc.GetElement(new ElementId(propertiesDto.PhaseDemolishedId));

        if (!IsValidPhase(demolishedPhase))
        {
            return ElementId.InvalidElementId;
        }

        // If the created phase fell back to an invalid id, there is no phase to compare against,
        // so the saved demolished phase is kept.
        var createdPhase = doc.GetElement(createdPhaseId);
        if (!IsValidPhase(createdPhase))
        {
            return new ElementId(propertiesDto.PhaseDemolishedId);
        }

        var createdPhaseNumber = GetPhaseNumber(createdPhase);
        var demolishedPhaseNumber = GetPhaseNumber(demolishedPhase);

        if (demolishedPhaseNumber < createdPhaseNumber)
        {
            return ElementId.InvalidElementId;
        }

        return new ElementId(propertiesDto.PhaseDemolishedId);
    }

    private int GetPhaseNumber(Element element)
    {
        return element.get_Parameter(BuiltInParameter.PHASE_SEQUENCE_NUMBER).AsInteger();
    }

    private ElementId GetCreatedPhaseId(Document doc, PropertiesDTO propertiesDto)
    {
        var createdPhase = doc.GetElement(new ElementId(propertiesDto.PhaseCreatedId));

        if (!IsValidPhase(createdPhase))
        {
            // A stored created phase that is gone or not a Phase is replaced by the phase of the
            // active graphical view.
            return GetViewPhase(doc);
        }

        return new ElementId(propertiesDto.PhaseCreatedId);
    }

    private ElementId GetViewPhase(Document doc)
    {
        var uiDoc = new UIDocument(doc);
        // If the view has no VIEW_PHASE parameter, the result is an invalid id.
        return uiDoc.ActiveGraphicalView.get_Parameter(BuiltInParameter.VIEW_PHASE)?.AsElementId()
               ?? ElementId.InvalidElementId;
    }

    private ElementId GetLevelId(Document doc, PropertiesDTO propertiesDto)
    {
        var savedLevel = doc.GetElement(new ElementId(propertiesDto.LevelId));
        if (!IsValidLevel(savedLevel))
        {
            // Falls back to whichever Level the collector yields first, or to an invalid id when
            // the document has no levels.
            return GetFirstLevel(doc)?.Id ?? ElementId.InvalidElementId;
        }

        return new ElementId(propertiesDto.LevelId);
    }

    private bool IsValidLevel(Element savedLevel)
    {
        return savedLevel != null && savedLevel.IsValidObject && savedLevel is Level;
    }

    private bool IsValidPhase(Element savedPhase)
    {
        return savedPhase != null && savedPhase.IsValidObject && savedPhase is Phase;
    }

    private ElementId GetTypeId(Document doc, PropertiesDTO propertiesDto)
    {
        var savedType = doc.GetElement(new ElementId(propertiesDto.TypeId));
        if (!IsValidToposolidType(savedType))
        {
            // An unusable stored type is replaced by the first ToposolidType the collector
            // returns.
            return GetFirstToposolidType(doc).Id;
        }

        return new ElementId(propertiesDto.TypeId);
    }

    private bool IsValidToposolidType(Element savedType)
    {
        return savedType != null && savedType.IsValidObject && savedType is ToposolidType;
    }

    private ToposolidPropertiesBase CreatePropertiesFromFirstType(Document doc)
    {
        return new ToposolidPropertiesBase(GetFirstToposolidType(doc));
    }

    private ToposolidType GetFirstToposolidType(Document doc)
    {
        return new FilteredElementCollector(doc)
            .OfClass(typeof(ToposolidType))
            .Cast<ToposolidType>()
            .FirstOrDefault();
    }

    private Level GetFirstLevel(Document doc)
    {
        return new FilteredElementCollector(doc)
            .OfClass(typeof(Level))
            .Cast<Level>()
            .FirstOrDefault();
    }

    /// <summary>
    ///     Check for extensible storage entity is valid
    /// </summary>
    private bool IsValid(Entity entity)
    {
        // IsValid() is false for an entity that has no schema, which is what GetEntity returns
        // when nothing was stored under this schema.
        return entity != null
               && entity.IsValid()
               && entity.IsValidObject;
    }

    /// <summary>
    ///     Collect selected extensible storage
    /// </summary>
    private Element GetDataStorage(Document doc)
    {
        // If several DataStorage elements carry this schema, only the first one returned is used,
        // both for reading and for overwriting.
        return new FilteredElementCollector(doc)
            .OfClass(typeof(DataStorage))
            .WherePasses(new ExtensibleStorageFilter(_guid))
            .FirstOrDefault();
    }

    /// <summary>
    ///     Create or get schema
    /// </summary>
    private Schema GetOrCreateSchema()
    {
        // Lookup returns null when the schema is not yet registered in the session, so it is built
        // once and reused after that.
        var schema = GetSchema();
        if (schema == null)
        {
            schema = CreateSchema();
        }

        return schema;
    }

    /// <summary>
    ///     Create new schema
    /// </summary>
    private Schema CreateSchema()
    {
        var schemaBuilder = new SchemaBuilder(_guid);

        // Public access lets any add-in read and write this schema's data.
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);

        schemaBuilder.SetSchemaName($"{nameof(ToposolidPropertiesStorage)}Schema");

        // A single string field holds every property, so adding a property only changes the DTO
        // and not the schema.
        schemaBuilder.AddSimpleField(nameof(Field.Data), typeof(string));

        return schemaBuilder.Finish();
    }

    /// <summary>
    ///     Search selected schema page
    /// </summary>
    private Schema GetSchema()
    {
        return Schema.Lookup(_guid);
    }

    public void Save(Document document, ToposolidPropertiesBase propertiesBase)
    {
        if (document == null)
        {
            return;
        }

        var schema = GetOrCreateSchema();
        // Creating a DataStorage and setting an entity modify the document, so Save has to run
        // inside an open transaction.
        var dataStorage = GetOrCreateDataStorage(document);

        var propertiesDto = new PropertiesDTO(propertiesBase);
        var data = propertiesDto.Serialise();

        // SetEntity replaces any earlier entity of this schema on the element, so each save
        // overwrites the previous data.
        var entity = new Entity(schema);
        entity.Set(nameof(Field.Data), data);

        dataStorage.SetEntity(entity);
    }


    private Element GetOrCreateDataStorage(Document document)
    {
        var dataStorage = GetDataStorage(document);
        if (dataStorage == null)
        {
            dataStorage = CreateDataStorage(document);
        }

        return dataStorage;
    }

    private Element CreateDataStorage(Document document)
    {
        var dataStorage = DataStorage.Create(document);
        return dataStorage;
    }

    /// <summary>
    /// Carries the raw numeric values of the ElementIds, and the parameterless constructor serves
    /// JSON deserialisation.
    /// </summary>
    private class PropertiesDTO
    {
        public PropertiesDTO()
        {
        }

        public PropertiesDTO(ToposolidPropertiesBase propertiesBase)
        {
            TypeId = propertiesBase.TypeId.Value;
            LevelId = propertiesBase.LevelId.Value;
            PhaseCreatedId = propertiesBase.PhaseCreated.Value;
            PhaseDemolishedId = propertiesBase.PhaseDemolished.Value;
        }

        public long TypeId { get; set; }
        public long LevelId { get; set; }
        public long PhaseCreatedId { get; set; }
        public long PhaseDemolishedId { get; set; }

        public string Serialise()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static PropertiesDTO GetFromString(string data)
        {
            return JsonConvert.DeserializeObject<PropertiesDTO>(data);
        }
    }

    private enum Field
    {
        Data
    }
}
