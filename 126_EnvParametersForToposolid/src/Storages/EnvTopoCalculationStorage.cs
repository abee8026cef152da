/*
 * Keeps a link from a Toposolid to another element's id string in a Revit extensible-storage
 * schema, and writes, reads, clears and audits that link. GetStorageIfExist looks the schema up by
 * a fixed GUID and can register it with eleven string fields. The other methods call it first and
 * return without change, or with an empty result, when it is absent. Only the ExistingTopoId field
 * is used here.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using EnvParametersForToposolid.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace EnvParametersForToposolid.Storages
{
    public static class EnvTopoCalculationStorage
    {
        /// <summary>
        /// This is a GUID for Revit 2024
        /// </summary>
        private const string TOPOSOLIDCALCULATIONSTORAGEGUID_2024 = "b611aba0-49ea-43e0-93cc-3f17fcca04d4";

        /// <summary>
        /// Returns null when the schema is not registered and toCreate is false. The reading
        /// methods pass false, so reading never registers the schema.
        /// </summary>
        public static Autodesk.Revit.DB.ExtensibleStorage.Schema GetStorageIfExist(Document doc, bool toCreate)
        {
            string schemaGuid = TOPOSOLIDCALCULATIONSTORAGEGUID_2024;

            //get data storages
            Schema storage = Schema.Lookup(new Guid(schemaGuid));

            if (storage == null && toCreate)
            {
                SchemaBuilder builder = new SchemaBuilder(new Guid(schemaGuid));

                // allow anyone to read the object               
                builder.SetReadAccessLevel(AccessLevel.Public);

                // set a name for the schema builder                
                builder.SetSchemaName("TopoCalculationStorage");

                ////add a new field
                builder.AddSimpleField("Tol_Grading_Code", typeof(string));

                builder.AddSimpleField("Tol_Grade_To_Finish_Ground_Index", typeof(string));
                builder.AddSimpleField("Tol_Grade_To_Finish_Ground_Offset", typeof(string));

                builder.AddSimpleField("Max_Slope", typeof(string));

                builder.AddSimpleField("Tol_Slope_Degrade", typeof(string));

                builder.AddSimpleField("Tol_Max_Grade_To_Finish_Ground_Offset", typeof(string));

                builder.AddSimpleField("Tol_Forbidden_Zone_Length", typeof(string));
                builder.AddSimpleField("Tol_Forbidden_Zone_Width", typeof(string));
                builder.AddSimpleField("Tol_Perimeter_Extension_Offset", typeof(string));

                builder.AddSimpleField("Tol_Attempts_To_Create", typeof(string));
                builder.AddSimpleField("ExistingTopoId", typeof(string));

                // Finish registers the schema. Every field is typed string, which the Get<string>
                // calls below depend on.
                storage = builder.Finish();
            }

            return storage;

        }


        /// <summary>
        /// Writes existingTopoId into the element's ExistingTopoId field. isCreate decides whether
        /// a missing schema may be registered first.
        /// </summary>
        public static void StorageLinkedExistingTopoId(Document doc, ElementId sourceTopoId,
            string existingTopoId, bool isCreate)
        {
            if (sourceTopoId.Value == ElementId.InvalidElementId.Value)
                return;

            Element element = doc.GetElement(sourceTopoId);

            if (element == null)
                return;

            Schema schema = GetStorageIfExist(doc, isCreate);
            if (schema == null)
                return;

            Field field = schema.GetField("ExistingTopoId");
            // Stops if the schema under this GUID holds a non-string field, since a string value
            // would not match it.
            if (!field.ValueType.Name.Equals("String"))
                return;

            // GetEntity gives an entity with a null Schema when the element holds no data for this
            // schema. In that case a new entity is built; otherwise the existing one is updated,
            // so its other fields are kept.
            Entity ent = element.GetEntity(schema)
                .Schema != null ? element.GetEntity(schema) : new Entity(schema);
            // SetEntity changes the element, so callers need an open transaction.
            try
            {
                ent.Set(field, existingTopoId);
                element.SetEntity(ent);
            }
            catch  { }
        }


        /// <summary>
        /// Returns an empty string for an invalid id, a missing element or schema, or an element
        /// without an entity.
        /// </summary>
        public static string GetLinkedExistingTopoId(Document doc,
            ElementId sourceTopoId)
        {
            string existingTopoId = string.Empty;

            if (sourceTopoId.Value == ElementId.InvalidElementId.Value)
                return existingTopoId;

            Element element = doc.GetElement(sourceTopoId);

            if (element == null)
                return existingTopoId;

            Schema schema = GetStorageIfExist(doc, false);
            if (schema == null)
                return existingTopoId;

            if (element.GetEntity(schema).Schema == null)
                return existingTopoId;

            Field field = schema.GetField("ExistingTopoId");

            Entity entity = element.GetEntity(schema);
            try
            {
                existingTopoId = entity.Get<string>(field);
            }
            catch (Exception) { }

            return existingTopoId;
        }


        public static void DeleteLinkedExistingTopoId(Document doc, ElementId sourceTopoId)
        {
            if (sourceTopoId.Value == ElementId.InvalidElementId.Value)
                return;

            Element element = doc.GetElement(sourceTopoId);

            if (element == null)
                return;

            Schema schema = GetStorageIfExist(doc, false);
            if (schema == null)
                return;

            Field field = schema.GetField("ExistingTopoId");
            // Clears only the link field on the stored entity, so the other settings on the
            // element are kept.
            Entity entity = element.GetEntity(schema);
            if (entity.Schema == null)
                return;
            entity.Set(field, string.Empty);
            element.SetEntity(entity);
        }


        /// <summary>
        /// Returns the stored ExistingTopoId strings of Toposolids whose linked element no longer
        /// exists. GetElement with a string looks the value up as a unique id.
        /// </summary>
        public static List<string> GetUniqueIdsOfDeletedElements(Document doc)
        {
            List<string> ids = new List<string>() ;

            Schema topoCalculationStorage = GetStorageIfExist(doc, false);
            if (topoCalculationStorage == null)
                return ids;

            Field fbExistingTopoId = topoCalculationStorage.GetField("ExistingTopoId");

            FilteredElementCollector fecToposolids = new FilteredElementCollector(doc)
                .OfClass(typeof(Toposolid));

            try
            {
                // Example: a Toposolid storing "abc", where GetElement("abc") returns null, adds
                // "abc". Empty values are skipped, and duplicates are kept.
                ids = fecToposolids
                    .Where(el => el.GetEntity(topoCalculationStorage).Schema != null) //No Schema - no data
                    .Where(el => el.GetEntity(topoCalculationStorage).Get<string>(fbExistingTopoId) != string.Empty)
                    .Where(el => el.GetEntity(topoCalculationStorage).Get<string>(fbExistingTopoId) != null)
                    .Select(el => el.GetEntity(topoCalculationStorage).Get<string>(fbExistingTopoId))
                    .Where(x => doc.GetElement(x) == null)
                    .ToList();
            }
            catch (Exception) { }

            return ids;
        }

        /// <summary>
        /// Returns the same fixed GUID that the schema is looked up and built with.
        /// </summary>
        public static Guid GetStorageGuid()
        {
            Guid guid = new Guid(TOPOSOLIDCALCULATIONSTORAGEGUID_2024);
            return guid;
        }

    }
}
