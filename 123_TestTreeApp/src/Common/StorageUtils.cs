/*
 * Defines Revit extensible-storage schemas that attach plant, line and assembly settings to
 * elements, and keeps the two-way links between lines and the plants placed along them.
 * GetStorageIfExist maps a StorageMode to a fixed schema GUID, looks that schema up and, on
 * request, builds it with the field layout for the mode; most other methods get their schema
 * through it. A line carries a map from plant unique id to position, and each plant carries a map
 * from line unique id to its position on that line. StorageSpline and StoragePlants (run in order
 * by SetStorage) write both sides, UpdatePlantStorage drops one link, and CreateSplinesForThisView
 * copies a line and extends its plants' maps. UpdateSchemasOfPlants and UpdateSchemasOfSplines
 * move data from the older Plant and Spline layouts, whose maps use integer keys, into the
 * string-keyed NewPlant and NewSpline layouts; methods that open no transaction of their own need
 * the caller's open transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using TestTreeApp.Handlers;
using TestTreeApp.TreeConnection;

namespace TestTreeApp.Common
{
    /// <summary>
    /// Class of based functional that create or get storages
    /// and add there populating of passed arguments
    /// </summary>
    public static class StorageUtils
    {
        /// <summary>
        /// GUIDs of the NewPlant and NewSpline schemas, read by both GetStorageIfExist and
        /// GetStorageGuid; changing one means later lookups no longer find entities already stored
        /// under the previous GUID.
        /// </summary>
        public const string NEWPLANTSTORAGEGUID_2024 = "1268ef7d-3298-49b7-b0eb-3f9af186bb38";
        public const string NEWSPLSTORAGEGUID_2024 = "083597d8-d4b3-4490-b106-cdcd3879652d";

        public const string NEWPLANTSTORAGEGUID = "95325abe-912e-4399-b9e3-85f0a53a52e5";
        public const string NEWSPLSTORAGEGUID = "41cb3ffe-3cd3-4d57-8bbc-bf9f72f8f828";

        /// <summary>
        /// Provide retrieving or creating schema depedences of <paramref name="modeStorage"/>
        /// </summary>
        public static Schema GetStorageIfExist(Document doc, bool toCreate, StorageMode modeStorage)
        {
            // Returns the registered schema for the mode, or builds and registers it when it is
            // missing and toCreate is true; when it is missing and toCreate is false the result is
            // null, which callers test before reading fields. A schema that already exists is
            // returned as found, so its field layout is whatever was registered under that GUID
            // and is not checked against the builder code below.
            SchemaBuilder schemaBuilder;

            var guidOfStorage = string.Empty;
            // Each mode maps to one fixed schema GUID; GetStorageGuid repeats the same pairs for
            // seven of these modes, so editing a GUID in only one of the two switches makes them
            // name different schemas.
            switch (modeStorage)
            {
                // Spline and Plant are the older layouts that UpdateSchemasOfSplines and
                // UpdateSchemasOfPlants read from when moving data into NewSpline and NewPlant.
                case StorageMode.Spline:
                    guidOfStorage = "6476f94a-a1f6-4619-bb87-478c59e7e2ce";
                    break;
                case StorageMode.Plant:
                    guidOfStorage = "bb114c3d-8580-478a-aecf-ed386f02591f";
                    break;
                case StorageMode.Assembly:
                    // DEFAULT
                    guidOfStorage = "b69dfbee-3a6a-43c7-8c84-271b264a9e50";
                    break;
                case StorageMode.LineScatterAsmbl:
                    // Line Scatter - new version, that is inherited from past
                    // DESCRIPTION:
                    // This storage is used for making new Line Scatter Assemblies and saving their parameters
                    guidOfStorage = "d525d908-8d9c-4b11-8c2c-b90788d29d1a";
                    break;
                case StorageMode.AreaScatterAsmbl:
                    // Area Scatter
                    // DESCRIPTION:
                    // This storage is used for making new Area Scatter Assemblies
                    guidOfStorage = "16c29c6c-f1de-4f45-852f-ef1133d485af";
                    break;
                // NewPlant and NewSpline take their GUIDs from the public _2024 constants rather
                // than literals, the same constants GetStorageGuid returns.
                case StorageMode.NewPlant:
                    guidOfStorage = NEWPLANTSTORAGEGUID_2024;
                    break;
                case StorageMode.NewSpline:
                    guidOfStorage = NEWSPLSTORAGEGUID_2024;
                    break;
                // The three reader modes and AreaScatterAsmbl get a GUID here but have no case in
                // the builder switch below.
                case StorageMode.PlantingRegionAssemblyRead:
                    // Plant Assembly READER
                    // DESCRIPTION:
                    // This storage is only used for READING
                    guidOfStorage = "1e857c18-3b3b-4851-a1c0-06d5b3173ae6";
                    break;
                case StorageMode.PlantingRegionRead:
                    // Plant READER
                    // DESCRIPTION:
                    // This storage is used only for reading
                    guidOfStorage = "ebb4bc3c-9cd2-45aa-a6d2-582c714e3e27";
                    break;
                case StorageMode.AssemblyContentSettingsRead:
                    // Assembly content settings READER
                    // DESCRIPTION:
                    // This storage is used only for reading
                    guidOfStorage = "9f9be69e-0c33-4d84-bb73-54eafda00fda";
                    break;
            }

            Schema sch = Schema.Lookup(new Guid(guidOfStorage));
            // Creation runs only when nothing was found and the caller asked for it, so a call
            // with toCreate false never registers a schema.
            if (sch == null && toCreate)
            {
                // Create instance of SchemaBuilder for a schema with a specific guid
                schemaBuilder = new SchemaBuilder(new Guid(guidOfStorage));

                // Allow read access to the object.
                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                // Field layout per mode; the field names here are the exact strings that the
                // GetField calls elsewhere in this class use to reach them.
                switch (modeStorage)
                {
                    case StorageMode.Spline:
                        // Revit requires a spec on XYZ and double fields, so this point field gets
                        // SpecTypeId.Custom, and reads and writes pass the matching
                        // UnitTypeId.Custom, as StorageSpline and CreateSplinesForThisView do.
                        var splGuid = schemaBuilder.AddSimpleField("SplinesGuid", typeof(XYZ));
                        splGuid.SetSpec(SpecTypeId.Custom);
                        schemaBuilder.AddSimpleField("NumberOfPlants", typeof(int));
                        // In this older layout the plant map is keyed by int;
                        // UpdateSchemasOfSplines later reads these keys as element id values and
                        // rewrites them as unique-id strings in the NewSpline layout.
                        schemaBuilder.AddMapField("UsingPlantsGuidAndPosition", typeof(int), typeof(int));
                        schemaBuilder.AddSimpleField("OFFSET_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("OFFSETMODE_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("MAX_WIDTH_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("MAX_WIDTH_PLANT_MODE", typeof(string));
                        schemaBuilder.AddSimpleField("LEN_SPACING_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("LEN_SPACING_PLANT_MODE", typeof(string));
                        schemaBuilder.AddSimpleField("SOURCE_LINE_PLACEMENT_OFFSET_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("SOURCE_LINE_PLACEMENT_OFFSET_PLANT_MODE", typeof(string));
                        schemaBuilder.AddSimpleField("ROTATION_VALUE_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("ROTATION_VALUE_PLANT_MODE", typeof(string));
                        schemaBuilder.SetSchemaName("SplineParameters");
                        break;
                    case StorageMode.Plant:
                        // Same int-to-int map shape on the plant side; UpdateSchemasOfPlants
                        // converts it to the string-keyed map of NewPlant.
                        schemaBuilder.AddMapField("SplinesConnectedToPlant", typeof(int), typeof(int));
                        var plantGuid = schemaBuilder.AddSimpleField("PlantGuid", typeof(XYZ));
                        plantGuid.SetSpec(SpecTypeId.Custom);
                        schemaBuilder.AddSimpleField("OFFSET_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("OFFSETMODE_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("MAX_WIDTH_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("MAX_WIDTH_PLANT_MODE", typeof(string));
                        schemaBuilder.AddSimpleField("LEN_SPACING_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("LEN_SPACING_PLANT_MODE", typeof(string));
                        schemaBuilder.AddSimpleField("SOURCE_LINE_PLACEMENT_OFFSET_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("SOURCE_LINE_PLACEMENT_OFFSET_PLANT_MODE", typeof(string));
                        schemaBuilder.AddSimpleField("ROTATION_VALUE_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("ROTATION_VALUE_PLANT_MODE", typeof(string));
                        schemaBuilder.SetSchemaName("PlantParameters");
                        break;
                    case StorageMode.Assembly:
                        // The Assembly layout differs from Plant only in its point field, named
                        // TransformGuid, and in having no line map.
                        var fldAssmb = schemaBuilder.AddSimpleField("TransformGuid", typeof(XYZ));
                        fldAssmb.SetSpec(SpecTypeId.Custom);
                        schemaBuilder.AddSimpleField("OFFSET_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("OFFSETMODE_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("MAX_WIDTH_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("MAX_WIDTH_PLANT_MODE", typeof(string));
                        schemaBuilder.AddSimpleField("LEN_SPACING_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("LEN_SPACING_PLANT_MODE", typeof(string));
                        schemaBuilder.AddSimpleField("SOURCE_LINE_PLACEMENT_OFFSET_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("SOURCE_LINE_PLACEMENT_OFFSET_PLANT_MODE", typeof(string));
                        schemaBuilder.AddSimpleField("ROTATION_VALUE_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("ROTATION_VALUE_PLANT_MODE", typeof(string));
                        schemaBuilder.SetSchemaName("AssemblyParameters");
                        break;
                    case StorageMode.LineScatterAsmbl:
                        // ElementId fields hold element references as ids, unlike the unique-id
                        // string keys of the NewPlant and NewSpline maps.
                        schemaBuilder.AddSimpleField("ElIdOfAssemblyParentSpl", typeof(ElementId));
                        schemaBuilder.AddArrayField("UseScatterFormPlantAsTreeID", typeof(string));
                        schemaBuilder.AddSimpleField("ElIdOfAssemblyParentColumnSpl", typeof(ElementId));
                        schemaBuilder.AddSimpleField("PlantsReplacingPlantsValue", typeof(bool));
                        schemaBuilder.AddSimpleField("IsAbsoluteValueSpacing", typeof(bool));
                        schemaBuilder.AddSimpleField("NumberOfPlants", typeof(int));
                        schemaBuilder.AddSimpleField("NumberOfArrayPlants", typeof(int));
                        schemaBuilder.AddSimpleField("ElIdOfAssemblyParentArraySpl", typeof(ElementId));
                        schemaBuilder.AddSimpleField("IsFindingGroundForAll", typeof(bool));
                        schemaBuilder.AddSimpleField("IsFindingGroundForColumnWalls", typeof(bool));
                        // Double fields carry Length or Angle specs, so their values are kept in
                        // Revit internal units and are read and written with a unit of the same
                        // spec.
                        schemaBuilder.AddSimpleField("PerimeterFromBottomGround", typeof(double)).SetSpec(SpecTypeId.Length);
                        schemaBuilder.AddSimpleField("PerimeterToBottomGround", typeof(double)).SetSpec(SpecTypeId.Length);
                        schemaBuilder.AddSimpleField("PerimeterRotationFromMasterGround", typeof(double)).SetSpec(SpecTypeId.Angle);
                        schemaBuilder.AddSimpleField("PerimeterRotationToMasterGround", typeof(double)).SetSpec(SpecTypeId.Angle);
                        schemaBuilder.AddSimpleField("RandomRotationFromMasterGround", typeof(double)).SetSpec(SpecTypeId.Length);
                        // An array of XYZ also needs a spec; this one uses Length, unlike the
                        // Custom spec on the single point fields.
                        schemaBuilder.AddArrayField("ExcludedGroundZones", typeof(XYZ)).SetSpec(SpecTypeId.Length);
                        schemaBuilder.AddSimpleField("IgnoreOutscattering", typeof(bool));
                        schemaBuilder.AddSimpleField("IsParamTreeScatter", typeof(bool));
                        schemaBuilder.AddSimpleField("ParamTreeScatter", typeof(int));
                        schemaBuilder.AddSimpleField("IsToMakeNestedGroupAssemblies", typeof(bool));
                        schemaBuilder.AddSimpleField("RandomRotationFromMasterGroundIsUsed", typeof(bool));
                        schemaBuilder.AddSimpleField("RandomRotationFromMasterGroundIsUsedColumn", typeof(bool));

                        // CreateSplineAssemblies holds a LineScatterModeType name as text;
                        // GatherSplines filters on it and StorageShapes writes it. This layout has
                        // no OFFSET_PLANT field, so code reading OFFSET_PLANT cannot use this
                        // schema.
                        schemaBuilder.AddSimpleField("CreateSplineAssemblies", typeof(string));
                        schemaBuilder.AddSimpleField("OFFSETMODE_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("MAX_WIDTH_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("MAX_WIDTH_PLANT_MODE", typeof(string));
                        schemaBuilder.AddSimpleField("LEN_SPACING_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("LEN_SPACING_PLANT_MODE", typeof(string));
                        schemaBuilder.AddSimpleField("SOURCE_LINE_PLACEMENT_OFFSET_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("SOURCE_LINE_PLACEMENT_OFFSET_PLANT_MODE", typeof(string));
                        schemaBuilder.AddSimpleField("ROTATION_VALUE_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("ROTATION_VALUE_PLANT_MODE", typeof(string));
                        schemaBuilder.SetSchemaName("AssemblyScatterLineConnectionParameters");
                        break;
                    case StorageMode.NewPlant:
                        // NewPlant keys its line map by string, the unique id of each connected
                        // line, with the plant's position index on that line as the value.
                        schemaBuilder.AddMapField("SplinesConnectedToPlant", typeof(string), typeof(int));
                        var newPlantGuid = schemaBuilder.AddSimpleField("PlantGuid", typeof(XYZ));
                        newPlantGuid.SetSpec(SpecTypeId.Custom);
                        schemaBuilder.AddSimpleField("OFFSET_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("OFFSETMODE_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("MAX_WIDTH_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("MAX_WIDTH_PLANT_MODE", typeof(string));
                        schemaBuilder.AddSimpleField("LEN_SPACING_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("LEN_SPACING_PLANT_MODE", typeof(string));
                        schemaBuilder.AddSimpleField("SOURCE_LINE_PLACEMENT_OFFSET_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("SOURCE_LINE_PLACEMENT_OFFSET_PLANT_MODE", typeof(string));
                        schemaBuilder.AddSimpleField("ROTATION_VALUE_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("ROTATION_VALUE_PLANT_MODE", typeof(string));
                        schemaBuilder.SetSchemaName("NewPlantParameters");
                        break;
                    case StorageMode.NewSpline:

                        var splGuids = schemaBuilder.AddSimpleField("SplinesGuid", typeof(XYZ));
                        splGuids.SetSpec(SpecTypeId.Custom);
                        schemaBuilder.AddSimpleField("NumberOfPlants", typeof(int));
                        // NewSpline maps each plant's unique id to its position in the list given
                        // to StorageSpline.
                        schemaBuilder.AddMapField("UsingPlantsGuidAndPosition", typeof(string), typeof(int));
                        schemaBuilder.AddSimpleField("OFFSET_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("OFFSETMODE_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("MAX_WIDTH_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("MAX_WIDTH_PLANT_MODE", typeof(string));
                        schemaBuilder.AddSimpleField("LEN_SPACING_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("LEN_SPACING_PLANT_MODE", typeof(string));
                        schemaBuilder.AddSimpleField("SOURCE_LINE_PLACEMENT_OFFSET_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("SOURCE_LINE_PLACEMENT_OFFSET_PLANT_MODE", typeof(string));
                        schemaBuilder.AddSimpleField("ROTATION_VALUE_PLANT", typeof(string));
                        schemaBuilder.AddSimpleField("ROTATION_VALUE_PLANT_MODE", typeof(string));
                        schemaBuilder.SetSchemaName("NewSplineParameters");
                        break;
                }

                // Finish registers the schema, so later lookups with the same GUID in this session
                // return it instead of building it again.
                sch = schemaBuilder.Finish();
            }
            // Return result
            return sch;
        }

        /// <summary>
        /// Gather spline for finding plants and values
        /// </summary>
        internal static List<string> GatherSplines(Document doc, List<string> elements, StorageMode storageMode)
        {
            // Schema of line scatter assemblies
            var сurData = GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);
            // Collects unique ids of assemblies whose CreateSplineAssemblies value is the Plants
            // mode, reaching them through plants or through lines depending on storageMode; any
            // other mode, or an unregistered LineScatterAsmbl schema, yields an empty list.
            var list = new List<string>();
            if (сurData != null)
            {
                // The field is looked up once and reused for every assembly read below.
                var fld = сurData.GetField("CreateSplineAssemblies");
                switch (storageMode)
                {
                    case StorageMode.NewPlant:
                        // Each id is resolved, cast to FamilyInstance, kept only if it belongs to
                        // an assembly, and replaced by that assembly; the assembly stays when it
                        // carries a LineScatterAsmbl entity marked Plants. Nothing removes
                        // repeats, so two plants in one assembly add its id twice.
                        list.AddRange(elements.Select(x => doc.GetElement(x)).
                            Cast<FamilyInstance>().Where(x => x != null).
                            Where(x => x.AssemblyInstanceId != ElementId.InvalidElementId).
                            Select(x => doc.GetElement(x.AssemblyInstanceId)).
                            Where(x => x.GetEntity(сurData).Schema != null).
                            Where(x => x.GetEntity(сurData).Get<string>(fld) == LineScatterModeType.Plants.ToString()).
                            Select(x => x.UniqueId).ToList());
                        break;
                    case StorageMode.NewSpline:
                        // Lines are read through the NewSpline schema; if that schema is not
                        // registered, this branch adds nothing.
                        var sch = GetStorageIfExist(doc, false, StorageMode.NewSpline);
                        if (sch != null)
                        {
                            foreach (var item in elements)
                            {
                                var el = doc.GetElement(item);
                                var plntsGuidCur = sch.GetField("UsingPlantsGuidAndPosition");
                                // Lines without a NewSpline entity are skipped.
                                if (el.GetEntity(sch).Schema == null)
                                {
                                    continue;
                                }
                                var p = el.GetEntity(sch).Get<IDictionary<string, int>>(plntsGuidCur);
                                // Only lines with at least two stored plants are considered; their
                                // plants are sorted by stored position, so {A:2, B:0, C:1} gives
                                // B, C, A before the assembly check.
                                if (p.Count > 1)
                                {
                                    // The assembly check runs only when listEl.CheckIfNotNull()
                                    // returns true for the resolved list.
                                    List<Element> listEl = p.OrderBy(x => x.Value).Select(x => x.Key).Select(x => doc.GetElement(x)).ToList();
                                    if (listEl.CheckIfNotNull())
                                    {
                                        ElementId idOfAsmbl = null;
                                        // An assembly is taken only when
                                        // AssemblyBL.CheckIfPlantsInOneAssembly returns true and
                                        // hands back a non-null id.
                                        if (AssemblyBL.CheckIfPlantsInOneAssembly(doc, listEl, out idOfAsmbl))
                                        {
                                            if (сurData != null)
                                            {
                                                if (idOfAsmbl != null)
                                                {
                                                    var asmbl = doc.GetElement(idOfAsmbl) as AssemblyInstance;
                                                    if (asmbl.GetEntity(сurData).Schema != null)
                                                    {
                                                        // The comparison is against the enum name as text,
                                                        // the same form StorageShapes compares and writes.
                                                        if (asmbl.GetEntity(сurData).Get<string>(fld) == LineScatterModeType.Plants.ToString())
                                                        {
                                                            list.Add(asmbl.UniqueId);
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
            return list;
        }

        /// <summary>
        /// Provide seting changes that are used both for any splines and any plants
        /// </summary>
        public static void SetConnectionTypeToSpline(Document doc, (string item1, ConnectionLineType item2, string item3) curSpl,
            bool toCreate)
        {
            // Opens and commits its own transaction, so it has to be called while no other
            // transaction is open on doc. With toCreate the NewSpline schema is built first if
            // missing; otherwise a missing schema leaves the commit with nothing changed.
            using (Transaction stor = new Transaction(doc))
            {
                stor.Start("Set modified values in schemas");
                Schema sch = StorageUtils.GetStorageIfExist(doc, toCreate, StorageMode.NewSpline);
                if (sch != null)
                {
                    var connectionLine = sch.GetField("OFFSET_PLANT");
                    var addValuesField = sch.GetField("OFFSETMODE_PLANT");
                    // item1 is a unique id that has to resolve to a CurveElement; item2 goes into
                    // OFFSET_PLANT as its enum name and item3 into OFFSETMODE_PLANT.
                    var curSply = doc.GetElement(curSpl.item1) as CurveElement;
                    Entity entt;
                    // Reusing the existing entity keeps the line's plant map, count and other
                    // fields; a new entity is made only when none exists, so these two writes do
                    // not wipe them.
                    if (curSply.GetEntity(sch).Schema == null)
                    {
                        entt = new Entity(sch);
                    }
                    else
                    {
                        entt = curSply.GetEntity(sch);
                    }
                    entt.Set<string>(connectionLine, curSpl.item2.ToString());
                    entt.Set<string>(addValuesField, curSpl.item3);
                    // Entity values reach the element only through SetEntity; the Set calls alone
                    // change just the in-memory entity.
                    curSply.SetEntity(entt);
                }
                stor.Commit();
            }
        }

        /// <summary>
        /// Method contains invoked methods <see cref="StorageSpline(Document, string, List{string}, bool)"/>
        /// <see cref="StoragePlants(Document, string, List{string}, bool)"/>
        /// that process changes for splines and for plants separately in schema
        /// </summary>
        public static void SetStorage(Document doc, string curSpl, List<string> trees,
            bool toCreate)
        {
            // Writes the line side and then the plant side in two separate transactions; each
            // commits on its own, so an exception in the second leaves the first committed. Needs
            // no transaction open on doc when called.
            using (Transaction stor = new Transaction(doc))
            {
                stor.Start("Set modified values in schemas");
                StorageSpline(doc, curSpl, trees, toCreate);
                stor.Commit();
            }
            // Plants receive curSpl's unique id with each plant's index in trees as its position.
            using (Transaction stor = new Transaction(doc))
            {
                stor.Start("Set modified values in plants schemas");
                StoragePlants(doc, curSpl, trees, toCreate);
                stor.Commit();
            }
        }

        /// <summary>
        /// If spline entity become new then also plants that was connected with them
        /// will be updated with deleting changes.
        /// </summary>
        public static void UpdatePlantStorage(Schema schm, Field fbSplines, List<Element> plantsToModify, string deletedSpline)
        {
            // Removes one line's entry from each plant's string-keyed map; fbSplines must be a
            // field of schm holding IDictionary<string, int>, as in NewPlant. Opens no
            // transaction, so the caller must hold one.
            Entity en;
            foreach (var item in plantsToModify)
            {
                // Plants without an entity for schm are left alone.
                if (item.GetEntity(schm).Schema != null)
                {
                    en = item.GetEntity(schm);
                    var oldData = en.Get<IDictionary<string, int>>(fbSplines);
                    // Remove does nothing when the key is absent, so a plant not linked to
                    // deletedSpline is written back with its map unchanged.
                    oldData.Remove(deletedSpline);
                    // Example: {S1:0, S2:3} minus S1 leaves {S2:3}, which is written back; {S1:0}
                    // minus S1 is empty, so the whole entity is deleted instead.
                    if (oldData.Any())
                    {
                        en.Set<IDictionary<string, int>>(fbSplines, oldData);
                        item.SetEntity(en);
                    }
                    else
                    {
                        // An exception from DeleteEntity is swallowed and the loop goes on with
                        // the next plant.
                        try
                        {
                            item.DeleteEntity(schm);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method is used to update schema of PLANTS that are connected with spline
        /// <br></br>
        /// <para>
        /// If isCreate is true then new schema and new data storage will be created if old didn't exist
        /// </para>
        /// <seealso cref="StorageSpline(Document, string, List{string}, bool)"/>
        /// </summary>
        public static void StoragePlants(Document doc, string curSpl,
            List<string> trees, bool isCreate)
        {
            // Storing setting in array
            Schema sch = StorageUtils.GetStorageIfExist(doc, isCreate, StorageMode.NewPlant);
            // Writes, for every id in trees, the plant's location point and its position on curSpl
            // into its NewPlant entity, merging into the map the plant already has so links to
            // other lines survive. Example: trees [P1, P2, P3] and line S give P2 the entry S→1
            // beside its existing entries. Needs the caller's open transaction.
            if (sch != null)
            {
                // Schemas fields for splines at first
                var fbSplines = sch.GetField("SplinesConnectedToPlant");
                var fbPlant = sch.GetField("PlantGuid");

                // Each id must resolve to an element; positions come from trees.IndexOf, which
                // returns the first match, so an id listed twice gets its first index both times.
                foreach (var item in trees)
                {
                    var el = doc.GetElement(item);
                    Entity en;
                    // Reusing the existing entity keeps the plant's string fields; a new entity is
                    // made only when the plant has none.
                    if (el.GetEntity(sch).Schema == null)
                    {
                        en = new Entity(sch);
                    }
                    else
                    {
                        en = el.GetEntity(sch);
                    }
                    IDictionary<string, int> existingData = null;
                    // The map is read from a fresh GetEntity; if that read throws, an empty map is
                    // used instead.
                    var xy = el.GetEntity(sch);
                    try
                    {
                        existingData = xy.Get<IDictionary<string, int>>(fbSplines);
                    }
                    catch
                    {
                        existingData = new Dictionary<string, int>();
                    }

                    try
                    {
                        var contains = existingData.ContainsKey(curSpl);
                        if (contains)
                        {
                            // An existing key for curSpl is overwritten, so a call with a
                            // reordered trees list updates the position rather than adding a
                            // second entry.
                            existingData[curSpl] = trees.IndexOf(item);
                        }
                        else
                        {
                            // A plant first seen on this line gets a new entry while its entries
                            // for other lines stay.
                            existingData.Add(curSpl, trees.IndexOf(item));
                        }
                        // The plant's location is taken as a LocationPoint; any exception in this
                        // block, including one from an element whose location is not a point, is
                        // caught and that plant keeps its previous data.
                        en.Set<XYZ>(fbPlant, (el.Location as LocationPoint).Point, UnitTypeId.Custom);
                        en.Set<IDictionary<string, int>>(fbSplines, existingData);
                        // Storing on the element happens here; the Set calls above only fill the
                        // entity object.
                        el.SetEntity(en);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// This method is used to update schema of SPLINES
        /// <br></br>
        /// <para>
        /// If isCreate is true then new schema and new data storage will be created if old didn't exist
        /// </para>
        /// <seealso cref="StoragePlants(Document, string, List{string}, bool)"/>
        /// </summary>
        public static void StorageSpline(Document doc, string curSpl,
    List<string> trees, bool isCreate)
        {
            // Storing setting in array
            Schema sch = StorageUtils.GetStorageIfExist(doc, isCreate, StorageMode.NewSpline);
            // Schemas fields for splines at first
            if (sch != null)
            {
                // Schemas fields of plants connection
                var fbPlants = sch.GetField("UsingPlantsGuidAndPosition");
                // Rewrites the NewSpline entity of curSpl with the start point of its curve, a map
                // of every id in trees to its index, and the map's entry count. Unlike
                // StoragePlants the map is built afresh, not merged, so plants missing from trees
                // drop off the line. Needs the caller's open transaction.
                var fbSplines = sch.GetField("SplinesGuid");
                var fbNumOfPlants = sch.GetField("NumberOfPlants");

                // getting existing data of spline
                var totalData = doc.GetElement(curSpl) as CurveElement;
                Entity en;
                // Reusing the existing entity keeps OFFSET_PLANT and the other string fields
                // written by SetConnectionTypeToSpline.
                if (totalData.GetEntity(sch).Schema == null)
                {
                    en = new Entity(sch);
                }
                else
                {
                    en = totalData.GetEntity(sch);
                }
                IDictionary<string, int> existingData = null;
                // Example: trees [A, B, A] gives {A:0, B:1}, because IndexOf returns the first
                // match, and NumberOfPlants becomes 2, the key count rather than the list length
                // 3.
                existingData = new Dictionary<string, int>();

                // Store the line data and update the stored data
                trees.ForEach(x =>
                {
                    // Add items to the data set and update the storage
                    var contains = existingData.ContainsKey(x);
                    // The map starts empty, so this branch is taken only for an id repeated in
                    // trees.
                    if (contains)
                    {
                        existingData[x] = trees.IndexOf(x);
                    }
                    else
                    {
                        existingData.Add(x, trees.IndexOf(x));
                    }
                });

                // Add the data to the entity and set it to the element
                en.Set<XYZ>(fbSplines, totalData.GeometryCurve.GetEndPoint(0), UnitTypeId.Custom);
                // add the updated data to entity schema
                en.Set<IDictionary<string, int>>(fbPlants, existingData);
                // adding num of plants to spline
                en.Set<int>(fbNumOfPlants, existingData.Count);
                // The curve's start point, GetEndPoint(0), goes into SplinesGuid with the Custom
                // unit its spec requires, and SetEntity then stores all three values on the curve.
                totalData.SetEntity(en);
            }
        }

        /// <summary>
        /// Method is used to save shapes of objects for converting
        /// it into <see cref="AssemblyInstance"/> in <see cref="AssemblyBL"/>
        /// </summary>
        public static void StorageShapes(Document doc, Schema curSch, Element asmbl, string lineScOrTreeConnMode,
            bool isUpdater)
        {
            // Marks an assembly's entity in curSch with the mode text in CreateSplineAssemblies,
            // reusing an existing entity so its other fields stay. curSch must contain that field,
            // which among the layouts built here only LineScatterAsmbl does. Needs the caller's
            // open transaction.
            Field curSchfld = curSch.GetField("CreateSplineAssemblies");
            Entity ent;
            if (asmbl.GetEntity(curSch).Schema == null)
            {
                ent = new Entity(curSch);
            }
            else
            {
                ent = asmbl.GetEntity(curSch);
            }
            // Outside updater runs, switching an assembly already marked Plants to Spline shows a
            // warning with the assembly name, but the write below still happens.
            if (!isUpdater)
            {
                if (lineScOrTreeConnMode == LineScatterModeType.Spline.ToString())
                {
                    if (ent.Get<string>(curSchfld) == LineScatterModeType.Plants.ToString())
                    {
                        TaskDialog.Show(LangUtils.Translate("Warning"), LangUtils.Translate("Error while converting plants to spline. Because this assembly was created from plants earlier.") + ":" +
                            Environment.NewLine + Environment.NewLine + asmbl.Name);
                    }
                }
            }
            // After this write, GatherSplines counts the assembly only if lineScOrTreeConnMode
            // equals the Plants enum name.
            ent.Set<string>(curSchfld, lineScOrTreeConnMode);
            asmbl.SetEntity(ent);
        }

        /// <summary>
        ///   Creates detail curves in the view for the passed splines splinesToShow
        ///   and copies the data stored in their Schema to the new curves and connected plants.
        /// </summary>
        public static List<string> CreateSplinesForThisView(Document doc, List<string> splinesToShow, bool isFindExisting, View curView)
        {
            // Get the Schema object
            var sch = GetStorageIfExist(doc, false, StorageMode.NewSpline);
            // Copies each source line as a detail curve in curView, carries over part of its
            // NewSpline entity, and adds the copy to the maps of its plants; returns the copies'
            // unique ids in input order. Both NewSpline and NewPlant schemas must already be
            // registered, or nothing is created and an empty list returns. Needs the caller's open
            // transaction.
            var plantSchm = GetStorageIfExist(doc, false, StorageMode.NewPlant);
            List<string> newSpl = new List<string>();
            CurveElement elOrignl;
            if (sch != null && plantSchm != null)
            {
                // Fields for plants
                var fbPlants = plantSchm.GetField("SplinesConnectedToPlant");
                // Fields of both schms
                var fbSplines = sch.GetField("SplinesGuid");
                // Only SplinesGuid, the plant map, OFFSET_PLANT, OFFSETMODE_PLANT and
                // NumberOfPlants are copied; the source's other string fields are not.
                var fbPlants1 = sch.GetField("UsingPlantsGuidAndPosition");
                var fld = sch.GetField("OFFSET_PLANT");
                var fld1 = sch.GetField("OFFSETMODE_PLANT");
                var fldSpl = sch.GetField("NumberOfPlants");
                foreach (var item in splinesToShow)
                {
                    var test = doc.GetElement(item) as CurveElement;
                    elOrignl = null;
                    IDictionary<string, int> oldData = null;

                    // Ids that do not resolve to a CurveElement are skipped and add nothing to the
                    // result.
                    if (test != null)
                    {
                        // NewDetailCurve needs a curve to start from, so a unit line along Y is
                        // created and its geometry is replaced on the next line by the source's
                        // curve.
                        elOrignl = doc.Create.NewDetailCurve(curView,
                            Line.CreateBound(XYZ.Zero, XYZ.BasisY));
                        (elOrignl.Location as LocationCurve).Curve = (test.Location as LocationCurve).Curve;
                        elOrignl.LineStyle = test.LineStyle;
                        newSpl.Add(elOrignl.UniqueId);

                        // With isFindExisting the copy is recoloured orange through
                        // ConnectionBL.ChangeLineColor.
                        if (isFindExisting)
                        {
                            ConnectionBL.ChangeLineColor(doc, elOrignl.UniqueId, ChangeLineColor.Orange);
                        }

                        // The entity copy runs only when the source line has a NewSpline entity;
                        // otherwise oldData stays null and the plant loop below finds no keys.
                        if (test.GetEntity(sch).Schema != null)
                        {
                            var xEntity = test.GetEntity(sch);
                            var guid = xEntity.Get<XYZ>(fbSplines, UnitTypeId.Custom);
                            oldData = xEntity.Get<IDictionary<string, int>>(fbPlants1);
                            var connLineType = xEntity.Get<string>(fld);
                            var ofsetPlants = xEntity.Get<string>(fld1);
                            Entity en;
                            if (elOrignl.GetEntity(sch).Schema == null)
                            {
                                en = new Entity(sch);
                            }
                            else
                            {
                                en = elOrignl.GetEntity(sch);
                            }
                            en.Set<XYZ>(fbSplines, guid, UnitTypeId.Custom);
                            en.Set<string>(fld, connLineType);
                            en.Set<string>(fld1, ofsetPlants);
                            if (oldData != null)
                            {
                                en.Set<IDictionary<string, int>>(fbPlants1, oldData);
                            }
                            // add num of plants
                            en.Set<int>(fldSpl, oldData.Count);
                            elOrignl.SetEntity(en);
                        }

                        // Obtain schema fiels of plants values
                        var el1 = (oldData?.Keys ?? new List<string>()).Select(x => doc.GetElement(x)).ToList();
                        // Each plant linked to the source gets the copy's unique id with the
                        // position the source had; the source's entry stays, so the plant ends up
                        // linked to both lines. When the source id is absent, TryGetValue leaves
                        // val at 0.
                        foreach (var item1 in el1)
                        {
                            var xEntity = item1.GetEntity(plantSchm);
                            var guidOfSplines = xEntity.Get<IDictionary<string, int>>(fbPlants);
                            // gettuing removing element
                            var oldIndex = guidOfSplines.TryGetValue(test.UniqueId, out int val);
                            // value of removing element
                            guidOfSplines.Add(elOrignl.UniqueId, val);
                            // The grown map goes back on the entity, and SetEntity puts the entity
                            // on the plant.
                            xEntity.Set<IDictionary<string, int>>(fbPlants, guidOfSplines);
                            item1.SetEntity(xEntity);
                        }
                    }
                }
            }
            // Holds the unique ids of the detail curves made above, one per source id that
            // resolved to a curve.
            return newSpl;
        }

        /// <summary>
        /// Method is used to create data in schemas of plants with additional elements
        /// </summary>
        public static void UpdateSchemasOfPlants(Document doc, List<string> uniqueIdsOfElements)
        {
            // Get old schema of plants
            var sch = StorageUtils.GetStorageIfExist(doc, false, StorageMode.Plant);
            // Create new schemas
            var schNew = StorageUtils.GetStorageIfExist(doc, true, StorageMode.NewPlant);
            // Moves plant data from the older Plant layout to NewPlant. NewPlant is built if
            // missing before the old-schema check, so it exists even when the method returns early
            // for lack of an old schema. Needs the caller's open transaction.
            if (sch == null)
            {
                return;
            }

            // Old schemas fields for plants
            var fbSplines = sch.GetField("SplinesConnectedToPlant");
            // Each old field is copied into the new field with the same name, fld to fldNew, fld1
            // to fldNew1 and so on.
            var fbPlants = sch.GetField("PlantGuid");
            var fld = sch.GetField("OFFSET_PLANT");
            var fld1 = sch.GetField("OFFSETMODE_PLANT");
            var fld2 = sch.GetField("MAX_WIDTH_PLANT");
            var fld3 = sch.GetField("MAX_WIDTH_PLANT_MODE");
            var fld4 = sch.GetField("LEN_SPACING_PLANT");
            var fld5 = sch.GetField("LEN_SPACING_PLANT_MODE");
            var fld6 = sch.GetField("SOURCE_LINE_PLACEMENT_OFFSET_PLANT");
            var fld7 = sch.GetField("SOURCE_LINE_PLACEMENT_OFFSET_PLANT_MODE");
            var fld8 = sch.GetField("ROTATION_VALUE_PLANT");
            var fld9 = sch.GetField("ROTATION_VALUE_PLANT_MODE");

            // New schemas fields for plants
            var fbSplinesNew = schNew.GetField("SplinesConnectedToPlant");
            var fbPlantsNew = schNew.GetField("PlantGuid");
            var fldNew = schNew.GetField("OFFSET_PLANT");
            var fldNew1 = schNew.GetField("OFFSETMODE_PLANT");
            var fldNew2 = schNew.GetField("MAX_WIDTH_PLANT");
            var fldNew3 = schNew.GetField("MAX_WIDTH_PLANT_MODE");
            var fldNew4 = schNew.GetField("LEN_SPACING_PLANT");
            var fldNew5 = schNew.GetField("LEN_SPACING_PLANT_MODE");
            var fldNew6 = schNew.GetField("SOURCE_LINE_PLACEMENT_OFFSET_PLANT");
            var fldNew7 = schNew.GetField("SOURCE_LINE_PLACEMENT_OFFSET_PLANT_MODE");
            var fldNew8 = schNew.GetField("ROTATION_VALUE_PLANT");
            var fldNew9 = schNew.GetField("ROTATION_VALUE_PLANT_MODE");

            Entity entOld, entNew;

            foreach (var item in uniqueIdsOfElements)
            {
                var el = doc.GetElement(item);
                if (el != null)
                {
                    // Only ids that resolve and carry an old Plant entity are moved; others are
                    // passed over.
                    if (el.GetEntity(sch).Schema != null)
                    {
                        entOld = el.GetEntity(sch);
                        var plntGuid = entOld.Get<XYZ>(fbPlants, UnitTypeId.Custom);
                        // The old map is read as IDictionary<int, int> to match the int keys of
                        // the Plant layout.
                        var splinesGuid = entOld.Get<IDictionary<int, int>>(fbSplines);
                        var addOffsetPlants = entOld.Get<string>(fld);
                        var addPlantGrowDirOffset = entOld.Get<string>(fld1);
                        var addPlantGrowSpacing = entOld.Get<string>(fld4);
                        var addPlantMaxGrowSpacing = entOld.Get<string>(fld5);
                        var addPlantMaxWidth = entOld.Get<string>(fld2);
                        var addPlantMaxWidthMode = entOld.Get<string>(fld3);
                        var addPlantOffsetFromSourceLine = entOld.Get<string>(fld6);
                        var addPlantRotFromSourceGround = entOld.Get<string>(fld7);
                        var addPlantRotValue = entOld.Get<string>(fld8);
                        var addPlantRotValueMode = entOld.Get<string>(fld9);

                        // A brand-new entity replaces any NewPlant entity the element had; the old
                        // Plant entity is not deleted, so the element keeps both.
                        entNew = new Entity(schNew);
                        // Store the value in schema
                        entNew.Set<XYZ>(fbPlantsNew, plntGuid, UnitTypeId.Custom);
                        entNew.Set<string>(fldNew, addOffsetPlants);
                        entNew.Set<string>(fldNew1, addPlantGrowDirOffset);
                        entNew.Set<string>(fldNew2, addPlantMaxWidth);
                        entNew.Set<string>(fldNew3, addPlantMaxWidthMode);
                        entNew.Set<string>(fldNew4, addPlantGrowSpacing);
                        entNew.Set<string>(fldNew5, addPlantMaxGrowSpacing);
                        entNew.Set<string>(fldNew6, addPlantOffsetFromSourceLine);
                        entNew.Set<string>(fldNew7, addPlantRotFromSourceGround);
                        entNew.Set<string>(fldNew8, addPlantRotValue);
                        entNew.Set<string>(fldNew9, addPlantRotValueMode);
                        IDictionary<string, int> str = null;
                        // Example: an old entry 350123→2 becomes the unique id of element 350123
                        // mapped to 2; positions carry over unchanged.
                        str = new Dictionary<string, int>();
                        foreach (var item1 in splinesGuid)
                        {
                            // Each key goes int to string to ElementId through Parse. A key whose
                            // line no longer exists is skipped.
                            var el1 = doc.GetElement(ElementId.Parse(item1.Key.ToString()));
                            if (el1 == null)
                                continue;
                            str.Add(el1.UniqueId, item1.Value);
                        }
                        entNew.Set<IDictionary<string, int>>(fbSplinesNew, str);
                        el.SetEntity(entNew);
                    }
                }
            }
        }

        /// <summary>
        /// Method is used to create data in schemas of splines with additional elements
        /// </summary>
        public static void UpdateSchemasOfSplines(Document doc, List<string> uniqueIdsOfElements)
        {
            // Old and new schemas of splines
            var sch = StorageUtils.GetStorageIfExist(doc, false, StorageMode.Spline);
            // The same move for lines: Spline-layout entities are copied into NewSpline with
            // integer plant keys turned into unique ids. NewSpline is built if missing before the
            // early return taken when no old Spline schema is registered.
            var schNew = StorageUtils.GetStorageIfExist(doc, true, StorageMode.NewSpline);
            if (sch == null)
            {
                return;
            }
            Entity entOld, entNew;

            var fbPlants = sch.GetField("UsingPlantsGuidAndPosition");
            var fbSplines = sch.GetField("SplinesGuid");
            var fldLenOfSplines = sch.GetField("NumberOfPlants");
            var fld = sch.GetField("OFFSET_PLANT");
            var fld1 = sch.GetField("OFFSETMODE_PLANT");
            var fld2 = sch.GetField("MAX_WIDTH_PLANT");
            var fld3 = sch.GetField("MAX_WIDTH_PLANT_MODE");
            var fld4 = sch.GetField("LEN_SPACING_PLANT");
            var fld5 = sch.GetField("LEN_SPACING_PLANT_MODE");
            var fld6 = sch.GetField("SOURCE_LINE_PLACEMENT_OFFSET_PLANT");
            var fld7 = sch.GetField("SOURCE_LINE_PLACEMENT_OFFSET_PLANT_MODE");
            var fld8 = sch.GetField("ROTATION_VALUE_PLANT");
            var fld9 = sch.GetField("ROTATION_VALUE_PLANT_MODE");

            var fbPlantsNew = schNew.GetField("UsingPlantsGuidAndPosition");
            var fbSplinesNew = schNew.GetField("SplinesGuid");
            var fldLenOfSplinesNew = schNew.GetField("NumberOfPlants");
            var fldNew = schNew.GetField("OFFSET_PLANT");
            var fldNew1 = schNew.GetField("OFFSETMODE_PLANT");
            var fldNew2 = schNew.GetField("MAX_WIDTH_PLANT");
            var fldNew3 = schNew.GetField("MAX_WIDTH_PLANT_MODE");
            var fldNew4 = schNew.GetField("LEN_SPACING_PLANT");
            var fldNew5 = schNew.GetField("LEN_SPACING_PLANT_MODE");
            var fldNew6 = schNew.GetField("SOURCE_LINE_PLACEMENT_OFFSET_PLANT");
            var fldNew7 = schNew.GetField("SOURCE_LINE_PLACEMENT_OFFSET_PLANT_MODE");
            var fldNew8 = schNew.GetField("ROTATION_VALUE_PLANT");
            var fldNew9 = schNew.GetField("ROTATION_VALUE_PLANT_MODE");

            foreach (var item in uniqueIdsOfElements)
            {
                var el = doc.GetElement(item);
                if (el != null)
                {
                    if (el.GetEntity(sch).Schema != null)
                    {
                        entOld = el.GetEntity(sch);
                        // NumberOfPlants is copied as stored rather than recounted, so it keeps
                        // the old count even when plant keys are dropped below.
                        var connectionTypeText = entOld.Get<int>(fldLenOfSplines);
                        var plntGuid = entOld.Get<XYZ>(fbSplines, UnitTypeId.Custom);
                        var plantPointGuids = entOld.Get<IDictionary<int, int>>(fbPlants);
                        var addOffsetPlants = entOld.Get<string>(fld);
                        var addPlantGrowDirOffset = entOld.Get<string>(fld1);
                        var addPlantGrowSpacing = entOld.Get<string>(fld4);
                        var addPlantMaxGrowSpacing = entOld.Get<string>(fld5);
                        var addPlantMaxWidth = entOld.Get<string>(fld2);
                        var addPlantMaxWidthMode = entOld.Get<string>(fld3);
                        var addPlantOffsetFromSourceLine = entOld.Get<string>(fld6);
                        var addPlantRotFromSourceGround = entOld.Get<string>(fld7);
                        var addPlantRotValue = entOld.Get<string>(fld8);
                        var addPlantRotValueMode = entOld.Get<string>(fld9);

                        entNew = new Entity(schNew);
                        // The count, the point and all ten string fields are copied field for
                        // field into a fresh NewSpline entity.
                        entNew.Set<int>(fldLenOfSplinesNew, connectionTypeText);
                        entNew.Set<XYZ>(fbSplinesNew, plntGuid, UnitTypeId.Custom);
                        entNew.Set<string>(fldNew, addOffsetPlants);
                        entNew.Set<string>(fldNew1, addPlantGrowDirOffset);
                        entNew.Set<string>(fldNew2, addPlantMaxWidth);
                        entNew.Set<string>(fldNew3, addPlantMaxWidthMode);
                        entNew.Set<string>(fldNew4, addPlantGrowSpacing);
                        entNew.Set<string>(fldNew5, addPlantMaxGrowSpacing);
                        entNew.Set<string>(fldNew6, addPlantOffsetFromSourceLine);
                        entNew.Set<string>(fldNew7, addPlantRotFromSourceGround);
                        entNew.Set<string>(fldNew8, addPlantRotValue);
                        entNew.Set<string>(fldNew9, addPlantRotValueMode);
                        IDictionary<string, int> str = null;
                        str = new Dictionary<string, int>();
                        // Each int key is parsed as an element id; keys whose element no longer
                        // exists are dropped, the same rule UpdateSchemasOfPlants applies.
                        foreach (var item1 in plantPointGuids)
                        {
                            var el1 = doc.GetElement(ElementId.Parse(item1.Key.ToString()));
                            if (el1 == null)
                                continue;
                            str.Add(el1.UniqueId, item1.Value);
                        }
                        entNew.Set<IDictionary<string, int>>(fbPlantsNew, str);
                        // The old Spline entity stays on the element next to the new one.
                        el.SetEntity(entNew);
                    }
                }
            }
        }

        /// <summary>
        /// Getting Guid of schema for specific mode that is passed in argument <para><b>guid of transform</b></para>
        /// </summary>
        public static string GetStorageGuid(StorageMode modeStorage)
        {
            // Returns the GUID text for seven modes, the same values GetStorageIfExist uses; modes
            // without a case return the value set before the switch.
            var guidOfStorage = string.Empty;
            switch (modeStorage)
            {
                case StorageMode.Assembly:
                    // DEFAULT
                    guidOfStorage = "b69dfbee-3a6a-43c7-8c84-271b264a9e50";
                    break;
                case StorageMode.NewSpline:
                    guidOfStorage = NEWSPLSTORAGEGUID_2024;
                    break;
                case StorageMode.AreaScatterAsmbl:
                    // Area Scatter
                    // DESCRIPTION:
                    // This storage is used for making new Area Scatter Assemblies
                    guidOfStorage = "16c29c6c-f1de-4f45-852f-ef1133d485af";
                    break;
                case StorageMode.NewPlant:
                    guidOfStorage = NEWPLANTSTORAGEGUID_2024;
                    break;
                case StorageMode.Spline:
                    guidOfStorage = "6476f94a-a1f6-4619-bb87-478c59e7e2ce";
                    break;
                case StorageMode.LineScatterAsmbl:
                    // Line Scatter - new version, that is inherited from past
                    // DESCRIPTION:
                    // This storage is used for making new Line Scatter Assemblies and saving their parameters
                    guidOfStorage = "d525d908-8d9c-4b11-8c2c-b90788d29d1a";
                    break;
                case StorageMode.Plant:
                    guidOfStorage = "bb114c3d-8580-478a-aecf-ed386f02591f";
                    break;
            }
            return guidOfStorage;
        }

    }
}
