/*
 * Stores the links between plants (trees) and the spline curves that join them in Revit extensible
 * storage, and moves that data from older schemas to newer ones. GetStorageIfExist turns a
 * StorageMode into a schema GUID, looks the schema up and, when asked, registers it with the field
 * layout for that mode; every other method starts from it. StorageSpline puts an ordered map of
 * tree UniqueIds, the curve's start point and a tree count on a curve, and StoragePlants puts the
 * reverse entry (spline UniqueId to the plant's position) on each plant, so the two maps have to
 * be kept in step. SetStorage and SetConnectionTypeToSpline open their own transactions, while the
 * other writers call SetEntity directly and need a transaction the caller has already started.
 * UpdateSchemasOfPlants and UpdateSchemasOfSplines copy entities under the old Spline and Plant
 * schemas into the New* schemas, rewriting integer-keyed maps as UniqueId-keyed ones.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TestTreeApp.Handlers;
using TestTreeApp.TreeConnection;

namespace TestTreeApp.Common
{
    public static partial class StorageUtils
    {
        /// <summary>
        /// The GUID strings below are identities for Schema.Lookup and SchemaBuilder. Entities
        /// already saved in a document can only be read back under the same GUID they were written
        /// with, so changing one of these values makes existing data unreachable.
        /// </summary>
        public const string NEWPLANTSTORAGEGUID_2024 = "1268ef7d-3298-49b7-b0eb-3f9af186bb38";
        public const string NEWSPLSTORAGEGUID_2024 = "083597d8-d4b3-4490-b106-cdcd3879652d";

        /// <summary>
        /// GetStorageIfExist and GetStorageGuid use this value for StorageMode.NewPlant, and the
        /// next constant for StorageMode.NewSpline.
        /// </summary>
        public const string NEWPLANTSTORAGEGUID = "95325abe-912e-4399-b9e3-85f0a53a52e5";
        public const string NEWSPLSTORAGEGUID = "41cb3ffe-3cd3-4d57-8bbc-bf9f72f8f828";

        /// <summary>
        /// Returns the schema for modeStorage, or null when it is not registered and toCreate is
        /// false. When toCreate is true and the lookup fails, it builds a new schema. Field layouts
        /// exist for only six of the ten mapped modes: Spline, Plant, Assembly, LineScatterAsmbl,
        /// NewPlant and NewSpline. Callers check the result for null before they use it.
        /// </summary>
        public static Schema GetStorageIfExist(Document doc, bool toCreate, StorageMode modeStorage)
        {
            SchemaBuilder builder;
            String storageGuid = string.Empty;
            // Each mapped mode selects one GUID constant. The same mode-to-GUID choices are
            // repeated in GetStorageGuid, so the two switches have to agree.
            switch (modeStorage)
            {
                case StorageMode.Spline:
                    storageGuid = StorageUtils.SPLINESTORAGEGUID;
                    break;
                case StorageMode.Plant:
                    storageGuid = StorageUtils.PLANTSTORAGEGUID;
                    break;
                case StorageMode.Assembly:
                    storageGuid = StorageUtils.ASSEMBLYSTORAGEGUID;
                    break;
                case StorageMode.LineScatterAsmbl:
                    storageGuid = StorageUtils.LINESCATTERASSEMBLYSTORAGEGUID;
                    break;
                case StorageMode.AreaScatterAsmbl:
                    storageGuid = StorageUtils.AREASCATTERASSEMBLYSTORAGEGUID;
                    break;
                case StorageMode.NewPlant:
                    storageGuid = StorageUtils.NEWPLANTSTORAGEGUID;
                    break;
                case StorageMode.NewSpline:
                    storageGuid = StorageUtils.NEWSPLSTORAGEGUID;
                    break;
                case StorageMode.PlantingRegionAssemblyRead:
                    storageGuid = StorageUtils.PLANTINGREGIONASSEMBLYSTORAGEGUID;
                    break;
                case StorageMode.PlantingRegionRead:
                    storageGuid = StorageUtils.PLANTINGREGIONSTORAGEGUID;
                    break;
                case StorageMode.AssemblyContentSettingsRead:
                    storageGuid = StorageUtils.ASSEMBLYCONTENTSETTINGS;
                    break;
            }

            // The lookup is by GUID alone. The doc argument plays no part in finding the schema.
            Schema curSch = Schema.Lookup(new Guid(storageGuid));
            // A schema that already exists is returned unchanged. Adding or retyping a field in
            // the cases below therefore does nothing for a GUID that is already registered, which
            // is why the New* modes carry their own GUIDs.
            if (curSch == null && toCreate)
            {
                builder = new SchemaBuilder(new Guid(storageGuid));
                // Read access is set to public. The builder's default write access is left
                // unchanged.
                builder.SetReadAccessLevel(AccessLevel.Public);
                switch (modeStorage)
                {
                    case StorageMode.Spline:
                        // XYZ fields need a spec. With SpecTypeId.Custom, every Get and Set of
                        // this field elsewhere passes UnitTypeId.Custom, so coordinates are stored
                        // as given, without unit conversion.
                        var fb = builder.AddSimpleField("endSpltCoords", typeof(XYZ));
                        fb.SetSpec(SpecTypeId.Custom);
                        builder.AddSimpleField("treesCount", typeof(int));
                        // In the Spline layout the tree map is keyed by int, which
                        // UpdateSchemasOfSplines reads back as element id values. NewSpline keeps
                        // the same field name with string keys.
                        builder.AddMapField("treesIdsAndOrdInds", typeof(int), typeof(int));
                        builder.AddSimpleField("generalSplineType", typeof(string));
                        builder.AddSimpleField("generalSplineColumnType", typeof(string));

                        builder.AddSimpleField("trunkSplineType", typeof(string));
                        builder.AddSimpleField("trunkSplineColumnType", typeof(string));
                        builder.AddSimpleField("trunkSplineColor", typeof(string));

                        builder.AddSimpleField("crownSplineType", typeof(string));
                        builder.AddSimpleField("crownSplineColumnType", typeof(string));
                        builder.AddSimpleField("crownSplineColor", typeof(string));
                        builder.AddSimpleField("trackSplineYesNo", typeof(string));
                        builder.AddSimpleField("trackSplineColor", typeof(string));

                        // The Spline layout and the NewSpline layout share this schema name. They
                        // are told apart only by GUID.
                        builder.SetSchemaName(StorageUtils.SPLINESTORAGENAME);
                        break;
                    case StorageMode.Plant:
                        // In the Plant layout the map from spline to order index uses int keys.
                        // UpdateSchemasOfPlants reads it as IDictionary<int, int>, so this key
                        // type has to stay as it is.
                        builder.AddMapField("plantIdAndSplIds", typeof(int), typeof(int));
                        var fb1 = builder.AddSimpleField("plantCoords", typeof(XYZ));
                        fb1.SetSpec(SpecTypeId.Custom);
                        builder.AddSimpleField("generalSplineType", typeof(string));
                        builder.AddSimpleField("generalSplineColumnType", typeof(string));

                        builder.AddSimpleField("trunkSplineType", typeof(string));
                        builder.AddSimpleField("trunkSplineColumnType", typeof(string));
                        builder.AddSimpleField("trunkSplineColor", typeof(string));

                        builder.AddSimpleField("crownSplineType", typeof(string));
                        builder.AddSimpleField("crownSplineColumnType", typeof(string));
                        builder.AddSimpleField("crownSplineColor", typeof(string));
                        builder.AddSimpleField("trackSplineYesNo", typeof(string));
                        builder.AddSimpleField("trackSplineColor", typeof(string));

                        builder.SetSchemaName(StorageUtils.PLANTNAME);
                        break;
                    case StorageMode.Assembly:
                        var fb2 = builder.AddSimpleField("assemblyCoords", typeof(XYZ));
                        fb2.SetSpec(SpecTypeId.Custom);
                        builder.AddSimpleField("generalSplineType", typeof(string));
                        builder.AddSimpleField("generalSplineColumnType", typeof(string));

                        builder.AddSimpleField("trunkSplineType", typeof(string));
                        builder.AddSimpleField("trunkSplineColumnType", typeof(string));
                        builder.AddSimpleField("trunkSplineColor", typeof(string));

                        builder.AddSimpleField("crownSplineType", typeof(string));
                        builder.AddSimpleField("crownSplineColumnType", typeof(string));
                        builder.AddSimpleField("crownSplineColor", typeof(string));
                        builder.AddSimpleField("trackSplineYesNo", typeof(string));
                        builder.AddSimpleField("trackSplineColor", typeof(string));

                        builder.SetSchemaName(StorageUtils.ASSEMBLYNAME);
                        break;
                    case StorageMode.LineScatterAsmbl:
                        // This layout holds the line and cylinder scatter settings of an assembly.
                        // The catsID field is the one that StorageShapes writes and
                        // GetConnectedAssemblyIds filters on.
                        builder.AddSimpleField("lineParamCrownSpiralDensityDenId", typeof(ElementId));
                        builder.AddArrayField("crRefArrId", typeof(string));
                        builder.AddSimpleField("lineScatHostCrownCollectorId", typeof(ElementId));
                        builder.AddSimpleField("isCrownSpiral", typeof(bool));
                        builder.AddSimpleField("isTrunkSpiral", typeof(bool));
                        builder.AddSimpleField("tmpLineNum", typeof(int));
                        builder.AddSimpleField("tmpCylNum", typeof(int));
                        builder.AddSimpleField("trScatCollectorIntId", typeof(ElementId));
                        builder.AddSimpleField("isNthLine", typeof(bool));
                        builder.AddSimpleField("isNthCylinder", typeof(bool));
                        // Fields given SpecTypeId.Length or SpecTypeId.Angle take values in Revit
                        // internal units, so a caller must pass a matching unit when it sets them.
                        builder.AddSimpleField("distBetwLines", typeof(double)).SetSpec(SpecTypeId.Length);
                        builder.AddSimpleField("distBetwCylinders", typeof(double)).SetSpec(SpecTypeId.Length);
                        builder.AddSimpleField("acuteAngle", typeof(double)).SetSpec(SpecTypeId.Angle);
                        builder.AddSimpleField("omegaAngle", typeof(double)).SetSpec(SpecTypeId.Angle);
                        builder.AddSimpleField("distBetwPoints", typeof(double)).SetSpec(SpecTypeId.Length);
                        builder.AddArrayField("startEndPoints", typeof(XYZ)).SetSpec(SpecTypeId.Length);
                        builder.AddSimpleField("secondStepPerf", typeof(bool));
                        builder.AddSimpleField("fourthStepPerf", typeof(bool));
                        builder.AddSimpleField("lineScatDivideSeg", typeof(int));
                        builder.AddSimpleField("ifFromAllCrns", typeof(bool));
                        builder.AddSimpleField("selectedAreaRegAsmblID", typeof(bool));
                        builder.AddSimpleField("ifFromWholeMass", typeof(bool));
                        builder.AddSimpleField("catsID", typeof(string));
                        builder.AddSimpleField("cylTypeName", typeof(string));
                        builder.AddSimpleField("cylFamilyName", typeof(string));
                        builder.AddSimpleField("cylVolParam", typeof(string));
                        builder.AddSimpleField("lineScFamName", typeof(string));
                        builder.AddSimpleField("lineScTypeName", typeof(string));
                        builder.AddSimpleField("lineScLengthParam", typeof(string));
                        builder.AddSimpleField("lineScDiamParam", typeof(string));
                        builder.AddSimpleField("lineScVolRatParam", typeof(string));
                        builder.AddSimpleField("lineParamCrownSpiralDensName", typeof(string));
                        builder.SetSchemaName(StorageUtils.LINESCATTERASSEMBLYNAME);
                        break;
                    case StorageMode.NewPlant:
                        // Each key is the UniqueId of a spline that runs through the plant. The
                        // value is the plant's index in that spline's tree list, as written by
                        // StoragePlants.
                        builder.AddMapField("plantIdAndSplIds", typeof(string), typeof(int));
                        var fb3 = builder.AddSimpleField("plantCoords", typeof(XYZ));
                        fb3.SetSpec(SpecTypeId.Custom);

                        builder.AddSimpleField("generalSplineType", typeof(string));
                        builder.AddSimpleField("generalSplineColumnType", typeof(string));

                        builder.AddSimpleField("trunkSplineType", typeof(string));
                        builder.AddSimpleField("trunkSplineColumnType", typeof(string));
                        builder.AddSimpleField("trunkSplineColor", typeof(string));

                        builder.AddSimpleField("crownSplineType", typeof(string));
                        builder.AddSimpleField("crownSplineColumnType", typeof(string));
                        builder.AddSimpleField("crownSplineColor", typeof(string));
                        builder.AddSimpleField("trackSplineYesNo", typeof(string));
                        builder.AddSimpleField("trackSplineColor", typeof(string));

                        builder.SetSchemaName(StorageUtils.NEWPLANTNAME);
                        break;
                    case StorageMode.NewSpline:
                        var fbn = builder.AddSimpleField("endSpltCoords", typeof(XYZ));
                        fbn.SetSpec(SpecTypeId.Custom);
                        builder.AddSimpleField("treesCount", typeof(int));
                        // Each key is a tree's UniqueId and the value is its position along the
                        // spline. For example, trees [a, b, c] are stored as {a:0, b:1, c:2}.
                        builder.AddMapField("treesIdsAndOrdInds", typeof(string), typeof(int));
                        builder.AddSimpleField("generalSplineType", typeof(string));
                        builder.AddSimpleField("generalSplineColumnType", typeof(string));

                        builder.AddSimpleField("trunkSplineType", typeof(string));
                        builder.AddSimpleField("trunkSplineColumnType", typeof(string));
                        builder.AddSimpleField("trunkSplineColor", typeof(string));

                        builder.AddSimpleField("crownSplineType", typeof(string));
                        builder.AddSimpleField("crownSplineColumnType", typeof(string));
                        builder.AddSimpleField("crownSplineColor", typeof(string));
                        builder.AddSimpleField("trackSplineYesNo", typeof(string));
                        builder.AddSimpleField("trackSplineColor", typeof(string));

                        builder.SetSchemaName(StorageUtils.SPLINESTORAGENAME);
                        break;
                }

                // Finish registers the schema so that later Lookup calls with this GUID return it.
                // Modes that have no layout case reach this point with only the GUID and read
                // access set.
                curSch = builder.Finish();
            }

            return curSch;
        }

        /// <summary>
        /// Gathers the UniqueIds of assemblies or scatter instances linked to the given ids. Only
        /// NewPlant and NewSpline are handled; any other mode, or a document without the
        /// LineScatterAsmbl schema, yields an empty list.
        /// </summary>
        internal static List<string> GetConnectedAssemblyIds(Document doc, List<string> lineScatList, StorageMode mode)
        {
            // Passing false means the query never registers the scatter schema as a side effect.
            Schema lineScatSch = GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);
            List<string> lineScattUnIdsToProcess = new List<string>();
            if (lineScatSch != null)
            {
                // catsID holds the mode string that StorageShapes stores on an assembly.
                var fieldLineScatterType = lineScatSch.GetField("catsID");
                switch (mode)
                {
                    case StorageMode.NewPlant:

                        // In NewPlant mode, every id must resolve to a FamilyInstance, because
                        // Cast throws otherwise. The query keeps instances of the two named types
                        // that have a Symbol and a LineScatterAsmbl entity with a non-empty
                        // catsID, then returns their UniqueIds.
                        lineScattUnIdsToProcess.AddRange(lineScatList.Select(x => doc.GetElement(x)).Cast<FamilyInstance>().Where(x => x.Name == "LineScatterForPlant" || x.Name == "CylinderScatterForPlant").Where(x => x.Symbol != null).Select(x => doc.GetElement(x.Id)).Where(x => x.GetEntity(lineScatSch).Schema != null).Where(x => !string.IsNullOrEmpty(x.GetEntity(lineScatSch).Get<string>(fieldLineScatterType))).Select(x => x.UniqueId).ToList());
                        break;
                    case StorageMode.NewSpline:
                        // In this branch the ids in lineScatList are read with the NewSpline
                        // schema, that is, as curves that carry a tree map.
                        var trunkVisSchm = GetStorageIfExist(doc, false, StorageMode.NewSpline);
                        if (trunkVisSchm != null)
                        {
                            foreach (var id in lineScatList)
                            {

                                var plant = doc.GetElement(id);
                                var splnIdsField = trunkVisSchm.GetField("treesIdsAndOrdInds");
                                // Only splines that link at least two trees go on to the assembly
                                // check.
                                if (plant.GetEntity(trunkVisSchm).Get<IDictionary<string, int>>(splnIdsField).Count > 1)
                                {
                                    // Trees are sorted by their stored order index before they are
                                    // resolved. For example, {"a":1, "b":0} becomes the elements
                                    // [b, a].
                                    List<Element> delPlants = plant.GetEntity(trunkVisSchm).Get<IDictionary<string, int>>(splnIdsField).OrderBy(x => x.Value).Select(x => x.Key).Select(x => doc.GetElement(x)).ToList();
                                    if (CollectionChecks.fh(delPlants))
                                    {
                                        ElementId asId = null;
                                        // CheckIfPlantsInOneAssembly reports through its return
                                        // value whether the plants share an assembly, and passes
                                        // that assembly's id out through asId.
                                        bool checkPlantAsblConfl = TestTreeApp.TreeConnection.AssemblyBL.CheckIfPlantsInOneAssembly(doc, delPlants, out asId);
                                        if (checkPlantAsblConfl)
                                        {
                                            if (lineScatSch != null)
                                            {
                                                if (asId != null)
                                                {
                                                    var assemb0 = doc.GetElement(asId) as AssemblyInstance;
                                                    if (assemb0.GetEntity(lineScatSch).Schema != null)
                                                    {
                                                        // An assembly is collected only when its catsID
                                                        // equals Constants.STRING_NUMBER_1. Any other stored
                                                        // value leaves it out.
                                                        if (assemb0.GetEntity(lineScatSch).Get<string>(fieldLineScatterType) == TestTreeApp.Common.Constants.STRING_NUMBER_1)
                                                        {
                                                            lineScattUnIdsToProcess.Add(assemb0.UniqueId);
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
            // The list may hold the same UniqueId more than once, because nothing removes
            // duplicates.
            return lineScattUnIdsToProcess;
        }

        /// <summary>
        /// Writes the connection type name (Item2) and column type (Item3) onto the curve whose
        /// UniqueId is Item1. It starts its own Transaction, so it must not be called while another
        /// transaction is open on doc. If the schema is missing and toCreate is false, an empty
        /// transaction is committed.
        /// </summary>
        public static void SetConnectionTypeToSpline(Document doc, (string, ConnectionLineType, string) curSpl, bool toCreate)
        {
            using (Transaction tGroup = new Transaction(doc))
            {
                tGroup.Start("Saving Data to Storage");

                var curSchema = GetStorageIfExist(doc, toCreate, StorageMode.NewSpline);
                if (curSchema != null)
                {
                    var car31 = curSchema.GetField("generalSplineType");
                    var car11 = curSchema.GetField("generalSplineColumnType");

                    // Item1 must resolve to a CurveElement, because the entity calls below go
                    // through crCur.
                    var crCur = doc.GetElement(curSpl.Item1) as CurveElement;
                    Entity connectionEntity;
                    // An existing entity is edited in place because SetEntity replaces the whole
                    // entity for this schema. Starting from a new Entity would wipe the stored
                    // tree map, coordinates and count.
                    if (((Element)crCur).GetEntity(curSchema).Schema == null)
                        connectionEntity = new Autodesk.Revit.DB.ExtensibleStorage.Entity(curSchema);
                    else
                    {
                        connectionEntity = ((Element)crCur).GetEntity(curSchema);
                    }

                    // The enum value is stored as its name string, so renaming an enum member
                    // changes what is written here and what earlier data will match.
                    connectionEntity.Set(car31, curSpl.Item2.ToString());
                    connectionEntity.Set(car11, curSpl.Item3);
                    ((Element)crCur).SetEntity(connectionEntity);
                }
                tGroup.Commit();
            }
        }

        /// <summary>
        /// Links spline curSpl to the ordered trees in two separate transactions, the spline first
        /// and the plants second. The spline transaction is committed before the plant write
        /// begins, so if StoragePlants throws, the spline data stays in place and the plant
        /// transaction is rolled back when it is disposed.
        /// </summary>
        public static void SetStorage(Document doc, string curSpl, List<string> trees, bool toCreate)
        {
            using (Transaction tGroup = new Transaction(doc))
            {
                tGroup.Start("Saving Data to Storage");

                StorageSpline(doc, curSpl, trees, toCreate);

                tGroup.Commit();
            }
            using (Transaction tGroup = new Transaction(doc))
            {
                tGroup.Start("Saving Data to Storage");
                StoragePlants(doc, curSpl, trees, toCreate);
                tGroup.Commit();
            }
        }

        /// <summary>
        /// Removes deletedSpline from the spline-to-index map of each plant. The caller has to
        /// supply schm and fbSplines from the NewPlant schema and keep a transaction open. Plants
        /// without an entity are skipped.
        /// </summary>
        public static void UpdatePlantStorage(Schema schm, Field fbSplines, List<Element> plantsToModify, string deletedSpline)
        {
            foreach (var plant in plantsToModify)
            {
                if (plant.GetEntity(schm).Schema is Schema)
                {
                    Entity entSch = plant.GetEntity(schm);
                    IDictionary<String, int> storedSplines = entSch.Get<IDictionary<String, int>>(fbSplines);
                    // Remove does nothing when the key is missing. The plant's map is still
                    // written back unchanged in that case.
                    storedSplines.Remove(deletedSpline);
                    // A map that is left empty means the plant is no longer on any spline, so the
                    // whole entity is deleted, including its coordinates and style fields. For
                    // example, {"s1":0,"s2":3} minus s1 keeps {"s2":3}, while {"s1":0} minus s1
                    // deletes the entity.
                    bool existSch = storedSplines.Any();
                    if (existSch)
                    {
                        entSch.Set<IDictionary<String, int>>(fbSplines, storedSplines);
                        plant.SetEntity(entSch);
                    }
                    else
                    {
                        try
                        {
                            // Any exception thrown by DeleteEntity is swallowed, and the loop
                            // moves on to the next plant.
                            plant.DeleteEntity(schm);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }
        /// <summary>
        /// For each tree, records curSpl together with the tree's index in trees and stores the
        /// tree's location point. Entries for other splines are kept. For example, with trees [t0,
        /// t1, t2], t1 gains "curSpl":1 next to whatever it already holds. The caller must have a
        /// transaction open.
        /// </summary>
        public static void StoragePlants(Document doc, string curSpl, List<string> trees, bool isCreate)
        {
            Schema curSchema = GetStorageIfExist(doc, isCreate, StorageMode.NewPlant);
            if (curSchema != null)
            {
                var fieldTreeIdAndOrderInd = curSchema.GetField("plantIdAndSplIds");
                var fieldCoordsEndSpline = curSchema.GetField("plantCoords");

                foreach (var idCur in trees)
                {
                    var planElem = doc.GetElement(idCur);
                    Entity treeEntity;

                    if (((Element)planElem).GetEntity(curSchema).Schema == null)
                        treeEntity = new Autodesk.Revit.DB.ExtensibleStorage.Entity(curSchema);
                    else
                    {
                        treeEntity = ((Element)planElem).GetEntity(curSchema);
                    }
                    IDictionary<String, int> plantIdAndOrderInd = null;
                    // The entity is read a second time only to take its map. If the read fails, an
                    // empty map is used instead, so a plant with no stored data starts fresh.
                    Entity schemaEntityPlants = ((Element)planElem).GetEntity(curSchema);
                    try
                    {
                        plantIdAndOrderInd = schemaEntityPlants.Get<IDictionary<String, int>>(fieldTreeIdAndOrderInd);
                    }
                    catch
                    {
                        plantIdAndOrderInd = new Dictionary<String, int>();
                    }
                    try
                    {
                        // Both branches leave curSpl mapped to the current index. A spline that is
                        // stored again simply overwrites its old position.
                        bool remFieldIDict = plantIdAndOrderInd.ContainsKey(curSpl);
                        if (remFieldIDict)
                        {
                            // IndexOf returns the first match, so if a tree appears twice in
                            // trees, both writes use the index of its first occurrence.
                            plantIdAndOrderInd[curSpl] = trees.IndexOf(idCur);
                        }
                        else
                        {
                            plantIdAndOrderInd.Add(curSpl, trees.IndexOf(idCur));
                        }

                        // The location is cast to LocationPoint. For a plant without a point
                        // location the cast throws, the catch below swallows the error, and that
                        // plant is left without any update.
                        treeEntity.Set(fieldCoordsEndSpline, ((LocationPoint)planElem.Location).Point, UnitTypeId.Custom);
                        treeEntity.Set(fieldTreeIdAndOrderInd, plantIdAndOrderInd);

                        ((Element)planElem).SetEntity(treeEntity);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the tree map of the curve curSpl from trees, replacing any earlier entries, and
        /// also stores the start point and the tree count. The caller must have a transaction open.
        /// </summary>
        public static void StorageSpline(Document doc, string curSpl, List<string> trees, bool isCreate)
        {
            Schema curSchema = GetStorageIfExist(doc, isCreate, StorageMode.NewSpline);
            if (curSchema != null)
            {
                var fieldTreeIdAndOrderInd = curSchema.GetField("treesIdsAndOrdInds");
                var fieldCoordsEndSpline = curSchema.GetField("endSpltCoords");
                var fieldCountTrees = curSchema.GetField("treesCount");

                XYZ splCoord = null;
                var splCrv = doc.GetElement(curSpl) as CurveElement;
                Entity newEntitySplines;
                if (((Element)splCrv).GetEntity(curSchema).Schema == null)
                    newEntitySplines = new Autodesk.Revit.DB.ExtensibleStorage.Entity(curSchema);
                else
                {
                    newEntitySplines = ((Element)splCrv).GetEntity(curSchema);
                }

                IDictionary<string, int> newMapOfIdAndOrdInd = new Dictionary<string, int> { };
                // Each tree maps to its list position. Duplicate UniqueIds in trees make Add
                // throw, and that exception is not caught here. Inside SetStorage this means the
                // spline transaction is disposed without a commit.
                trees.ForEach(x => newMapOfIdAndOrdInd.Add(x, trees.IndexOf(x)));

                // Endpoint 0 is the start of the curve, even though the field is named
                // endSpltCoords.
                splCoord = splCrv.GeometryCurve.GetEndPoint(0);

                newEntitySplines.Set(fieldTreeIdAndOrderInd, newMapOfIdAndOrdInd);
                newEntitySplines.Set(fieldCoordsEndSpline, splCoord, UnitTypeId.Custom);
                // The count is taken from the map just built. For [a, b, c] it is 3.
                newEntitySplines.Set(fieldCountTrees, newMapOfIdAndOrdInd.Count);
                ((Element)splCrv).SetEntity(newEntitySplines);
            }
        }

        /// <summary>
        /// Stores lineScOrTreeConnMode in the catsID field of asmbl. curSch must therefore contain
        /// catsID, as the LineScatterAsmbl layout does, and the caller must have a transaction
        /// open.
        /// </summary>
        public static void StorageShapes(Document doc, Schema curSch, Autodesk.Revit.DB.Element asmbl, string lineScOrTreeConnMode, bool isUpdater)
        {
            Autodesk.Revit.DB.ExtensibleStorage.Field car39 = curSch.GetField("catsID");

            Autodesk.Revit.DB.ExtensibleStorage.Entity newEntitySplineCrv;
            if (asmbl.GetEntity(curSch).Schema == null)
                newEntitySplineCrv = new Autodesk.Revit.DB.ExtensibleStorage.Entity(curSch);
            else
            {
                newEntitySplineCrv = asmbl.GetEntity(curSch);
            }
            // The inner if is the only statement governed by !isUpdater. The Set and SetEntity
            // calls after it always run.
            if (!isUpdater)
                if (lineScOrTreeConnMode == "Spline2023")
                {
                    var typeGet = newEntitySplineCrv.Get<string>(car39);
                    // If an assembly that already holds Constants.STRING_NUMBER_1 is switched to
                    // "Spline2023", a warning with the assembly name is shown, but the value is
                    // still overwritten.
                    if (typeGet == TestTreeApp.Common.Constants.STRING_NUMBER_1)
                    {
                        TaskDialog.Show(Localizer.Translate("WarningDialogTitle"), Localizer.Translate("WarningDialogMessage") + TestTreeApp.Common.Constants.STRING_NULL + System.Environment.NewLine + System.Environment.NewLine + asmbl.Name);
                    }
                }
            newEntitySplineCrv.Set(car39, lineScOrTreeConnMode);
            asmbl.SetEntity(newEntitySplineCrv);
        }

        /// <summary>
        /// Copies each source curve into curView as a detail curve with the same geometry and line
        /// style, and returns the new UniqueIds. Ids that do not resolve to a CurveElement are
        /// skipped. Nothing is created unless both New* schemas exist. The caller must have a
        /// transaction open.
        /// </summary>
        public static List<string> CreateSplinesForThisView(Document doc, List<string> splinesToShow, bool isFindExisting, View curView)
        {
            Schema sptdata = GetStorageIfExist(doc, false, StorageMode.NewSpline);
            Schema sptPlantData = GetStorageIfExist(doc, false, StorageMode.NewPlant);
            List<string> result = new List<string>();
            if (sptPlantData != null && sptdata != null)
            {


                var fieldMapTreeIdAndSplinOrderInd = sptPlantData.GetField("plantIdAndSplIds");
                var fieldEndCoords = sptdata.GetField("endSpltCoords");
                var fieldMapTreeIdAndSplinOrderIndSpline = sptdata.GetField("treesIdsAndOrdInds");
                var fieldCol11 = sptdata.GetField("generalSplineType");
                var fieldCol11sp = sptdata.GetField("generalSplineColumnType");
                var fieldTreesCount = sptdata.GetField("treesCount");

                foreach (var trSpl in splinesToShow)
                {
                    var crCur = doc.GetElement(trSpl) as CurveElement;
                    CurveElement curveA = null;
                    IDictionary<string, int> splAndOrdIndOrig = null;
                    if (crCur != null)
                    {
                        // NewDetailCurve needs some curve to create the element, so a unit line
                        // along Y is used and then replaced at once by the source geometry.
                        curveA = doc.Create.NewDetailCurve(curView, Line.CreateBound(XYZ.Zero, XYZ.BasisY));
                        ((LocationCurve)curveA.Location).Curve = ((LocationCurve)crCur.Location).Curve;
                        curveA.LineStyle = crCur.LineStyle;
                        result.Add(curveA.UniqueId);
                        if (isFindExisting)
                        {
                            // When isFindExisting is true, each copy is recoloured orange right
                            // after it is created.
                            ConnectionBL.ChangeLineColor(doc, curveA.UniqueId, ChangeLineColor.Orange);
                        }
                        // push map of spline and their order ind to currently created
                        if (crCur.GetEntity(sptdata).Schema != null)
                        {
                            var crvEntity = crCur.GetEntity(sptdata);
                            XYZ splineCoords = crvEntity.Get<XYZ>(fieldEndCoords, UnitTypeId.Custom);
                            splAndOrdIndOrig = crvEntity.Get<IDictionary<string, int>>(fieldMapTreeIdAndSplinOrderIndSpline);
                            var crVal11 = crvEntity.Get<string>(fieldCol11);
                            var crVal11sp = crvEntity.Get<string>(fieldCol11sp);

                            Entity newEntitySpline;
                            if (curveA.GetEntity(sptdata).Schema == null)
                                newEntitySpline = new Entity(sptdata);
                            else
                                newEntitySpline = curveA.GetEntity(sptdata);
                            // Only the start point, the general type fields, the tree map and the
                            // count are copied. The trunk, crown and track fields stay unset on
                            // the copy.
                            newEntitySpline.Set(fieldEndCoords, splineCoords, UnitTypeId.Custom);
                            newEntitySpline.Set(fieldCol11, crVal11);
                            newEntitySpline.Set(fieldCol11sp, crVal11sp);
                            if (splAndOrdIndOrig != null)
                            {
                                newEntitySpline.Set(fieldMapTreeIdAndSplinOrderIndSpline, splAndOrdIndOrig);
                            }
                            newEntitySpline.Set(fieldTreesCount, splAndOrdIndOrig.Count);
                            curveA.SetEntity(newEntitySpline);
                        }
                        // A source curve without stored data gives an empty key set, so no plant
                        // is changed for it.
                        var origTreeIds = splAndOrdIndOrig?.Keys ?? new List<string>();
                        var plants = origTreeIds.Select(doc.GetElement);
                        foreach (var plant in plants)
                        {
                            var plantEntity = plant.GetEntity(sptPlantData);
                            var mapPlantEntity = plantEntity.Get<IDictionary<string, int>>(fieldMapTreeIdAndSplinOrderInd);
                            int ordInd;
                            // The plant gets the new curve at the same order index it has on the
                            // source curve. For example, {"src":2} gains "new":2. If the source
                            // key is missing, TryGetValue leaves ordInd at 0.
                            mapPlantEntity.TryGetValue(crCur.UniqueId, out ordInd);
                            // Add cannot collide here, because curveA was created in this same
                            // loop iteration.
                            mapPlantEntity.Add(curveA.UniqueId, ordInd);
                            plantEntity.Set(fieldMapTreeIdAndSplinOrderInd, mapPlantEntity);
                            plant.SetEntity(plantEntity);
                        }



                    }

                }
            }
            return result;
        }

        /// <summary>
        /// Moves each listed plant's data from the old Plant schema to NewPlant, registering
        /// NewPlant if needed. The old schema has to be registered already, because its fields are
        /// read before the loop starts. The caller must have a transaction open.
        /// </summary>
        public static void UpdateSchemasOfPlants(Document doc, List<string> uniqueIdsOfElements)
        {
            Schema oldSchTrVis = GetStorageIfExist(doc, false, StorageMode.Plant);
            Schema newSchTrVis = GetStorageIfExist(doc, true, StorageMode.NewPlant);


            Entity newEntityPltVisSch;
            Element elCur;
            IDictionary<string, int> omapTempRes;

            var fieldmapOfIdAndSpIds = oldSchTrVis.GetField("plantIdAndSplIds");
            var fieldcoordsOfPlant = oldSchTrVis.GetField("plantCoords");

            var fieldCol11 = oldSchTrVis.GetField("generalSplineType");
            var fieldCol11sp = oldSchTrVis.GetField("generalSplineColumnType");
            var fieldCol14 = oldSchTrVis.GetField("trunkSplineType");
            var fieldCol14sp = oldSchTrVis.GetField("trunkSplineColumnType");
            var fieldCol36 = oldSchTrVis.GetField("trunkSplineColor");
            var fieldCol17 = oldSchTrVis.GetField("crownSplineType");
            var fieldCol17sp = oldSchTrVis.GetField("crownSplineColumnType");
            var fieldCol35 = oldSchTrVis.GetField("crownSplineColor");
            var fieldCol32 = oldSchTrVis.GetField("trackSplineYesNo");
            var fieldCol37 = oldSchTrVis.GetField("trackSplineColor");

            var newfieldmapOfIdAndSpIds = newSchTrVis.GetField("plantIdAndSplIds");
            var newfieldcoordsOfPlant = newSchTrVis.GetField("plantCoords");

            var newfieldCol11 = newSchTrVis.GetField("generalSplineType");
            var newfieldCol11sp = newSchTrVis.GetField("generalSplineColumnType");
            var newfieldCol14 = newSchTrVis.GetField("trunkSplineType");
            var newfieldCol14sp = newSchTrVis.GetField("trunkSplineColumnType");
            var newfieldCol36 = newSchTrVis.GetField("trunkSplineColor");
            var newfieldCol17 = newSchTrVis.GetField("crownSplineType");
            var newfieldCol17sp = newSchTrVis.GetField("crownSplineColumnType");
            var newfieldCol35 = newSchTrVis.GetField("crownSplineColor");
            var newfieldCol32 = newSchTrVis.GetField("trackSplineYesNo");
            var newfieldCol37 = newSchTrVis.GetField("trackSplineColor");

            // Ids that no longer resolve, and elements with no old-schema entity, are skipped.
            foreach (var item in uniqueIdsOfElements)
            {
                elCur = doc.GetElement(item);
                if (elCur == null)
                {
                    continue;
                }
                if (elCur.GetEntity(oldSchTrVis).Schema == null)
                    continue;
                var dataTreeVisSchemaEnt = elCur.GetEntity(oldSchTrVis);

                var plantCoords = dataTreeVisSchemaEnt.Get<XYZ>(fieldcoordsOfPlant, UnitTypeId.Custom);
                var omapOfIdAndSpId = dataTreeVisSchemaEnt.Get<IDictionary<int, int>>(fieldmapOfIdAndSpIds);

                var fieldCol112 = dataTreeVisSchemaEnt.Get<string>(fieldCol11);
                var fieldCol11sp2 = dataTreeVisSchemaEnt.Get<string>(fieldCol11sp);
                var fieldCol142 = dataTreeVisSchemaEnt.Get<string>(fieldCol14);
                var fieldCol14sp2 = dataTreeVisSchemaEnt.Get<string>(fieldCol14sp);
                var fieldCol362 = dataTreeVisSchemaEnt.Get<string>(fieldCol36);
                var fieldCol172 = dataTreeVisSchemaEnt.Get<string>(fieldCol17);
                var fieldCol17sp2 = dataTreeVisSchemaEnt.Get<string>(fieldCol17sp);
                var fieldCol352 = dataTreeVisSchemaEnt.Get<string>(fieldCol35);
                var fieldCol322 = dataTreeVisSchemaEnt.Get<string>(fieldCol32);
                var fieldCol372 = dataTreeVisSchemaEnt.Get<string>(fieldCol37);

                // A fresh entity is written, so any NewPlant data already on the element is
                // replaced, not merged. The old-schema entity stays on the element.
                newEntityPltVisSch = new Autodesk.Revit.DB.ExtensibleStorage.Entity(newSchTrVis);
                newEntityPltVisSch.Set(newfieldcoordsOfPlant, plantCoords, UnitTypeId.Custom);
                newEntityPltVisSch.Set(newfieldCol11, fieldCol112);
                newEntityPltVisSch.Set(newfieldCol11sp, fieldCol11sp2);
                newEntityPltVisSch.Set(newfieldCol14, fieldCol142);
                newEntityPltVisSch.Set(newfieldCol14sp, fieldCol14sp2);
                newEntityPltVisSch.Set(newfieldCol36, fieldCol362);
                newEntityPltVisSch.Set(newfieldCol17, fieldCol172);
                newEntityPltVisSch.Set(newfieldCol17sp, fieldCol17sp2);
                newEntityPltVisSch.Set(newfieldCol35, fieldCol352);
                newEntityPltVisSch.Set(newfieldCol32, fieldCol322);
                newEntityPltVisSch.Set(newfieldCol37, fieldCol372);

                omapTempRes = null;
                omapTempRes = new Dictionary<string, int>();
                // Each old integer key is turned back into an ElementId and resolved in this
                // document to get its UniqueId. For example, {312:2} becomes {"<uid of element
                // 312>":2}. A key whose element is gone is skipped.
                foreach (var cur in omapOfIdAndSpId)
                {
                    var crvOrigin = doc.GetElement(new ElementId(cur.Key));
                    if (crvOrigin == null)
                        continue;
                    omapTempRes.Add(crvOrigin.UniqueId, cur.Value);
                }

                newEntityPltVisSch.Set(newfieldmapOfIdAndSpIds, omapTempRes);
                elCur.SetEntity(newEntityPltVisSch);
            }
        }

        /// <summary>
        /// Moves spline data from the old spline storage schema to the new one.
        /// </summary>
        public static void UpdateSchemasOfSplines(Document doc, List<string> uniqueIdsOfElements)
        {
            // As in the plant migration, the old Spline schema must already be registered, while
            // NewSpline is created if needed. The caller must have a transaction open.
            Schema oldSchSplntVis = GetStorageIfExist(doc, false, StorageMode.Spline);
            Schema newSchSplntVis = GetStorageIfExist(doc, true, StorageMode.NewSpline);


            Entity newEntity;
            Element elCur;
            IDictionary<string, int> omapTemp;

            var fieldmapOfIdAndSpIds = oldSchSplntVis.GetField("treesIdsAndOrdInds");
            var fieldendCoords = oldSchSplntVis.GetField("endSpltCoords");
            var fieldTreesCount = oldSchSplntVis.GetField("treesCount");
            var fieldCol11 = oldSchSplntVis.GetField("generalSplineType");
            var fieldCol11sp = oldSchSplntVis.GetField("generalSplineColumnType");
            var fieldCol14 = oldSchSplntVis.GetField("trunkSplineType");
            var fieldCol14sp = oldSchSplntVis.GetField("trunkSplineColumnType");
            var fieldCol36 = oldSchSplntVis.GetField("trunkSplineColor");
            var fieldCol17 = oldSchSplntVis.GetField("crownSplineType");
            var fieldCol17sp = oldSchSplntVis.GetField("crownSplineColumnType");
            var fieldCol35 = oldSchSplntVis.GetField("crownSplineColor");
            var fieldCol32 = oldSchSplntVis.GetField("trackSplineYesNo");
            var fieldCol37 = oldSchSplntVis.GetField("trackSplineColor");

            var newfieldmapOfIdAndSpIds = newSchSplntVis.GetField("treesIdsAndOrdInds");
            var newfieldendCoords = newSchSplntVis.GetField("endSpltCoords");
            var newfieldTreesCount = newSchSplntVis.GetField("treesCount");
            var newfieldCol11 = newSchSplntVis.GetField("generalSplineType");
            var newfieldCol11sp = newSchSplntVis.GetField("generalSplineColumnType");
            var newfieldCol14 = newSchSplntVis.GetField("trunkSplineType");
            var newfieldCol14sp = newSchSplntVis.GetField("trunkSplineColumnType");
            var newfieldCol36 = newSchSplntVis.GetField("trunkSplineColor");
            var newfieldCol17 = newSchSplntVis.GetField("crownSplineType");
            var newfieldCol17sp = newSchSplntVis.GetField("crownSplineColumnType");
            var newfieldCol35 = newSchSplntVis.GetField("crownSplineColor");
            var newfieldCol32 = newSchSplntVis.GetField("trackSplineYesNo");
            var newfieldCol37 = newSchSplntVis.GetField("trackSplineColor");

            foreach (var item in uniqueIdsOfElements)
            {
                elCur = doc.GetElement(item);
                if (elCur == null)
                {
                    continue;
                }

                if (elCur.GetEntity(oldSchSplntVis).Schema == null)
                    continue;
                var dataCurVisSchemaEnt = elCur.GetEntity(oldSchSplntVis);
                // The stored count is copied as it is, not recounted. If a tree's element is gone,
                // the rebuilt map loses that key while the count keeps its old value. For example,
                // a count of 3 can end up beside a map of 2 entries.
                var treesCountVal = dataCurVisSchemaEnt.Get<int>(fieldTreesCount);
                var endCoordsVal = dataCurVisSchemaEnt.Get<XYZ>(fieldendCoords, UnitTypeId.Custom);
                var omapTempRes = dataCurVisSchemaEnt.Get<IDictionary<int, int>>(fieldmapOfIdAndSpIds);

                var fieldCol112 = dataCurVisSchemaEnt.Get<string>(fieldCol11);
                var fieldCol11sp2 = dataCurVisSchemaEnt.Get<string>(fieldCol11sp);
                var fieldCol142 = dataCurVisSchemaEnt.Get<string>(fieldCol14);
                var fieldCol14sp2 = dataCurVisSchemaEnt.Get<string>(fieldCol14sp);
                var fieldCol362 = dataCurVisSchemaEnt.Get<string>(fieldCol36);
                var fieldCol172 = dataCurVisSchemaEnt.Get<string>(fieldCol17);
                var fieldCol17sp2 = dataCurVisSchemaEnt.Get<string>(fieldCol17sp);
                var fieldCol352 = dataCurVisSchemaEnt.Get<string>(fieldCol35);
                var fieldCol322 = dataCurVisSchemaEnt.Get<string>(fieldCol32);
                var fieldCol372 = dataCurVisSchemaEnt.Get<string>(fieldCol37);

                newEntity = new Autodesk.Revit.DB.ExtensibleStorage.Entity(newSchSplntVis);

                newEntity.Set(newfieldTreesCount, treesCountVal);
                newEntity.Set(newfieldendCoords, endCoordsVal, UnitTypeId.Custom);
                newEntity.Set(newfieldCol11, fieldCol112);
                newEntity.Set(newfieldCol11sp, fieldCol11sp2);
                newEntity.Set(newfieldCol14, fieldCol142);
                newEntity.Set(newfieldCol14sp, fieldCol14sp2);
                newEntity.Set(newfieldCol36, fieldCol362);
                newEntity.Set(newfieldCol17, fieldCol172);
                newEntity.Set(newfieldCol17sp, fieldCol17sp2);
                newEntity.Set(newfieldCol35, fieldCol352);
                newEntity.Set(newfieldCol32, fieldCol322);
                newEntity.Set(newfieldCol37, fieldCol372);

                omapTemp = null;
                omapTemp = new Dictionary<string, int>();
                // Each integer key is resolved to an element and replaced by that element's
                // UniqueId. Keys whose element is missing are dropped.
                foreach (var cur in omapTempRes)
                {
                    var crvOrigin = doc.GetElement(new ElementId(cur.Key));
                    if (crvOrigin == null)
                        continue;
                    omapTemp.Add(crvOrigin.UniqueId, cur.Value);
                }

                newEntity.Set(newfieldmapOfIdAndSpIds, omapTemp);

                elCur.SetEntity(newEntity);
            }
        }

        /// <summary>
        /// Maps a mode to its schema GUID string without looking anything up. Only seven modes have
        /// a case here; the others, such as PlantingRegionRead, leave the initial string.Empty.
        /// </summary>
        public static string GetStorageGuid(StorageMode modeStorage)
        {
            string storageGuid = string.Empty;
            switch (modeStorage)
            {
                case StorageMode.Assembly:
                    storageGuid = StorageUtils.ASSEMBLYSTORAGEGUID;
                    break;
                case StorageMode.NewSpline:
                    storageGuid = StorageUtils.NEWSPLSTORAGEGUID;
                    break;
                case StorageMode.AreaScatterAsmbl:
                    storageGuid = StorageUtils.AREASCATTERASSEMBLYSTORAGEGUID;
                    break;
                case StorageMode.NewPlant:
                    storageGuid = StorageUtils.NEWPLANTSTORAGEGUID;
                    break;
                case StorageMode.Spline:
                    storageGuid = StorageUtils.SPLINESTORAGEGUID;
                    break;
                case StorageMode.LineScatterAsmbl:
                    storageGuid = StorageUtils.LINESCATTERASSEMBLYSTORAGEGUID;
                    break;
                case StorageMode.Plant:
                    storageGuid = StorageUtils.PLANTSTORAGEGUID;
                    break;

            }
            return storageGuid;

        }
    }
}
