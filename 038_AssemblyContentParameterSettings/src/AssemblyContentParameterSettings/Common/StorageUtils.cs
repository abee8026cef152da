namespace AssemblyContentParameterSettings.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.ExtensibleStorage;

    /// <summary>
    /// Сontains providing methods for working with the storage.
    /// </summary>
    public class StorageUtils
    {
        /// <summary>
        /// Contains universal project GUID value to store all plugin parameters.
        /// </summary>
        public const string ASMBLPARAMETERSTORAGEGUID_2024 = "4a1a22bf-2f33-4b74-84e2-6d7feebdcd64";

        /// <summary>
        /// Contains universal project GUID value to store all plugin parameters.
        /// </summary>
        public const string ASMBLPARAMETERSTORAGEGUID = "64704da4-5f8f-4ae9-a623-91fa9569d0fe";

        /// <summary>
        /// Gets <see cref="Schema"/> by <see cref="GUID"/> from document information by mode.
        /// </summary>
        /// <param name="doc">Type parameter. Current document.</param>
        /// <param name="toCreate">Type parameter. A flag that responses for creation schema if <see cref="Schema"/> is null.</param>
        /// <param name="modeStorage">Type parameter. Indicator to guid.</param>
        /// <returns>Type return parameter. Return the storage <see cref="Schema"/> for the current document.</returns>
        public static Schema GetStorageIfExist(Document doc, bool toCreate, AppEnums.StorageMode modeStorage)
        {
            // The GUID stays empty if the mode matches no case, and new Guid then throws a
            // FormatException at the lookup below, so each new StorageMode needs its own case
            // here.
            var guid = string.Empty;
            Schema schema;
            switch (modeStorage)
            {
                case AppEnums.StorageMode.AsmblContParameter:
                    guid = ASMBLPARAMETERSTORAGEGUID_2024;
                    break;
                case AppEnums.StorageMode.Assembly:
                    guid = ASMBLPARAMETERSTORAGEGUID;
                    break;
                case AppEnums.StorageMode.LineScatterAsmbl:
                    guid = LineScatterAsmblStorage.ASMBLPARAMETERSTORAGEGUID_2020;
                    break;
                case AppEnums.StorageMode.AreaScatterAsmbl:
                    guid = AreaScatterAsmblStorage.ASMBLPARAMETERSTORAGEGUID_2020;
                    break;
                case AppEnums.StorageMode.PlantingRegionAssemblyRead:
                    guid = PlantingRegionAssemblyStorage.ASMBLPARAMETERSTORAGEGUID_2020;
                    break;
                case AppEnums.StorageMode.PlantingRegionRead:
                    guid = PlantingRegionStorage.ASMBLPARAMETERSTORAGEGUID_2020;
                    break;
            }

            // Schema.Lookup searches the schemas loaded in the running session, not this document
            // alone, so the doc parameter does not take part in finding or building the schema.
            schema = Schema.Lookup(new Guid(guid));
            // Read paths pass toCreate as false, so a project that never saved settings gets a
            // null schema back, and no new schema is registered just by reading.
            if (schema == null && toCreate == true)
            {
                // Only AsmblContParameter adds fields below. Building with toCreate for any other
                // mode would register a schema with no fields under that mode's GUID.
                var schemaBuilder = new SchemaBuilder(new Guid(guid));
                // Write access is left at its default, and read access is opened so that other
                // add-ins can read the stored settings.
                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                switch (modeStorage)
                {
                    case AppEnums.StorageMode.AsmblContParameter:
                        schemaBuilder.AddSimpleField("asmblFamilyName", typeof(string));
                        schemaBuilder.AddSimpleField("asmblSymbolName", typeof(string));
                        schemaBuilder.AddSimpleField("asmblSeparator", typeof(string));
                        // This is the only array field. It is read back as IList<string>, while
                        // every other field is one string, often joined with "||".
                        schemaBuilder.AddArrayField("asmblParameters", typeof(string));
                        schemaBuilder.AddSimpleField("inputParameters", typeof(string));
                        schemaBuilder.AddSimpleField("asmblTypes", typeof(string));
                        schemaBuilder.AddSimpleField("applyToAllParams", typeof(string));
                        schemaBuilder.AddSimpleField("inputTypes", typeof(string));

                        // These fields hold the saved form state, apart from the settings fields
                        // above. SaveCurrentAsmblContSettingsState and
                        // GetCurrentAsmblContSettingsState must use the same names.
                        schemaBuilder.AddSimpleField("selectedAsmblParamsJSON", typeof(string));
                        schemaBuilder.AddSimpleField("asmblParamsJSON", typeof(string));
                        schemaBuilder.AddSimpleField("inputSeparator", typeof(string));
                        schemaBuilder.AddSimpleField("inputFamilyName", typeof(string));
                        schemaBuilder.AddSimpleField("inputFamilySymbol", typeof(string));
                        schemaBuilder.AddSimpleField("applyToAllJSON", typeof(string));
                        schemaBuilder.AddSimpleField("jsonFamilyParameters", typeof(string));

                        schemaBuilder.SetSchemaName("AssemblyContentParameter");
                        break;
                }

                // Finish registers the schema for the session. A field layout that is already
                // stored under a GUID cannot change, so a new field layout needs a new GUID.
                schema = schemaBuilder.Finish();
            }

            return schema;
        }

        /// <summary>
        /// Gets <see cref="string"/> by <see cref="GUID"/> from document information.
        /// </summary>
        /// <param name="doc">Type parameter. Current document.</param>
        /// <returns>Type return parameter. Return the current json string.</returns>
        public static string GetCurrentJSONstringForFamilyParameters(Document doc)
        {
            var schema = GetStorageIfExist(doc, false, AppEnums.StorageMode.AsmblContParameter);
            string result = null;

            if (schema != null)
            {
                var jsonFamilyParameters = schema.GetField("jsonFamilyParameters");
                // GetEntity returns an entity that is not valid when nothing is stored, and the
                // null Schema check is how every method here finds out that nothing is stored.
                if (doc.ProjectInformation.GetEntity(schema).Schema != null)
                {
                    var storageDoc = doc.ProjectInformation.GetEntity(schema);

                    var json = storageDoc.Get<string>(jsonFamilyParameters);
                    // An empty stored string is read back as null, so callers see "never saved"
                    // and "saved empty" the same way.
                    if (json != string.Empty)
                    {
                        result = json;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sets <see cref="string"/> by <see cref="GUID"/> in document information.
        /// </summary>
        /// <param name="doc">Type parameter. Current document.</param>
        /// <param name="jsonFamilyParameters">Type parameter. Taken value.</param>
        public static void SetCurrentJSONstringForFamilyParameters(Document doc, string jsonFamilyParameters)
        {
            var schema = GetStorageIfExist(doc, true, AppEnums.StorageMode.AsmblContParameter);
            if (schema != null)
            {
                // This is the only writer that opens its own transaction. The other Set and Save
                // methods must be called while a transaction is already open on doc.
                using (var t = new Transaction(doc))
                {
                    t.Start(Localizer.Translate(AppMessages.TransactionNameExtensibleStorageCreation));

                    var jsonField = schema.GetField("jsonFamilyParameters");

                    Entity storedDataEntityElement;
                    if (doc.ProjectInformation.GetEntity(schema).Schema == null)
                    {
                        // A fresh entity replaces the whole stored entity on SetEntity, so fields
                        // not set here are written as their defaults.
                        storedDataEntityElement = new Entity(schema);
                    }
                    else
                    {
                        // Reusing the stored entity keeps every field this method does not touch,
                        // for example the family tag and the form state.
                        storedDataEntityElement = doc.ProjectInformation.GetEntity(schema);
                    }

                    storedDataEntityElement.Set(jsonField, jsonFamilyParameters);
                    doc.ProjectInformation.SetEntity(storedDataEntityElement);

                    t.Commit();
                }
            }
        }

        /// <summary>
        /// Sets assembly content settings in document information.
        /// </summary>
        /// <param name="doc">Type parameter. Current document.</param>
        /// <param name="attributes">Type parameter. List of attributes.</param>
        /// <param name="types">Type parameter. List of types.</param>
        /// <param name="sepr">Type parameter. separator.</param>
        /// <param name="applyToAllValue">Type parameter. applyToAllValue.</param>
        public static void SetCurrentAsmblContSettings(Document doc, List<string> attributes, List<string> types, string sepr, string applyToAllValue)
        {
            var schema = GetStorageIfExist(doc, true, AppEnums.StorageMode.AsmblContParameter);

            IList<string> paramList = attributes;
            // Types are joined with "||". Example: ["A","B"] is stored as "A||B", and readers must
            // split on the same token. A type that itself contains "||" will not round-trip.
            var typesList = string.Join("||", types);
            if (schema != null)
            {
                var attributesField = schema.GetField("asmblParameters");
                var typesField = schema.GetField("asmblTypes");
                var sepField = schema.GetField("asmblSeparator");
                var applyToAllField = schema.GetField("applyToAllParams");

                Entity storedDataEntityElement;

                if (doc.ProjectInformation.GetEntity(schema).Schema == null)
                {
                    storedDataEntityElement = new Entity(schema);
                }
                else
                {
                    storedDataEntityElement = doc.ProjectInformation.GetEntity(schema);
                }

                storedDataEntityElement.Set(attributesField, paramList);
                storedDataEntityElement.Set(sepField, sepr);
                storedDataEntityElement.Set(typesField, typesList);
                storedDataEntityElement.Set(applyToAllField, applyToAllValue);
                doc.ProjectInformation.SetEntity(storedDataEntityElement);
            }
        }

        /// <summary>
        /// Sets picked family and type in document information.
        /// </summary>
        /// <param name="doc">Type parameter. Current document.</param>
        /// <param name="fam">Type parameter. Picked family name.</param>
        /// <param name="symb">Type parameter. Picked family type.</param>
        public static void SetCurrentAsmblTag(Document doc, string fam, string symb)
        {
            var schema = GetStorageIfExist(doc, true, AppEnums.StorageMode.AsmblContParameter);
            if (schema != null)
            {
                var familyName = schema.GetField("asmblFamilyName");
                var symbolName = schema.GetField("asmblSymbolName");

                Entity storedDataEntityElement;
                if (doc.ProjectInformation.GetEntity(schema).Schema == null)
                {
                    storedDataEntityElement = new Entity(schema);
                }
                else
                {
                    storedDataEntityElement = doc.ProjectInformation.GetEntity(schema);
                }

                storedDataEntityElement.Set(familyName, fam);
                storedDataEntityElement.Set(symbolName, symb);
                doc.ProjectInformation.SetEntity(storedDataEntityElement);
            }
        }

        /// <summary>
        /// Gets picked family and type from document information.
        /// </summary>
        /// <param name="doc">Type parameter. Current document.</param>
        /// <param name="fam">Type parameter. Picked family name.</param>
        /// <param name="symb">Type parameter. Picked family type.</param>
        /// <returns>Type return parameter. Return a result of storage reading.></returns>
        public static bool GetCurrentAsmblTag(Document doc, out string fam, out string symb)
        {
            var schema = GetStorageIfExist(doc, false, AppEnums.StorageMode.AsmblContParameter);
            var result = false;
            fam = null; symb = null;

            if (schema != null)
            {
                var familyName = schema.GetField("asmblFamilyName");
                var symbolName = schema.GetField("asmblSymbolName");

                if (doc.ProjectInformation.GetEntity(schema).Schema != null)
                {
                    var e = doc.ProjectInformation.GetEntity(schema);
                    fam = e.Get<string>(familyName);
                    symb = e.Get<string>(symbolName);
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets list of parameters, types,  separator from document information used stored GUID.
        /// </summary>
        /// <param name="doc">Type parameter. Current document.</param>
        /// <param name="sepr">Type parameter. Picked separator.</param>
        /// <param name="types">Type parameter. Picked types separated ||.</param>
        /// <param name="applyToAllValue">Type parameter. applyToAllValue.</param>
        /// <returns>Type return parameter. Return a list of settings read from storage>.</returns>
        public static List<string> GetCurrentAsmblContSettings(Document doc, out string sepr, out string types, out string applyToAllValue)
        {
            var schema = GetStorageIfExist(doc, false, AppEnums.StorageMode.AsmblContParameter);
            List<string> result = null;
            sepr = null;
            types = null;
            // The default stays FALSESTRING when no entity is stored or the stored flag is empty.
            applyToAllValue = ApplicationConstants.FALSESTRING;

            if (schema != null)
            {
                var attributesField = schema.GetField("asmblParameters");
                var sepField = schema.GetField("asmblSeparator");
                var typesField = schema.GetField("asmblTypes");
                var applyToAllField = schema.GetField("applyToAllParams");
                if (doc.ProjectInformation.GetEntity(schema).Schema != null)
                {
                    var e = doc.ProjectInformation.GetEntity(schema);
                    sepr = e.Get<string>(sepField);
                    // When the array field was never set, this gives an empty list rather than
                    // null. A null result means only that no schema or entity exists.
                    result = e.Get<IList<string>>(attributesField).ToList();
                    types = e.Get<string>(typesField);
                    var applyToAll = e.Get<string>(applyToAllField);
                    if (applyToAll != string.Empty)
                    {
                        applyToAllValue = applyToAll;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Save current state of controls on <see cref="AsmblMainForm"/>.
        /// </summary>
        /// <param name="doc">Type parameter. Current document.</param>
        /// <param name="attributes">Type parameter. List of attributes.</param>
        /// <param name="types">Type parameter. List of types.</param>
        /// <param name="sepr">Type parameter. separator.</param>
        /// <param name="familyName">Type parameter. Picked family name.</param>
        /// <param name="familySymbol">Type parameter. Picked family type.</param>
        /// <param name="applyToAllCheckBoxValue">Type parameter. applyToAllParams.</param>
        public static void SaveCurrentAsmblContSettingsState(Document doc, List<string> attributes, List<string> types, string sepr, string familyName, string familySymbol, string applyToAllCheckBoxValue)
        {
            var schema = GetStorageIfExist(doc, true, AppEnums.StorageMode.AsmblContParameter);

            // Despite the JSON field names, these values are plain "||"-joined strings. Example:
            // ["P1","P2"] gives "P1||P2".
            string parametersJSON = string.Join("||", attributes);
            string typesJSON = string.Join("||", types);

            if (schema != null)
            {
                var attributesField = schema.GetField("selectedAsmblParamsJSON");
                var typesField = schema.GetField("asmblParamsJSON");
                var sepField = schema.GetField("inputSeparator");
                var familyField = schema.GetField("inputFamilyName");
                var symbolField = schema.GetField("inputFamilySymbol");
                var applyToAllField = schema.GetField("applyToAllJSON");

                Entity storedDataEntityElement;
                if (doc.ProjectInformation.GetEntity(schema).Schema == null)
                {
                    storedDataEntityElement = new Entity(schema);
                }
                else
                {
                    storedDataEntityElement = doc.ProjectInformation.GetEntity(schema);
                }

                storedDataEntityElement.Set(attributesField, parametersJSON);
                storedDataEntityElement.Set(sepField, sepr);
                storedDataEntityElement.Set(typesField, typesJSON);
                storedDataEntityElement.Set(familyField, familyName);
                storedDataEntityElement.Set(symbolField, familySymbol);
                storedDataEntityElement.Set(applyToAllField, applyToAllCheckBoxValue);
                doc.ProjectInformation.SetEntity(storedDataEntityElement);
            }
        }

        /// <summary>
        /// Get current state of controls on <see cref="AsmblMainForm"/>.
        /// </summary>
        /// <param name="doc">Type parameter. Current document.</param>
        /// <param name="types">Type parameter. List of types.</param>
        /// <param name="sepr">Type parameter. separator.</param>
        /// <param name="familyName">Type parameter. Picked family name.</param>
        /// <param name="familySymbol">Type parameter. Picked family type.</param>
        /// <param name="applyToAllValue">Type parameter. applyToAllParams.</param>
        /// <returns>Type return parameter. Read list of parameters from the storage.</returns>
        public static string GetCurrentAsmblContSettingsState(Document doc, out string types, out string sepr, out string familyName, out string familySymbol, out string applyToAllValue)
        {
            var schema = GetStorageIfExist(doc, false, AppEnums.StorageMode.AsmblContParameter);
            string result = null;
            sepr = null;
            types = null;
            familyName = null;
            familySymbol = null;
            applyToAllValue = ApplicationConstants.FALSESTRING;

            if (schema != null)
            {
                var attributesField = schema.GetField("selectedAsmblParamsJSON");
                var sepField = schema.GetField("inputSeparator");
                var typesField = schema.GetField("asmblParamsJSON");
                var familyField = schema.GetField("inputFamilyName");
                var symbolField = schema.GetField("inputFamilySymbol");
                var applyToAllField = schema.GetField("applyToAllJSON");
                if (doc.ProjectInformation.GetEntity(schema).Schema != null)
                {
                    var e = doc.ProjectInformation.GetEntity(schema);
                    sepr = e.Get<string>(sepField);
                    result = e.Get<string>(attributesField);
                    types = e.Get<string>(typesField);
                    familyName = e.Get<string>(familyField);
                    familySymbol = e.Get<string>(symbolField);
                    var applyToAll = e.Get<string>(applyToAllField);
                    if (applyToAll != string.Empty)
                    {
                        applyToAllValue = applyToAll;
                    }
                }
            }

            return result;
        }
    }
}
