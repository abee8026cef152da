/*
 * Defines and maintains the planting-mix shared parameters on Revit floors. Mix name, spacing and
 * density are bound to floor types. Planting area, plant count, total count and numbered per-plant
 * counts are bound to floor instances. Each Create method writes one definition with a fixed GUID
 * into a temporary shared parameter file, restores the user's file and binds the definition to the
 * Floors category; the Ensure methods call these only when a GUID-based check finds nothing.
 * Setters and clearers look parameters up by the same GUIDs, skip elements that lack them, and
 * open no transaction, so callers must already have one open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Autodesk.Revit.DB;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;


namespace PlantingFamilyManager.Main
{
    /// <summary>
    /// Stateless helpers. The GUID getters are the single source of parameter identity for
    /// creation, existence checks, setters and clearers. If a GUID value changes, lookups by the
    /// new value no longer find parameters bound earlier under the old one.
    /// </summary>
    public static class SoftscapeParametersBL
    {
        /// <summary>
        /// Fixed GUID for the spacing type parameter. Binding, lookup and clearing all key on the
        /// GUID rather than the parameter name, so a renamed parameter is still found.
        /// </summary>
        public static Guid GetSpacingParameterGUID()
        {
            var guid = new Guid("2b8dedd3-1d88-413d-a941-89d2c9e44a3b");
            return guid;
        }

        public static Guid GetDensityParameterGUID()
        {
            var guid = new Guid("676ab60b-67b6-48f9-b2c5-a13550430933");
            return guid;
        }

        public static Guid GetPlantMixNameParameterGUID()
        {
            var guid = new Guid("132102f0-8b77-40cf-91a0-f69f98bfed53");
            return guid;
        }
        public static Guid GetPlantingAreaParameterGUID()
        {
            var planting_area = new Guid("3e017ea4-7285-42f7-9a95-e4fd166a96df");
            return planting_area;
        }

        public static Guid GetPlantCountParameterGUID()
        {
            var plant_count = new Guid("92cb5588-8b2b-44c0-9c7e-0b2f9b4c09dc");
            return plant_count;
        }

        public static Guid GetTotalPlantCountParameterGUID()
        {
            var total_plant_count = new Guid("6bc28168-2cee-466a-83c6-3f6275df2cc4");
            return total_plant_count;
        }

        /// <summary>
        /// Builds the GUID for a numbered count parameter by writing the index as seven zero-padded
        /// digits after a leading "a" in the first group. Index 5 gives
        /// a0000005-b046-469d-99b0-eff253c6e912, and 100 gives
        /// a0000100-b046-469d-99b0-eff253c6e912. A negative index, or one above 9999999, malforms
        /// the first group, so the Guid constructor throws FormatException.
        /// </summary>
        public static Guid GetDynamicCountParameterGUID(int index)
        {
            var guidStr = string.Format("a{0:D7}-b046-469d-99b0-eff253c6e912", index);
            var guid = new Guid(guidStr);
            return guid;
        }

        private static void CreateReadOnlyParameter(Document doc)
        {
            PlantMixParameterSettings.Common.ParameterUtils.CreateReadOnlyParameter(doc);
        }

        /// <summary>
        /// Create Parameters on Document level
        /// </summary>
        /// <param name="doc"></param>
        public static void CreateSpacingParameter(Document doc)
        {
            // The user's current shared parameter file is saved here so it can be put back once
            // the definition has been written to a throwaway file.
            var app = doc.Application;
            var fileName = app.SharedParametersFilename;

            // Appending ".txt" gives a path that File.Create then makes as an empty file.
            // OpenSharedParameterFile therefore opens a file with no groups, and the "Parameters"
            // group and the definition are created fresh in it.
            string spFilePath = Path.GetTempFileName() + ".txt";
            using (FileStream fileStream = File.Create(spFilePath)) { }//make new temp file     
            app.SharedParametersFilename = spFilePath;

            // Multiline text that users can see but not edit, hidden in properties when empty. The
            // fixed GUID makes it the same shared parameter in every project it is added to.
            ExternalDefinitionCreationOptions eDCO = new ExternalDefinitionCreationOptions("mh_PlantMix_Spacing", SpecTypeId.String.MultilineText);
            eDCO.GUID = GetSpacingParameterGUID();
            eDCO.Visible = true;
            eDCO.UserModifiable = false;
            eDCO.HideWhenNoValue = true;
            // The returned definition stays usable after the temp file is deleted below; it is the
            // object bound to the Floors category.
            ExternalDefinition newDef = doc.Application.OpenSharedParameterFile().Groups.Create("Parameters").Definitions.Create(eDCO) as ExternalDefinition;

            // The user's file is restored before the binding step, so the temp file never stays
            // the application's shared parameter file after this method returns normally.
            app.SharedParametersFilename = fileName;//set back shared parameters file
            File.Delete(spFilePath);//delete temp file

            // A type binding on Floors stores one value per floor type, so every floor of a type
            // shows the same spacing text.
            var floorCategory = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Floors);
            CategorySet catSet = app.Create.NewCategorySet();
            catSet.Insert(floorCategory);
            TypeBinding binding = app.Create.NewTypeBinding(catSet);

            // Opens and commits its own transaction, so the method must be called while no other
            // transaction is open on the document.
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Create parameter");
                doc.ParameterBindings.Insert(newDef, binding);
                transaction.Commit();
            }
        }
        /// <summary>
        /// Same temp-file and type-binding sequence as CreateSpacingParameter, for the density text
        /// under its own fixed GUID.
        /// </summary>
        public static void CreateDensityParameter(Document doc)
        {
            var app = doc.Application;
            var fileName = app.SharedParametersFilename;

            string spFilePath = Path.GetTempFileName() + ".txt";
            using (FileStream fileStream = File.Create(spFilePath)) { }//make new temp file     
            app.SharedParametersFilename = spFilePath;

            var externalDefinitionCreationOptions = new ExternalDefinitionCreationOptions("mh_PlantMix_Density", SpecTypeId.String.MultilineText);
            externalDefinitionCreationOptions.GUID = GetDensityParameterGUID();
            externalDefinitionCreationOptions.Visible = true;
            externalDefinitionCreationOptions.UserModifiable = false;
            externalDefinitionCreationOptions.HideWhenNoValue = true;
            var newDef = doc.Application.OpenSharedParameterFile().Groups.Create("Parameters").Definitions.Create(externalDefinitionCreationOptions) as ExternalDefinition;

            app.SharedParametersFilename = fileName;//set back shared parameters file
            File.Delete(spFilePath);//delete temp file

            var floorCategory = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Floors);
            var catSet = app.Create.NewCategorySet();
            catSet.Insert(floorCategory);
            var binding = app.Create.NewTypeBinding(catSet);

            using (var transaction = new Transaction(doc))
            {
                transaction.Start("Create parameter");
                doc.ParameterBindings.Insert(newDef, binding);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Same sequence again for the mix name, which uses single-line text rather than multiline.
        /// </summary>
        public static void CreatePlantMixNameParameter(Document doc)
        {
            var app = doc.Application;
            var fileName = app.SharedParametersFilename;

            string spFilePath = Path.GetTempFileName() + ".txt";
            using (FileStream fileStream = File.Create(spFilePath)) { }//make new temp file     
            app.SharedParametersFilename = spFilePath;

            ExternalDefinitionCreationOptions eDCO = new ExternalDefinitionCreationOptions("mh_PlantMix_Name", SpecTypeId.String.Text);
            eDCO.GUID = GetPlantMixNameParameterGUID();
            eDCO.Visible = true;
            eDCO.UserModifiable = false;
            eDCO.HideWhenNoValue = true;
            ExternalDefinition newDef = doc.Application.OpenSharedParameterFile().Groups.Create("Parameters").Definitions.Create(eDCO) as ExternalDefinition;

            app.SharedParametersFilename = fileName;//set back shared parameters file
            File.Delete(spFilePath);//delete temp file

            var floorCategory = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Floors);
            CategorySet catSet = app.Create.NewCategorySet();
            catSet.Insert(floorCategory);
            TypeBinding binding = app.Create.NewTypeBinding(catSet);

            using (var transaction = new Transaction(doc))
            {
                transaction.Start("Create parameter");
                doc.ParameterBindings.Insert(newDef, binding);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Whether the type carries the spacing parameter that the mix's spacings are written to.
        /// </summary>
        public static bool HasSpacingCalcParameter(HostObjAttributes type)
        {
            // A null type yields false through the null-conditional call rather than throwing.
            return type?.get_Parameter(GetSpacingParameterGUID()) != null;
        }

        public static bool CheckIfSoftscapeParameterExist(Document doc)
        {
            var spacingParameterExist = PlantMixParameterSettings.Common.ParameterUtils.CheckIfParameterExist(doc);
            return spacingParameterExist;
        }

        /// <summary>
        /// Looks only at the first floor type found. A type binding on the Floors category puts the
        /// parameter on every floor type, so one type stands for the rest. FirstElement returns
        /// null when the document has no floor types, and get_Parameter would then throw, so at
        /// least one floor type must exist.
        /// </summary>
        public static bool CheckIfPlantMixNameParameterExist(Document doc)
        {
            var firstElement = new FilteredElementCollector(doc).WhereElementIsElementType().OfClass(typeof(FloorType)).FirstElement();
            var parameter = firstElement.get_Parameter(GetPlantMixNameParameterGUID());
            bool exist = parameter != null ? true : false;
            return exist;
        }

        /// <summary>
        /// Same first-floor-type check as CheckIfPlantMixNameParameterExist, for the spacing GUID.
        /// </summary>
        public static bool CheckIfSpacingParameterExist(Document doc)
        {
            var firstElement = new FilteredElementCollector(doc).WhereElementIsElementType().OfClass(typeof(FloorType)).FirstElement();
            var parameter = firstElement.get_Parameter(GetSpacingParameterGUID());
            bool exist = parameter != null ? true : false;
            return exist;
        }

        /// <summary>
        /// Same first-floor-type check, for the density GUID.
        /// </summary>
        public static bool CheckIfDensityParameterExist(Document doc)
        {
            var firstElement = new FilteredElementCollector(doc).WhereElementIsElementType().OfClass(typeof(FloorType)).FirstElement();
            var parameter = firstElement.get_Parameter(GetDensityParameterGUID());
            bool exist = parameter != null ? true : false;
            return exist;
        }

        public static void SetSoftscapeParameterValue(Document doc, string mixGuid, bool isUpdater)
        {
            PlantMixParameterSettings.Common.ParameterUtils.SetParameterValue(doc, mixGuid, isUpdater);
        }

        /// <summary>
        /// Writes the mix name onto a floor type. An invalid id, an element that is not a host
        /// type, or a type without the parameter leaves the model unchanged. The method starts no
        /// transaction, so the caller must have one open.
        /// </summary>
        public static void SetPlantMixNameParameterValue(Document doc, ElementId floorTypeId, string name)
        {
            // ElementId is a reference type, so a null id and InvalidElementId are both rejected
            // before any lookup.
            var isValid = floorTypeId != null && floorTypeId != ElementId.InvalidElementId;
            if (!isValid) { return; }
            var type = doc.GetElement(floorTypeId) as HostObjAttributes;
            if (type == null) { return; }
            var parameter = type.get_Parameter(GetPlantMixNameParameterGUID());
            if (parameter == null) { return; }
            parameter.Set(name);
        }
        /// <summary>
        /// Writes this mix's spacings onto the floor type as one multiline value. A null mix, a
        /// null type list, an invalid id or a missing parameter returns without writing.
        /// </summary>
        public static void SetSpacingParameterValue(Document doc, ElementId floorTypeId, EnvPlantingGroup currentMix)
        {
            var isValid = floorTypeId != null && floorTypeId != ElementId.InvalidElementId;
            if (!isValid) { return; }
            if (currentMix?.Types == null) { return; }
            var type = doc.GetElement(floorTypeId) as HostObjAttributes;
            if (type == null) { return; }
            var parameter = type.get_Parameter(GetSpacingParameterGUID());
            if (parameter == null) { return; }
            // Deferred query: only mix rows marked as millimetre spacing contribute, and they keep
            // their order in the mix.
            var spacings = currentMix.Types
                .Where(ty => ty.SpacingOrDensity == (int)SpaceOrDensity.SpacingMm)
                .Select(ty => ty.SpacingOrDensityText);

            // All is true on an empty sequence, so a mix with no spacing rows still goes through
            // FormatValues with an empty list. Example: texts 300 and 450 both pass IsDouble, so
            // they are replaced by the FormatValues results for 300.0 and 450.0. If any one text
            // fails IsDouble, every text is written as typed.
            var allSpacingDouble = spacings.All(x => x.IsDouble());
            if (allSpacingDouble)
            {
                spacings = PlantingMixBL.FormatValues(doc,
                    currentMix.Types
                        .Where(ty => ty.SpacingOrDensity == (int)SpaceOrDensity.SpacingMm)
                        .Select(ty => double.Parse(ty.SpacingOrDensityText)).ToList());
            }

            // One value per line, matching the multiline text spec the spacing parameter is
            // created with.
            var spacingText = string.Join(System.Environment.NewLine, spacings);
            parameter.Set(spacingText);
        }
        /// <summary>
        /// Unlike the group overload, writes the given texts as they are, with no number
        /// formatting. The early return tests the result of NoNull, while the join below uses the
        /// original list.
        /// </summary>
        public static void SetSpacingParameterValue(Document doc, ElementId floorTypeId, List<string> spacingsText)
        {
            var isValid = floorTypeId != null && floorTypeId != ElementId.InvalidElementId;
            if (!isValid) { return; }
            var spaces = spacingsText.NoNull();

            if (!spaces.Any()) { return; }
            var type = doc.GetElement(floorTypeId) as HostObjAttributes;
            if (type == null) { return; }
            var parameter = type.get_Parameter(GetSpacingParameterGUID());
            if (parameter == null) { return; }
            var spacingText = string.Join(System.Environment.NewLine, spacingsText);
            parameter.Set(spacingText);
        }
        /// <summary>
        /// Density counterpart of the group spacing overload. It takes rows marked DensityPerHa and
        /// converts them through ToSquareFeetTexts when every text passes IsDouble. The same
        /// empty-mix and raw-text rules apply.
        /// </summary>
        public static void SetDensityParameterValue(Document doc, ElementId floorTypeId, EnvPlantingGroup currentMix)
        {
            var isValid = floorTypeId != null && floorTypeId != ElementId.InvalidElementId;
            if (!isValid) { return; }
            if (currentMix?.Types == null) { return; }
            var type = doc.GetElement(floorTypeId) as HostObjAttributes;
            if (type == null) { return; }
            var parameter = type.get_Parameter(GetDensityParameterGUID());
            if (parameter == null) { return; }
            var densities = currentMix.Types
                .Where(ty => ty.SpacingOrDensity == (int)SpaceOrDensity.DensityPerHa)
                .Select(ty => ty.SpacingOrDensityText);

            var allDensityDouble = densities.All(x => x.IsDouble());
            if (allDensityDouble)
            {
                densities = PlantingMixBL.ToSquareFeetTexts(
                    currentMix.Types
                        .Where(ty => ty.SpacingOrDensity == (int)SpaceOrDensity.DensityPerHa)
                        .Select(ty => double.Parse(ty.SpacingOrDensityText)).ToList());
            }

            var spacingText = string.Join(System.Environment.NewLine, densities);
            parameter.Set(spacingText);
        }

        #region Planting Area, Plant Count, Total Plant Count

        /// <summary>
        /// Unlike the type checks, this scans every shared parameter element in the document. It
        /// counts a match only when the element's definition is bound with an InstanceBinding and
        /// its GUID equals the planting-area GUID. A parameter loaded with a type binding, or not
        /// bound at all, reads as absent.
        /// </summary>
        public static bool CheckIfPlantingAreaParameterExist(Document doc)
        {
            var projectParamBinding = GetParameterBindings(doc);

            var _instances = new FilteredElementCollector(doc).WhereElementIsNotElementType();
            var array1 = _instances.OfClass(typeof(ParameterElement)).ToList();

            foreach (ParameterElement paramElem in array1)
            {
                if (paramElem is SharedParameterElement sharedParamElem)
                {
                    var internalDef = paramElem.GetDefinition();

                    bool isProjectParameter = IsParameter(projectParamBinding, internalDef.Id.ToString());

                    if (isProjectParameter)
                    {
                        var currentGUID = sharedParamElem.GuidValue.ToString();
                        // Both sides come from Guid.ToString with the default format, so string
                        // equality matches exactly when the GUIDs are equal.
                        if (object.Equals(currentGUID, GetPlantingAreaParameterGUID().ToString()))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same instance-binding scan as CheckIfPlantingAreaParameterExist, for the plant-count
        /// GUID.
        /// </summary>
        public static bool CheckIfPlantCountParameterExist(Document doc)
        {
            var projectParamBinding = GetParameterBindings(doc);

            var _instances = new FilteredElementCollector(doc).WhereElementIsNotElementType();
            var array1 = _instances.OfClass(typeof(ParameterElement)).ToList();

            foreach (ParameterElement paramElem in array1)
            {
                if (paramElem is SharedParameterElement sharedParamElem)
                {
                    var internalDef = paramElem.GetDefinition();

                    bool isProjectParameter = IsParameter(projectParamBinding, internalDef.Id.ToString());

                    if (isProjectParameter)
                    {
                        var currentGUID = sharedParamElem.GuidValue.ToString();
                        if (object.Equals(currentGUID, GetPlantCountParameterGUID().ToString()))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same instance-binding scan, for the total-plant-count GUID.
        /// </summary>
        public static bool CheckIfTotalPlantCountParameterExist(Document doc)
        {
            var projectParamBinding = GetParameterBindings(doc);

            var _instances = new FilteredElementCollector(doc).WhereElementIsNotElementType();
            var array1 = _instances.OfClass(typeof(ParameterElement)).ToList();

            foreach (ParameterElement paramElem in array1)
            {
                if (paramElem is SharedParameterElement sharedParamElem)
                {
                    var internalDef = paramElem.GetDefinition();

                    bool isProjectParameter = IsParameter(projectParamBinding, internalDef.Id.ToString());

                    if (isProjectParameter)
                    {
                        var currentGUID = sharedParamElem.GuidValue.ToString();
                        if (object.Equals(currentGUID, GetTotalPlantCountParameterGUID().ToString()))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same temp-file sequence as the type parameters, but area-typed and bound per instance,
        /// so each floor holds its own planted area. It opens its own transaction as well.
        /// </summary>
        public static void CreatePlantingAreaParameter(Document doc)
        {
            var app = doc.Application;
            var fileName = app.SharedParametersFilename;

            string spFilePath = Path.GetTempFileName() + ".txt";
            using (FileStream fileStream = File.Create(spFilePath)) { }
            app.SharedParametersFilename = spFilePath;

            var eDCO = new ExternalDefinitionCreationOptions("Planting_Area", SpecTypeId.Area);
            eDCO.GUID = GetPlantingAreaParameterGUID();
            eDCO.Visible = true;
            eDCO.UserModifiable = false;
            eDCO.HideWhenNoValue = true;
            var newDef = doc.Application.OpenSharedParameterFile().Groups.Create("Parameters").Definitions.Create(eDCO) as ExternalDefinition;

            app.SharedParametersFilename = fileName;
            File.Delete(spFilePath);

            var floorCategory = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Floors);
            CategorySet catSet = app.Create.NewCategorySet();
            catSet.Insert(floorCategory);

            // An instance binding stores a separate value on each floor rather than on its type.
            var instanceBinding = app.Create.NewInstanceBinding(catSet);

            using (var transaction = new Transaction(doc))
            {
                transaction.Start("Create parameter");
                doc.ParameterBindings.Insert(newDef, instanceBinding);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Multiline text holding one count per line, as written by SetPlantCountParameterValue,
        /// bound per floor instance.
        /// </summary>
        public static void CreatePlantCountParameter(Document doc)
        {
            var app = doc.Application;
            var fileName = app.SharedParametersFilename;

            string spFilePath = Path.GetTempFileName() + ".txt";
            using (FileStream fileStream = File.Create(spFilePath)) { }
            app.SharedParametersFilename = spFilePath;

            var eDCO = new ExternalDefinitionCreationOptions("mh_PlantCount", SpecTypeId.String.MultilineText);
            eDCO.GUID = GetPlantCountParameterGUID();
            eDCO.Visible = true;
            eDCO.UserModifiable = false;
            eDCO.HideWhenNoValue = true;
            var newDef = doc.Application.OpenSharedParameterFile().Groups.Create("Parameters").Definitions.Create(eDCO) as ExternalDefinition;

            app.SharedParametersFilename = fileName;
            File.Delete(spFilePath);

            var floorCategory = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Floors);
            CategorySet catSet = app.Create.NewCategorySet();
            catSet.Insert(floorCategory);

            var instanceBinding = app.Create.NewInstanceBinding(catSet);

            using (var transaction = new Transaction(doc))
            {
                transaction.Start("Create parameter");
                doc.ParameterBindings.Insert(newDef, instanceBinding);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Integer parameter for the summed count, bound per floor instance.
        /// </summary>
        public static void CreateTotalPlantCountParameter(Document doc)
        {
            var app = doc.Application;
            var fileName = app.SharedParametersFilename;

            string spFilePath = Path.GetTempFileName() + ".txt";
            using (FileStream fileStream = File.Create(spFilePath)) { }
            app.SharedParametersFilename = spFilePath;

            var eDCO = new ExternalDefinitionCreationOptions("mh_TotalPlantCount", SpecTypeId.Int.Integer);
            eDCO.GUID = GetTotalPlantCountParameterGUID();
            eDCO.Visible = true;
            eDCO.UserModifiable = false;
            eDCO.HideWhenNoValue = true;
            var newDef = doc.Application.OpenSharedParameterFile().Groups.Create("Parameters").Definitions.Create(eDCO) as ExternalDefinition;

            app.SharedParametersFilename = fileName;
            File.Delete(spFilePath);

            var floorCategory = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Floors);
            CategorySet catSet = app.Create.NewCategorySet();
            catSet.Insert(floorCategory);

            var instanceBinding = app.Create.NewInstanceBinding(catSet);

            using (var transaction = new Transaction(doc))
            {
                transaction.Start("Create parameter");
                doc.ParameterBindings.Insert(newDef, instanceBinding);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Writes the raw double. Parameter.Set on an area parameter takes Revit internal units
        /// (square feet), so the caller must pass area in those units. The method needs an open
        /// transaction.
        /// </summary>
        public static void SetPlantingAreaParameterValue(Document doc, ElementId floorId, double area)
        {
            var isValid = floorId != null && floorId != ElementId.InvalidElementId;
            if (!isValid) { return; }
            var floor = doc.GetElement(floorId) as HostObject;
            if (floor == null) { return; }
            var parameter = floor.get_Parameter(GetPlantingAreaParameterGUID());
            if (parameter == null) { return; }
            parameter.Set(area);
        }

        public static void SetTotalPlantCountParameterValue(Document doc, ElementId floorId, List<int> plantCounts)
        {
            var isValid = floorId != null && floorId != ElementId.InvalidElementId;
            if (!isValid) { return; }
            var floor = doc.GetElement(floorId) as HostObject;
            if (floor == null) { return; }
            var parameter = floor.get_Parameter(GetTotalPlantCountParameterGUID());
            if (parameter == null) { return; }

            // A null list, or one where NoNull yields nothing, leaves the total at 0, and 0 is
            // still written. Example: counts 12, 30 and 8 write 50. Enumerable.Sum on int throws
            // OverflowException if the total passes int.MaxValue.
            int total = 0;
            if (plantCounts != null && plantCounts.NoNull().Any())
            {
                total = plantCounts.Sum();
            }

            parameter.Set(total);
        }

        public static void SetPlantCountParameterValue(Document doc, ElementId floorId, List<int> plantCounts)
        {
            var isValid = floorId != null && floorId != ElementId.InvalidElementId;
            if (!isValid) { return; }
            var floor = doc.GetElement(floorId) as HostObject;
            if (floor == null) { return; }
            var parameter = floor.get_Parameter(GetPlantCountParameterGUID());
            if (parameter == null) { return; }

            // Counts are written one per line, so 12 and 30 become two lines. A null or empty list
            // writes an empty string rather than clearing the value.
            string value = string.Empty;
            if (plantCounts != null && plantCounts.NoNull().Any())
            {
                value = string.Join(System.Environment.NewLine, plantCounts);
            }

            parameter.Set(value);
        }

        /// <summary>
        /// Creates and binds one numbered count parameter without opening a transaction. It relies
        /// on the single transaction that EnsureDynamicParameters starts around its loop.
        /// </summary>
        private static void CreateDynamicPlantCountParameter(Document doc, int index)
        {
            // The index is zero-padded to three digits: 7 gives mh_PlantCount_007, while 1000 and
            // above print in full.
            var name = $"mh_PlantCount_{index:000}";
            var guid = GetDynamicCountParameterGUID(index);
            var app = doc.Application;
            var fileName = app.SharedParametersFilename;

            string spFilePath = Path.GetTempFileName() + ".txt";
            using (FileStream fileStream = File.Create(spFilePath)) { }
            app.SharedParametersFilename = spFilePath;

            var eDCO = new ExternalDefinitionCreationOptions(name, SpecTypeId.Int.Integer);
            eDCO.GUID = guid;
            eDCO.Visible = true;
            eDCO.UserModifiable = false;
            eDCO.HideWhenNoValue = true;
            var newDef = doc.Application.OpenSharedParameterFile().Groups.Create("Parameters").Definitions.Create(eDCO) as ExternalDefinition;

            app.SharedParametersFilename = fileName;
            File.Delete(spFilePath);

            var floorCategory = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Floors);
            CategorySet catSet = app.Create.NewCategorySet();
            catSet.Insert(floorCategory);

            var instanceBinding = app.Create.NewInstanceBinding(catSet);
            doc.ParameterBindings.Insert(newDef, instanceBinding);
        }

        /// <summary>
        /// Writes counts to the numbered parameters by position, starting at 1. Counts 12 and 30 go
        /// to mh_PlantCount_001 and mh_PlantCount_002. Values left on indices 3 through 100 from an
        /// earlier, longer list are then cleared.
        /// </summary>
        public static void SetDynamicPlantValues(Document doc, ElementId floorId, List<int> plantCounts)
        {
            var isValid = floorId != null && floorId != ElementId.InvalidElementId;
            if (!isValid) { return; }

            // A null list is treated as empty, so the clearing loop below then wipes indices 1
            // through 100.
            if (plantCounts == null)
            {
                plantCounts = new List<int>();
            }

            var floor = doc.GetElement(floorId) as HostObject;
            if (floor == null) { return; }

            for (int i = 0; i < plantCounts.Count; i++)
            {
                // Positions are shifted by one because parameter numbering starts at 001.
                var pIdx = i + 1;
                var value = plantCounts[i];
                var parameterGuid = GetDynamicCountParameterGUID(pIdx);
                var parameter = floor.get_Parameter(parameterGuid);
                // Missing or read-only parameters are skipped without error, so counts beyond the
                // indices EnsureDynamicParameters created are dropped.
                if (parameter != null && !parameter.IsReadOnly)
                {
                    parameter.Set(value);
                }
            }

            // Clearing stops at index 100. With more than 100 counts, this loop does not run at
            // all.
            int maxParameters = 100;
            for (int i = plantCounts.Count + 1; i <= maxParameters; i++)
            {
                var parameterGuid = GetDynamicCountParameterGUID(i);
                var parameter = floor.get_Parameter(parameterGuid);
                // The HasValue check leaves parameters that are already empty untouched.
                if (parameter != null && !parameter.IsReadOnly && parameter.HasValue)
                {
                    parameter.ClearValue();
                }
            }
        }

        /// <summary>
        /// Clears every numbered count parameter from 1 to 100 that exists, is writable and has a
        /// value. Like the setters, it needs an open transaction.
        /// </summary>
        public static void ClearDynamicPlantValues(Document doc, ElementId floorId)
        {
            var isValid = floorId != null && floorId != ElementId.InvalidElementId;
            if (!isValid) { return; }

            var floor = doc.GetElement(floorId) as HostObject;
            if (floor == null) { return; }

            int maxParameters = 100;
            for (int i = 1; i <= maxParameters; i++)
            {
                var parameterGuid = GetDynamicCountParameterGUID(i);
                var parameter = floor.get_Parameter(parameterGuid);
                if (parameter != null && !parameter.IsReadOnly && parameter.HasValue)
                {
                    parameter.ClearValue();
                }
            }
        }

        /// <summary>
        /// Maps each bound definition's id string to its binding, for lookup by the
        /// instance-parameter checks. An empty binding map yields an empty dictionary, and keys
        /// that are not internal definitions are left out.
        /// </summary>
        private static Dictionary<string, Binding> GetParameterBindings(Document doc)
        {
            var dict = new Dictionary<string, Binding>();
            var bindingMap = doc.ParameterBindings;
            if (0 < bindingMap.Size)
            {
                var it = bindingMap.ForwardIterator();
                while (it.MoveNext())
                {
                    var key = it.Key as InternalDefinition;
                    var val = it.Current as Binding;
                    if (key != null)
                    {
                        // Keys are id strings because callers look up by
                        // GetDefinition().Id.ToString().
                        dict.Add(key.Id.ToString(), val);
                    }
                }
            }
            return dict;
        }

        /// <summary>
        /// Returns true only for an id that is in the map and whose binding is an InstanceBinding.
        /// Type-bound or unbound definitions give false.
        /// </summary>
        private static bool IsParameter(Dictionary<string, Binding> dictParams, string strId)
        {
            var isParam = false;
            Binding elem = null;
            if (dictParams.TryGetValue(strId, out elem))
            {
                isParam = elem is InstanceBinding;
            }
            return isParam;
        }

        #endregion

        /// <summary>
        /// Creates the settings defaults first, then each type parameter only if the first floor
        /// type lacks it. Each Create call commits its own transaction, so this must run outside
        /// any open transaction. The document also needs at least one floor type for the checks.
        /// </summary>
        public static void EnsureTypeParameters(Document doc)
        {
            PlantMixParameterSettings.MainBL.Main.SilentCreatingDefaultSettings(doc);
            if (!CheckIfSpacingParameterExist(doc))
                CreateSpacingParameter(doc);
            if (!CheckIfDensityParameterExist(doc))
                CreateDensityParameter(doc);
            if (!CheckIfPlantMixNameParameterExist(doc))
                CreatePlantMixNameParameter(doc);
        }

        /// <summary>
        /// Creates each of the three fixed instance parameters when the instance-binding scan does
        /// not find it. Each creation commits its own transaction.
        /// </summary>
        public static void EnsureInstanceParameters(Document doc)
        {
            if (!CheckIfPlantingAreaParameterExist(doc))
                CreatePlantingAreaParameter(doc);
            if (!CheckIfPlantCountParameterExist(doc))
                CreatePlantCountParameter(doc);
            if (!CheckIfTotalPlantCountParameterExist(doc))
                CreateTotalPlantCountParameter(doc);
        }

        /// <summary>
        /// Counts existing numbered parameters as the run of consecutive instance-bound indices
        /// from 1, stopping at the first gap. Example: with indices 1 to 3 present and neededCount
        /// 5, indices 4 and 5 are created in one transaction. With neededCount 3 or less, nothing
        /// is created.
        /// </summary>
        public static void EnsureDynamicParameters(Document doc, int neededCount)
        {
            var bindings = GetParameterBindings(doc);

            int maxExistingIndex = 0;
            // The scan is capped at 100, the same range the setters clear.
            for (int i = 1; i <= 100; i++)
            {
                // Lookup returns null when no shared parameter has this GUID, and the
                // null-conditional chain then ends the scan at this index.
                var sharedParameter = SharedParameterElement.Lookup(doc, GetDynamicCountParameterGUID(i));
                var definitionId = sharedParameter?.GetDefinition()?.Id.ToString();
                if (definitionId != null && IsParameter(bindings, definitionId))
                {
                    maxExistingIndex = i;
                }
                else
                {
                    break;
                }
            }

            if (maxExistingIndex < neededCount)
            {
                // One transaction wraps every creation, because CreateDynamicPlantCountParameter
                // opens none; the caller must not already hold one.
                using (var transaction = new Transaction(doc))
                {
                    transaction.Start("Create dynamic count parameters");
                    for (int i = maxExistingIndex + 1; i <= neededCount; i++)
                    {
                        CreateDynamicPlantCountParameter(doc, i);
                    }
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Writes every mix value for the group's floor type; a missing or None floor
        /// representation means nothing is written. Each setter sits in its own try, so one failure
        /// still lets the rest run, and exceptions are discarded. An open transaction is needed for
        /// the writes.
        /// </summary>
        internal static void SetAllParameterValues(Document doc, EnvPlantingGroup grp)
        {
            var floorTypeIsNone = grp.FloorRepresentation == null || grp.FloorRepresentation.IsNone;
            if (floorTypeIsNone) { return; }

            try
            {
                SoftscapeParametersBL.SetSoftscapeParameterValue(doc, grp.GuidValue, true);
            }
            catch (Exception)
            {
            }
            try
            {
                SoftscapeParametersBL.SetPlantMixNameParameterValue(doc, grp.FloorRepresentation.Id, grp.Name);
            }
            catch (Exception)
            {
            }
            try
            {
                SoftscapeParametersBL.SetSpacingParameterValue(doc, grp.FloorRepresentation.Id, grp);
            }
            catch (Exception)
            {
            }
            try
            {
                SoftscapeParametersBL.SetDensityParameterValue(doc, grp.FloorRepresentation.Id, grp);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears the three mix type parameters and the settings library's planting-mix parameter
        /// on the given element, skipping missing or read-only ones. One try covers the whole loop,
        /// so an exception skips the remaining GUIDs and is discarded.
        /// </summary>
        internal static void ClearMixParameterValues(Element hostObject)
        {
            try
            {
                var typeParamGuids = new List<Guid>
                {
                    GetPlantMixNameParameterGUID(),
                    GetSpacingParameterGUID(),
                    GetDensityParameterGUID(),
                    PlantMixParameterSettings.Common.ParameterUtils.GetPlantingMixParameterGUID()
                };

                foreach (var guid in typeParamGuids)
                {
                    var param = hostObject.get_Parameter(guid);
                    if (param != null && !param.IsReadOnly)
                    {
                        param.ClearValue();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears the three fixed instance parameters, then the numbered counts. The numbered
        /// counts are in a separate try, so they are still cleared if the first step throws.
        /// </summary>
        public static void ClearInstanceParametersValues(Element hostObject)
        {
            try
            {
                var instanceParamGuids = new List<Guid>
                {
                    GetPlantingAreaParameterGUID(),
                    GetPlantCountParameterGUID(),
                    GetTotalPlantCountParameterGUID()
                };

                foreach (var guid in instanceParamGuids)
                {
                    var param = hostObject.get_Parameter(guid);
                    if (param != null && !param.IsReadOnly)
                    {
                        param.ClearValue();
                    }
                }
            }
            catch (Exception)
            {
            }

            try
            {
                ClearDynamicPlantValues(hostObject.Document, hostObject.Id);
            }
            catch (Exception)
            {
            }
        }
    }
}
