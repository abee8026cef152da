/*
 * Keeps option-bar settings for a Revit document in extensible storage: an elevation, an
 * increment, a base level id and a boolean flag, held in one entity on one DataStorage element
 * that is found by a fixed schema GUID. GetStorageIfExist supplies the schema. Readers pass false
 * so they never create it, and they fall back to 0, false or an empty string. Each Storage* writer
 * opens its own transaction, creates the schema when isCreate allows and a DataStorage element
 * when none carries the schema, then updates one field while keeping the rest. Writers must run
 * when no other transaction is open on the document, since Revit refuses to start a second one.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Linq;

namespace IXROREL.NewPickObjectAndOptionsBar.StorageUtils
{
    public static class MLNewOptionBarStorage
    {
        /// <summary>
        /// This GUID identifies the schema and is also the key every lookup filters DataStorage
        /// elements by, so changing it leaves data saved under the old value unreachable.
        /// </summary>
        public const string MLNEWOPTIONBARSTORAGEGUID = "d0a0da8b-79ab-4ef9-a025-421abc3056c8";

        /// <summary>
        /// Returns the schema registered under the fixed GUID, or builds it when it is missing and
        /// toCreate is true; with toCreate false a missing schema yields null, which every caller
        /// treats as nothing stored.
        /// </summary>
        public static Schema GetStorageIfExist(Document doc,bool toCreate)
        {
            Guid ss = new Guid(MLNEWOPTIONBARSTORAGEGUID);
            Schema ChildSchema = Schema.Lookup(ss);

            if (null == ChildSchema && toCreate)
            {
                // A finished schema cannot be redefined under the same GUID, so this field list is
                // fixed once built; adding or renaming a field needs a new GUID.
                SchemaBuilder builder = new SchemaBuilder(ss);
                builder.SetReadAccessLevel(AccessLevel.Public);
                // Both double fields carry a length unit type, so every Get and Set of them below
                // passes DUT_DECIMAL_FEET; since Revit's internal length unit is feet, values go
                // in and come out unconverted.
                builder.AddSimpleField("ElevationIn", typeof(Double)).SetUnitType(UnitType.UT_Length);
                builder.AddSimpleField("IncrementIn", typeof(Double)).SetUnitType(UnitType.UT_Length);
                builder.AddSimpleField("BaseLevelId", typeof(String));
                // The stored name is spelled KepeEditableValue, and the flag's getter and setter
                // look it up by exactly this text.
                builder.AddSimpleField("KepeEditableValue", typeof(bool));
                builder.AddSimpleField("firstOptionBarTitle", typeof(String));
                builder.AddSimpleField("firstOptionBarType", typeof(String));
                builder.AddSimpleField("secondOptionBarTitle", typeof(String));
                builder.AddSimpleField("secondOptionBarType", typeof(String));
                builder.AddSimpleField("thirdOptionBarTitle", typeof(String));
                builder.AddSimpleField("thirdOptionBarType", typeof(String));
                builder.AddSimpleField("fourOptionBarTitle", typeof(String));
                builder.AddSimpleField("fourOptionBarType", typeof(String));
                builder.AddSimpleField("fiveOptionBarTitle", typeof(String));
                builder.AddSimpleField("fiveOptionBarType", typeof(String));
                builder.SetSchemaName("MLOptionsElevation");
                ChildSchema = builder.Finish();
            }

            return ChildSchema;
        }

        /// <summary>
        /// Parses the same constant the schema and the storage filters use, giving callers the GUID
        /// the stored data is keyed by.
        /// </summary>
        public static Guid GetStorageGuid()
        {
            Guid guid = new Guid(MLNEWOPTIONBARSTORAGEGUID);
            return guid;
        }
        /// <summary>
        /// Reads elevation, increment and base level id in one pass; if the schema, the DataStorage
        /// element or its entity is missing, the tuple stays (0, 0, empty string), so a caller
        /// cannot tell an unsaved value from a saved zero.
        /// </summary>
        public static (double elevationValue, double incrementValue, string baseLevelId) GetMLOptionsBarData(Document doc)
        {
            (double elevationValue, double incrementValue, string baseLevelId) barData = (0, 0, string.Empty);
            // Passing false keeps a read from registering the schema as a side effect.
            Schema schemaInDatabase = GetStorageIfExist(doc, false);
            if (schemaInDatabase != null)
            {
                // ExtensibleStorageFilter keeps only DataStorage elements that carry an entity of
                // this schema, and FirstOrDefault takes the first, so if several exist only one is
                // read.
                DataStorage myDataStorage = new FilteredElementCollector(doc)
.OfClass(typeof(DataStorage)).WherePasses(new ExtensibleStorageFilter(new Guid(MLNEWOPTIONBARSTORAGEGUID)))
.Cast<DataStorage>()
.FirstOrDefault();

                if (myDataStorage != null)
                {
                    var elevationField = schemaInDatabase.GetField("ElevationIn");
                    var incrementField = schemaInDatabase.GetField("IncrementIn");
                    var baseLevelIdField = schemaInDatabase.GetField("BaseLevelId");
                    // GetEntity returns an entity with a null Schema when the element holds no
                    // data for this schema; checking that first keeps Get from running on such an
                    // empty entity.
                    if (myDataStorage.GetEntity(schemaInDatabase).Schema != null)
                    {
                        Entity entity = myDataStorage.GetEntity(schemaInDatabase);
                        var elevationValue = entity.Get<Double>(elevationField, DisplayUnitType.DUT_DECIMAL_FEET);
                        var incrementValue = entity.Get<Double>(incrementField, DisplayUnitType.DUT_DECIMAL_FEET);
                        var baseLevelId = entity.Get<string>(baseLevelIdField);
                        barData = (elevationValue, incrementValue, baseLevelId);
                    }
                }
            }
            return barData;
        }
        /// <summary>
        /// Returns the flag stored in KepeEditableValue, or false when the schema, the DataStorage
        /// element or its entity is absent.
        /// </summary>
        public static bool GetMLOptionsBarKeepReadable(Document doc)
        {
            bool barData = false;
            Schema schemaInDatabase = GetStorageIfExist(doc, false);
            if (schemaInDatabase != null)
            {
                DataStorage myDataStorage = new FilteredElementCollector(doc)
.OfClass(typeof(DataStorage)).WherePasses(new ExtensibleStorageFilter(new Guid(MLNEWOPTIONBARSTORAGEGUID)))
.Cast<DataStorage>()
.FirstOrDefault();
                if (myDataStorage != null)
                {
                    var keepField = schemaInDatabase.GetField("KepeEditableValue");
                    if (myDataStorage.GetEntity(schemaInDatabase).Schema != null)
                    {
                        Entity entity = myDataStorage.GetEntity(schemaInDatabase);
                        barData = entity.Get<bool>(keepField);
                    }
                }
            }
            return barData;
        }
        /// <summary>
        /// Saves one elevation in decimal feet inside its own transaction, whose name appears in
        /// the undo list; with isCreate false and no schema yet, the transaction commits without
        /// changes. A 1000 mm elevation must be passed as about 3.2808.
        /// </summary>
        public static void StorageMLOptionsElevation(Document doc, double elevation, bool isCreate)
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("ValreZa-MLOptionsElevation");
                Schema schemaInDatabase;
                schemaInDatabase = GetStorageIfExist(doc, isCreate);
                if (schemaInDatabase != null)
                {
                    DataStorage myDataStorage;
                    //如果找不到存储，就创建一个新的。
                    myDataStorage = new FilteredElementCollector(doc)
    .OfClass(typeof(DataStorage)).WherePasses(new ExtensibleStorageFilter(new Guid(MLNEWOPTIONBARSTORAGEGUID)))
    .Cast<DataStorage>()
    .FirstOrDefault();
                    // The element is created here even when isCreate is false, as long as the
                    // schema already exists; Regenerate runs before the entity is attached.
                    if (myDataStorage is null)
                    {
                        myDataStorage = DataStorage.Create(doc);
                        doc.Regenerate();
                    }
                    if (myDataStorage is not null)
                    {
                        Field elevationField = schemaInDatabase.GetField("ElevationIn");
                        Entity entity;
                        // Reusing the existing entity matters: SetEntity replaces the whole entity
                        // for this schema, so writing a fresh one would reset increment, base
                        // level id and the flag to their defaults.
                        if (myDataStorage.GetEntity(schemaInDatabase).Schema is null)
                        {
                            entity = new Entity(schemaInDatabase);
                        }
                        else
                        {
                            entity = myDataStorage.GetEntity(schemaInDatabase);
                        }
                        // The value is taken as decimal feet, so 3.0 is stored as 3 feet.
                        entity.Set<Double>(elevationField, elevation, DisplayUnitType.DUT_DECIMAL_FEET);
                        myDataStorage.SetEntity(entity);
                    }
                }
                transaction.Commit();
            }
        }
        /// <summary>
        /// Follows the same steps as the elevation writer but sets only IncrementIn, in feet,
        /// leaving the other stored fields as they were.
        /// </summary>
        public static void StorageMLOptionsIncrement(Document doc,double increment, bool isCreate)
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("ValreZa-MLOptionsIncrement");
                Schema schemaInDatabase;
                schemaInDatabase = GetStorageIfExist(doc, isCreate);
                if (schemaInDatabase != null)
                {
                    DataStorage myDataStorage;
                    //如果找不到存储，就创建一个新的。
                    myDataStorage = new FilteredElementCollector(doc)
    .OfClass(typeof(DataStorage)).WherePasses(new ExtensibleStorageFilter(new Guid(MLNEWOPTIONBARSTORAGEGUID)))
    .Cast<DataStorage>()
    .FirstOrDefault();
                    if (myDataStorage is null)
                    {
                        myDataStorage = DataStorage.Create(doc);
                        doc.Regenerate();
                    }
                    if (myDataStorage is not null)
                    {
                        Field incrementField = schemaInDatabase.GetField("IncrementIn");
                        Entity entity;
                        // The existing entity is reused so that elevation, base level id and flag
                        // survive this write.
                        if (myDataStorage.GetEntity(schemaInDatabase).Schema is null)
                        {
                            entity = new Entity(schemaInDatabase);
                        }
                        else
                        {
                            entity = myDataStorage.GetEntity(schemaInDatabase);
                        }
                        entity.Set<Double>(incrementField, increment, DisplayUnitType.DUT_DECIMAL_FEET);
                        myDataStorage.SetEntity(entity);
                    }
                }
                transaction.Commit();
            }
        }
        /// <summary>
        /// Stores the base level id exactly as passed; reading it back through
        /// GetMLOptionsBaseLevelId or the tuple getter returns the same text.
        /// </summary>
        public static void StorageMLOptionsElevationBase(Document doc,  string elevationBaseId, bool isCreate)
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("ValreZa-MLOptionsElevationBase");
                Schema schemaInDatabase;
                schemaInDatabase = GetStorageIfExist(doc, isCreate);
                if (schemaInDatabase != null)
                {
                    DataStorage myDataStorage;
                    //如果找不到存储，就创建一个新的。
                    myDataStorage = new FilteredElementCollector(doc)
    .OfClass(typeof(DataStorage)).WherePasses(new ExtensibleStorageFilter(new Guid(MLNEWOPTIONBARSTORAGEGUID)))
    .Cast<DataStorage>()
    .FirstOrDefault();
                    if (myDataStorage is null)
                    {
                        myDataStorage = DataStorage.Create(doc);
                        doc.Regenerate();
                    }
                    if (myDataStorage is not null)
                    {
                        Field baseLevelIdField = schemaInDatabase.GetField("BaseLevelId");
                        Entity entity;
                        if (myDataStorage.GetEntity(schemaInDatabase).Schema is null)
                        {
                            entity = new Entity(schemaInDatabase);
                        }
                        else
                        {
                            entity = myDataStorage.GetEntity(schemaInDatabase);
                        }
                        entity.Set<string>(baseLevelIdField, elevationBaseId);
                        myDataStorage.SetEntity(entity);
                    }
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Writes the flag into KepeEditableValue under its own transaction; when no entity existed
        /// yet, the new one leaves the two doubles and the id field at their defaults until other
        /// writers fill them.
        /// </summary>
        public static void StorageMLOptionsKeepReadable(Document doc, bool keepReadableValue, bool isCreate)
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("ValreZa-keepReadableValue");
                Schema schemaInDatabase;
                schemaInDatabase = GetStorageIfExist(doc, isCreate);
                if (schemaInDatabase != null)
                {
                    DataStorage myDataStorage;
                    //如果找不到存储，就创建一个新的。
                    myDataStorage = new FilteredElementCollector(doc)
    .OfClass(typeof(DataStorage)).WherePasses(new ExtensibleStorageFilter(new Guid(MLNEWOPTIONBARSTORAGEGUID)))
    .Cast<DataStorage>()
    .FirstOrDefault();
                    if (myDataStorage is null)
                    {
                        myDataStorage = DataStorage.Create(doc);
                        doc.Regenerate();
                    }
                    if (myDataStorage is not null)
                    {
                        Field keepField = schemaInDatabase.GetField("KepeEditableValue");
                        Entity entity;
                        if (myDataStorage.GetEntity(schemaInDatabase).Schema is null)
                        {
                            entity = new Entity(schemaInDatabase);
                        }
                        else
                        {
                            entity = myDataStorage.GetEntity(schemaInDatabase);
                        }
                        entity.Set<bool>(keepField, keepReadableValue);
                        myDataStorage.SetEntity(entity);
                    }
                }
                transaction.Commit();
            }
        }
        /// <summary>
        /// Returns only the stored elevation in feet, or 0 when nothing is stored.
        /// </summary>
        public static double GetMLOptionsElevation(Document doc)
        {
            double barData = 0;
            Schema schemaInDatabase = GetStorageIfExist(doc, false);
            if (schemaInDatabase != null)
            {
                DataStorage myDataStorage = new FilteredElementCollector(doc)
.OfClass(typeof(DataStorage)).WherePasses(new ExtensibleStorageFilter(new Guid(MLNEWOPTIONBARSTORAGEGUID)))
.Cast<DataStorage>()
.FirstOrDefault();

                if (myDataStorage != null)
                {
                    var elevationField = schemaInDatabase.GetField("ElevationIn");
                    if (myDataStorage.GetEntity(schemaInDatabase).Schema != null)
                    {
                        Entity entity = myDataStorage.GetEntity(schemaInDatabase);
                        var elevationValue = entity.Get<Double>(elevationField, DisplayUnitType.DUT_DECIMAL_FEET);
                        barData = elevationValue;
                    }
                }
            }
            return barData;
        }
        /// <summary>
        /// Returns only the stored increment in feet, or 0 when the schema, the element or the
        /// entity is missing.
        /// </summary>
        public static double GetMLOptionsIncrement(Document doc)
        {
            double barData = 0;
            Schema schemaInDatabase = GetStorageIfExist(doc, false);
            if (schemaInDatabase != null)
            {
                DataStorage myDataStorage = new FilteredElementCollector(doc)
.OfClass(typeof(DataStorage)).WherePasses(new ExtensibleStorageFilter(new Guid(MLNEWOPTIONBARSTORAGEGUID)))
.Cast<DataStorage>()
.FirstOrDefault();

                if (myDataStorage != null)
                {
                    var incrementField = schemaInDatabase.GetField("IncrementIn");
                    if (myDataStorage.GetEntity(schemaInDatabase).Schema != null)
                    {
                        Entity entity = myDataStorage.GetEntity(schemaInDatabase);
                        var incrementValue = entity.Get<Double>(incrementField, DisplayUnitType.DUT_DECIMAL_FEET);
                        barData = incrementValue;
                    }
                }
            }
            return barData;
        }
        /// <summary>
        /// Returns the stored base level id text, or an empty string when the schema, the element
        /// or the entity is missing.
        /// </summary>
        public static string GetMLOptionsBaseLevelId(Document doc)
        {
            string barData = string.Empty;
            Schema schemaInDatabase = GetStorageIfExist(doc, false);
            if (schemaInDatabase != null)
            {
                DataStorage myDataStorage = new FilteredElementCollector(doc)
.OfClass(typeof(DataStorage)).WherePasses(new ExtensibleStorageFilter(new Guid(MLNEWOPTIONBARSTORAGEGUID)))
.Cast<DataStorage>()
.FirstOrDefault();

                if (myDataStorage != null)
                {
                    var baseLevelIdField = schemaInDatabase.GetField("BaseLevelId");
                    if (myDataStorage.GetEntity(schemaInDatabase).Schema != null)
                    {
                        Entity entity = myDataStorage.GetEntity(schemaInDatabase);
                        var baseLevelId = entity.Get<string>(baseLevelIdField);
                        barData = baseLevelId;
                    }
                }
            }
            return barData;
        }
    }
}
