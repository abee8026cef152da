/*
 * Keeps option-bar settings in a Revit document through extensible storage: one schema, identified
 * by a fixed GUID, and the first DataStorage element carrying an entity of that schema.
 * GetStorageIfExist looks the schema up and builds it only when asked, and every reader and writer
 * calls it first. Readers never change the document and fall back to defaults (0, empty string,
 * false) when the schema, element or entity is absent. Each writer opens its own transaction,
 * creates the element if needed, reuses the stored entity so other fields survive, sets one field
 * and commits, so callers must not already have a transaction open on the document.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Linq;


namespace IXROREL.NewPickObjectAndOptionsBar.StorageUtils
{   
    /// <summary>
    /// 简易的页面结构相关，-- 只用于存储OPtionsBar的值
    /// </summary>
    public static class MLNewOptionBarStorage
    {
        /// <summary>
        /// GUID of the schema; the lookup and builder below parse the same literal, and
        /// GetStorageGuid and every collector filter use this constant, so all of them must stay
        /// identical or stored data will no longer be found.
        /// </summary>
        public const string MLNEWOPTIONBARSTORAGEGUID = "d0a0da8b-79ab-4ef9-a025-421abc3056c8";
        
        /// <summary>
        /// 获取扩展数据的Schema
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="toCreate"></param>
        /// <returns></returns>
        public static Schema GetStorageIfExist(Document doc, bool toCreate)
        {
            // Schema.Lookup searches the schemas registered in the current Revit session and
            // returns null when none has this GUID yet.
            Schema schema = Schema.Lookup(new Guid("d0a0da8b-79ab-4ef9-a025-421abc3056c8"));
            // With toCreate false a missing schema stays null, which callers treat as nothing
            // stored; every reader passes false, so reading never registers a schema.
            bool getExistedStorageNull = (schema == null) && toCreate;
            if (getExistedStorageNull)
            {
                // The two double fields carry a Length spec, so they must be read and written with
                // a unit; the accessors below pass UnitTypeId.Feet, Revit's internal length unit,
                // so a value of 3.0 is stored and returned as 3.0 unchanged.
                SchemaBuilder tempSchemaBuilder = new SchemaBuilder(new Guid("d0a0da8b-79ab-4ef9-a025-421abc3056c8"));
                //数据存储可被读取
                tempSchemaBuilder.SetReadAccessLevel(AccessLevel.Public);

                //elevation
                tempSchemaBuilder.AddSimpleField("OptionsBarStorageElevation", typeof(double)).SetSpec(SpecTypeId.Length);
                //leveleCording
                tempSchemaBuilder.AddSimpleField("OptionsBarStorageCording", typeof(double)).SetSpec(SpecTypeId.Length);
                //bseLevelId
                tempSchemaBuilder.AddSimpleField("OptionsBarStorageBaseLevelId", typeof(string));
                //keepReadable
                tempSchemaBuilder.AddSimpleField("OptionsBarStorageKeepReadable", typeof(bool));
                //elevationTxt
                tempSchemaBuilder.AddSimpleField("OptionsBarStorageElevationString", typeof(string));
                //leveleCordingTxt
                tempSchemaBuilder.AddSimpleField("OptionsBarStorageCordingString", typeof(string));

                //colour
                tempSchemaBuilder.AddSimpleField("OptionsBarStorageColour", typeof(string));

                //hashPatternId
                tempSchemaBuilder.AddSimpleField("OptionsBarStorageHashPatternId", typeof(string));
                //hashFillPatternId
                tempSchemaBuilder.AddSimpleField("OptionsBarStorageHashFillPatternId", typeof(string));
                //hashBackgroundColour
                tempSchemaBuilder.AddSimpleField("OptionsBarStorageHashBackgroundColor", typeof(string));
                //hashForegroundColour
                tempSchemaBuilder.AddSimpleField("OptionsBarStorageHashForegroundColor", typeof(string));

                //lineUserCurrent
                tempSchemaBuilder.AddSimpleField("OptionsBarStorageLineUserCurrent", typeof(string));
                //lineLineStyleId
                tempSchemaBuilder.AddSimpleField("OptionsBarStorageLineStyleId", typeof(string));
                //lineLineWeight
                tempSchemaBuilder.AddSimpleField("OptionsBarStorageLineLineWeight", typeof(string));
                tempSchemaBuilder.SetSchemaName("MLOptionsBarStorageName");

                // Finish registers the schema, and after that its field layout cannot change, so
                // adding or renaming a field needs a new GUID.
                schema = tempSchemaBuilder.Finish();
            }
            // Null only when the schema is missing and toCreate is false.
            return schema;
        }


        /// <summary>
        /// Gives callers the schema's GUID, built from the same constant the filters use.
        /// </summary>
        public static Guid GetStorageGuid()
        {
            return new Guid(MLNEWOPTIONBARSTORAGEGUID);
        }


     
        /// <summary>
        /// 获取监测配置的其他参数

        /// </summary>
        public static (double elevation, double cording, string elevationBaseId) GetMLOptionsBarData(Document doc)
        {
            (double elevation, double cording, string elevationBaseId) result = (0.0, 0.0, string.Empty);

            // Passing false means a document that never stored settings yields the default tuple
            // (0.0, 0.0, empty) without any write.
            Schema schema = GetStorageIfExist(doc, false);
            if (schema != null)
            {
                // ExtensibleStorageFilter keeps only elements that already carry an entity of this
                // schema, so an element that was never written is skipped; if several match, the
                // first one the collector returns is used.
                DataStorage targetDataStorageElement = new FilteredElementCollector(doc)
                    .OfClass(typeof(DataStorage))
                    .WherePasses(new ExtensibleStorageFilter(new Guid(MLNEWOPTIONBARSTORAGEGUID)))
                    .Cast<DataStorage>()
                    .FirstOrDefault();

                if (targetDataStorageElement != null)
                {
                    // GetField returns null for a name that is not in the schema, so these names
                    // must match the ones declared in GetStorageIfExist exactly.
                    Field elevationField = schema.GetField("OptionsBarStorageElevation");
                    Field leveCordingField = schema.GetField("OptionsBarStorageCording");
                    Field bseLevelIdField = schema.GetField("OptionsBarStorageBaseLevelId");

                    // GetEntity gives an entity with a null Schema when the element holds none of
                    // this schema, so this check guards the reads below.
                    if (targetDataStorageElement.GetEntity(schema).Schema != null)
                    {
                        Entity entity = targetDataStorageElement.GetEntity(schema);

                        // The unit argument is required because the field has a Length spec; feet
                        // returns the stored value as it is.
                        double elevation = entity.Get<double>(elevationField, UnitTypeId.Feet);
                        double cording = entity.Get<double>(leveCordingField, UnitTypeId.Feet);
                        string bseLevelId = entity.Get<string>(bseLevelIdField);

                        result = (elevation, cording, bseLevelId);
                    }
                }
            }

            // Any missing piece on the way leaves the defaults in place.
            return result;
        }
        /// <summary>
        /// 获取监测配置的其他参数

        /// </summary>
        public static bool GetMLOptionsBarKeepReadable(Document doc)
        {
            // Also returned when the schema, the element or the entity is missing, so a stored
            // false and no data look the same.
            bool result = false;

            Schema schema = GetStorageIfExist(doc, false);
            if (schema != null)
            {
                // Same lookup as in GetMLOptionsBarData: only a DataStorage already holding this
                // schema's entity qualifies.
                DataStorage targetDataStorageElement = new FilteredElementCollector(doc)
                    .OfClass(typeof(DataStorage))
                    .WherePasses(new ExtensibleStorageFilter(new Guid(MLNEWOPTIONBARSTORAGEGUID)))
                    .Cast<DataStorage>()
                    .FirstOrDefault();

                if (targetDataStorageElement != null)
                {
                    Field keepReadableField = schema.GetField("OptionsBarStorageKeepReadable");

                    if (targetDataStorageElement.GetEntity(schema).Schema != null)
                    {
                        Entity entity = targetDataStorageElement.GetEntity(schema);

                        bool keepReadable = entity.Get<bool>(keepReadableField);

                        result = keepReadable;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 存储监测配置的其他参数

        /// </summary>
        public static void StorageMLOptionsElevation(Document doc, double elevation, bool isCreate)
        {
            // A transaction is needed because creating DataStorage and setting an entity change
            // the document; if an exception escapes before Commit, disposing the started
            // transaction rolls it back.
            using (Transaction storeEndpointsTransaction = new Transaction(doc))
            {
                DataStorage targetDataStorageElement;
                storeEndpointsTransaction.Start("存储参数-标高");
                // With isCreate false and no registered schema nothing is written, but the empty
                // transaction is still committed.
                Schema schema = GetStorageIfExist(doc, isCreate);
                if (schema != null)
                {
                    targetDataStorageElement = new FilteredElementCollector(doc)
                        .OfClass(typeof(DataStorage))
                        .WherePasses(new ExtensibleStorageFilter(new Guid(MLNEWOPTIONBARSTORAGEGUID)))
                        .Cast<DataStorage>()
                        .FirstOrDefault();
                    // The filter found nothing, so a new DataStorage is created to hold the
                    // settings; later lookups find it only after SetEntity below gives it the
                    // entity.
                    if (targetDataStorageElement == null)
                    {
                        targetDataStorageElement = DataStorage.Create(doc);
                        doc.Regenerate();
                    }
                    if (targetDataStorageElement != null)
                    {
                        Field elevationField = schema.GetField("OptionsBarStorageElevation");
                        Entity entity;
                        // The stored entity is reused because SetEntity replaces the whole entity
                        // of this schema on the element; starting from a new Entity every time
                        // would reset the other fields.
                        if (targetDataStorageElement.GetEntity(schema).Schema == null)
                        {
                            entity = new Entity(schema);
                        }
                        else
                        {
                            entity = targetDataStorageElement.GetEntity(schema);
                        }                  
                        // Stored in feet, e.g. an elevation of 10.0 is written as 10.0 and read
                        // back by GetMLOptionsElevation as 10.0.
                        entity.Set<double>(elevationField, elevation, UnitTypeId.Feet);
                        targetDataStorageElement.SetEntity(entity);
                    }
                }
                // Commit runs even when no schema was available and nothing changed.
                storeEndpointsTransaction.Commit();
            }
        }

        /// <summary>
        /// 存储监测配置的其他参数
        /// </summary>
        public static void StorageMLOptionsIncrement(Document doc, double increment, bool isCreate)
        {
            // Same flow as StorageMLOptionsElevation, but it writes into the
            // OptionsBarStorageCording field, which GetMLOptionsIncrement and GetMLOptionsBarData
            // read back.
            using (Transaction storeEndpointsTransaction = new Transaction(doc))
            {
                DataStorage targetDataStorageElement;
                storeEndpointsTransaction.Start("存储参数-间隔");
                Schema schema = GetStorageIfExist(doc, isCreate);//增量存储
                if (schema != null)
                {
                    targetDataStorageElement = new FilteredElementCollector(doc)
                        .OfClass(typeof(DataStorage))
                        .WherePasses(new ExtensibleStorageFilter(new Guid(MLNEWOPTIONBARSTORAGEGUID)))
                        .Cast<DataStorage>()
                        .FirstOrDefault();
                    if (targetDataStorageElement == null)
                    {
                        targetDataStorageElement = DataStorage.Create(doc);
                        doc.Regenerate();
                    }
                    if (targetDataStorageElement != null)
                    {
                        Field leveCordingField = schema.GetField("OptionsBarStorageCording");
                        Entity entity;
                        if (targetDataStorageElement.GetEntity(schema).Schema == null)
                        {
                            entity = new Entity(schema);
                        }
                        else
                        {
                            entity = targetDataStorageElement.GetEntity(schema);
                        }                        
                        // Converted with the same feet unit as the reader, so the increment
                        // round-trips unchanged.
                        entity.Set<double>(leveCordingField, increment, UnitTypeId.Feet);
                        targetDataStorageElement.SetEntity(entity);
                    }
                }
                storeEndpointsTransaction.Commit();
            }
        }

        /// <summary>
        /// 存储监测配置的其他参数
        /// </summary>
        public static void StorageMLOptionsElevationBase(Document doc, string elevationBaseId, bool isCreate)
        {
            // Same flow; the level id is kept as a plain string, so callers choose its format and
            // must parse it back themselves.
            using (Transaction storeEndpointsTransaction = new Transaction(doc))
            {
                DataStorage targetDataStorageElement;
                storeEndpointsTransaction.Start("存储参数-基本标高Id");
                Schema schema = GetStorageIfExist(doc, isCreate);
                if (schema != null)
                {
                    targetDataStorageElement = new FilteredElementCollector(doc)
                        .OfClass(typeof(DataStorage))
                        .WherePasses(new ExtensibleStorageFilter(new Guid(MLNEWOPTIONBARSTORAGEGUID)))
                        .Cast<DataStorage>()
                        .FirstOrDefault();
                    if (targetDataStorageElement == null)
                    {
                        targetDataStorageElement = DataStorage.Create(doc);
                        doc.Regenerate();
                    }
                    if (targetDataStorageElement != null)
                    {
                        Field bseLevelIdField = schema.GetField("OptionsBarStorageBaseLevelId");
                        Entity entity;
                        if (targetDataStorageElement.GetEntity(schema).Schema == null)
                        {
                            entity = new Entity(schema);
                        }
                        else
                        {
                            entity = targetDataStorageElement.GetEntity(schema);
                        }                        
                        // An empty string can be stored, and GetMLOptionsBaseLevelId also returns
                        // empty when nothing is stored, so the two cases look alike to readers.
                        entity.Set<string>(bseLevelIdField, elevationBaseId);
                        targetDataStorageElement.SetEntity(entity);
                    }
                }
                storeEndpointsTransaction.Commit();
            }
        }

        /// <summary>
        /// 存储监测配置的其他参数
        /// </summary>
        public static void StorageMLOptionsKeepReadable(Document doc, bool keepReadableValue, bool isCreate)
        {
            // Same flow for the bool flag that GetMLOptionsBarKeepReadable reads.
            using (Transaction storeEndpointsTransaction = new Transaction(doc))
            {
                DataStorage targetDataStorageElement;
                storeEndpointsTransaction.Start("存储参数-保持可读取");
                Schema schema = GetStorageIfExist(doc, isCreate);
                if (schema != null)
                {
                    targetDataStorageElement = new FilteredElementCollector(doc)
                        .OfClass(typeof(DataStorage))
                        .WherePasses(new ExtensibleStorageFilter(new Guid(MLNEWOPTIONBARSTORAGEGUID)))
                        .Cast<DataStorage>()
                        .FirstOrDefault();
                    if (targetDataStorageElement == null)
                    {
                        targetDataStorageElement = DataStorage.Create(doc);
                        doc.Regenerate();
                    }
                    if (targetDataStorageElement != null)
                    {
                        Field keepReadableField = schema.GetField("OptionsBarStorageKeepReadable");
                        Entity entity;
                        if (targetDataStorageElement.GetEntity(schema).Schema == null)
                        {
                            entity = new Entity(schema);
                        }
                        else
                        {
                            entity = targetDataStorageElement.GetEntity(schema);
                        }                        
                        entity.Set<bool>(keepReadableField, keepReadableValue);
                        targetDataStorageElement.SetEntity(entity);
                    }
                }
                storeEndpointsTransaction.Commit();
            }
        }

        /// <summary>
        /// Reads the elevation alone and returns 0 when the schema, element or entity is missing,
        /// so a stored 0 and missing data look the same.
        /// </summary>
        public static double GetMLOptionsElevation(Document doc)
        {
            double result = 0;

            Schema schema = GetStorageIfExist(doc, false);
            if (schema != null)
            {
                DataStorage targetDataStorageElement = new FilteredElementCollector(doc)
                    .OfClass(typeof(DataStorage))
                    .WherePasses(new ExtensibleStorageFilter(new Guid(MLNEWOPTIONBARSTORAGEGUID)))
                    .Cast<DataStorage>()
                    .FirstOrDefault();

                if (targetDataStorageElement != null)
                {
                    Field elevationField = schema.GetField("OptionsBarStorageElevation");

                    if (targetDataStorageElement.GetEntity(schema).Schema != null)
                    {
                        Entity entity = targetDataStorageElement.GetEntity(schema);

                        double elevation = entity.Get<double>(elevationField, UnitTypeId.Feet);

                        result = elevation;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the value written by StorageMLOptionsIncrement from the OptionsBarStorageCording
        /// field, in feet, with 0 as the fallback.
        /// </summary>
        public static double GetMLOptionsIncrement(Document doc)
        {
            double result = 0;

            Schema schema = GetStorageIfExist(doc, false);
            if (schema != null)
            {
                DataStorage targetDataStorageElement = new FilteredElementCollector(doc)
                    .OfClass(typeof(DataStorage))
                    .WherePasses(new ExtensibleStorageFilter(new Guid(MLNEWOPTIONBARSTORAGEGUID)))
                    .Cast<DataStorage>()
                    .FirstOrDefault();

                if (targetDataStorageElement != null)
                {
                    Field leveCordingField = schema.GetField("OptionsBarStorageCording");

                    if (targetDataStorageElement.GetEntity(schema).Schema != null)
                    {
                        Entity entity = targetDataStorageElement.GetEntity(schema);

                        double cording = entity.Get<double>(leveCordingField, UnitTypeId.Feet);

                        result = cording;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the raw stored string, or string.Empty when nothing is stored.
        /// </summary>
        public static string GetMLOptionsBaseLevelId(Document doc)
        {
            string result = string.Empty;

            Schema schema = GetStorageIfExist(doc, false);
            if (schema != null)
            {
                DataStorage targetDataStorageElement = new FilteredElementCollector(doc)
                    .OfClass(typeof(DataStorage))
                    .WherePasses(new ExtensibleStorageFilter(new Guid(MLNEWOPTIONBARSTORAGEGUID)))
                    .Cast<DataStorage>()
                    .FirstOrDefault();

                if (targetDataStorageElement != null)
                {
                    Field bseLevelIdField = schema.GetField("OptionsBarStorageBaseLevelId");

                    if (targetDataStorageElement.GetEntity(schema).Schema != null)
                    {
                        Entity entity = targetDataStorageElement.GetEntity(schema);

                        string bseLevelId = entity.Get<string>(bseLevelIdField);

                        result = bseLevelId;
                    }
                }
            }
            return result;
        }


    }
}
