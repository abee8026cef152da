/*
 * Creates, detects, fills and clears shared parameters that carry planting-mix data on Revit
 * floors: mix name, spacing and density text bound by type, and planting area, plant-count text,
 * total count and numbered Plant slots bound by instance. Each parameter is keyed by a fixed GUID
 * from a getter. The Create methods stamp that GUID on the definition, and the CheckIf and Set
 * methods look the parameter up by it. Definitions are made in a temporary shared parameter file
 * that replaces the user's file and is then swapped back, and they are bound to the Floors and
 * FloorFace categories. The Set methods skip parameters that are not bound yet, so the Ensure
 * methods must run before values are written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;

namespace PlantingFamilyManager.Main;

/// <summary>
/// Holds no state. Every method works only on the Document or Element it is given, so calls from
/// different documents do not interfere through this class.
/// </summary>
public static class SoftscapeParametersBL
{
    #region Get

    /// <summary>
    /// Each GUID getter returns a fixed value used on both sides: the matching Create method stamps
    /// it on the new definition, and the CheckIf and Set methods find the parameter by it. If a
    /// value changed, parameters already in existing models would no longer be found, and the
    /// Ensure methods would try to create them again.
    /// </summary>
    public static Guid GetSpacingParameterGUID()
    {
        var guid = new Guid("cf00025f1bed4ea287c5666c6d9d41be");

        return guid;
    }

    /// <summary>
    /// Keys the density text, which is bound by type like the spacing parameter.
    /// </summary>
    public static Guid GetDensityParameterGUID()
    {
        var guid = new Guid("c17f75bfd05449f9a3f4bf676a66c033");

        return guid;
    }

    /// <summary>
    /// Keys the single-line mix name that is bound to floor types.
    /// </summary>
    public static Guid GetPlantMixNameParameterGUID()
    {
        var guid = new Guid("d2495b2c21294f24803f08e294940a30");

        return guid;
    }

    /// <summary>
    /// Keys the planting area, which is bound by instance and so lives on each floor rather than on
    /// its type.
    /// </summary>
    public static Guid GetPlantingAreaParameterGUID()
    {
        var guid = new Guid("f095d621447f485d80a08bc210209f8d");

        return guid;
    }

    /// <summary>
    /// Keys the multiline plant-count text that is bound by instance.
    /// </summary>
    public static Guid GetPlantCountParameterGUID()
    {
        var guid = new Guid("7062860905744d398a938df130affbb1");

        return guid;
    }

    /// <summary>
    /// Keys the integer total that is bound by instance.
    /// </summary>
    public static Guid GetTotalPlantCountParameterGUID()
    {
        var guid = new Guid("91008cfd4896470c8ca9fc3c992c41b1");

        return guid;
    }

    // Dynamic plant count parameters (Plant 1 ... Plant 100)
    public static Guid GetDynamicCountParameterGUID(int index)
    {
        // Simple deterministic GUID pattern based on index
        var template = "11111111-2222-3333-4444-5555555555{0:D2}";
        // The {0:D2} format pads the index to at least two digits, keeping the last group twelve
        // characters long: index 7 gives ...555555555507 and index 42 gives ...555555555542.
        string guidString = string.Format(template, index);
        var guid = new Guid(guidString);
        return guid;
    }

    #endregion

    #region Create

    public static void CreateSpacingParameter(Document doc)
    {
        // Remembers the user's shared parameter file path so it can be put back once the
        // definition has been made in a throwaway file.
        var oldSharedFilePath = doc.Application.SharedParametersFilename;

        //Create temporary file
        var tempFileName = Path.GetTempFileName() + ".txt";
        // File.Create makes an empty file, and the empty using block closes it at once so Revit
        // can open and write it. A fresh, empty file also means the group created below can never
        // collide with an existing group of the same name.
        using (var fileStream = File.Create(tempFileName))
        {
        }

        //Insert new temp locatiton shared parameter file
        doc.Application.SharedParametersFilename = tempFileName;
        // Multiline text with the GUID from GetSpacingParameterGUID, so
        // CheckIfSpacingParameterExist and SetSpacingParameterValue find the parameter by GUID
        // whatever its display name. UserModifiable false keeps users from editing the value in
        // the Revit UI.
        var definitionOptions =
            new ExternalDefinitionCreationOptions("Спецификация по породам", SpecTypeId.String.MultilineText);
        definitionOptions.GUID = GetSpacingParameterGUID();
        definitionOptions.Visible = true;
        definitionOptions.UserModifiable = false;
        definitionOptions.HideWhenNoValue = true;

        // OpenSharedParameterFile reads the temp file that was just set as
        // SharedParametersFilename. The resulting ExternalDefinition is still used for the binding
        // after that file has been deleted.
        var externalDefinition =
            doc.Application.OpenSharedParameterFile().Groups.Create("Параметры расчёта").Definitions
                .Create(definitionOptions) as ExternalDefinition;

        // The original path is restored and the temp file deleted before any transaction starts.
        // From here on, only the in-memory definition is needed.
        doc.Application.SharedParametersFilename = oldSharedFilePath;
        File.Delete(tempFileName);

        // The category set holds Floors and FloorFace. A type binding puts the parameter on the
        // types of those categories, which is where the first-FloorType checks look for it.
        var floorClass = doc.Settings.Categories[BuiltInCategory.OST_Floors];

        var categoryArray = doc.Application.Create.NewCategorySet();
        categoryArray.Insert(floorClass);

        var floortCategory = doc.Settings.Categories[BuiltInCategory.OST_FloorFace];
        categoryArray.Insert(floortCategory);

        var typeBind = doc.Application.Create.NewTypeBinding(categoryArray);

        // Inserting a binding changes the document and so needs a transaction. Because this method
        // starts its own, it must be called while no other transaction is open on the document.
        using (var tr = new Transaction(doc))
        {
            tr.Start("AddPlantMixNameParameter");
            doc.ParameterBindings.Insert(externalDefinition, typeBind);
            tr.Commit();
        }
    }

    /// <summary>
    /// Same steps as CreateSpacingParameter, differing only in the display name and the GUID.
    /// SetDensityParameterValue later writes the text into it.
    /// </summary>
    public static void CreateDensityParameter(Document doc)
    {
        var oldSharedFilePath = doc.Application.SharedParametersFilename;

        //Create temporary file
        var tempFileName = Path.GetTempFileName() + ".txt";
        using (var fileStream = File.Create(tempFileName))
        {
        }

        //Insert new temp locatiton shared parameter file
        doc.Application.SharedParametersFilename = tempFileName;
        var definitionOptions =
            new ExternalDefinitionCreationOptions("Плотность", SpecTypeId.String.MultilineText);
        definitionOptions.GUID = GetDensityParameterGUID();
        definitionOptions.Visible = true;
        definitionOptions.UserModifiable = false;
        definitionOptions.HideWhenNoValue = true;

        var externalDefinition =
            doc.Application.OpenSharedParameterFile().Groups.Create("Параметры расчёта").Definitions
                .Create(definitionOptions) as ExternalDefinition;

        doc.Application.SharedParametersFilename = oldSharedFilePath;
        File.Delete(tempFileName);

        var floorClass = doc.Settings.Categories[BuiltInCategory.OST_Floors];

        var categoryArray = doc.Application.Create.NewCategorySet();
        categoryArray.Insert(floorClass);

        var floortCategory = doc.Settings.Categories[BuiltInCategory.OST_FloorFace];
        categoryArray.Insert(floortCategory);

        var typeBind = doc.Application.Create.NewTypeBinding(categoryArray);

        using (var tr = new Transaction(doc))
        {
            tr.Start("AddPlantMixNameParameter");
            doc.ParameterBindings.Insert(externalDefinition, typeBind);
            tr.Commit();
        }
    }

    /// <summary>
    /// Same steps again, but with single-line text, because SetPlantMixNameParameterValue writes
    /// one name.
    /// </summary>
    public static void CreatePlantMixNameParameter(Document doc)
    {
        var oldSharedFilePath = doc.Application.SharedParametersFilename;

        //Create temporary file
        var tempFileName = Path.GetTempFileName() + ".txt";
        using (var fileStream = File.Create(tempFileName))
        {
        }

        //Insert new temp locatiton shared parameter file
        doc.Application.SharedParametersFilename = tempFileName;
        var definitionOptions =
            new ExternalDefinitionCreationOptions("Набор посадок", SpecTypeId.String.Text);
        definitionOptions.GUID = GetPlantMixNameParameterGUID();
        definitionOptions.Visible = true;
        definitionOptions.UserModifiable = false;
        definitionOptions.HideWhenNoValue = true;

        var externalDefinition =
            doc.Application.OpenSharedParameterFile().Groups.Create("Параметры расчёта").Definitions
                .Create(definitionOptions) as ExternalDefinition;

        doc.Application.SharedParametersFilename = oldSharedFilePath;
        File.Delete(tempFileName);

        var floorClass = doc.Settings.Categories[BuiltInCategory.OST_Floors];

        var categoryArray = doc.Application.Create.NewCategorySet();
        categoryArray.Insert(floorClass);

        var floortCategory = doc.Settings.Categories[BuiltInCategory.OST_FloorFace];
        categoryArray.Insert(floortCategory);

        var typeBind = doc.Application.Create.NewTypeBinding(categoryArray);

        using (var tr = new Transaction(doc))
        {
            tr.Start("AddPlantMixNameParameter");
            doc.ParameterBindings.Insert(externalDefinition, typeBind);
            tr.Commit();
        }
    }

    /// <summary>
    /// The result comes entirely from
    /// PlantMixParameterSettings.Common.ParameterUtils.CheckIfParameterExist. It is the counterpart
    /// of SetSoftscapeParameterValue, which delegates to the same helper.
    /// </summary>
    public static bool CheckIfSoftscapeParameterExist(Document doc)
    {
        var exist = PlantMixParameterSettings.Common.ParameterUtils.CheckIfParameterExist(doc);

        return exist;
    }


    /// <summary>
    /// Probes only the first FloorType in the document. A type binding gives every type in the
    /// bound categories the parameter, so one type stands for all. The document must contain at
    /// least one FloorType: with none, FirstElement returns null and the get_Parameter call throws.
    /// </summary>
    public static bool CheckIfPlantMixNameParameterExist(Document doc)
    {
        var floorType =
            new FilteredElementCollector(doc).WhereElementIsElementType().OfClass(typeof(FloorType)).FirstElement();

        var parameter = floorType.get_Parameter(GetPlantMixNameParameterGUID());
        var exist = parameter != null;

        if (exist)
            return true;

        return false;
    }

    /// <summary>
    /// Same first-FloorType probe as CheckIfPlantMixNameParameterExist, keyed by the spacing GUID,
    /// with the same need for at least one FloorType.
    /// </summary>
    public static bool CheckIfSpacingParameterExist(Document doc)
    {
        var floorType =
            new FilteredElementCollector(doc).WhereElementIsElementType().OfClass(typeof(FloorType)).FirstElement();

        var parameter = floorType.get_Parameter(GetSpacingParameterGUID());
        var exist = parameter != null;

        if (exist)
            return true;

        return false;
    }

    /// <summary>
    /// Same first-FloorType probe, keyed by the density GUID.
    /// </summary>
    public static bool CheckIfDensityParameterExist(Document doc)
    {
        var floorType =
            new FilteredElementCollector(doc).WhereElementIsElementType().OfClass(typeof(FloorType)).FirstElement();

        var parameter = floorType.get_Parameter(GetDensityParameterGUID());
        var exist = parameter != null;

        if (exist)
            return true;

        return false;
    }

    /// <summary>
    /// Passes straight through to
    /// PlantMixParameterSettings.Common.ParameterUtils.SetParameterValue. SetAllParameterValues
    /// calls it with isUpdater set to true.
    /// </summary>
    public static void SetSoftscapeParameterValue(Document doc, string mixGuid, bool isUpdater)
    {
        PlantMixParameterSettings.Common.ParameterUtils.SetParameterValue(doc, mixGuid, isUpdater);
    }

    /// <summary>
    /// Writes the mix name onto a floor type, not onto an instance. A missing id, an element that
    /// is not a FloorType, or an unbound parameter each make the call a silent no-op. Set changes
    /// the document, so the caller must have a transaction open.
    /// </summary>
    public static void SetPlantMixNameParameterValue(Document doc, ElementId floorTypeId, string name)
    {
        // if none, leave parameter empty (no need to touch type)
        if (floorTypeId == null || floorTypeId == ElementId.InvalidElementId)
            return;

        if (doc.GetElement(floorTypeId) is not FloorType floorType)
            return;

        var parameter = floorType.get_Parameter(GetPlantMixNameParameterGUID());
        if (parameter == null)
            return;

        parameter.Set(name);
    }


    /// <summary>
    /// Writes one line per qualifying plant into the spacing parameter of a floor type. Like the
    /// other setters here, it opens no transaction of its own.
    /// </summary>
    public static void SetSpacingParameterValue(Document doc, ElementId floorTypeId, EnvPlantingGroup currentMix)
    {
        // 'None' selected: leave parameter empty
        if (floorTypeId == null || floorTypeId == ElementId.InvalidElementId)
            return;

        if (currentMix?.Types == null)
            return;

        var floorType = doc.GetElement(floorTypeId) as FloorType;
        if (floorType == null)
            return;

        var floorSpacingsParameter = floorType.get_Parameter(GetSpacingParameterGUID());
        if (floorSpacingsParameter == null)
            return;

        // Build spacing string (already combined with plant names by PlantingMixBL)
        IEnumerable<string> spacings = currentMix.Types
            .Where(t => t is { Ratio: > 0, IsPotentialMediumPotPlant: true })
            .Select(t => t.TypeName);

        // Only types with Ratio above 0 and IsPotentialMediumPotPlant set are used. If any of
        // their TypeName values holds a colon, the names are kept as they are; otherwise the text
        // comes from GetPlantSpacingText over their Spacing values. For example, "Oak: 0.5" with
        // "Elm" keeps the names, while "Oak" with "Elm" switches to spacing text. An empty
        // selection also switches, because All is true on an empty sequence.
        if (spacings.All(s => !s.Contains(":")))
            spacings = PlantingMixBL.GetPlantSpacingText(doc, currentMix.Types
                .Where(t => t is { Ratio: > 0, IsPotentialMediumPotPlant: true })
                .Select(t => t.Spacing).ToList());

        // The lines are joined with Environment.NewLine, which is why the parameter is multiline
        // text. The spacings sequence is lazy and is enumerated again here.
        var spacingValue = string.Join(Environment.NewLine, spacings);

        floorSpacingsParameter.Set(spacingValue);
    }

    /// <summary>
    /// Overload for callers that have already built the lines. An empty list returns early, so any
    /// text already on the type stays unchanged.
    /// </summary>
    public static void SetSpacingParameterValue(Document doc, ElementId floorTypeId, List<string> spacingsText)
    {
        // 'None' selected: leave parameter empty
        if (floorTypeId == null || floorTypeId == ElementId.InvalidElementId)
            return;

        if (!spacingsText.Any())
            return;

        var floorType = doc.GetElement(floorTypeId) as FloorType;
        if (floorType == null)
            return;

        var floorSpacingsParameter = floorType.get_Parameter(GetSpacingParameterGUID());
        if (floorSpacingsParameter == null)
            return;

        // Build spacing string (already combined with plant names by PlantingMixBL)
        var spacingValue = string.Join(Environment.NewLine, spacingsText);

        floorSpacingsParameter.Set(spacingValue);
    }

    /// <summary>
    /// Mirrors the group overload of SetSpacingParameterValue, with the same filter and the same
    /// colon test. When no name holds a colon, it falls back to GetPlantSpacingText over the
    /// Density values, using the overload that takes no document.
    /// </summary>
    public static void SetDensityParameterValue(Document doc, ElementId floorTypeId, EnvPlantingGroup currentMix)
    {
        // 'None' selected: leave parameter empty
        if (floorTypeId == null || floorTypeId == ElementId.InvalidElementId)
            return;

        if (currentMix?.Types == null)
            return;

        var floorType = doc.GetElement(floorTypeId) as FloorType;
        if (floorType == null)
            return;

        var floorSpacingsParameter = floorType.get_Parameter(GetDensityParameterGUID());
        if (floorSpacingsParameter == null)
            return;

        // Build density string
        IEnumerable<string> spacings = currentMix.Types
            .Where(t => t is { Ratio: > 0, IsPotentialMediumPotPlant: true })
            .Select(t => t.TypeName);

        if (spacings.All(s => !s.Contains(":")))
            spacings = PlantingMixBL.GetPlantSpacingText(currentMix.Types
                .Where(t => t is { Ratio: > 0, IsPotentialMediumPotPlant: true })
                .Select(t => t.Density).ToList());

        var spacingValue = string.Join(Environment.NewLine, spacings);

        floorSpacingsParameter.Set(spacingValue);
    }

    // Check if the Planting Area instance parameter exists in the model
    public static bool CheckIfPlantingAreaParameterExist(Document doc)
    {
        // Unlike the type checks, this scans the document's ParameterElement objects, so it needs
        // no floors or floor types. A shared parameter counts only when its definition id maps to
        // an InstanceBinding and its GUID matches, so a parameter with the same GUID that is bound
        // by type yields false.
        var bindings = GetBindings(doc);
        var elements = new FilteredElementCollector(doc).WhereElementIsNotElementType()
            .OfClass(typeof(ParameterElement)).ToList();
        foreach (ParameterElement pe in elements)
        {
            if (pe is SharedParameterElement spe)
            {
                var idef = spe.GetDefinition();
                // The id text must match the key format that GetBindings uses, since both come
                // from ElementId.ToString.
                if (!IsInstanceBinding(bindings, idef.Id.ToString())) continue;
                var name = spe.GuidValue.ToString();
                // Both GUIDs are turned into text with the same default ToString format, so the
                // string comparison matches exactly when the GUIDs are equal.
                if (!Equals(name, GetPlantingAreaParameterGUID().ToString())) continue;
                return true;
            }
        }

        return false;
    }

    // Check if Plant Count instance parameter exists
    public static bool CheckIfPlantCountParameterExist(Document doc)
    {
        // Same scan as CheckIfPlantingAreaParameterExist, matched against the plant count GUID.
        var bindings = GetBindings(doc);
        var elements = new FilteredElementCollector(doc).WhereElementIsNotElementType()
            .OfClass(typeof(ParameterElement)).ToList();
        foreach (ParameterElement pe in elements)
        {
            if (pe is SharedParameterElement spe)
            {
                var idef = spe.GetDefinition();
                if (!IsInstanceBinding(bindings, idef.Id.ToString())) continue;
                var name = spe.GuidValue.ToString();
                if (!Equals(name, GetPlantCountParameterGUID().ToString())) continue;
                return true;
            }
        }

        return false;
    }

    // Check if Total Plant Count instance parameter exists
    public static bool CheckIfTotalPlantCountParameterExist(Document doc)
    {
        // Same scan again, matched against the total plant count GUID.
        var bindings = GetBindings(doc);
        var elements = new FilteredElementCollector(doc).WhereElementIsNotElementType()
            .OfClass(typeof(ParameterElement)).ToList();
        foreach (ParameterElement pe in elements)
        {
            if (pe is SharedParameterElement spe)
            {
                var idef = spe.GetDefinition();
                if (!IsInstanceBinding(bindings, idef.Id.ToString())) continue;
                var name = spe.GuidValue.ToString();
                if (!Equals(name, GetTotalPlantCountParameterGUID().ToString())) continue;
                return true;
            }
        }

        return false;
    }

    // Create Planting Area parameter
    public static void CreatePlantingAreaParameter(Document doc)
    {
        // Same temp-file steps as the type parameters, with two differences. The Area spec stores
        // a number in internal units, and NewInstanceBinding places the parameter on each floor
        // rather than on each floor type, which is what the instance checks above require.
        var oldSharedFilePath = doc.Application.SharedParametersFilename;

        var tempFileName = Path.GetTempFileName() + ".txt";
        using (var fs = File.Create(tempFileName))
        {
        }

        doc.Application.SharedParametersFilename = tempFileName;
        var definitionOptions = new ExternalDefinitionCreationOptions("Площадь посадки", SpecTypeId.Area);
        definitionOptions.GUID = GetPlantingAreaParameterGUID();
        definitionOptions.Visible = true;
        definitionOptions.UserModifiable = false;
        definitionOptions.HideWhenNoValue = true;

        var externalDefinition = doc.Application.OpenSharedParameterFile().Groups.Create("Параметры расчёта")
                .Definitions
                .Create(definitionOptions)
            as ExternalDefinition;

        doc.Application.SharedParametersFilename = oldSharedFilePath;
        File.Delete(tempFileName);

        var floorClass = doc.Settings.Categories[BuiltInCategory.OST_Floors];
        var categories = doc.Application.Create.NewCategorySet();
        categories.Insert(floorClass);
        var floorCategory = doc.Settings.Categories[BuiltInCategory.OST_FloorFace];
        categories.Insert(floorCategory);
        var bind = doc.Application.Create.NewInstanceBinding(categories);

        using (var tr = new Transaction(doc))
        {
            tr.Start("AddPlantMixNameParameter");
            doc.ParameterBindings.Insert(externalDefinition, bind);
            tr.Commit();
        }
    }

    /// <summary>
    /// Multiline text bound by instance. SetPlantCountParameterValue fills it with one count per
    /// line.
    /// </summary>
    public static void CreatePlantCountParameter(Document doc)
    {
        var oldSharedFilePath = doc.Application.SharedParametersFilename;
        var tempFileName = Path.GetTempFileName() + ".txt";
        using (var fs = File.Create(tempFileName))
        {
        }

        doc.Application.SharedParametersFilename = tempFileName;
        var definitionOptions =
            new ExternalDefinitionCreationOptions("Спецификация по количеству", SpecTypeId.String.MultilineText);
        definitionOptions.GUID = GetPlantCountParameterGUID();
        definitionOptions.Visible = true;
        definitionOptions.UserModifiable = false;
        definitionOptions.HideWhenNoValue = true;

        var externalDefinition = doc.Application.OpenSharedParameterFile().Groups.Create("Параметры расчёта")
                .Definitions
                .Create(definitionOptions)
            as ExternalDefinition;

        doc.Application.SharedParametersFilename = oldSharedFilePath;
        File.Delete(tempFileName);

        var floorClass = doc.Settings.Categories[BuiltInCategory.OST_Floors];
        var categories = doc.Application.Create.NewCategorySet();
        categories.Insert(floorClass);
        var floorCategory = doc.Settings.Categories[BuiltInCategory.OST_FloorFace];
        categories.Insert(floorCategory);
        var bind = doc.Application.Create.NewInstanceBinding(categories);

        using (var tr = new Transaction(doc))
        {
            tr.Start("AddPlantMixNameParameter");
            doc.ParameterBindings.Insert(externalDefinition, bind);
            tr.Commit();
        }
    }

    /// <summary>
    /// Integer bound by instance, holding the sum written by SetTotalPlantCountParameterValue.
    /// </summary>
    public static void CreateTotalPlantCountParameter(Document doc)
    {
        var oldSharedFilePath = doc.Application.SharedParametersFilename;
        var tempFileName = Path.GetTempFileName() + ".txt";
        using (var fs = File.Create(tempFileName))
        {
        }

        doc.Application.SharedParametersFilename = tempFileName;
        var definitionOptions =
            new ExternalDefinitionCreationOptions("Количество растений всего", SpecTypeId.Int.Integer);
        definitionOptions.GUID = GetTotalPlantCountParameterGUID();
        definitionOptions.Visible = true;
        definitionOptions.UserModifiable = false;
        definitionOptions.HideWhenNoValue = true;

        var externalDefinition = doc.Application.OpenSharedParameterFile().Groups.Create("Параметры расчёта")
                .Definitions
                .Create(definitionOptions)
            as ExternalDefinition;

        doc.Application.SharedParametersFilename = oldSharedFilePath;
        File.Delete(tempFileName);

        var floorClass = doc.Settings.Categories[BuiltInCategory.OST_Floors];
        var categories = doc.Application.Create.NewCategorySet();
        categories.Insert(floorClass);
        var floorCategory = doc.Settings.Categories[BuiltInCategory.OST_FloorFace];
        categories.Insert(floorCategory);
        var bind = doc.Application.Create.NewInstanceBinding(categories);

        using (var tr = new Transaction(doc))
        {
            tr.Start("AddPlantMixNameParameter");
            doc.ParameterBindings.Insert(externalDefinition, bind);
            tr.Commit();
        }
    }

    // Set Planting Area parameter value on planting floor instance
    public static void SetPlantingAreaParameterValue(Document doc, ElementId floorId, double area)
    {
        // 'None' selected: leave parameter empty
        if (floorId == null || floorId == ElementId.InvalidElementId)
            return;

        // Any HostObject is accepted, and Floor is one, so this setter works on any host element
        // that carries the parameter.
        if (doc.GetElement(floorId) is not HostObject hostObject)
            return;

        var parameter = hostObject.get_Parameter(GetPlantingAreaParameterGUID());
        if (parameter == null)
            return;

        // Revit expects area in internal units; parameter is Area spec
        parameter.Set(area);
    }

    /// <summary>
    /// Writes the sum of the counts: [12, 8, 5] gives 25. A null or empty list writes 0 rather than
    /// clearing the value. Enumerable.Sum throws OverflowException if the total passes
    /// int.MaxValue.
    /// </summary>
    public static void SetTotalPlantCountParameterValue(Document doc, ElementId floorId, List<int> plantCounts)
    {
        // 'None' selected: leave parameter empty
        if (floorId == null || floorId == ElementId.InvalidElementId)
            return;

        if (doc.GetElement(floorId) is not HostObject hostObject)
            return;

        var parameter = hostObject.get_Parameter(GetTotalPlantCountParameterGUID());
        if (parameter == null)
            return;

        int totalCount = 0;
        if (plantCounts != null && plantCounts.Any())
            totalCount = plantCounts.Sum();

        parameter.Set(totalCount);
    }
    
    public static void SetPlantCountParameterValue(Document doc, ElementId floorId, List<int> plantCounts)
    {
        // 'None' selected: leave parameter empty
        if (floorId == null || floorId == ElementId.InvalidElementId)
            return;

        if (doc.GetElement(floorId) is not HostObject hostObject)
            return;

        var parameter = hostObject.get_Parameter(GetPlantCountParameterGUID());
        if (parameter == null)
            return;

        string totalCount = string.Empty;
        if (plantCounts != null && plantCounts.Any())
            totalCount = string.Join(Environment.NewLine, plantCounts);

        parameter.Set(totalCount);
    }

    // Create a single dynamic plant-count parameter definition (by index)
    private static void CreateDynamicCountParameter(Document doc, int index)
    {
        // Each index gets its own display name and GUID. Later lookups in EnsureDynamicParameters,
        // SetDynamicPlantValues and ClearDynamicPlantValues go by the GUID, so the name serves
        // only as a label.
        var paramName = string.Format("Plant {0}", index);
        var guid = GetDynamicCountParameterGUID(index);

        var oldSharedFilePath = doc.Application.SharedParametersFilename;

        // A fresh temp file for each index lets every call create the same group name without a
        // clash.
        var tempFileName = Path.GetTempFileName() + ".txt";
        using (var fs = File.Create(tempFileName))
        {
        }

        doc.Application.SharedParametersFilename = tempFileName;
        var definitionOptions = new ExternalDefinitionCreationOptions(paramName, SpecTypeId.Int.Integer);
        definitionOptions.GUID = guid;
        definitionOptions.Visible = true;
        definitionOptions.UserModifiable = false;
        definitionOptions.HideWhenNoValue = true;

        var externalDefinition = doc.Application.OpenSharedParameterFile().Groups.Create("Параметры расчёта")
                .Definitions
                .Create(definitionOptions)
            as ExternalDefinition;

        doc.Application.SharedParametersFilename = oldSharedFilePath;
        File.Delete(tempFileName);

        var floorClass = doc.Settings.Categories[BuiltInCategory.OST_Floors];
        var categories = doc.Application.Create.NewCategorySet();
        categories.Insert(floorClass);
        var floorCategory = doc.Settings.Categories[BuiltInCategory.OST_FloorFace];
        categories.Insert(floorCategory);
        // The instance binding is what lets the IsInstanceBinding test in EnsureDynamicParameters
        // recognize this slot on a later call.
        var bind = doc.Application.Create.NewInstanceBinding(categories);

        // NOTE: Called within an outer transaction for batch creation
        doc.ParameterBindings.Insert(externalDefinition, bind);
    }

    // Write a list of plant counts into dynamic parameters
    public static void SetDynamicPlantValues(Document doc, ElementId floorId, List<int> plantCounts)
    {
        // 'None' selected: leave parameters empty
        if (floorId == null || floorId == ElementId.InvalidElementId)
            return;

        // A null list is treated as empty, so nothing is written and every filled slot is then
        // cleared.
        if (plantCounts == null)
            plantCounts = new List<int>();

        if (doc.GetElement(floorId) is not HostObject hostObject)
            return;

        // Write actual values up to count
        for (int i = 0; i < plantCounts.Count; i++)
        {
            // Slot numbering starts at 1: list element i goes to Plant i+1, so [12, 8, 5] gives
            // Plant 1 = 12, Plant 2 = 8 and Plant 3 = 5. Slots that EnsureDynamicParameters has
            // not created yet are skipped silently.
            int paramIndex = i + 1; // 1..N
            int value = plantCounts[i];
            var guid = GetDynamicCountParameterGUID(paramIndex);
            var parameter = hostObject.get_Parameter(guid);
            if (parameter != null && !parameter.IsReadOnly)
                parameter.Set(value);
        }

        // Explicitly leave remaining slots empty
        var maxSlots = 100;
        // Slots start after the last written index, so with 3 counts this clears Plant 4 through
        // Plant 99; an empty list clears all 99.
        for (int i = plantCounts.Count + 1; i < maxSlots; i++)
        {
            // The HasValue test skips slots that are already empty, so only filled slots are
            // cleared.
            var guid = GetDynamicCountParameterGUID(i);
            var parameter = hostObject.get_Parameter(guid);
            if (parameter != null && !parameter.IsReadOnly && parameter.HasValue)
                parameter.ClearValue();
        }
    }

    // Clear all dynamic plant-count values on a floor instance
    public static void ClearDynamicPlantValues(Document doc, ElementId floorId)
    {
        // 'None' selected: leave parameters empty (no-op)
        if (floorId == null || floorId == ElementId.InvalidElementId)
            return;

        // Writes nothing; it only empties filled slots starting from Plant 1.
        // ClearInstanceParametersValues calls it after clearing the area and count parameters.
        if (doc.GetElement(floorId) is not HostObject hostObject)
            return;

        int maxSlots = 100;
        // Plant 100 has no GUID (see GetDynamicCountParameterGUID), so the slots end at 99.
        for (int i = 1; i < maxSlots; i++)
        {
            var guid = GetDynamicCountParameterGUID(i);
            var parameter = hostObject.get_Parameter(guid);
            if (parameter != null && !parameter.IsReadOnly && parameter.HasValue)
                parameter.ClearValue();
        }
    }

    // Private helpers for bindings
    private static Dictionary<string, Binding> GetBindings(Document doc)
    {
        // Builds a lookup from each definition's ElementId text to its binding by walking the
        // document's ParameterBindings map. The instance checks and EnsureDynamicParameters both
        // key into it.
        var dictionary = new Dictionary<string, Binding>();

        var bindingMap = doc.ParameterBindings;
        var num = bindingMap.Size;
        // An empty map returns an empty dictionary without creating an iterator.
        var flag = 0 < num;
        if (flag)
        {
            var em = bindingMap.ForwardIterator();
            while (em.MoveNext())
            {
                // em.Key is the parameter definition and em.Current is the Binding it maps to.
                // Keys that are not InternalDefinition are left out of the dictionary.
                var definition = em.Key as InternalDefinition;
                var binding = em.Current as Binding;

                var flag2 = definition != null;
                if (flag2)
                    dictionary.Add(definition.Id.ToString(), binding);
            }
        }

        return dictionary;
    }

    private static bool IsInstanceBinding(Dictionary<string, Binding> dictionary, string elementId)
    {
        // Returns false both when the id has no binding and when its binding is not an
        // InstanceBinding.
        bool instance = false;

        Binding binding;
        var flag = dictionary.TryGetValue(elementId, out binding);
        if (flag)
            instance = binding is InstanceBinding;

        return instance;
    }

    public static void EnsureTypeParameters(Document doc)
    {
        // Runs the PlantMixParameterSettings default setup first. It then creates each of the
        // three type parameters only if the first-FloorType probe misses it, so repeated calls add
        // nothing. Each Create starts its own transaction, so this must run with none open, and
        // the probes need at least one FloorType in the document.
        PlantMixParameterSettings.MainBL.Main.SilentCreatingDefaultSettings(doc);

        if (!CheckIfSpacingParameterExist(doc))
            CreateSpacingParameter(doc);

        if (!CheckIfDensityParameterExist(doc))
            CreateDensityParameter(doc);

        if (!CheckIfPlantMixNameParameterExist(doc))
            CreatePlantMixNameParameter(doc);
    }

    public static void EnsureInstanceParameters(Document doc)
    {
        // Same check-then-create pattern for the three instance parameters. These probes scan
        // parameter elements, so they need no floor type.
        if (!CheckIfPlantingAreaParameterExist(doc))
            CreatePlantingAreaParameter(doc);
        if (!CheckIfPlantCountParameterExist(doc))
            CreatePlantCountParameter(doc);

        if (!CheckIfTotalPlantCountParameterExist(doc))
            CreateTotalPlantCountParameter(doc);
    }

    // Auto-create dynamic parameters as needed
    public static void EnsureDynamicParameters(Document doc, int neededCount)
    {
        // Counts the unbroken run of existing slots from Plant 1: with Plant 1 to 3 bound by
        // instance and Plant 4 missing, existing is 3. A lookup that misses, or a slot bound by
        // type, stops the count.
        var bindings = GetBindings(doc);
        var existing = 0;
        for (int i = 1; i < 100; i++)
        {
            var guid = GetDynamicCountParameterGUID(i);
            var parameterElement = SharedParameterElement.Lookup(doc, guid);
            var definitionId = parameterElement?.GetDefinition().Id.ToString();
            if (definitionId != null && IsInstanceBinding(bindings, definitionId))
                existing = i;
            else
                break;
        }

        // A neededCount of 0, or one that existing slots already cover, returns before any
        // transaction is opened.
        if (existing >= neededCount) return;

        // One transaction covers all new slots, which is why CreateDynamicCountParameter inserts
        // its binding without a transaction of its own. With existing at 3 and neededCount at 5,
        // this creates Plant 4 and Plant 5.
        using (var tr = new Transaction(doc))
        {
            tr.Start("EnsureDynamicParameters");
            for (int i = existing + 1; i <= neededCount; i++)
            {
                CreateDynamicCountParameter(doc, i);
            }

            tr.Commit();
        }
    }

    /// <summary>
    /// Fills the parameters of the group's floor type from the mix. A group with no floor
    /// representation, or one marked IsNone, is skipped. Each setter sits in its own try block, so
    /// one failure does not stop the rest, and exceptions are discarded. The setters defined in
    /// this class open no transaction, so the caller must have one open.
    /// </summary>
    internal static void SetAllParameterValues(Document         doc,
                                               EnvPlantingGroup group)
    {
        if (group.FloorRepresentation == null || group.FloorRepresentation.IsNone)
            return;

        try
        {
            SetSoftscapeParameterValue(doc, group.GuidValue, true);
        }
        catch (Exception)
        {
        }

        try
        {
            SetPlantMixNameParameterValue(doc, group.FloorRepresentation.Id, group.Name);
        }
        catch (Exception)
        {
        }

        try
        {
            SetSpacingParameterValue(doc, group.FloorRepresentation.Id, group);
        }
        catch (Exception)
        {
        }

        try
        {
            SetDensityParameterValue(doc, group.FloorRepresentation.Id, group);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Clears the three type parameters defined here, plus the one whose GUID comes from
    /// PlantMixParameterSettings, skipping any that are missing or read-only. One try wraps the
    /// whole loop, so an exception on one GUID leaves the later ones uncleared and is discarded.
    /// </summary>
    internal static void ClearTypeParametersValues(Element element)
    {
        try
        {
            var paramGuids = new List<Guid>
            {
                GetPlantMixNameParameterGUID(),
                GetSpacingParameterGUID(),
                GetDensityParameterGUID(),
                PlantMixParameterSettings.Common.ParameterUtils.GetPlantingMixParameterGUID()
            };
            foreach (var guid in paramGuids)
            {
                var p = element.get_Parameter(guid);
                if (p != null && !p.IsReadOnly)
                    p.ClearValue();
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Clears the area, count and total parameters, then the dynamic Plant slots. The two try
    /// blocks are separate, so the slots are still cleared if the first block throws. The element's
    /// own Document and Id are passed on, so callers need only the element.
    /// </summary>
    public static void ClearInstanceParametersValues(Element hostObject)
    {
        try
        {
            // Clear instance-wide parameters
            var paramGuids = new List<Guid>
                { GetPlantingAreaParameterGUID(), GetPlantCountParameterGUID(), GetTotalPlantCountParameterGUID() };
            foreach (var guid in paramGuids)
            {
                var p = hostObject.get_Parameter(guid);
                if (p != null && !p.IsReadOnly)
                    p.ClearValue();
            }
        }
        catch (Exception)
        {
        }

        try
        {
            // Clear dynamic per-type plant counts (Plant 1..N) written to instance
            ClearDynamicPlantValues(hostObject.Document, hostObject.Id);
        }
        catch (Exception)
        {
        }
    }

    #endregion
}
