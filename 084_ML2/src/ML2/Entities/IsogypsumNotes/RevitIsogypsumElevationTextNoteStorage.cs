/*
 * Links elevation text notes to isogypsum model curves through Revit extensible storage, then
 * reads those links back. Three schemas are used: an identity Guid stored on the curve, an
 * Elevation plus IsogypsumId entity on the note, and an ElevationBaseId entity on the note. Each
 * schema is looked up by its id and built the first time it is needed. Writing a note first makes
 * sure the curve has an identity, then copies the Z of the curve's sketch plane. Reading subtracts
 * a base elevation, resolved from ElevationBaseId, and formats the result with the document's
 * units. Writes call SetEntity and Regenerate, so Revit requires an open transaction.
 */
using System;
using ML2.Common;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ML2.Entities.IsogypsumNotes;

public class RevitIsogypsumElevationTextNoteStorage : IIsogypsumElevationTextNoteStorage
{
    /// <summary>
    /// Id of the note schema that holds Elevation and IsogypsumId; the static members and
    /// RevitTextNote build the same id from the same expression.
    /// </summary>
    private readonly Guid _textNoteStorageId = new(AppResources.em());
    /// <summary>
    /// Id of the schema that holds the IsogypsumIdentity Guid on the curve itself.
    /// </summary>
    private readonly Guid _isogypsumStorageId = new(AppResources.er());
    /// <summary>
    /// Id of the schema that holds ElevationBaseId, kept apart so it can be written without
    /// touching the elevation entity.
    /// </summary>
    private readonly Guid _elevationNoteBaseStorageId = new(AppResources.ej());

    public RevitIsogypsumElevationTextNoteStorage()
    {
    }

    /// <summary>
    /// Links the note to the curve and stores the curve's sketch plane height in feet. For example,
    /// a curve sketched on a plane with origin Z = 10 stores Elevation 10.0. Any earlier entity of
    /// this schema on the note is replaced.
    /// </summary>
    public void SetData(TextNote elevationNote, ModelCurve isogypsum)
    {
        var isogypsumIdentity = GetOrUpdateIsogypsumIdentity(isogypsum);

        // Lookup returns null until the schema exists, so the first call creates it and later
        // calls reuse it.
        var schemaText = Schema.Lookup(_textNoteStorageId) ?? BuildSchemaForTextNote();
        var storageText = new Entity(schemaText);

        // The height comes from the sketch plane origin, not from the curve's own points.
        var z = isogypsum.SketchPlane.GetPlane().Origin.Z;
        storageText.Set("Elevation", z, UnitTypeId.Feet);
        storageText.Set("IsogypsumId", isogypsumIdentity);

        elevationNote.SetEntity(storageText);
    }

    /// <summary>
    /// Same as the two-argument overload, plus a base id. The base id goes into a second schema, so
    /// the two SetEntity calls do not replace each other.
    /// </summary>
    public void SetData(TextNote elevationNote, ModelCurve isogypsum, string elevationBaseId)
    {
        var isogypsumIdentity = GetOrUpdateIsogypsumIdentity(isogypsum);

        var schemaText = Schema.Lookup(_textNoteStorageId) ?? BuildSchemaForTextNote();
        var storageText = new Entity(schemaText);

        var z = isogypsum.SketchPlane.GetPlane().Origin.Z;
        storageText.Set("Elevation", z, UnitTypeId.Feet);
        storageText.Set("IsogypsumId", isogypsumIdentity);

        elevationNote.SetEntity(storageText);

        var schemaBase = Schema.Lookup(_elevationNoteBaseStorageId) ?? BuildSchemaForIsogypsumElevationTextNote();
        var storageBase = new Entity(schemaBase);

        storageBase.Set("ElevationBaseId", elevationBaseId);

        elevationNote.SetEntity(storageBase);
    }

    /// <summary>
    /// Writes only the base id and leaves the Elevation/IsogypsumId entity alone. A fresh Entity is
    /// stored, so other fields of that schema already on the note are not carried over.
    /// </summary>
    public static void SetDataToElevationBaseIdForTextNote(TextNote elevationNote, string elevationBaseId)
    {
        var schemaBase = Schema.Lookup(new Guid(AppResources.ej())) ?? BuildSchemaForIsogypsumElevationTextNote();
        var storageBase = new Entity(schemaBase);

        storageBase.Set("ElevationBaseId", elevationBaseId);

        elevationNote.SetEntity(storageBase);
    }

    /// <summary>
    /// Returns null when the base schema does not exist yet or the note carries no entity of it.
    /// Callers then treat the base as 0.
    /// </summary>
    public static string GetElevationBaseIdFromTextNote(TextNote elevationNote)
    {
        string elevationBaseId = null;

        var schemaBase = Schema.Lookup(new Guid(AppResources.ej()));
        if (schemaBase != null)
        {
            var storageBase = elevationNote.GetEntity(schemaBase);
            if (storageBase is { Schema: not null })
                elevationBaseId = storageBase.Get<string>("ElevationBaseId");
        }

        return elevationBaseId;
    }

    /// <summary>
    /// Resolves the base id to an elevation in feet. Null, empty, "0" and "-2" give 0, and two
    /// special ids read project-wide points. Any other text is parsed as an element id: a Level
    /// gives its ProjectElevation, for example 3.0 for a level at 3 ft, and any other element or a
    /// missing element gives 0.
    /// </summary>
    public static double GetElevationBaseValueFromTextNote(TextNote elevationNote)
    {
        double elevationBaseValue;
        var document = elevationNote.Document;

        var elevationBaseId = GetElevationBaseIdFromTextNote(elevationNote);


        if (elevationBaseId == null)
        {
            elevationBaseValue = 0;
        }
        else if (elevationBaseId == string.Empty)
        {
            elevationBaseValue = 0;
        }
        else if (elevationBaseId == "0")
        {
            elevationBaseValue = 0;
        }
        else if (elevationBaseId == "-2")
        {
            elevationBaseValue = 0;
        }
        else if (elevationBaseId == "-11") //Base Project Point
        {
            elevationBaseValue = Entities.Ribbon.RevitModelLinesRibbon.GetProjectBasePointElevation(document);
        }
        else if (elevationBaseId == "-18") //Base Survey Point
        {
            elevationBaseValue = Entities.Ribbon.RevitModelLinesRibbon.GetSurveyPointElevation(document);
        }
        else
        {
            ElementId elBaseIdForExtractValue = null;

            elBaseIdForExtractValue = ElementId.Parse(elevationBaseId);

            var e = document.GetElement(elBaseIdForExtractValue);

            if (e is Level level)
            {
                elevationBaseValue = level.ProjectElevation;
            }
            else
            {
                elevationBaseValue = 0;
            }
        }
        
        return elevationBaseValue;

    }


    /// <summary>
    /// Only ElevationBaseId is written or read by the methods here. The other fields are still part
    /// of the schema, and Revit does not allow a different field list under a GUID already saved in
    /// documents.
    /// </summary>
    private static Schema BuildSchemaForIsogypsumElevationTextNote()
    {
        var schemaBuilder = new SchemaBuilder(new Guid(AppResources.ej()));
        schemaBuilder.SetSchemaName("DataStorageForIsogypsumElevationTextNote");

        schemaBuilder.AddSimpleField("ElevationBaseId", typeof(string));
        schemaBuilder.AddSimpleField("ModelLineId", typeof(string));
        schemaBuilder.AddSimpleField("ModelLinesId", typeof(string));
        schemaBuilder.AddSimpleField("GroupId", typeof(string));
        schemaBuilder.AddSimpleField("1ElementId_1PointId", typeof(string));
        schemaBuilder.AddSimpleField("1ElementId_2PointId", typeof(string));
        schemaBuilder.AddSimpleField("2ElementId_1PointId", typeof(string));
        schemaBuilder.AddSimpleField("2ElementId_2PointId", typeof(string));
        schemaBuilder.AddSimpleField("3ElementId_1PointId", typeof(string));
        schemaBuilder.AddSimpleField("3ElementId_2PointId", typeof(string));
        schemaBuilder.AddSimpleField("4ElementId_1PointId", typeof(string));

        var schema = schemaBuilder.Finish();

        return schema;
    }

    /// <summary>
    /// Returns null when the note has no elevation entity. Otherwise it subtracts the base from the
    /// stored Elevation; for example, 12.5 stored with a level base of 2.5 is formatted as 10 ft in
    /// the document's length units.
    /// </summary>
    public string GetText(Element elevationNote)
    {
        var storage = GetValidStorage(elevationNote, _textNoteStorageId);

        var basicLevelElevationValue = GetElevationBaseValueFromTextNote(elevationNote as TextNote);

        if (storage == null) return null;

        var z = storage.Get<double>("Elevation", UnitTypeId.Feet);
        var zRelativeToLevel = z - basicLevelElevationValue;

        return UnitFormatUtils.Format(elevationNote.Document.GetUnits(), SpecTypeId.Length, zRelativeToLevel,
            false);
    }

    /// <summary>
    /// Returns the raw stored Z in feet with no base applied. It returns 0 when no entity exists,
    /// which cannot be told apart from a real Z of 0.
    /// </summary>
    public static double GetElevation(Element elevationNote)
    {
        var storage = GetValidStorage(elevationNote, new Guid(AppResources.em()));
        if (storage == null) return 0;
        else
        {
            var z = storage.Get<double>("Elevation", UnitTypeId.Feet);
            return z;
        }
    }

    /// <summary>
    /// Guid.Empty means the note holds no link. It can be compared with GetIsogypsumIdentity of a
    /// curve to find the curve's notes.
    /// </summary>
    public Guid GetTextNoteIsogypsumIdentity(Element elevationNote)
    {
        var storage = GetValidStorage(elevationNote, _textNoteStorageId);
        if (storage == null) return Guid.Empty;
        else
        {
            return storage.Get<Guid>("IsogypsumId");
        }
    }

    public Guid GetIsogypsumIdentity(Element isogypsum)
    {
        var storage = GetValidStorage(isogypsum, _isogypsumStorageId);
        if (storage == null) return Guid.Empty;
        else
        {
            return storage.Get<Guid>("IsogypsumIdentity");
        }
    }

    /// <summary>
    /// Always issues a new Guid and overwrites the curve's previous identity, so notes that stored
    /// the old Guid stop matching this curve.
    /// </summary>
    public Guid UpdateIdentity(ModelCurve isogypsum)
    {
        var schema = Schema.Lookup(_isogypsumStorageId) ?? BuildSchemaForIsogypsumStorage();
        var storage = new Entity(schema);

        var isogypsumIdentity = Guid.NewGuid();
        storage.Set("IsogypsumIdentity", isogypsumIdentity);

        isogypsum.SetEntity(storage);

        // В конце концов, вызываем метод, который освежает вид активного документа для того, чтобы модификации в Element'ах вступали в силу немедленно
        isogypsum.Document.Regenerate();

        return isogypsumIdentity;
    }

    /// <summary>
    /// Reuses an identity that already exists, so every note written for the same curve shares one
    /// Guid. A new one is made only when none is present.
    /// </summary>
    private Guid GetOrUpdateIsogypsumIdentity(ModelCurve isogypsum)
    {
        var storage = GetValidStorage(isogypsum, _isogypsumStorageId);
        if (storage != null) return storage.Get<Guid>("IsogypsumIdentity");
        else
        {
            return UpdateIdentity(isogypsum); // Если хранилище не обнаружилось, то запускаем «обновление» идентификации, которое создаст необходимую схему
        }
    }


    /// <summary>
    /// Returns null both when the schema is unknown in this session and when the element has no
    /// valid entity of it; callers map null to their default.
    /// </summary>
    private static Entity GetValidStorage(Element element, Guid storageId)
    {
        var storageSchema = Schema.Lookup(storageId);
        if (storageSchema == null) return null;
        else
        {
            var storage = element.GetEntity(storageSchema);
            if (storage != null && storage.IsValid())
                return storage;
            else
                return null; // Если сущность из нашего хранилища не надена у объекта, то сообщаем об этом
        }
    }

    /// <summary>
    /// Elevation is declared with the Length spec, which is why Set and Get on it must pass
    /// UnitTypeId.Feet.
    /// </summary>
    private Schema BuildSchemaForTextNote()
    {
        var builder = new SchemaBuilder(_textNoteStorageId);
        builder.SetSchemaName("IsogypsumElevationTextNoteStorage");

        builder.AddSimpleField("Elevation", typeof(double))
            .SetSpec(SpecTypeId.Length);

        builder.AddSimpleField("IsogypsumId", typeof(Guid));

        var schema = builder.Finish();
        return schema;
    }

    private Schema BuildSchemaForIsogypsumStorage()
    {
        var schemaBuilder = new SchemaBuilder(_isogypsumStorageId);
        schemaBuilder.SetSchemaName("IsogypsumIdentityStorage");

        schemaBuilder.AddSimpleField("IsogypsumIdentity", typeof(Guid));
        var schema = schemaBuilder.Finish();
        return schema;
    }
}
