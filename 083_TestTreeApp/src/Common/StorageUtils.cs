/*
 * Reads, creates and migrates Revit extensible-storage data that links spline curve elements,
 * plant elements and assembly instances. GetStorageIfExist maps a StorageMode to a schema GUID
 * and, when asked, builds that schema's field layout; the other methods call it to get a Schema
 * before they read or write entities. A spline keeps a map from plant UniqueId to that plant's
 * position on it, and each plant keeps the reverse map from spline UniqueId to its position, so
 * writers such as SetStorage and CreateSplinesForThisView update both sides. The UpdateSchemasOf
 * methods copy older entities, whose maps are keyed by integer element ids, into the newer
 * string-keyed schemas. Methods that call SetEntity without opening a Transaction themselves
 * expect the caller to have one open.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using TestTreeApp.Handlers;
using TestTreeApp.TreeBL;
using TestTreeApp.TreeConnection;

namespace TestTreeApp.Common;
/// <summary>
/// All members are static and the class holds no state, so each call resolves its schemas again
/// through GetStorageIfExist.
/// </summary>
public static class StorageUtils
{
    /// <summary>
    /// Public GUID strings for plant and spline storage, in pairs with and without the _2024
    /// suffix. GetStorageIfExist and GetStorageGuid take their GUIDs from Names, not from these
    /// constants.
    /// </summary>
    public const string NEWPLANTSTORAGEGUID_2024 = "1268ef7d-3298-49b7-b0eb-3f9af186bb38";
    public const string NEWSPLSTORAGEGUID_2024 = "083597d8-d4b3-4490-b106-cdcd3879652d";

    public const string NEWPLANTSTORAGEGUID = "95325abe-912e-4399-b9e3-85f0a53a52e5";
    public const string NEWSPLSTORAGEGUID = "41cb3ffe-3cd3-4d57-8bbc-bf9f72f8f828";

    /// <summary>
    /// Returns the registered schema for modeStorage, or null when none is registered and toCreate
    /// is false. When toCreate is true and no schema exists, a SchemaBuilder is filled with that
    /// mode's field set and finished, which registers it under the GUID. The lookup runs first so
    /// that a schema already registered is reused.
    /// </summary>
    public static Schema GetStorageIfExist(Document doc, bool toCreate, StorageMode modeStorage)
    {
        SchemaBuilder schemaBuilder;
        var strStorageGuid = string.Empty;
        Schema curSch;

        // Each mode resolves to a GUID string held in Names. GetStorageGuid repeats the same
        // mode-to-GUID pairs but has no case for the three Read modes.
        switch (modeStorage)
        {
            case StorageMode.Spline:
                strStorageGuid = Names.SPLINE_STORAGE_0;
                break;
            case StorageMode.Plant:
                strStorageGuid = Names.PLANT_INSTANCE_STORAGE_0;
                break;
            case StorageMode.Assembly:
                strStorageGuid = Names.CONNECTION_TYPE_STORAGE_AS_0;
                break;
            case StorageMode.LineScatterAsmbl:
                strStorageGuid = Names.ASSEMBLY_CONTENT_STORAGE_0;
                break;
            case StorageMode.AreaScatterAsmbl:
                strStorageGuid = Names.AREA_SCATTER_ASMBL_STORAGE_0;
                break;
            case StorageMode.NewPlant:
                strStorageGuid = Names.NEW_PLANT_INSTANCE_STORAGE_0;
                break;
            case StorageMode.NewSpline:
                strStorageGuid = Names.NEW_SPLINE_STORAGE_0;
                break;
            case StorageMode.PlantingRegionAssemblyRead:
                strStorageGuid = Names.PLANTING_REGION_ASSEMBLY_READ_STORAGE_0;
                break;
            case StorageMode.PlantingRegionRead:
                strStorageGuid = Names.PLANTING_REGION_READ_STORAGE_0;
                break;
            case StorageMode.AssemblyContentSettingsRead:
                strStorageGuid = Names.ASSEMBLY_CONTENT_SETTINGS_READ_STORAGE_0;
                break;
        }

        // Lookup searches the schemas already registered in the session by GUID and creates
        // nothing.
        curSch = Schema.Lookup(new Guid(strStorageGuid));

        // A schema is built only when nothing is registered under the GUID. Public read access
        // lets any add-in read entities of this schema.
        if (curSch == null && toCreate == true)
        {
            schemaBuilder = new SchemaBuilder(new Guid(strStorageGuid));
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);

            // The field set depends on the mode. The Spline and Plant layouts key their maps by
            // int, while NewSpline and NewPlant key the same maps by string, and the rest of this
            // class fills those keys with element UniqueIds. Modes with no case here, such as
            // AreaScatterAsmbl and the Read modes, get no fields added.
            switch (modeStorage)
            {
                case StorageMode.Spline:
                    // XYZ fields need a spec. They use Custom, and every read and write of these
                    // fields in this class passes UnitTypeId.Custom to match it.
                    FieldBuilder fieldStart = schemaBuilder.AddSimpleField(Names.CENTER_POINT_1, typeof(XYZ));
                    fieldStart.SetSpec(SpecTypeId.Custom);
                    schemaBuilder.AddSimpleField(Names.PLANTS_COUNT_2, typeof(int));

                    // In this older layout the plant map is keyed by int, which
                    // UpdateSchemasOfSplines later reads as element ids.
                    schemaBuilder.AddMapField(Names.PLANTS_AND_ITS_INDEXES_3, typeof(int), typeof(int));
                    // The ten string settings from CONNECTION_TYPE_4 through
                    // CONNECTION_ADDITIONAL_VALUE_13 are shared by the Spline, Plant, Assembly,
                    // NewPlant and NewSpline layouts. This shared set is what lets the
                    // UpdateSchemasOf methods copy them field by field.
                    schemaBuilder.AddSimpleField(Names.CONNECTION_TYPE_4, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_CHOICE_5, typeof(string));
                    schemaBuilder.AddSimpleField(Names.PUNCTUATION_TYPE_6, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_DEGREE_TYPE_7, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_DEGREE_VALUE_8, typeof(string));
                    schemaBuilder.AddSimpleField(Names.MANUAL_CONNECTION_ANGLE_9, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_DEGREE_BETWEEN_TREES_10, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_RADIUS_11, typeof(string));
                    schemaBuilder.AddSimpleField(Names.ARC_DEGREE_STEP_12, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_ADDITIONAL_VALUE_13, typeof(string));

                    schemaBuilder.SetSchemaName(Names.SPLINE_INSTANCE_STORAGE_0);
                    break;

                case StorageMode.Plant:
                    // This is the reverse map for a plant: spline id to the plant's index on that
                    // spline, keyed by int in the older layout.
                    schemaBuilder.AddMapField(Names.SPLINES_AND_INDEX_CURRENT_31, typeof(int), typeof(int));
                    FieldBuilder indexFieldBuilder = schemaBuilder.AddSimpleField(Names.LOCATION_ELEMENT_32, typeof(XYZ));
                    indexFieldBuilder.SetSpec(SpecTypeId.Custom);

                    schemaBuilder.AddSimpleField(Names.CONNECTION_TYPE_4, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_CHOICE_5, typeof(string));
                    schemaBuilder.AddSimpleField(Names.PUNCTUATION_TYPE_6, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_DEGREE_TYPE_7, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_DEGREE_VALUE_8, typeof(string));
                    schemaBuilder.AddSimpleField(Names.MANUAL_CONNECTION_ANGLE_9, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_DEGREE_BETWEEN_TREES_10, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_RADIUS_11, typeof(string));
                    schemaBuilder.AddSimpleField(Names.ARC_DEGREE_STEP_12, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_ADDITIONAL_VALUE_13, typeof(string));

                    schemaBuilder.SetSchemaName(Names.PLANT_INSTANCE_STORAGE_SCHEMA_0);
                    break;

                case StorageMode.Assembly:
                    // The Assembly layout holds one top-left XYZ plus the shared string settings
                    // and has no plant or spline map.
                    FieldBuilder fieldAssembly = schemaBuilder.AddSimpleField(Names.ASSEMBLY_TOP_LEFT_COORDINATE_0, typeof(XYZ));
                    fieldAssembly.SetSpec(SpecTypeId.Custom);

                    schemaBuilder.AddSimpleField(Names.CONNECTION_TYPE_4, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_CHOICE_5, typeof(string));
                    schemaBuilder.AddSimpleField(Names.PUNCTUATION_TYPE_6, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_DEGREE_TYPE_7, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_DEGREE_VALUE_8, typeof(string));
                    schemaBuilder.AddSimpleField(Names.MANUAL_CONNECTION_ANGLE_9, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_DEGREE_BETWEEN_TREES_10, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_RADIUS_11, typeof(string));
                    schemaBuilder.AddSimpleField(Names.ARC_DEGREE_STEP_12, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_ADDITIONAL_VALUE_13, typeof(string));

                    schemaBuilder.SetSchemaName(Names.CONNECTION_TYPE_STORAGE_13_2);
                    break;

                case StorageMode.LineScatterAsmbl:
                    // The line-scatter assembly layout holds pick elements, view ids, flags,
                    // counts, and length and angle values. The ASSEMBLY_UNIQUE_ID_22 string below
                    // is the field that GetAssembly and StorageShapes use.
                    schemaBuilder.AddSimpleField(Names.START_PICK_POINT_0, typeof(ElementId));

                    schemaBuilder.AddArrayField(Names.VIEW_IDS_1, typeof(string));

                    schemaBuilder.AddSimpleField(Names.END_PICK_POINT_1, typeof(ElementId));

                    schemaBuilder.AddSimpleField(Names.DISTANCE_BETWEEN_PLANTS_2, typeof(bool));
                    schemaBuilder.AddSimpleField(Names.USE_FIXED_DIMENSION_3, typeof(bool));

                    schemaBuilder.AddSimpleField(Names.NUMBER_OF_PLANTS_4, typeof(int));
                    schemaBuilder.AddSimpleField(Names.SELECTED_SKETCH_INDEX_5, typeof(int));
                    schemaBuilder.AddSimpleField(Names.GROUND_ELEMENT_6, typeof(ElementId));

                    schemaBuilder.AddSimpleField(Names.USE_FIXED_Z_OFFSET_7, typeof(bool));
                    schemaBuilder.AddSimpleField(Names.USE_RANDOM_OFFSET_Z_8, typeof(bool));

                    // Double fields carry Length or Angle specs, so their values are stored in
                    // internal units and converted when a unit is passed on Get or Set.
                    schemaBuilder.AddSimpleField(Names.FIXED_Z_OFFSET_AMOUNT_9, typeof(double)).SetSpec(SpecTypeId.Length);
                    schemaBuilder.AddSimpleField(Names.RANDOM_OFFSET_Z_AMOUNT_10, typeof(double)).SetSpec(SpecTypeId.Length);
                    schemaBuilder.AddSimpleField(Names.RANGE_ANGLE_FOR_RANDOM_11, typeof(double)).SetSpec(SpecTypeId.Angle);
                    schemaBuilder.AddSimpleField(Names.FIXED_ANGLE_VALUE_12, typeof(double)).SetSpec(SpecTypeId.Angle);
                    schemaBuilder.AddSimpleField(Names.FIXED_DIMENSION_VALUE_13, typeof(double)).SetSpec(SpecTypeId.Length);
                    schemaBuilder.AddArrayField(Names.LINE_PICK_POINTS_15, typeof(XYZ)).SetSpec(SpecTypeId.Length);

                    schemaBuilder.AddSimpleField(Names.USE_FIXED_Y_OFFSET_16, typeof(bool));
                    schemaBuilder.AddSimpleField(Names.USE_RANDOM_OFFSET_Y_17, typeof(bool));
                    schemaBuilder.AddSimpleField(Names.DEGREE_OF_PLANTING_18, typeof(int));

                    schemaBuilder.AddSimpleField(Names.THERE_IS_NEED_UPDATE_19, typeof(bool));
                    schemaBuilder.AddSimpleField(Names.USE_RANDOM_ROTATION_ANGLE_20, typeof(bool));
                    schemaBuilder.AddSimpleField(Names.USE_RANDOM_ROTATION_ON_X_21, typeof(bool));

                    // GetAssembly and StorageShapes read and write a connection-mode value here
                    // (CONNECTION_MODE_0, _1 or _2) and compare it by exact string equality.
                    schemaBuilder.AddSimpleField(Names.ASSEMBLY_UNIQUE_ID_22, typeof(string));
                    schemaBuilder.AddSimpleField(Names.PLANTS_ORDERS_23, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_TYPE_24, typeof(string));
                    schemaBuilder.AddSimpleField(Names.PUNCTUATION_TYPE_25, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_DEGREE_TYPE_26, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_DEGREE_VALUE_27, typeof(string));
                    schemaBuilder.AddSimpleField(Names.MANUAL_CONNECTION_ANGLE_28, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_DEGREE_BETWEEN_TREES_29, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_RADIUS_30, typeof(string));
                    schemaBuilder.AddSimpleField(Names.ARC_DEGREE_STEP_31, typeof(string));

                    schemaBuilder.SetSchemaName(Names.ASSEMBLY_CONTENT_STORAGE_SCHEMA_0);
                    break;
                case StorageMode.NewPlant:
                    // Keys are spline UniqueIds and values are this plant's index on that spline,
                    // as written by StoragePlants and CreateSplinesForThisView.
                    schemaBuilder.AddMapField(Names.SPLINES_AND_INDEX_CURRENT_31, typeof(string), typeof(int));
                    FieldBuilder newIndexFieldBuilder = schemaBuilder.AddSimpleField(Names.LOCATION_ELEMENT_32, typeof(XYZ));
                    newIndexFieldBuilder.SetSpec(SpecTypeId.Custom);

                    schemaBuilder.AddSimpleField(Names.CONNECTION_TYPE_4, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_CHOICE_5, typeof(string));
                    schemaBuilder.AddSimpleField(Names.PUNCTUATION_TYPE_6, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_DEGREE_TYPE_7, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_DEGREE_VALUE_8, typeof(string));
                    schemaBuilder.AddSimpleField(Names.MANUAL_CONNECTION_ANGLE_9, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_DEGREE_BETWEEN_TREES_10, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_RADIUS_11, typeof(string));
                    schemaBuilder.AddSimpleField(Names.ARC_DEGREE_STEP_12, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_ADDITIONAL_VALUE_13, typeof(string));

                    schemaBuilder.SetSchemaName(Names.NEW_PLANT_INSTANCE_STORAGE_SCHEMA_0);
                    break;

                case StorageMode.NewSpline:
                    FieldBuilder fieldNewStart = schemaBuilder.AddSimpleField(Names.CENTER_POINT_1, typeof(XYZ));
                    fieldNewStart.SetSpec(SpecTypeId.Custom);
                    schemaBuilder.AddSimpleField(Names.PLANTS_COUNT_2, typeof(int));

                    // Keys are plant UniqueIds and values are each plant's position in the list
                    // passed to StorageSpline.
                    schemaBuilder.AddMapField(Names.PLANTS_AND_ITS_INDEXES_3, typeof(string), typeof(int));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_TYPE_4, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_CHOICE_5, typeof(string));
                    schemaBuilder.AddSimpleField(Names.PUNCTUATION_TYPE_6, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_DEGREE_TYPE_7, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_DEGREE_VALUE_8, typeof(string));
                    schemaBuilder.AddSimpleField(Names.MANUAL_CONNECTION_ANGLE_9, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_DEGREE_BETWEEN_TREES_10, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_RADIUS_11, typeof(string));
                    schemaBuilder.AddSimpleField(Names.ARC_DEGREE_STEP_12, typeof(string));
                    schemaBuilder.AddSimpleField(Names.CONNECTION_ADDITIONAL_VALUE_13, typeof(string));

                    schemaBuilder.SetSchemaName(Names.NEW_SPLINE_INSTANCE_STORAGE_SCHEMA_0);
                    break;
            }
            // Finish registers the schema, so later calls find it through Lookup.
            curSch = schemaBuilder.Finish();
        }
        return curSch;
    }

    /// <summary>
    /// Collects the UniqueIds of assembly instances affected by a change, judged by the connection
    /// mode stored in the LineScatterAsmbl schema. In NewPlant mode plantsToModify holds plant
    /// UniqueIds; in NewSpline mode it holds spline UniqueIds. The result is empty when that schema
    /// is not registered or for any other mode. The list is not de-duplicated.
    /// </summary>
    internal static List<string> GetAssembly(Document doc, List<string> plantsToModify, StorageMode storageMode)
    {
        List<string> assemblyUniqueIdsToModify = new List<string>();

        // The schema is never created here, because without it no assembly can carry a mode.
        Schema curSch = GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);

        if (curSch != null)
        {
            // The string stored in this field is compared with the CONNECTION_MODE constants
            // below.
            Field fieldConnMode = curSch.GetField(Names.ASSEMBLY_UNIQUE_ID_22);

            switch (storageMode)
            {
                case StorageMode.NewPlant:
                    // Keeps family instances of the ASSEMBLY_CONTENT family whose delivery-stage
                    // parameter text is not "Delivered", then steps up to each one's assembly. An
                    // assembly is kept only if it has an entity whose mode equals
                    // CONNECTION_MODE_0. A plant outside any assembly has an invalid
                    // AssemblyInstanceId, so GetElement yields null and the null check drops it.
                    // Every id must resolve to a FamilyInstance, since Cast throws on other types.
                    // Two plants in one assembly add its UniqueId twice.
                    assemblyUniqueIdsToModify.AddRange(plantsToModify
                        .Select(s => doc.GetElement(s))
                        .Cast<FamilyInstance>()
                        .Where(elem => elem.Symbol.Family.Name == Names.ASSEMBLY_CONTENT)
                        .Where(elem => elem.LookupParameter(Names.XRVT_ASSEMBLY_FABRICATION_DELIVERY_STAGE_MMY_84200)
                        .AsValueString() != "Delivered")
                        .Select(s => doc.GetElement(s.AssemblyInstanceId))
                        .Where(elem => elem != null && elem.GetEntity(curSch).Schema != null)
                        .Where(elem => elem.GetEntity(curSch).Get<string>(fieldConnMode) == Names.CONNECTION_MODE_0)
                        .Select(s => s.UniqueId)
                        .ToList());
                    break;

                case StorageMode.NewSpline:
                    // The plant map of each spline is read from the NewSpline schema; if that
                    // schema is absent, nothing is added.
                    Schema newCurSch = GetStorageIfExist(doc, false, StorageMode.NewSpline);
                    if (newCurSch != null)
                    {
                        foreach (var curSpl in plantsToModify)
                        {
                            Element element = doc.GetElement(curSpl);
                            Field fieldNameSplines = newCurSch.GetField(Names.PLANTS_AND_ITS_INDEXES_3);
                            // Splines with zero or one plant are skipped, so only splines joining
                            // two or more plants are checked against an assembly.
                            bool anyOtherPlants = element.GetEntity(newCurSch).Get<IDictionary<string, int>>(fieldNameSplines).Count > 1;
                            if (anyOtherPlants)
                            {
                                // Plants are ordered by their stored index before the check. For
                                // example, {p3:2, p1:0, p2:1} gives p1, p2, p3.
                                List<Element> newPlants = element.GetEntity(newCurSch).Get<IDictionary<string, int>>(fieldNameSplines)
                                        .OrderBy(s => s.Value)
                                        .Select(s => s.Key)
                                        .Select(s => doc.GetElement(s))
                                        .ToList();
                                if (newPlants.Any())
                                {
                                    ElementId curIdAssembly = null;
                                    // AssemblyBL decides whether all these plants share one
                                    // assembly and returns that assembly's id through
                                    // curIdAssembly.
                                    bool res = AssemblyBL.CheckIfPlantsInOneAssembly(doc, newPlants, out curIdAssembly);
                                    if (res)
                                    {
                                        if (curSch != null)
                                        {
                                            if (curIdAssembly != null)
                                            {
                                                if (doc.GetElement(curIdAssembly) is AssemblyInstance curAssembly)
                                                {
                                                    if (curAssembly.GetEntity(curSch).Schema != null)
                                                    {
                                                        // This branch reports only assemblies whose stored
                                                        // mode equals CONNECTION_MODE_1, unlike the
                                                        // CONNECTION_MODE_0 test used for plants.
                                                        bool curTypeOfConn = curAssembly.GetEntity(curSch).Get<string>(fieldConnMode) == Names.CONNECTION_MODE_1;
                                                        if (curTypeOfConn)
                                                        {
                                                            assemblyUniqueIdsToModify.Add(curAssembly.UniqueId);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
        }

        return assemblyUniqueIdsToModify;
    }

    /// <summary>
    /// Writes the connection type and choice onto the spline named by Item1, inside its own
    /// transaction. An existing entity is reused, so the spline's map, count and other settings
    /// survive; a new entity starts with only these two fields set. The transaction is committed
    /// even when the schema is missing and nothing was written.
    /// </summary>
    public static void SetConnectionTypeToSpline(Document doc, (string, ConnectionLineType, string) curSpl, bool toCreate)
    {
        using (Transaction trans = new Transaction(doc))
        {
            trans.Start(Names.UPDATE_SCHEMA_13);

            Schema curSch = GetStorageIfExist(doc, toCreate, StorageMode.NewSpline);
            if (curSch != null)
            {
                Field fieldType = curSch.GetField(Names.CONNECTION_TYPE_4);
                Field fieldChoice = curSch.GetField(Names.CONNECTION_CHOICE_5);

                CurveElement newLine = doc.GetElement(curSpl.Item1) as CurveElement;

                Entity newEntityBeamType;
                if (newLine.GetEntity(curSch).Schema == null)
                {
                    newEntityBeamType = new Entity(curSch);
                }
                else
                {
                    newEntityBeamType = newLine.GetEntity(curSch);
                }

                // The ConnectionLineType value is stored as its enum name text, so readers must
                // compare against that text.
                newEntityBeamType.Set(fieldType, curSpl.Item2.ToString());
                newEntityBeamType.Set(fieldChoice, curSpl.Item3);

                newLine.SetEntity(newEntityBeamType);
            }
            trans.Commit();
        }
    }

    /// <summary>
    /// Links a spline and its plants in both directions. The spline's map is written and committed
    /// first, then each plant's reverse entry in a second transaction. If the second step throws,
    /// its transaction is rolled back but the spline update stays committed. Both steps create
    /// their schema when toCreate is true.
    /// </summary>
    public static void SetStorage(Document doc, string curSpl, List<string> trees, bool toCreate)
    {
        using (Transaction transaction = new Transaction(doc))
        {
            transaction.Start(Names.UPDATE_SCHEMA_13);
            StorageSpline(doc, curSpl, trees, toCreate);
            transaction.Commit();
        }

        using (Transaction transaction = new Transaction(doc))
        {
            transaction.Start(Names.UPDATE_VALUES_3);
            StoragePlants(doc, curSpl, trees, toCreate);
            transaction.Commit();
        }
    }

    /// <summary>
    /// Drops deletedSpline, a spline UniqueId, from each plant's spline map. A plant still on other
    /// splines keeps the shortened map. A plant left with no splines loses its whole entity,
    /// including its location and settings. Plants without an entity in schm are skipped. The
    /// caller must have a transaction open, since elements are changed.
    /// </summary>
    public static void UpdatePlantStorage(Schema schm, Field fbSplines, List<Element> plantsToModify, string deletedSpline)
    {
        foreach (Element plant in plantsToModify)
        {
            if (plant.GetEntity(schm).Schema != null)
            {
                Entity newEntity = plant.GetEntity(schm);
                IDictionary<string, int> dictPlantSpline = newEntity.Get<IDictionary<string, int>>(fbSplines);
                // Removing a key that is not present changes nothing, so plants not on this spline
                // are written back with the same map.
                dictPlantSpline.Remove(deletedSpline);

                bool isExistAny = dictPlantSpline.Any();
                if (isExistAny)
                {
                    newEntity.Set(fbSplines, dictPlantSpline);
                    plant.SetEntity(newEntity);
                }
                else
                {
                    // Any failure to delete the entity is ignored, and the plant keeps its old
                    // entity.
                    try
                    {
                        plant.DeleteEntity(schm);
                    }
                    catch (Exception) { }
                }
            }
        }
    }

    /// <summary>
    /// Records on each plant its position within trees under the spline key curSpl, together with
    /// its current location point. For trees [a, b, c] and spline s, plant b's map adds or updates
    /// s -&gt; 1, and its entries for other splines are left alone. Nothing changes when the
    /// NewPlant schema is absent and isCreate is false.
    /// </summary>
    public static void StoragePlants(Document doc, string curSpl, List<string> trees, bool isCreate)
    {
        Schema curSch = GetStorageIfExist(doc, isCreate, StorageMode.NewPlant);

        if (curSch != null)
        {
            Field fbSplines = curSch.GetField(Names.SPLINES_AND_INDEX_CURRENT_31);
            Field fbLocation = curSch.GetField(Names.LOCATION_ELEMENT_32);

            IDictionary<string, int> newDictSplines = null;

            foreach (string tree in trees)
            {
                Element curEl = doc.GetElement(tree);

                // Reusing an existing entity keeps the plant's connection settings; a plant with
                // none gets a new entity.
                Entity newTreeEntity;
                if (curEl.GetEntity(curSch).Schema == null)
                {
                    newTreeEntity = new Entity(curSch);
                }
                else
                {
                    newTreeEntity = curEl.GetEntity(curSch);
                }

                newDictSplines = null;
                var entity = curEl.GetEntity(curSch);

                // If reading the map throws, for example for a plant with no entity yet, the
                // method starts from an empty map.
                try
                {
                    newDictSplines = entity.Get<IDictionary<string, int>>(fbSplines);
                }
                catch
                {
                    newDictSplines = new Dictionary<string, int>();
                }

                // IndexOf returns the first position, so a tree listed twice stores its first
                // index. Any error here, such as an element whose Location is not a LocationPoint,
                // is swallowed, and that tree is left unchanged while the loop continues.
                try
                {
                    if (newDictSplines.ContainsKey(curSpl))
                    {
                        newDictSplines[curSpl] = trees.IndexOf(tree);
                    }
                    else
                    {
                        newDictSplines.Add(curSpl, trees.IndexOf(tree));
                    }

                    // The current placement point is written each time, in Custom units to match
                    // the field's spec.
                    newTreeEntity.Set(fbLocation, ((LocationPoint)curEl.Location).Point, UnitTypeId.Custom);
                    newTreeEntity.Set(fbSplines, newDictSplines);

                    curEl.SetEntity(newTreeEntity);
                }
                catch (Exception) { }
            }
        }
    }

    /// <summary>
    /// Replaces the spline's plant map with trees in list order, each UniqueId mapped to its
    /// position, and stores the curve's first end point and the entry count. For trees [a, b] the
    /// map becomes {a:0, b:1} and the count 2. Plants that were on the spline but are missing from
    /// trees drop out of its map. Their own reverse entries are not touched here.
    /// </summary>
    public static void StorageSpline(Document doc, string curSpl, List<string> trees, bool isCreate)
    {
        Schema curSch = GetStorageIfExist(doc, isCreate, StorageMode.NewSpline);
        if (curSch != null)
        {
            Field splnFieldCurrent = curSch.GetField(Names.PLANTS_AND_ITS_INDEXES_3);
            Field fieldStart = curSch.GetField(Names.CENTER_POINT_1);
            Field fieldCount = curSch.GetField(Names.PLANTS_COUNT_2);

            // curSpl must name a CurveElement. Because an existing entity is reused, the spline's
            // connection settings survive this rewrite.
            CurveElement newLine = doc.GetElement(curSpl) as CurveElement;

            Entity newEntity;
            if (newLine.GetEntity(curSch).Schema == null)
            {
                newEntity = new Entity(curSch);
            }
            else
            {
                newEntity = newLine.GetEntity(curSch);
            }

            IDictionary<string, int> newDictSplines = null;
            newDictSplines = new Dictionary<string, int>();
            // Dictionary.Add throws on a repeated key, so trees must hold distinct UniqueIds. With
            // distinct ids, IndexOf makes each value equal the list position.
            trees.ForEach(s => newDictSplines.Add(s, trees.IndexOf(s)));

            // CENTER_POINT_1 receives the start end point of the geometry curve.
            newEntity.Set(fieldStart, newLine.GeometryCurve.GetEndPoint(0), UnitTypeId.Custom);
            newEntity.Set(splnFieldCurrent, newDictSplines);
            newEntity.Set(fieldCount, newDictSplines.Count);

            newLine.SetEntity(newEntity);
        }
    }

    /// <summary>
    /// Stores lineScOrTreeConnMode as the assembly's connection mode in the ASSEMBLY_UNIQUE_ID_22
    /// field of curSch, which the caller passes in already registered. An existing entity is
    /// reused, so the assembly's other scatter settings are kept. The caller must have a
    /// transaction open.
    /// </summary>
    public static void StorageShapes(Document doc, Schema curSch, Element asmbl, string lineScOrTreeConnMode, bool isUpdater)
    {
        Field fieldConnMode = curSch.GetField(Names.ASSEMBLY_UNIQUE_ID_22);

        Entity currentEntity;
        if (asmbl.GetEntity(curSch).Schema == null)
        {
            currentEntity = new Entity(curSch);
        }
        else
        {
            currentEntity = asmbl.GetEntity(curSch);
        }

        // Setting isUpdater to true skips this check, so the mode is written without any dialog.
        // Otherwise, switching an assembly from CONNECTION_MODE_1 to CONNECTION_MODE_2 shows a
        // warning that names the assembly.
        if (!isUpdater)
        {
            if (lineScOrTreeConnMode == Names.CONNECTION_MODE_2)
            {
                var curTypeOfConn = currentEntity.Get<string>(fieldConnMode) == Names.CONNECTION_MODE_1;
                if (curTypeOfConn)
                {
                    TaskDialog.Show(Localization.Get(StringEnum.MultipleJoints), $"{Localization.Get(StringEnum.PlantsInAsmCheck)}.{Environment.NewLine}{Environment.NewLine}{asmbl.Name}");
                }
            }
        }

        // The mode is written in every case, after any warning has been shown.
        currentEntity.Set(fieldConnMode, lineScOrTreeConnMode);
        asmbl.SetEntity(currentEntity);
    }

    /// <summary>
    /// Copies each listed spline into curView as a new detail curve with the same geometry and line
    /// style, and returns the new UniqueIds in input order. Every plant on a source spline gains an
    /// entry for the copy with the same index. The result is empty unless both the NewSpline and
    /// NewPlant schemas are already registered. Ids that do not resolve to a CurveElement are
    /// skipped. The caller must have a transaction open.
    /// </summary>
    public static List<string> CreateSplinesForThisView(Document doc, List<string> splinesToShow, bool isFindExisting, Autodesk.Revit.DB.View curView)
    {
        Schema curSchemaSpl = GetStorageIfExist(doc, false, StorageMode.NewSpline);
        Schema curSchemaPlnts = GetStorageIfExist(doc, false, StorageMode.NewPlant);

        List<string> createdUniqueIds = new List<string>();
        if (curSchemaSpl != null && curSchemaPlnts != null)
        {
            Field curIndxFldPlants = curSchemaPlnts.GetField(Names.SPLINES_AND_INDEX_CURRENT_31);

            Field fieldStart = curSchemaSpl.GetField(Names.CENTER_POINT_1);
            Field fieldPlant = curSchemaSpl.GetField(Names.PLANTS_AND_ITS_INDEXES_3);
            Field connType = curSchemaSpl.GetField(Names.CONNECTION_TYPE_4);
            Field choiceType = curSchemaSpl.GetField(Names.CONNECTION_CHOICE_5);
            Field count = curSchemaSpl.GetField(Names.PLANTS_COUNT_2);

            foreach (var oldSplUniqueId in splinesToShow)
            {
                var curSplShort = doc.GetElement(oldSplUniqueId) as CurveElement;

                if (curSplShort != null)
                {
                    // NewDetailCurve needs a curve to start from, so a unit line along Y is
                    // created and its location curve is replaced at once with the source's curve.
                    CurveElement curLine = doc.Create.NewDetailCurve(curView, Line.CreateBound(XYZ.Zero, XYZ.BasisY)) as CurveElement;
                    ((LocationCurve)curLine.Location).Curve = ((LocationCurve)curSplShort.Location).Curve;
                    curLine.LineStyle = curSplShort.LineStyle;

                    createdUniqueIds.Add(curLine.UniqueId);

                    // When isFindExisting is true, ConnectionBL marks the copy orange.
                    if (isFindExisting)
                    {
                        ConnectionBL.ChangeLineColor(doc, curLine.UniqueId, ChangeLineColor.Orange);
                    }

                    IDictionary<string, int> dictPlnts = null;

                    // A source spline without an entity is still copied as a plain line, but with
                    // no stored data and no plant links.
                    if (curSplShort.GetEntity(curSchemaSpl).Schema != null)
                    {
                        Entity oldEntity = curSplShort.GetEntity(curSchemaSpl);

                        // Only the center point, type, choice, plant map and count are carried
                        // over. Punctuation, degree, radius and the other settings stay unset on
                        // the copy.
                        XYZ ptSpl = oldEntity.Get<XYZ>(fieldStart, UnitTypeId.Custom);
                        dictPlnts = oldEntity.Get<IDictionary<string, int>>(fieldPlant);

                        string curTypeConn = oldEntity.Get<string>(connType);
                        string curTypeChoice = oldEntity.Get<string>(choiceType);

                        Entity newEntity;
                        if (curLine.GetEntity(curSchemaSpl).Schema == null)
                        {
                            newEntity = new Entity(curSchemaSpl);
                        }
                        else
                        {
                            newEntity = curLine.GetEntity(curSchemaSpl);
                        }

                        // Копируем данные
                        newEntity.Set(fieldStart, ptSpl, UnitTypeId.Custom);
                        newEntity.Set(connType, curTypeConn);
                        newEntity.Set(choiceType, curTypeChoice);

                        if (dictPlnts != null)
                        {
                            newEntity.Set(fieldPlant, dictPlnts);
                        }

                        newEntity.Set(count, dictPlnts.Count);

                        curLine.SetEntity(newEntity);
                    }

                    // The loop walks the plants of the source spline. When there is no map, the
                    // empty fallback list makes it do nothing.
                    var curTreeUniqueIds = dictPlnts?.Keys ?? new List<string>();
                    var curTrees = curTreeUniqueIds.Select(s => doc.GetElement(s));
                    foreach (var curTree in curTrees)
                    {
                        Entity treeEntity = curTree.GetEntity(curSchemaPlnts);
                        IDictionary<string, int> dictSplns = treeEntity.Get<IDictionary<string, int>>(curIndxFldPlants);

                        // Each plant reuses the index it holds on the source spline. For source S
                        // with {p1:0, p2:1} and copy L, p2's map {S:1} becomes {S:1, L:1}. If a
                        // plant has no S entry, TryGetValue leaves val at 0.
                        dictSplns.TryGetValue(curSplShort.UniqueId, out int val);
                        dictSplns.Add(curLine.UniqueId, val);

                        treeEntity.Set(curIndxFldPlants, dictSplns);
                        curTree.SetEntity(treeEntity);
                    }
                }
            }
        }
        return createdUniqueIds;
    }

    /// <summary>
    /// Migrates plants from the Plant schema to NewPlant. It copies the location and the ten string
    /// settings and rewrites the int-keyed spline map into one keyed by spline UniqueId. The Plant
    /// schema must already be registered, because its fields are read unconditionally; NewPlant is
    /// created if needed. Missing elements and elements without a Plant entity are skipped, and the
    /// old entity stays on each element. The caller must have a transaction open.
    /// </summary>
    public static void UpdateSchemasOfPlants(Document doc, List<string> uniqueIdsOfElements)
    {
        Schema oldSchemaSp = GetStorageIfExist(doc, false, StorageMode.Plant);
        Schema newSchemaSp = GetStorageIfExist(doc, true, StorageMode.NewPlant);

        Field fieldOld = oldSchemaSp.GetField(Names.SPLINES_AND_INDEX_CURRENT_31);
        Field locationOld = oldSchemaSp.GetField(Names.LOCATION_ELEMENT_32);
        Field connTypeOld = oldSchemaSp.GetField(Names.CONNECTION_TYPE_4);
        Field choiceTypeOld = oldSchemaSp.GetField(Names.CONNECTION_CHOICE_5);
        Field punctuationTypeOld = oldSchemaSp.GetField(Names.PUNCTUATION_TYPE_6);
        Field connTypeDegreeOld = oldSchemaSp.GetField(Names.CONNECTION_DEGREE_TYPE_7);
        Field connDegreeValueOld = oldSchemaSp.GetField(Names.CONNECTION_DEGREE_VALUE_8);
        Field manualConnectionAngleOld = oldSchemaSp.GetField(Names.MANUAL_CONNECTION_ANGLE_9);
        Field connDimenValueOld = oldSchemaSp.GetField(Names.CONNECTION_DEGREE_BETWEEN_TREES_10);
        Field curvRadiusOld = oldSchemaSp.GetField(Names.CONNECTION_RADIUS_11);
        Field arcDegreeOld = oldSchemaSp.GetField(Names.ARC_DEGREE_STEP_12);
        Field additionalValueOld = oldSchemaSp.GetField(Names.CONNECTION_ADDITIONAL_VALUE_13);

        Field fieldNew = newSchemaSp.GetField(Names.SPLINES_AND_INDEX_CURRENT_31);
        Field locationNew = newSchemaSp.GetField(Names.LOCATION_ELEMENT_32);
        Field connTypeNew = newSchemaSp.GetField(Names.CONNECTION_TYPE_4);
        Field choiceTypeNew = newSchemaSp.GetField(Names.CONNECTION_CHOICE_5);
        Field punctuationTypeNew = newSchemaSp.GetField(Names.PUNCTUATION_TYPE_6);
        Field connTypeDegreeNew = newSchemaSp.GetField(Names.CONNECTION_DEGREE_TYPE_7);
        Field connDegreeValueNew = newSchemaSp.GetField(Names.CONNECTION_DEGREE_VALUE_8);
        Field manualConnectionAngleNew = newSchemaSp.GetField(Names.MANUAL_CONNECTION_ANGLE_9);
        Field connDimenValueNew = newSchemaSp.GetField(Names.CONNECTION_DEGREE_BETWEEN_TREES_10);
        Field curvRadiusNew = newSchemaSp.GetField(Names.CONNECTION_RADIUS_11);
        Field arcDegreeNew = newSchemaSp.GetField(Names.ARC_DEGREE_STEP_12);
        Field additionalValueNew = newSchemaSp.GetField(Names.CONNECTION_ADDITIONAL_VALUE_13);

        foreach (var curId in uniqueIdsOfElements)
        {
            Element elem = doc.GetElement(curId);

            if (elem != null)
            {
                if (elem.GetEntity(oldSchemaSp).Schema != null)
                {
                    Entity oldEntity = elem.GetEntity(oldSchemaSp);

                    var pt = oldEntity.Get<XYZ>(locationOld, UnitTypeId.Custom);
                    var dict = oldEntity.Get<IDictionary<int, int>>(fieldOld);
                    var valConnType = oldEntity.Get<string>(connTypeOld);
                    var valChoiceType = oldEntity.Get<string>(choiceTypeOld);
                    var valPunctuationType = oldEntity.Get<string>(punctuationTypeOld);
                    var valConnTypeDegree = oldEntity.Get<string>(connTypeDegreeOld);
                    var valConnDegreeValue = oldEntity.Get<string>(connDegreeValueOld);
                    var valManualConnectionAngle = oldEntity.Get<string>(manualConnectionAngleOld);
                    var valConnDimenValue = oldEntity.Get<string>(connDimenValueOld);
                    var valCurvRadius = oldEntity.Get<string>(curvRadiusOld);
                    var valArcDegree = oldEntity.Get<string>(arcDegreeOld);
                    var valAdditionalValue = oldEntity.Get<string>(additionalValueOld);

                    // A fresh entity is built, and SetEntity replaces any NewPlant entity the
                    // element already has. Running this again therefore overwrites newer data with
                    // the old values.
                    Entity newEntity = new Entity(newSchemaSp);
                    newEntity.Set(locationNew, pt, UnitTypeId.Custom);
                    newEntity.Set(connTypeNew, valConnType);
                    newEntity.Set(choiceTypeNew, valChoiceType);
                    newEntity.Set(punctuationTypeNew, valPunctuationType);
                    newEntity.Set(connTypeDegreeNew, valConnTypeDegree);
                    newEntity.Set(connDegreeValueNew, valConnDegreeValue);
                    newEntity.Set(manualConnectionAngleNew, valManualConnectionAngle);
                    newEntity.Set(connDimenValueNew, valConnDimenValue);
                    newEntity.Set(curvRadiusNew, valCurvRadius);
                    newEntity.Set(arcDegreeNew, valArcDegree);
                    newEntity.Set(additionalValueNew, valAdditionalValue);

                    IDictionary<string, int> dictNew = null;
                    dictNew = new Dictionary<string, int>();
                    foreach (var item in dict)
                    {
                        // Each old key is an integer element id, turned back into an ElementId
                        // through its text. For example, key 4711 becomes ElementId 4711, which
                        // yields that spline's UniqueId. Keys whose element no longer exists are
                        // dropped, and the index values are kept as they are.
                        Element oldEl = doc.GetElement(ElementId.Parse(item.Key.ToString()));
                        if (oldEl == null)
                            continue;
                        dictNew.Add(oldEl.UniqueId, item.Value);
                    }

                    newEntity.Set(fieldNew, dictNew);
                    elem.SetEntity(newEntity);
                }
            }
        }
    }

    /// <summary>
    /// Migrates splines from the Spline schema to NewSpline in the same way as
    /// UpdateSchemasOfPlants, also copying the plant count and center point. The plant map is
    /// rekeyed from integer element ids to plant UniqueIds. The Spline schema must already be
    /// registered. Missing elements and elements without a Spline entity are skipped.
    /// </summary>
    public static void UpdateSchemasOfSplines(Document doc, List<string> uniqueIdsOfElements)
    {
        Schema oldSchemaSp = GetStorageIfExist(doc, false, StorageMode.Spline);
        Schema newSchemaSp = GetStorageIfExist(doc, true, StorageMode.NewSpline);

        Field fieldOld = oldSchemaSp.GetField(Names.PLANTS_AND_ITS_INDEXES_3);
        Field startPointOld = oldSchemaSp.GetField(Names.CENTER_POINT_1);
        Field countOld = oldSchemaSp.GetField(Names.PLANTS_COUNT_2);
        Field connTypeOld = oldSchemaSp.GetField(Names.CONNECTION_TYPE_4);
        Field choiceTypeOld = oldSchemaSp.GetField(Names.CONNECTION_CHOICE_5);
        Field punctuationTypeOld = oldSchemaSp.GetField(Names.PUNCTUATION_TYPE_6);
        Field connTypeDegreeOld = oldSchemaSp.GetField(Names.CONNECTION_DEGREE_TYPE_7);
        Field connDegreeValueOld = oldSchemaSp.GetField(Names.CONNECTION_DEGREE_VALUE_8);
        Field manualConnectionAngleOld = oldSchemaSp.GetField(Names.MANUAL_CONNECTION_ANGLE_9);
        Field connDimenValueOld = oldSchemaSp.GetField(Names.CONNECTION_DEGREE_BETWEEN_TREES_10);
        Field curvRadiusOld = oldSchemaSp.GetField(Names.CONNECTION_RADIUS_11);
        Field arcDegreeOld = oldSchemaSp.GetField(Names.ARC_DEGREE_STEP_12);
        Field additionalValueOld = oldSchemaSp.GetField(Names.CONNECTION_ADDITIONAL_VALUE_13);

        Field fieldNew = newSchemaSp.GetField(Names.PLANTS_AND_ITS_INDEXES_3);
        Field startPointNew = newSchemaSp.GetField(Names.CENTER_POINT_1);
        Field countNew = newSchemaSp.GetField(Names.PLANTS_COUNT_2);
        Field connTypeNew = newSchemaSp.GetField(Names.CONNECTION_TYPE_4);
        Field choiceTypeNew = newSchemaSp.GetField(Names.CONNECTION_CHOICE_5);
        Field punctuationTypeNew = newSchemaSp.GetField(Names.PUNCTUATION_TYPE_6);
        Field connTypeDegreeNew = newSchemaSp.GetField(Names.CONNECTION_DEGREE_TYPE_7);
        Field connDegreeValueNew = newSchemaSp.GetField(Names.CONNECTION_DEGREE_VALUE_8);
        Field manualConnectionAngleNew = newSchemaSp.GetField(Names.MANUAL_CONNECTION_ANGLE_9);
        Field connDimenValueNew = newSchemaSp.GetField(Names.CONNECTION_DEGREE_BETWEEN_TREES_10);
        Field curvRadiusNew = newSchemaSp.GetField(Names.CONNECTION_RADIUS_11);
        Field arcDegreeNew = newSchemaSp.GetField(Names.ARC_DEGREE_STEP_12);
        Field additionalValueNew = newSchemaSp.GetField(Names.CONNECTION_ADDITIONAL_VALUE_13);

        foreach (var curId in uniqueIdsOfElements)
        {
            Element elem = doc.GetElement(curId);

            if (elem != null)
            {
                if (elem.GetEntity(oldSchemaSp).Schema != null)
                {
                    Entity oldEntity = elem.GetEntity(oldSchemaSp);

                    var count = oldEntity.Get<int>(countOld);
                    var pt = oldEntity.Get<XYZ>(startPointOld, UnitTypeId.Custom);
                    var dict = oldEntity.Get<IDictionary<int, int>>(fieldOld);
                    var valConnType = oldEntity.Get<string>(connTypeOld);
                    var valChoiceType = oldEntity.Get<string>(choiceTypeOld);
                    var valPunctuationType = oldEntity.Get<string>(punctuationTypeOld);
                    var valConnTypeDegree = oldEntity.Get<string>(connTypeDegreeOld);
                    var valConnDegreeValue = oldEntity.Get<string>(connDegreeValueOld);
                    var valManualConnectionAngle = oldEntity.Get<string>(manualConnectionAngleOld);
                    var valConnDimenValue = oldEntity.Get<string>(connDimenValueOld);
                    var valCurvRadius = oldEntity.Get<string>(curvRadiusOld);
                    var valArcDegree = oldEntity.Get<string>(arcDegreeOld);
                    var valAdditionalValue = oldEntity.Get<string>(additionalValueOld);

                    // As with plants, any existing NewSpline entity on the element is replaced as
                    // a whole by this fresh one.
                    Entity newEntity = new Entity(newSchemaSp);
                    newEntity.Set(countNew, count);
                    newEntity.Set(startPointNew, pt, UnitTypeId.Custom);
                    newEntity.Set(connTypeNew, valConnType);
                    newEntity.Set(choiceTypeNew, valChoiceType);
                    newEntity.Set(punctuationTypeNew, valPunctuationType);
                    newEntity.Set(connTypeDegreeNew, valConnTypeDegree);
                    newEntity.Set(connDegreeValueNew, valConnDegreeValue);
                    newEntity.Set(manualConnectionAngleNew, valManualConnectionAngle);
                    newEntity.Set(connDimenValueNew, valConnDimenValue);
                    newEntity.Set(curvRadiusNew, valCurvRadius);
                    newEntity.Set(arcDegreeNew, valArcDegree);
                    newEntity.Set(additionalValueNew, valAdditionalValue);

                    IDictionary<string, int> dictNew = null;
                    dictNew = new Dictionary<string, int>();
                    // Uses the same rekeying as for plants: each int key is resolved to an element
                    // and replaced by its UniqueId, and entries for deleted elements are dropped.
                    foreach (var item in dict)
                    {
                        Element oldEl = doc.GetElement(ElementId.Parse(item.Key.ToString()));
                        if (oldEl == null)
                            continue;
                        dictNew.Add(oldEl.UniqueId, item.Value);
                    }

                    newEntity.Set(fieldNew, dictNew);
                    elem.SetEntity(newEntity);
                }
            }
        }
    }

    /// <summary>
    /// Returns the GUID string for modeStorage without touching any document, using the same pairs
    /// as GetStorageIfExist. Modes other than the seven listed return string.Empty.
    /// </summary>
    public static string GetStorageGuid(StorageMode modeStorage)
    {
        var strStorageGuid = string.Empty;

        switch (modeStorage)
        {
            case StorageMode.Assembly:
                strStorageGuid = Names.CONNECTION_TYPE_STORAGE_AS_0;
                break;
            case StorageMode.NewSpline:
                strStorageGuid = Names.NEW_SPLINE_STORAGE_0;
                break;
            case StorageMode.AreaScatterAsmbl:
                strStorageGuid = Names.AREA_SCATTER_ASMBL_STORAGE_0;
                break;
            case StorageMode.NewPlant:
                strStorageGuid = Names.NEW_PLANT_INSTANCE_STORAGE_0;
                break;
            case StorageMode.Spline:
                strStorageGuid = Names.SPLINE_STORAGE_0;
                break;
            case StorageMode.LineScatterAsmbl:
                strStorageGuid = Names.ASSEMBLY_CONTENT_STORAGE_0;
                break;
            case StorageMode.Plant:
                strStorageGuid = Names.PLANT_INSTANCE_STORAGE_0;
                break;
        }

        return strStorageGuid;
    }
}
