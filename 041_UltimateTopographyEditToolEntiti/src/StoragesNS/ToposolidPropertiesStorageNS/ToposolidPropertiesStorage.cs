/*
 * Saves and loads the default toposolid type, level, created phase and demolished phase for a
 * document as one JSON string in an extensible storage entity on a DataStorage element. The same
 * GUID identifies both the schema and the storage element, so Get and Save find the same element.
 * Save packs the ids into PropertiesDTO and replaces the entity. Get reads the entity back and
 * checks every id against the document. When a saved element is gone or of the wrong kind, Get
 * falls back to the first toposolid type, the first level or the active view's phase.
 */
using System;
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
    /// Identifies both the schema and, through ExtensibleStorageFilter, the DataStorage element
    /// holding the entity; with a different value, entities already saved in projects are no longer
    /// found.
    /// </summary>
    private Guid _guid = new("a69f1877-5aa1-4b55-9906-71e8f5f5eb7a");

    public ToposolidPropertiesBase Get(Document doc)
    {
        if (doc == null)
            return null;

        // With no storage element yet, or with an unreadable entity below, defaults come from the
        // first toposolid type found in the document.
        var storage = GetDataStorage(doc);
        if (storage == null)
            return CreatePropertiesFromFirstType(doc);

        var schema = GetOrCreateSchema();

        var entity = storage.GetEntity(schema);
        if (!IsValid(entity))
            return CreatePropertiesFromFirstType(doc);

        var propertiesDto = PropertiesDTO.GetFromString(entity.Get<string>(Field.Data.ToString()));

        var typeId = GetTypeId(doc, propertiesDto);
        var levelId = GetLevelId(doc, propertiesDto);
        var phaseCreatedId = GetCreatedPhaseId(doc, propertiesDto);
        // The demolished phase is resolved after the created one because it is checked against it.
        var phaseDemolishedId = GetDemolishedPhaseId(doc, propertiesDto, phaseCreatedId);

        return new ToposolidPropertiesBase(doc.GetElement(typeId) as ToposolidType)
        {
            LevelId = levelId,
            PhaseCreated = phaseCreatedId,
            PhaseDemolished = phaseDemolishedId
        };
    }

    /// <summary>
    /// Keeps the saved demolished phase unless it is missing, is not a phase, or comes before the
    /// created phase; in those cases it returns InvalidElementId.
    /// </summary>
    private ElementId GetDemolishedPhaseId(Document doc, PropertiesDTO propertiesDto, ElementId createdPhaseId)
    {
        var demoPhase = doc.GetElement(new ElementId(propertiesDto.PhaseDemolishedId));
        if (!IsValidPhase(demoPhase))
            return ElementId.InvalidElementId;

        // If the created phase is InvalidElementId, GetElement gives null and there is no
        // phase to compare against, so the saved demolished phase is kept.
        var createdPhase = doc.GetElement(createdPhaseId);
        if (!IsValidPhase(createdPhase))
            return new ElementId(propertiesDto.PhaseDemolishedId);
        var createdPhaseNumber = GetPhaseNumber(createdPhase);

        // Phases compare by their sequence number: created number 3 with demolished number 2 gives
        // InvalidElementId, while equal numbers keep the saved phase.
        if (GetPhaseNumber(demoPhase) < createdPhaseNumber)
            return ElementId.InvalidElementId;

        return new ElementId(propertiesDto.PhaseDemolishedId);
    }

    private int GetPhaseNumber(Element element)
    {
        var phaseNumberParam = element.get_Parameter(BuiltInParameter.PHASE_NUMBER);
        return phaseNumberParam.AsInteger();
    }

    /// <summary>
    /// A saved created phase that no longer exists falls back to the phase of the active graphical
    /// view, or to InvalidElementId if that view has no phase parameter.
    /// </summary>
    private ElementId GetCreatedPhaseId(Document doc, PropertiesDTO propertiesDto)
    {
        var phaseCreated = doc.GetElement(new ElementId(propertiesDto.PhaseCreatedId));
        if (!IsValidPhase(phaseCreated))
            return GetViewPhase(doc);
        return new ElementId(propertiesDto.PhaseCreatedId);
    }

    private ElementId GetViewPhase(Document doc)
    {
        var param =
            new UIDocument(doc).ActiveGraphicalView.get_Parameter(BuiltInParameter.VIEW_PHASE);
        return param?.AsElementId() ?? ElementId.InvalidElementId;
    }

    private ElementId GetLevelId(Document doc, PropertiesDTO propertiesDto)
    {
        var savedLevel = doc.GetElement(new ElementId(propertiesDto.LevelId));

        // A deleted or non-level element falls back to the first level collected, or to
        // InvalidElementId if the document has none.
        if (!IsValidLevel(savedLevel))
        {
            var firstLevel = GetFirstLevel(doc);
            return firstLevel?.Id ?? ElementId.InvalidElementId;
        }

        return new ElementId(propertiesDto.LevelId);
    }

    /// <summary>
    /// The IsValidObject check rejects element references Revit has invalidated, and the type
    /// pattern rejects an id that now points to a different kind of element.
    /// </summary>
    private bool IsValidLevel(Element savedLevel)
        => savedLevel is { IsValidObject: true } and Level;

    private bool IsValidPhase(Element savedPhase)
        => savedPhase is { IsValidObject: true } and Phase;

    private ElementId GetTypeId(Document doc, PropertiesDTO propertiesDto)
    {
        var savedType = doc.GetElement(new ElementId(propertiesDto.TypeId));
        if (!IsValidToposolidType(savedType))
            return GetFirstToposolidType(doc).Id;

        return new ElementId(propertiesDto.TypeId);
    }

    private bool IsValidToposolidType(Element savedType)
        => savedType is { IsValidObject: true } and ToposolidType;

    private ToposolidPropertiesBase CreatePropertiesFromFirstType(Document doc)
        => new(GetFirstToposolidType(doc));

    private ToposolidType GetFirstToposolidType(Document doc)
        => new FilteredElementCollector(doc)
            .OfClass(typeof(ToposolidType))
            .Cast<ToposolidType>()
            .FirstOrDefault();

    private Level GetFirstLevel(Document doc)
        => new FilteredElementCollector(doc)
            .OfClass(typeof(Level))
            .Cast<Level>()
            .FirstOrDefault();

    private bool IsValid(Entity entity)
        => entity != null && entity.IsValid() && entity.IsValidObject;

    private Element GetDataStorage(Document doc)
        => new FilteredElementCollector(doc)
            .OfClass(typeof(DataStorage))
            .WherePasses(new ExtensibleStorageFilter(_guid))
            .FirstOrDefault();

    /// <summary>
    /// Schema.Lookup returns null when the schema is not yet registered in the session, so it is
    /// then built from the GUID.
    /// </summary>
    private Schema GetOrCreateSchema()
    {
        var schema = GetSchema();
        schema ??= CreateSchema();
        return schema;
    }

    private Schema CreateSchema()
    {
        var builder = new SchemaBuilder(_guid);
        builder.SetReadAccessLevel(AccessLevel.Public);
        builder.SetWriteAccessLevel(AccessLevel.Public);
        builder.SetSchemaName("UltimateTopographyEditTool_ToposolidPropertiesStorage");
        builder.AddSimpleField(Field.Data.ToString(), typeof(string));
        return builder.Finish();
    }

    private Schema GetSchema()
        => Schema.Lookup(_guid);

    /// <summary>
    /// Creates the storage element if needed and writes a fresh entity, which replaces any earlier
    /// entity of this schema; as a document change it needs an open transaction.
    /// </summary>
    public void Save(Document document, ToposolidPropertiesBase propertiesBase)
    {
        if (document == null)
            return;

        var schema = GetOrCreateSchema();

        var storage = GetOrCreateDataStorage(document);

        var dataToSet = new PropertiesDTO(propertiesBase).Serialise();

        var entity = new Entity(schema);
        entity.Set(Field.Data.ToString(), dataToSet);
        storage.SetEntity(entity);
    }

    private Element GetOrCreateDataStorage(Document document)
    {
        var res = GetDataStorage(document);
        res ??= CreateDataStorage(document);
        return res;
    }

    private Element CreateDataStorage(Document document)
        => DataStorage.Create(document);

    /// <summary>
    /// Both writing and reading use the single string field named by Field.Data.ToString(), which
    /// is "Data".
    /// </summary>
    private enum Field
    {
        Data
    }

    /// <summary>
    /// Stores the four element ids as their long Value, so the record serialises to a flat JSON
    /// object with TypeId, LevelId, PhaseCreatedId and PhaseDemolishedId; the parameterless
    /// constructor serves the deserialiser.
    /// </summary>
    private class PropertiesDTO
    {
        public long TypeId { get; set; }
        public long LevelId { get; set; }
        public long PhaseCreatedId { get; set; }
        public long PhaseDemolishedId { get; set; }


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

        public string Serialise()
            => JsonConvert.SerializeObject(this);

        public static PropertiesDTO GetFromString(string data)
            => JsonConvert.DeserializeObject<PropertiesDTO>(data);
    }
}
