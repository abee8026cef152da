/*
 * Stores and applies the settings for a shared planting-mix parameter in a Revit document. It
 * finds tag types whose family defines that parameter and loads default tag families from a folder
 * beside the add-in. It writes the chosen tag, the attribute list and the editor state as JSON
 * through StorageUtils, each under its own key. It then copies stored values onto host types that
 * already carry the parameter. SilentCreatingDefaultSettings calls the parameter, attribute and
 * tag steps in order inside one transaction group.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using PlantMixParameterSettings.Common;
using PlantMixParameterSettings.Entities.JsonEntities;
using PlantMixParameterSettings.ParametersBL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Document = Autodesk.Revit.DB.Document;

namespace PlantMixParameterSettings.MainBL;


public static class Main
{
    /// <summary>
    /// Returns one FamilySymb for each element type in the two filtered categories whose family
    /// document contains a SharedParameterElement with the planting-mix GUID. Each type opens its
    /// family with EditFamily, so two types of the same family open and close that family twice.
    /// </summary>
    public static List<FamilySymb> GetAllAssemblyTags(Document doc)
    {
        List<FamilySymb> famList = new List<FamilySymb>();
        List<BuiltInCategory> filterCategories =
        [ 
            (BuiltInCategory)(-2005026),
            (BuiltInCategory)(-2001094),
        ];
        FilteredElementCollector collectorFamSybms = new FilteredElementCollector(doc).
                    WherePasses(new ElementMulticategoryFilter(filterCategories)).
                    WhereElementIsElementType();
        // The cast requires every collected element type to be a FamilySymbol.
        List<FamilySymbol> famSymbs = collectorFamSybms.Cast<FamilySymbol>().ToList();
        foreach (var fam in famSymbs)
        {
            var editDoc = doc.EditFamily(fam.Family);
            var collectorParameters = new FilteredElementCollector(editDoc).OfClass(typeof(SharedParameterElement));
            var parameters = collectorParameters.Cast<SharedParameterElement>();
            bool exist = false;
            foreach (SharedParameterElement famlParameter in parameters)
            {
                bool isExist = famlParameter.GuidValue == ParameterUtils.GetPlantingMixParameterGUID();
                if (isExist)
                {
                    exist = true; 
                    break;
                }
            }
            // Closing with false discards the opened family copy, so the project document is not
            // changed by the search.
            editDoc.Close(false);
            if (exist)
            {
                FamilySymb famlSymb = new FamilySymb();
                famlSymb.FamilyName = fam.FamilyName;
                famlSymb.FamilySymbol = fam.Name;
                // Joins family and type with a colon and space, so family "Tree Tag" with type
                // "Standard" gives "Tree Tag: Standard".
                famlSymb.Name = fam.FamilyName + ": " + famlSymb.FamilySymbol;
                famlSymb.Id = fam.Id;
                famlSymb.UniqueId = fam.Family.UniqueId;
                var tagCategory = fam.Category;
                // If the type has no category, BuiltInCategoryName keeps its default value.
                if (tagCategory != null)
                    famlSymb.BuiltInCategoryName = fam.Category.BuiltInCategory;
                famList.Add(famlSymb);
            }
        }
        return famList;
    }
    /// <summary>
    /// Tries both default tag files in one transaction. It returns true if at least one loaded, and
    /// loadedFaml holds the last family that loaded.
    /// </summary>
    public static bool LoadDefaultTagFamily(Document doc, out Family loadedFaml)
    {
        bool result = false;
        loadedFaml = null;
        FileInfo fileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
        string pathForTemlate = fileInfo.DirectoryName;
        int currentVer = int.Parse(doc.Application.VersionNumber);
        // From version 2026 the files come from a sibling folder. With the add-in in folder X,
        // version 2026 reads X's parent plus "PlantMixParameterSettings_2026". Version 2025 reads
        // X itself.
        if (currentVer > 2025)
        {
            pathForTemlate = Directory.GetParent(pathForTemlate)?.FullName;
            pathForTemlate = Path.Combine(pathForTemlate, $"PlantMixParameterSettings_{currentVer}");
        }
        List<string> loadingFamNames = new List<string>() { "Ag_MasterTag.rfa", "Ag_MasterWallTag.rfa" };
        using (Transaction t = new Transaction(doc))
        {
            t.Start("Load family with parameter");
            foreach (string s in loadingFamNames)
            {
                string pathForFamily = Path.Combine(pathForTemlate, s);
                bool isFileExist = File.Exists(pathForFamily);
                if (isFileExist)
                {
                    try
                    {
                        // Exceptions are swallowed per file, so a failure on the first file still
                        // lets the second be tried. A false return leaves result and loadedFaml as
                        // they were.
                        bool flag = doc.LoadFamily(pathForFamily, out var fai);
                        if (flag)
                        {
                            result = true;
                            loadedFaml = fai;
                        }
                    }
                    catch (Exception) { }
                }
            }
            t.Commit();
        }
        return result;
    }
    /// <summary>
    /// Looks up each host type that has a non-empty string value in the planting-mix parameter. For
    /// each, it finds the first stored JsonGroup whose TypeName equals that type's Name and passes
    /// its GuidValue to ParameterUtils.SetParameterValue.
    /// </summary>
    public static void ApplyToTypesWithParameterValue(Document activeDoc)
    {

        Guid guid = ParameterUtils.GetPlantingMixParameterGUID();
        // The chain drops types where the parameter is missing, has no value, is not a string, or
        // is an empty string. It keeps each remaining type's Name.
        List<string> familyNames = new FilteredElementCollector(activeDoc)
                    .OfClass(typeof(HostObjAttributes))
                    .Where(x => x.get_Parameter(guid) is not null)
                    .Where(x => x.get_Parameter(guid).HasValue)
                    .Where(x => x.get_Parameter(guid).StorageType == StorageType.String)
                    .Where(x => !string.IsNullOrEmpty(x.get_Parameter(guid).AsString()))
                    .Select(x => x.Name)
                    .ToList();
        using (var transGroup = new TransactionGroup(activeDoc))
        {
            transGroup.Start("Auto-assembly: Apply type parameters.");
            if (familyNames != null)
            {
                if (familyNames.Any())
                {
                    // Reads the same entity key that UpdateAssemblyParameterAttributes writes. If
                    // nothing is stored, or the JSON does not parse into a list, the method
                    // returns before any value is set.
                    string json = StorageUtils.GetFromDocument(activeDoc, StorageUtils.entityGuid);
                    if (string.IsNullOrEmpty(json))
                    {
                        return;
                    }
                    List<JsonGroup> jsonTypeGroupParameter = null;
                    try
                    {
                        jsonTypeGroupParameter = Newtonsoft.Json.JsonConvert.DeserializeObject<List<JsonGroup>>(json);
                    }
                    catch (Exception) { }
                    if (jsonTypeGroupParameter == null)
                    {
                        return;
                    }
                    foreach (string s in familyNames)
                    {
                        // With duplicate TypeName entries only the first is used. A type with no
                        // matching entry is skipped.
                        string guidValue = jsonTypeGroupParameter.FirstOrDefault(x => x.TypeName == s)?.GuidValue;
                        if (guidValue != null)
                        {
                            ParameterUtils.SetParameterValue(activeDoc, guidValue, false);
                        }
                    }
                }
            }
            // Assimilate merges whatever transactions were committed inside the group into a
            // single undo entry.
            transGroup.Assimilate();
        }
    }
    public static void UpdateAssemblyTagOption(Document activeDoc, FamilySymb selectedTag)
    {
        // Only the family and type names are stored; Id, UniqueId and category of the selected tag
        // are not written.
        JsonMixTag jsonTag = new JsonMixTag() { TagFamily = selectedTag.FamilyName, TagSymbol = selectedTag.FamilySymbol };
        string json = Newtonsoft.Json.JsonConvert.SerializeObject(jsonTag);
        using (Transaction t3 = new Transaction(activeDoc))
        {
            t3.Start("Auto-assembly: Update tag option.");
            StorageUtils.SetToDocument(activeDoc, StorageUtils.tagGuid, json, true);
            t3.Commit();
        }
    }
    /// <summary>
    /// Builds one type label per selected attribute and saves names, labels and separator as JSON
    /// under the entity key. An attribute whose IsIntanceParameterForFamily is false gets ":
    /// instance parameter" appended, so General becomes "General: instance parameter". Null or true
    /// gives plain "General".
    /// </summary>
    public static void UpdateAssemblyParameterAttributes(Document activeDoc, List<FamlParameter> selectedAttributes, string sepr)
    {
        List<string> types = new List<string>();
        foreach (FamlParameter selectedOption in selectedAttributes)
        {
            bool isExist = false;
            if (selectedOption.IsIntanceParameterForFamily != null)
            {
                if (!(bool)selectedOption.IsIntanceParameterForFamily)
                {
                    isExist = true;
                    types.Add(selectedOption.GlobalType.ToString() + ": instance parameter");
                }
            }
            if (!isExist)
            {
                types.Add(selectedOption.GlobalType.ToString());
            }
        }
        // Attributes and Types are parallel lists: index i in both describes the same selected
        // attribute.
        JsonPlantingMixParameter jsonPlantingMix = new JsonPlantingMixParameter()
        {
            Attributes = selectedAttributes.Select(x => x.Name).ToList(),
            Types = types,        
            Separator = sepr
        };
        string json = Newtonsoft.Json.JsonConvert.SerializeObject(jsonPlantingMix);
        using (Transaction t3 = new Transaction(activeDoc))
        {
            t3.Start("Auto-assembly: Select Plant parameter.");
            StorageUtils.SetToDocument(activeDoc, StorageUtils.entityGuid, json, true);
            t3.Commit();
        }
    }

    /// <summary>
    /// On first use, creates the parameter, the default attributes (Coverage and Type with ", "
    /// as separator text), and the default tag, all in one transaction group so they undo
    /// as a single step.
    /// </summary>
    public static void SilentCreatingDefaultSettings(Document doc)
    {
        ElementId tagId = ElementId.InvalidElementId;
        using (var transGroup = new TransactionGroup(doc))
        {
            transGroup.Start("Load Default mix parameters.");
            //set parameter 
            bool flag = !ParameterUtils.CheckIfParameterExist(doc);
            // A missing parameter leads to a fresh parameter and default attributes. An existing
            // one gets default attributes only if none are stored yet, so stored choices are kept.
            if (flag)
            {
                //need to clear first
                ParameterUtils.DeleteExistingParameterIfExistsButWithoutBinding(doc);
                ParameterUtils.CreateReadOnlyParameter(doc);
                List<FamlParameter> editingParameters = new List<FamlParameter>()
                {
                    new FamlParameter()
                    {
                        Name = "Coverage",
                        GlobalType = GlobalType.General,
                        GeneralParametersName = GeneralParameters.Coverage
                    },
                    new FamlParameter()
                    {
                        Name = "Type",
                        GlobalType = GlobalType.General,
                        GeneralParametersName = GeneralParameters.Type,
                        BuiltInName = (BuiltInParameter)(-1002001)
                    }
                };
                // The third argument is stored as the separator.
                UpdateAssemblyParameterAttributes(doc, editingParameters, ", ");

            }
            else
            {
                // Reaching this branch means the parameter exists. Defaults are written only when
                // GetAssemblyAttribute reports no stored attributes.
                bool flag2 = !ParameterUtils.GetAssemblyAttribute(doc);
                if (flag2)
                {
                    List<FamlParameter> editingParameters = new List<FamlParameter>()
                {
                    new FamlParameter()
                    {
                        Name = "Coverage",
                        GlobalType = GlobalType.General,
                        GeneralParametersName = GeneralParameters.Coverage
                    },
                    new FamlParameter()
                    {
                        Name = "Type",
                        GlobalType = GlobalType.General,
                        GeneralParametersName = GeneralParameters.Type,
                        BuiltInName = (BuiltInParameter)(-1002001)
                    }
                };
                    UpdateAssemblyParameterAttributes(doc, editingParameters, ", ");
                }
            }
            //set tag file
            bool flag3 = !ParameterUtils.CheckIfAssemblyTagExist(doc, out tagId);
            if (flag3)
            {
                Family fam = null;
                var flag4 = LoadDefaultTagFamily(doc, out fam);
                if (flag4)
                {
                    // Uses the first type of the family returned by LoadDefaultTagFamily, which is
                    // the last of the two files that loaded.
                    var tag = doc.GetElement(fam.GetFamilySymbolIds().First()) as FamilySymbol;
                    FamilySymb fSymb = new FamilySymb()
                    {
                        FamilyName = tag.FamilyName,
                        FamilySymbol = tag.Name,
                        Name = tag.FamilyName + ": " + tag.Name,
                        Id = tag.Id
                    };
                    UpdateAssemblyTagOption(doc, fSymb);
                }
            }
            transGroup.Assimilate();
        }

    }

    /// <summary>
    /// Builds the same names, type labels and separator as UpdateAssemblyParameterAttributes, with
    /// the same instance-parameter labelling. It writes them as JsonCurrentStateForEditTag under
    /// the invokerStorageEntity key, so the attribute settings stored under the entity key are not
    /// touched.
    /// </summary>
    public static void SaveCurrentState(Document activeDoc, List<FamlParameter> selectedAttributes, string sepr)
    {
        List<string> types = new List<string>();
        foreach (FamlParameter selectedOption in selectedAttributes)
        {
            bool isExist = false;
            if (selectedOption.IsIntanceParameterForFamily != null)
            {
                if (!(bool)selectedOption.IsIntanceParameterForFamily)
                {
                    isExist = true;
                    types.Add(selectedOption.GlobalType.ToString() + ": instance parameter");
                }
            }
            if (!isExist)
            {
                types.Add(selectedOption.GlobalType.ToString());
            }
        }
        JsonCurrentStateForEditTag jsonPlantingMix = new JsonCurrentStateForEditTag()
        {         
            Attributes = selectedAttributes.Select(x => x.Name).ToList(),
            Types = types,
            Separator = sepr
        };
        string json = Newtonsoft.Json.JsonConvert.SerializeObject(jsonPlantingMix);
        using (Transaction t3 = new Transaction(activeDoc))
        {
            t3.Start("Auto-assembly: Saving state.");
            StorageUtils.SetToDocument(activeDoc, StorageUtils.invokerStorageEntity, json, true);
            t3.Commit();
        }
    }

}
