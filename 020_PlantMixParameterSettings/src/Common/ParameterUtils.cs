/*
 * Builds a text summary for one planting mix and writes it into a multiline text shared parameter
 * that is bound to floor types and identified by a fixed GUID. SetParameterValue reads the stored
 * group list and the stored attribute settings from the document. It then formats one line per
 * type ratio and writes the joined result into the parameter on the group's floor type. The other
 * methods create that parameter through a temporary shared-parameter file, delete it, check that
 * it exists on floor types or in a selected assembly tag family, and map stored key strings to
 * GeneralParameters values and back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using CheckMultiLan;
using Newtonsoft.Json;
using PlantMixParameterSettings.Entities;
using PlantMixParameterSettings.Entities.JsonEntities;
using PlantMixParameterSettings.ParametersBL;
using prjOldConnector;

namespace PlantMixParameterSettings.Common
{
    public static partial class ParameterUtils
    {
        /// <summary>
        /// Every lookup, creation and deletion of the mix parameter goes through this GUID:
        /// CreateReadOnlyParameter gives the definition this value, and SetParameterValue,
        /// CheckIfParameterExist and the shared-parameter searches find it by the same value.
        /// Changing it would stop those methods from finding parameters already added to projects.
        /// </summary>
        public const string PLANTMIXPARAMETERGUID = "b54277b9-637c-40a6-8816-98121210d214";
        
        /// <summary>
        /// Writes the summary for the group whose PMPGuid equals mixGuid. When isUpdater is true no
        /// transaction is opened, so the caller must already have one open, because Parameter.Set
        /// needs an open transaction. When it is false the method opens and commits its own
        /// transaction. If there are no stored groups, no matching group, no floor element, no
        /// parameter or no stored attributes, the method returns without writing anything.
        /// </summary>
        public static void SetParameterValue(Document activeDoc, string mixGuid, bool isUpdater)
        {
            var jsonGroup = StorageUtils.GetFromDocument(activeDoc, "PMP_GroupAreas");

            if (!String.IsNullOrEmpty(jsonGroup))
            {
                List<JsonGroup> listOfJsonGroup = null;

                // If the group JSON is malformed, the exception is swallowed and the list stays
                // null, so the method stops without writing.
                try
                {
                    listOfJsonGroup =
                        JsonConvert.DeserializeObject<List<JsonGroup>>(jsonGroup);
                }
                catch (Exception e)
                {
                }


                if (listOfJsonGroup != null)
                {
                    var groupAreaList = listOfJsonGroup.Select(x => new EnvPlantingGroup(x));

                    // Only the first group with a matching guid is used; any later duplicates are
                    // ignored.
                    var groupArea = groupAreaList.ToList().FirstOrDefault(x => x.PMPGuid == mixGuid);

                    if (groupArea != null)
                    {
                        // The element is cast to HostObjAttributes, so FloorId must name a type
                        // element. For any other element the cast gives null and nothing is
                        // written.
                        var floor = activeDoc.GetElement(groupArea.FloorId) as HostObjAttributes;

                        if (floor != null)
                        {
                            var parameter = floor.get_Parameter(new Guid(PLANTMIXPARAMETERGUID));

                            if (parameter != null)
                            {
                                string separator = null;
                                List<string> types = null;
                                List<string> attributeResult = null;
                                // Attributes, Types and Separator come from the same stored
                                // settings. Attributes[i] and Types[i] are read as a pair by
                                // index, as DetectIndex shows.
                                string jsonResult = StorageUtils.GetFromDocument(activeDoc, "PMP_MixParametersKeys");
                                JsonPlantingMixParameter jsonPlantingMixParameter = String.IsNullOrEmpty(jsonResult)
                                    ? null
                                    : JsonConvert.DeserializeObject<JsonPlantingMixParameter>(jsonResult);

                                attributeResult = jsonPlantingMixParameter?.Attributes;
                                types = jsonPlantingMixParameter?.Types;
                                separator = jsonPlantingMixParameter?.Separator;

                                var listLabel = GetAllParameters();

                                // A comma is the default when no separator is stored; a stored
                                // separator is translated by DetectCharacter.
                                var separatorChar = ",";

                                if (separator != null)
                                {
                                    separatorChar = DetectCharacter(separator);
                                }

                                if (attributeResult != null)
                                {
                                    if (attributeResult.Any())
                                    {
                                        // Each index is the output slot for a computed value, or
                                        // -1 when that attribute is not configured, in which case
                                        // the value is skipped.
                                        var coverageIndex = DetectIndex(attributeResult, types, "Coverage");
                                        var densitrIndex = DetectIndex(attributeResult, types, "Density");
                                        var spacingIndex = DetectIndex(attributeResult, types, "Spacing");

                                        string finalValue = string.Empty;
                                        // exitMethod stays true until the first line is written:
                                        // the first type that has values starts finalValue, and
                                        // each later type is appended after a newline. Example:
                                        // types giving ["40%","3/m²"] and ["60%"] with a comma
                                        // separator produce "40%,3/m²", a newline, then "60%".
                                        var exitMethod = true;

                                        // Each type ratio of the group adds at most one line to
                                        // the summary.
                                        foreach (var typeRatio in groupArea.Types)
                                        {
                                            var floorType = activeDoc.GetElement(typeRatio.TypeId);

                                            // The list has one empty slot per attribute, so each
                                            // value keeps its attribute's position and the joined
                                            // text follows the stored attribute order; empty slots
                                            // are removed before joining.
                                            var commentParameters =
                                                Enumerable.Repeat<string>(string.Empty, attributeResult.Count).ToList();

                                            if (floorType != null)
                                            {
                                                // DetectParameter resolves attribute i on the floor
                                                // type to a parameter, or returns null, in which
                                                // case the slot stays empty.
                                                for (var i = 0; i < attributeResult.Count; i++)
                                                {
                                                    var params1 =
                                                        DetectParameter(activeDoc, floorType, i, attributeResult,
                                                            listLabel, types);
                                                    if (params1 != null)
                                                    {
                                                        if (params1.HasValue)
                                                        {
                                                            string valueStr = null;
                                                            
                                                            try
                                                            {
                                                                // The unit-formatted string is used first and the
                                                                // raw string second; if reading fails, the exception
                                                                // is swallowed and the slot stays empty.
                                                                if (params1.AsValueString() != null)
                                                                {
                                                                    valueStr = params1.AsValueString();
                                                                }
                                                                else if (params1.AsString() != null)
                                                                {
                                                                    valueStr = params1.AsString();
                                                                }
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                            }

                                                          
                                                                if (!string.IsNullOrEmpty(valueStr))
                                                                {
                                                                    commentParameters[i] = valueStr;
                                                                }
                                                            
                                                        }
                                                    }
                                                }
                                            }

                                            // Coverage comes from the type ratio, not from a model
                                            // parameter, and it replaces whatever the loop put in
                                            // that slot. Math.Round on a double rounds halves to
                                            // even, so 33.6 gives "34%" and 32.5 gives "32%".
                                            if (coverageIndex >= 0)
                                            {
                                                var ratioPercent = typeRatio.RatioPercent;

                                                var rounded = Math.Round(ratioPercent);
                                                commentParameters[coverageIndex] = $"{rounded}%";
                                            }

                                            if (densitrIndex >= 0)
                                            {
                                                var density = typeRatio.Density;
                                                // The density is divided by 0.09290304, the number
                                                // of square metres in one square foot, and then
                                                // rounded to one significant figure. Example: 0.5
                                                // becomes about 5.382; the order is 0 and the power
                                                // is 1, so the text is "5/m²". For 2, the value is
                                                // about 21.53; the order is 1 and the power is 10,
                                                // so the text is "20/m²".
                                                var density_ft = density / 0.09290304;
                                                var order = Math.Floor(Math.Log10(density_ft));
                                                var power = Math.Pow(10, order);
                                                var roundedDensity_ft =  density_ft;
                                                // A density of 0 makes Log10 return negative
                                                // infinity and the power 0, and a negative density
                                                // gives NaN. Either way this test fails and the
                                                // unrounded value is written.
                                                if (power > 0)
                                                {
                                                    // The decimal arithmetic rounds the quotient half to
                                                    // even, like the coverage rounding.
                                                    roundedDensity_ft = (double)(Math.Round((decimal)density_ft / (decimal)power) * (decimal)power);
                                                }
                                                // The invariant culture makes the decimal point a
                                                // dot whatever the user's locale is.
                                                commentParameters[densitrIndex] =
                                                    $"{roundedDensity_ft.ToString(System.Globalization.CultureInfo.InvariantCulture)}/m²";
                                            }

                                            if (spacingIndex >= 0)
                                            {
                                                var spacing = typeRatio.Spacing;
                                                // Spacing is formatted by clOldConnector.Format with
                                                // the document's length units and an accuracy of
                                                // 0.01, and the returned text is placed in the slot
                                                // as it is.
                                                var oldUtils = new clOldConnector(activeDoc);
                                                var spacing_m = oldUtils.Format(activeDoc.GetUnits(),
                                                    InternalUnitType.UT_Length, spacing, 0.01);
                                                commentParameters[spacingIndex] = spacing_m;
                                            }

                                            if (commentParameters != null)
                                            {
                                                // Dropping empty entries means unset or valueless
                                                // attributes leave no doubled separators, and a type
                                                // with no values at all adds no line.
                                                commentParameters.RemoveAll(x => string.IsNullOrEmpty(x));
                                                
                                                if (commentParameters.Any())
                                                {
                                                    if (exitMethod)
                                                    {
                                                        if (commentParameters.Count > 1)
                                                        {
                                                            finalValue = string.Join(separatorChar,
                                                                commentParameters);
                                                        }
                                                        else
                                                        {
                                                            finalValue = commentParameters.First();
                                                        }

                                                        exitMethod = false;
                                                    }
                                                    else
                                                    {
                                                        if (commentParameters.Count > 1)
                                                        {
                                                            finalValue = $"{finalValue}{Environment.NewLine}{string.Join(separatorChar, commentParameters)}";
                                                        }
                                                        else
                                                        {
                                                            finalValue = $"{finalValue}{Environment.NewLine}{commentParameters.First()}";
                                                        }
                                                    }
                                                }                                                    
                                            }
                                        }

                                        // The transaction is created only for calls made outside
                                        // an updater, so trans stays null when isUpdater is true.
                                        Transaction trans = null;

                                        if (isUpdater == false)
                                        {
                                            trans = new Transaction(activeDoc);
                                            trans.Start(Multi.MULTILAN.TransactionSetPlantMix);
                                        }

                                        // When no type produced any value, the parameter gets the
                                        // fixed text "CheckPlantList" instead of being left blank.
                                        if (finalValue == string.Empty)
                                        {
                                            finalValue = "CheckPlantList";
                                        }
                                        
                                        // The definition is created with UserModifiable false, so
                                        // this call is how the value gets written; users do not
                                        // edit it.
                                        parameter.Set(finalValue);

                                        if (isUpdater == false)
                                        {
                                            trans.Commit();
                                        }
                                    }
                                }
                            }
                        }
                    }                   
                }
            }
        }

        /// <summary>
        /// The words "comma" and "space" come from stored settings. "comma" yields ",".
        /// "space", or a single space, yields a single space. Any other string is
        /// used unchanged as the separator.
        /// </summary>
        private static string DetectCharacter(string chara)
        {
            var result = chara;

            if (chara == "comma")
            {
                result = ",";
            }
            else if (chara == "space" || chara == " ")
            {
                result = " ";
            }

            return result;
        }

        /// <summary>
        /// Returns the position of keyWord in the attribute list. When types are given, an
        /// occurrence whose paired type is "GENERAL" is preferred; otherwise the first occurrence
        /// is used, and -1 if the word is absent. Example: with ["Coverage","Height","Coverage"]
        /// and types ["X","Y","GENERAL"] the result is 2; with null types it is 0.
        /// </summary>
        private static int DetectIndex(List<string> list, List<string> typeList, string keyWord)
        {
            var result = -1;
            var typeSelected = false;

            if (typeList != null)
            {
                for (var i = 0; i < list.Count; i++)
                {
                    if (list[i] == keyWord)
                    {
                        // If the types list is shorter than the attribute list, reading past its
                        // end throws; the exception is caught and that position is passed over.
                        try
                        {
                            if (typeList[i] == ("GENERAL"))
                            {
                                typeSelected = true;
                                result = i;
                                break;
                                
                            }
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
            }

            // The fallback ignores the types completely, so a keyword with no "GENERAL" pairing
            // still gets its first index.
            if (!typeSelected)
            {
                result = list.IndexOf(keyWord);
            }
            return result;
        }

        /// <summary>
        /// Deletes the first SharedParameterElement whose GUID matches the mix parameter; the shown
        /// code does not look at its binding. The method starts its own transaction, so it must not
        /// be called while another transaction is open on doc.
        /// </summary>
        public static void DeleteExistingParameterIfExistsButWithoutBinding(Document doc)
        {
            var collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(SharedParameterElement));

            var list = collector.Cast<SharedParameterElement>();

            SharedParameterElement param = null;

            foreach (SharedParameterElement parameterElement in list)
            {
                // Both sides come from Guid.ToString in the same default format, so comparing the
                // strings matches comparing the GUID values.
                if (parameterElement.GuidValue.ToString() == GetPlantingMixParameterGUID().ToString())
                {
                    param = parameterElement;
                    break;
                }
            }

            if (param != null)
            {
                using (var transUnbind = new Transaction(doc))
                {
                    transUnbind.Start(Multi.MULTILAN.TransactionUnbind);

                    doc.Delete(param.Id);

                    transUnbind.Commit();
                }
            }
        }

        /// <summary>
        /// Returns a new list each call. It holds three fixed entries with localized names for
        /// coverage, density and spacing, followed by one entry per item of
        /// Parameters.ParameterList that copies its BuiltInName, Name and GeneralParametersName.
        /// Every entry is marked General for both ParameterType and GlobalType.
        /// </summary>
        public static List<FamlParameter> GetAllParameters()
        {
            List<FamlParameter> list = new List<FamlParameter>();

            var cov = new FamlParameter();
            cov.Name = Multi.MULTILAN.PLANTCOVERAGE;
            cov.GeneralParametersName = GeneralParameters.Coverage;
            cov.ParameterType = ParameterType.General;
            cov.GlobalType = GlobalType.General;
            list.Add(cov);

            var den = new FamlParameter();
            den.Name = Multi.MULTILAN.PLANTDENSITY;
            den.GeneralParametersName = GeneralParameters.Density;
            den.ParameterType = ParameterType.General;
            den.GlobalType = GlobalType.General;
            list.Add(den);

            var spa = new FamlParameter();
            spa.Name = Multi.MULTILAN.GENERALSPACING;
            spa.GeneralParametersName = GeneralParameters.Spacing;
            spa.ParameterType = ParameterType.General;
            spa.GlobalType = GlobalType.General;
            list.Add(spa);

            var x = new Parameters();

            foreach (var parameter in x.ParameterList)
            {
                var fam = new FamlParameter();
                fam.BuiltInName = parameter.BuiltInName;
                fam.Name = parameter.Name;
                fam.GeneralParametersName = parameter.GeneralParametersName;
                fam.ParameterType = ParameterType.General;
                fam.GlobalType = GlobalType.General;
                list.Add(fam);
            }

            return list;
        }

        /// <summary>
        /// Groups rows by the string values of their first propertyNames.Length columns. The
        /// columns are read by position i, not by name, and the names only label the key entries.
        /// Each row gets a new key object, so rows fall into one group only when the comparer x
        /// treats their keys as equal. GroupBy is deferred, so the keys are built when the result
        /// is enumerated.
        /// </summary>
        private static IEnumerable<IGrouping<IDictionary<string, object>, DataRow>> GroupByMany<T>(List<DataRow> self,
            string[] propertyNames)
        {
            var x = new EqualityComparer<IDictionary<string, object>>();
            IEnumerable<IGrouping<IDictionary<string, object>, DataRow>> groupByMany = self.GroupBy(
                item => {
                    IDictionary<string, object> result = new ExpandoObject();
                    result.Clear();
                    for (int i = 0; i < propertyNames.Count(); ++i)
                    {
                        result.Add(propertyNames[i], item.Field<string>(i));
                    }

                    return result;
                }, x);

            return groupByMany;
        }

        /// <summary>
        /// Reads a public property by name through reflection; if obj has no such property,
        /// GetProperty returns null and the call throws.
        /// </summary>
        private static object GetPropertyValue(object obj, string propertyName)
        {
            var val = obj.GetType().GetProperty(propertyName).GetValue(obj, null);
            return val;
        }

        /// <summary>
        /// Only the first floor type that is not a foundation slab is checked. The parameter is
        /// bound to the whole Floors category, so one type stands for all of them. The document
        /// needs at least one such type; with none, floorType is null and the call throws.
        /// </summary>
        public static bool CheckIfParameterExist(Document doc)
        {          
            var floorType = new FilteredElementCollector(doc).WhereElementIsElementType()
                .OfClass(typeof(FloorType)).Cast<FloorType>().Where(x => x.IsFoundationSlab == false).FirstOrDefault();

            var parameter = floorType.get_Parameter(GetPlantingMixParameterGUID());

            if (parameter != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Looks for the assembly tag type named by the stored "PMP_MixTagSelected" settings whose
        /// family also contains the mix shared parameter, and returns true with its id. Both the
        /// family name and the type name must be non-empty and must match exactly.
        /// </summary>
        public static bool CheckIfAssemblyTagExist(Document doc, out ElementId symbId)
        {
            bool result = false;
            symbId = ElementId.InvalidElementId;
            var jsonSelectedTag = StorageUtils.GetFromDocument(doc, "PMP_MixTagSelected");
            var mixTagSelected = JsonConvert.DeserializeObject<JsonMixTag>(jsonSelectedTag);
            if (mixTagSelected != null)
            {
                if (!String.IsNullOrEmpty(mixTagSelected.TagFamily) && !String.IsNullOrEmpty(mixTagSelected.TagSymbol))
                {
                    var cats = new List<BuiltInCategory> { BuiltInCategory.OST_AssemblyTags };
                    var filter = new ElementMulticategoryFilter(cats);
                    var collector = new FilteredElementCollector(doc).WherePasses(filter);
                    // Only element types in the assembly tag category are kept, and each is cast
                    // to FamilySymbol.
                    collector.WhereElementIsElementType();

                    var filteredElement = collector.ToList().Cast<FamilySymbol>().ToList();

                    foreach (var element in filteredElement)
                    {
                        // Each family is opened as its own document before its name is compared,
                        // so every tag type before the match is opened. EditFamily cannot be
                        // called while doc has an open transaction.
                        var namingManagerfamilyDoc = doc.EditFamily(element.Family);
                        var collector2 = new FilteredElementCollector(namingManagerfamilyDoc);
                        collector2.OfClass(typeof(SharedParameterElement));

                        var list = collector2.Cast<SharedParameterElement>();

                        var exist = false;
                        foreach (SharedParameterElement parameterElement in list)
                        {
                            if (parameterElement.GuidValue.ToString() == GetPlantingMixParameterGUID().ToString())
                            {
                                exist = true;
                                break;
                            }
                        }

                        // The family document is closed without saving, so this check never
                        // changes the family.
                        namingManagerfamilyDoc.Close(false);

                        if (exist)
                        {
                            if (element.FamilyName == mixTagSelected.TagFamily && element.Name == mixTagSelected.TagSymbol)
                            {
                                result = true;
                                symbId = element.Id;
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Creates the mix parameter definition in a throwaway shared-parameter file and binds it
        /// to floor types. The application's shared-parameter file path is swapped to that file and
        /// then put back, so the user's own file never gets the definition.
        /// </summary>
        public static void CreateReadOnlyParameter(Document doc)
        {
            var originalFile = doc.Application.SharedParametersFilename;

            // GetTempFileName creates an empty file, and appending ".txt" gives a second path.
            // File.Create makes an empty file there for OpenSharedParameterFile to read.
            string filetemp = System.IO.Path.GetTempFileName() + ".txt";
            using (File.Create(filetemp))
            {
            }

            doc.Application.SharedParametersFilename = filetemp;

            // The definition is a multiline text parameter with the fixed GUID. It is visible,
            // cannot be edited by users, and is hidden when it has no value.
            var defOptions = new ExternalDefinitionCreationOptions("PMP_MixParameter", SpecTypeId.String.MultilineText);

            defOptions.GUID = new Guid(PLANTMIXPARAMETERGUID);
            defOptions.Visible = true;
            defOptions.UserModifiable = false;
            defOptions.HideWhenNoValue = true;

            // The temporary file starts empty, so the "DATA" group is created new rather than
            // found.
            var myGroup = doc.Application.OpenSharedParameterFile().Groups.Create("DATA");
            var defExist = myGroup.Definitions.Create(defOptions) as ExternalDefinition;

            // The application setting is restored as soon as the definition exists, before the
            // binding work begins.
            doc.Application.SharedParametersFilename = originalFile;
            File.Delete(filetemp);

            // The parameter is bound as a type parameter on the Floors category only, so values
            // live on floor types, which is where SetParameterValue reads and writes them.
            var catNew = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Floors);

            CategorySet catSet = doc.Application.Create.NewCategorySet();
            catSet.Insert(catNew);

            TypeBinding newtb = doc.Application.Create.NewTypeBinding(catSet);
            Transaction trans = null;

            trans = new Transaction(doc);
            trans.Start(Multi.MULTILAN.TransactionWritePlantMixValue);

            doc.ParameterBindings.Insert(defExist, newtb);

            doc.Regenerate();
            trans.Commit();
        }

        /// <summary>
        /// Parses the constant into a new Guid on each call.
        /// </summary>
        public static Guid GetPlantingMixParameterGUID()
        {
            var x = new Guid(PLANTMIXPARAMETERGUID);

            return x;
        }

        /// <summary>
        /// Maps a stored key to its enum value. The match is case-sensitive, so "coverage" gives
        /// None, and any other text, including null, also gives None.
        /// </summary>
        internal static GeneralParameters GetParameterKey(string x)
        {
            var result = x switch
            {
                "Coverage" => GeneralParameters.Coverage,
                "Density" => GeneralParameters.Density,
                "Spacing" => GeneralParameters.Spacing,
                "Family" => GeneralParameters.Family,
                "Type" => GeneralParameters.Type,
                "Description" => GeneralParameters.Description,
                "Cost" => GeneralParameters.Cost,
                "TypeComments" => GeneralParameters.TypeComments,
                "TypeMark" => GeneralParameters.TypeMark,
                _ => GeneralParameters.None
            };

            return result;
        }

        /// <summary>
        /// This is the reverse of GetParameterKey. Values without a name in the list, such as None,
        /// return key unchanged, so GetParameterKey("Height") gives None and SaveParameterKey(None,
        /// "Height") gives back "Height".
        /// </summary>
        internal static string SaveParameterKey(GeneralParameters x, string key)
        {
            var result =  x switch
            {
                GeneralParameters.Coverage => "Coverage",
                GeneralParameters.Density => "Density",
                GeneralParameters.Spacing => "Spacing",
                GeneralParameters.Family => "Family",
                GeneralParameters.Type => "Type",
                GeneralParameters.Description => "Description",
                GeneralParameters.Cost => "Cost",
                GeneralParameters.TypeComments => "TypeComments",
                GeneralParameters.TypeMark => "TypeMark",
                _ => key
            };

            return result;
        }

        /// <summary>
        /// Returns true when the stored parameter keys deserialize to an object, meaning settings
        /// have already been saved for this document.
        /// </summary>
        internal static bool AlreadyHaveValues(Document activeDoc)
        {
            string jsonResult = StorageUtils.GetFromDocument(activeDoc, "PMP_MixParametersKeys");
            JsonPlantingMixParameter jsonPlantingMixParameter =
                JsonConvert.DeserializeObject<JsonPlantingMixParameter>(jsonResult);

            var result = jsonPlantingMixParameter != null;
            
            return result;
        }
    }
}
