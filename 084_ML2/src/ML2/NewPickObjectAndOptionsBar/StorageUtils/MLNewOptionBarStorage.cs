/*
 * Stores a few option-bar settings in one Revit document and reads them back, using an
 * extensible-storage schema identified by the GUID held in MLNOBSGUID. GetStorageIfExist is shared
 * by every method: the getters pass false so they never register the schema, and the setters pass
 * their isCreate flag through. Each getter looks for the first DataStorage element carrying an
 * entity of that GUID and reads one or more fields. If the schema, element or entity is missing,
 * the getter returns a default. Each setter runs in its own transaction, creates the DataStorage
 * element if it is absent, changes one field and writes the entity back.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ML2.NewPickObjectAndOptionsBar.StorageUtils
{
    public static partial class MLNewOptionBarStorage
    {

        #region //ML - Storage DB Dictionaries

        //Schema GUID
        public const string MLNEWOPTIONBARSTORAGEGUID = "d0a0da8b-79ab-4ef9-a025-421abc3056c8";

        /// <summary>
        /// Returns the schema registered under MLNOBSGUID, or null when it is not registered and
        /// toCreate is false. With toCreate true it builds and registers the full schema, so
        /// callers that write must already be inside a transaction.
        /// </summary>
        public static Schema? GetStorageIfExist(Document doc,bool toCreate)
        {
            var mlNewOptionBarStorageGuid = MLNOBSGUID;
            // Lookup is done first because building a schema with a GUID that is already
            // registered would fail, so the builder only runs when no schema exists yet.
            Schema? schema = Schema.Lookup(new Guid(mlNewOptionBarStorageGuid));
            if (schema == null && toCreate)
            {
                SchemaBuilder schemaBuilderMLNewOptionBarStorage = new SchemaBuilder(new Guid(mlNewOptionBarStorageGuid));
                // Read access is public; write access keeps the builder's default.
                schemaBuilderMLNewOptionBarStorage.SetReadAccessLevel(AccessLevel.Public);

                // Elevation and increment are Length fields, so every Get and Set on them must
                // pass a unit; all callers here use UnitTypeId.Feet.
                schemaBuilderMLNewOptionBarStorage.AddSimpleField(MLNOBSELEVATION_VALUE, typeof(double)).SetSpec(SpecTypeId.Length);

                schemaBuilderMLNewOptionBarStorage.AddSimpleField(MLNOBSINCREMENT_VALUE, typeof(double)).SetSpec(SpecTypeId.Length);

                // The remaining fields are plain strings and one bool, so they carry no spec and
                // are read and written without a unit.
                schemaBuilderMLNewOptionBarStorage.AddSimpleField(MLNOBSELEVATIONBASE_VALUE, typeof(string));

                schemaBuilderMLNewOptionBarStorage.AddSimpleField(MLNOBSKEEPREADABLE_VALUE, typeof(bool));

                schemaBuilderMLNewOptionBarStorage.AddSimpleField(MLNOBSUSEANGLE_VALUE, typeof(string));

                schemaBuilderMLNewOptionBarStorage.AddSimpleField(MLNOBSAUTOALIGN_VALUE, typeof(string));

                schemaBuilderMLNewOptionBarStorage.AddSimpleField(MLNOBSFILTERVIEWTYPES_VALUE, typeof(string));

                schemaBuilderMLNewOptionBarStorage.AddSimpleField(MLNOBSSHOWPICKRECT_VALUE, typeof(string));

                schemaBuilderMLNewOptionBarStorage.AddSimpleField(MLNOBSPICKRECTCOUNT_VALUE, typeof(string));

                schemaBuilderMLNewOptionBarStorage.AddSimpleField(MLNOBSHIGHLIGHTPICKED_VALUE, typeof(string));

                schemaBuilderMLNewOptionBarStorage.AddSimpleField(MLNOBSPARAMETERRULE_VALUE, typeof(string));

                schemaBuilderMLNewOptionBarStorage.AddSimpleField(MLNOBSPARAMETERVALUE_VALUE, typeof(string));

                schemaBuilderMLNewOptionBarStorage.AddSimpleField(MLNOBSFITLERVALUERULE_VALUE, typeof(string));

                schemaBuilderMLNewOptionBarStorage.AddSimpleField(MLNOBSFILTERVALUE_VALUE, typeof(string));

                schemaBuilderMLNewOptionBarStorage.SetSchemaName("MLNewOptionBarDataStorage");

                // Finish registers the schema in the session, and later Lookup calls with the same
                // GUID return it.
                schema = schemaBuilderMLNewOptionBarStorage.Finish();
            }

            return schema;
        }

        /// <summary>
        /// Builds a Guid from the same MLNOBSGUID constant that the schema lookup and the storage
        /// filters use.
        /// </summary>
        public static Guid GetStorageGuid()
        {
            var mlNewOptionBarStorageGuid = MLNOBSGUID;
            var storageGUID = new Guid(mlNewOptionBarStorageGuid);
            return storageGUID;
        }

        /// <summary>
        /// Reads elevation, increment and base ID together; for example, with no stored entity it
        /// returns (0, 0, "").
        /// </summary>
        public static (double level, double increment,string levelBaseID) GetMLOptionsBarData(Document doc)
        {
            (double, double, string) mlNOBData = (0,0,string.Empty);
            var schema = GetStorageIfExist(doc,false);
            if(schema != null)
            {
                // ExtensibleStorageFilter keeps only elements that carry an entity of this GUID;
                // if several match, only the first is used.
                DataStorage? dataStorage = new FilteredElementCollector(doc)
                                .OfClass(typeof(DataStorage))
                                .WherePasses(new ExtensibleStorageFilter(new Guid(MLNOBSGUID)))
                                .Cast<DataStorage>().FirstOrDefault();
                if(dataStorage != null)
                {
                    Field? fieldElevationValue = schema.GetField(MLNOBSELEVATION_VALUE);
                    Field? fieldIncrementValue = schema.GetField(MLNOBSINCREMENT_VALUE);
                    Field? fieldElevationBaseIDValue = schema.GetField(MLNOBSELEVATIONBASE_VALUE);

                    // GetEntity returns an entity whose Schema is null when the element holds none
                    // for this schema, so that case falls through to the default tuple.
                    if (dataStorage.GetEntity(schema).Schema != null )
                    {

                        Entity entity = dataStorage.GetEntity(schema);

                        // Values come back converted to feet, matching the unit the setters write
                        // with.
                        double mlOptionBar_Elevation = entity.Get<double>(fieldElevationValue, UnitTypeId.Feet);
                        double mlOptionBar_Increment = entity.Get<double>(fieldIncrementValue, UnitTypeId.Feet);
                        string mlOptionBar_ElevationBaseID = entity.Get<string>(fieldElevationBaseIDValue);
                        mlNOBData = (mlOptionBar_Elevation,mlOptionBar_Increment,mlOptionBar_ElevationBaseID);
                    }

                }
            }
            return mlNOBData;
        }

        /// <summary>
        /// Returns false when the schema, element or entity is missing, so an unstored flag reads
        /// the same as a stored false.
        /// </summary>
        public static bool GetMLOptionsBarKeepReadable(Document doc)
        {
            bool keepReadable = false;

            var schema = GetStorageIfExist(doc, false);
            if(schema != null)
            {
                DataStorage? dataStorage = new FilteredElementCollector(doc)
                                .OfClass(typeof(DataStorage))
                                .WherePasses(new ExtensibleStorageFilter(new Guid(MLNOBSGUID)))
                                .Cast<DataStorage>().FirstOrDefault();
                if(dataStorage != null)
                {
                    Field? fieldKeepReadable = schema.GetField(MLNOBSKEEPREADABLE_VALUE);
                    if(dataStorage.GetEntity(schema).Schema!= null)
                    {
                        Entity entity = dataStorage.GetEntity(schema);
                        keepReadable = entity.Get<bool>(fieldKeepReadable);
                    }
                }
            }

            return keepReadable;
        }

        #region //ML - Setter Storage Value

        /// <summary>
        /// Writes only the elevation field, in feet, and keeps the other fields of an existing
        /// entity. With isCreate false on a document whose schema is not registered, nothing is
        /// stored. Because this method starts its own Transaction, it cannot be called while
        /// another transaction is open on doc.
        /// </summary>
        public static void StorageMLOptionsElevation(Document doc, double elevation, bool isCreate)
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("ML - Storage Options - Set Elevation");
                var schema = GetStorageIfExist(doc, isCreate);
                if (schema != null)
                {
                    var dataStorage = new FilteredElementCollector(doc)
                    .OfClass(typeof(DataStorage))
                    .WherePasses(new ExtensibleStorageFilter(new Guid(MLNOBSGUID)))
                    .Cast<DataStorage>().FirstOrDefault();

                    // The first write to a document finds no tagged element, so a new DataStorage
                    // is made to hold the entity.
                    if (dataStorage == null)
                    {
                        dataStorage = DataStorage.Create(doc);
                        // Regenerate runs before the entity is attached to the new element.
                        doc.Regenerate();
                    }

                    if (dataStorage != null)
                    {
                        var mlOptionsFieldElevation = schema.GetField(MLNOBSELEVATION_VALUE);
                        Entity entity;
                        // A new element, or one without this schema, gets a fresh entity whose
                        // other fields stay at their defaults; otherwise the stored entity is
                        // reused so that its other fields are kept.
                        if (dataStorage.GetEntity(schema).Schema == null)
                        {
                            entity = new Entity(schema);
                        }
                        else
                        {
                            entity = dataStorage.GetEntity(schema);
                        }
                        // For example, elevation 3.5 is stored as 3.5 feet, and
                        // GetMLOptionsElevation later returns 3.5.
                        entity.Set(mlOptionsFieldElevation, elevation, UnitTypeId.Feet);
                        // SetEntity replaces the element's whole entity for this schema, which is
                        // why the existing entity is fetched and modified rather than rebuilt.
                        dataStorage.SetEntity(entity);
                    }
                }
                // The commit also runs when the schema is null, and in that case the transaction
                // has made no change.
                transaction.Commit();
            }
        }

        /// <summary>
        /// Uses the same flow as the elevation setter, but for the increment field, which is also
        /// written in feet.
        /// </summary>
        public static void StorageMLOptionsIncrement(Document doc, double increment, bool isCreate)
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("ML - Storage Options - Set Increment");
                var schema = GetStorageIfExist(doc, isCreate);
                if (schema != null)
                {
                    var dataStorage = new FilteredElementCollector(doc)
                    .OfClass(typeof(DataStorage))
                    .WherePasses(new ExtensibleStorageFilter(new Guid(MLNOBSGUID)))
                    .Cast<DataStorage>().FirstOrDefault();
                    if (dataStorage == null)
                    {
                        dataStorage = DataStorage.Create(doc);
                        doc.Regenerate();
                    }

                    if (dataStorage != null)
                    {
                        var mlOptionsFieldIncrement = schema.GetField(MLNOBSINCREMENT_VALUE);
                        Entity entity;
                        if (dataStorage.GetEntity(schema).Schema == null)
                        {
                            entity = new Entity(schema);
                        }
                        else
                        {
                            entity = dataStorage.GetEntity(schema);
                        }
                        entity.Set(mlOptionsFieldIncrement, increment, UnitTypeId.Feet);
                        dataStorage.SetEntity(entity);
                    }
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Same flow again, but the base ID is a string field, so it is set without a unit.
        /// </summary>
        public static void StorageMLOptionsElevationBase(Document doc, string elevationBaseId, bool isCreate)
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("ML - Storage Options - Set Elevation Base");
                var schema = GetStorageIfExist(doc, isCreate);
                if (schema != null)
                {
                    var dataStorage = new FilteredElementCollector(doc)
                    .OfClass(typeof(DataStorage))
                    .WherePasses(new ExtensibleStorageFilter(new Guid(MLNOBSGUID)))
                    .Cast<DataStorage>().FirstOrDefault();

                    if (dataStorage == null)
                    {
                        dataStorage = DataStorage.Create(doc);
                        doc.Regenerate();
                    }

                    if (dataStorage != null)
                    {
                        var mlOptionsFieldElevationBase = schema.GetField(MLNOBSELEVATIONBASE_VALUE);

                        Entity entity;
                        if (dataStorage.GetEntity(schema).Schema == null)
                        {
                            entity = new Entity(schema);
                        }
                        else
                        {
                            entity = dataStorage.GetEntity(schema);
                        }
                        entity.Set(mlOptionsFieldElevationBase, elevationBaseId);
                        dataStorage.SetEntity(entity);
                    }
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Same flow for the bool field; a fresh entity made here leaves elevation and increment at
        /// their defaults.
        /// </summary>
        public static void StorageMLOptionsKeepReadable(Document doc, bool keepReadableValue, bool isCreate)
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("ML - Storage Options - Set Keep Readable");
                var schema = GetStorageIfExist(doc, isCreate);
                if (schema != null)
                {
                    var dataStorage = new FilteredElementCollector(doc)
                    .OfClass(typeof(DataStorage))
                    .WherePasses(new ExtensibleStorageFilter(new Guid(MLNOBSGUID)))
                    .Cast<DataStorage>().FirstOrDefault();

                    if (dataStorage == null)
                    {
                        dataStorage = DataStorage.Create(doc);
                        doc.Regenerate();
                    }

                    if (dataStorage != null)
                    {
                        var mlOptionsFieldKeepReadable = schema.GetField(MLNOBSKEEPREADABLE_VALUE);
                        Entity entity;
                        if (dataStorage.GetEntity(schema).Schema == null)
                        {
                            entity = new Entity(schema);
                        }
                        else
                        {
                            entity = dataStorage.GetEntity(schema);
                        }
                        entity.Set(mlOptionsFieldKeepReadable, keepReadableValue);
                        dataStorage.SetEntity(entity);
                    }
                }
                transaction.Commit();
            }
        }

        #endregion

        /// <summary>
        /// Returns 0 when nothing is stored, so a missing value and a stored 0 cannot be told
        /// apart.
        /// </summary>
        public static double GetMLOptionsElevation(Document doc)
        {
            Double mlOptionsElevation = 0;
            var schema = GetStorageIfExist(doc, false);
            if (schema != null)
            {
                DataStorage? dataStorage = new FilteredElementCollector(doc)
                                .OfClass(typeof(DataStorage))
                                .WherePasses(new ExtensibleStorageFilter(new Guid(MLNOBSGUID)))
                                .Cast<DataStorage>().FirstOrDefault();
                if (dataStorage != null)
                {
                    Field? fieldOptionBarElevation = schema.GetField(MLNOBSELEVATION_VALUE);
                    if (dataStorage.GetEntity(schema).Schema != null)
                    {
                        Entity entity = dataStorage.GetEntity(schema);
                        // The value is read in feet, the unit StorageMLOptionsElevation writes
                        // with.
                        double mlOptionsFieldElevation = entity.Get<double>(fieldOptionBarElevation, UnitTypeId.Feet);
                        mlOptionsElevation = mlOptionsFieldElevation;
                    }
                }
            }
            return mlOptionsElevation;
        }

        /// <summary>
        /// Uses the same lookup as GetMLOptionsElevation; it reads the increment in feet and falls
        /// back to 0.
        /// </summary>
        public static double GetMLOptionsIncrement(Document doc)
        {
            Double mlOptionsIncrement = 0;
            var schema = GetStorageIfExist(doc, false);
            if (schema != null)
            {
                DataStorage? dataStorage = new FilteredElementCollector(doc)
                                .OfClass(typeof(DataStorage))
                                .WherePasses(new ExtensibleStorageFilter(new Guid(MLNOBSGUID)))
                                .Cast<DataStorage>().FirstOrDefault();
                if (dataStorage != null)
                {
                    Field? fieldOptionBarIncrement = schema.GetField(MLNOBSINCREMENT_VALUE);
                    if (dataStorage.GetEntity(schema).Schema != null)
                    {
                        Entity entity = dataStorage.GetEntity(schema);
                        double mlOptionsFieldIncrement = entity.Get<double>(fieldOptionBarIncrement, UnitTypeId.Feet);
                        mlOptionsIncrement = mlOptionsFieldIncrement;
                    }
                }
            }
            return mlOptionsIncrement;
        }

        /// <summary>
        /// Returns string.Empty when the schema, element or entity is missing; otherwise it returns
        /// the stored field as read.
        /// </summary>
        public static string GetMLOptionsBaseLevelId(Document doc)
        {
            string mlOptionsBaseId = string.Empty;
            var schema = GetStorageIfExist(doc, false);
            if (schema != null)
            {
                DataStorage? dataStorage = new FilteredElementCollector(doc)
                                .OfClass(typeof(DataStorage))
                                .WherePasses(new ExtensibleStorageFilter(new Guid(MLNOBSGUID)))
                                .Cast<DataStorage>().FirstOrDefault();
                if (dataStorage != null)
                {
                    Field? fieldOptionBarBaseId = schema.GetField(MLNOBSELEVATIONBASE_VALUE);
                    if (dataStorage.GetEntity(schema).Schema != null)
                    {
                        Entity entity = dataStorage.GetEntity(schema);
                        string mlOptionsFieldBaseId = entity.Get<string>(fieldOptionBarBaseId);
                        mlOptionsBaseId = mlOptionsFieldBaseId;
                    }
                }
            }
            return mlOptionsBaseId;
        }

        #endregion
    }
}
