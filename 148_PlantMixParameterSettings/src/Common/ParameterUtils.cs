/*
 * Builds the multiline plant-mix text for one mix and writes it into a shared parameter on that
 * mix's host type. It also creates, detects and removes that parameter and the tag family that
 * reads it. SetParameterValue reads two JSON blobs from document storage: the mix groups and the
 * column settings. It turns each column name into a parameter on each mix type through
 * GetParameterIndex and GetParameter, and GetParameter falls back on the catalogue from
 * GetAllParameters. It then fills the percent, density and spacing columns from the mix ratio and
 * joins the values into one line per type. The other public methods create, find or delete the
 * parameter identified by PLANTMIXPARAMETERGUID, and the two GetGeneral methods map between
 * localized names and GeneralParameters values.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MultiLan.Source;
using Newtonsoft.Json;
using prjOldConnector;
using prjOldController.Commands;
using PlantMixParameterSettings.Entities;
using PlantMixParameterSettings.Entities.JsonEntities;
using PlantMixParameterSettings.ParametersBL;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using static w_Template.src.StorageUtils;

namespace PlantMixParameterSettings.Common
{
    /// <summary>
    /// Stateless helpers: every method takes the document it works on, and the only shared value is
    /// the GUID constant.
    /// </summary>
    public static class ParameterUtils
    {

        #region  Properties
        /// <summary>
        /// Fixed identity of the plant-mix shared parameter. Creating, looking up, comparing and
        /// deleting the parameter all depend on this exact value, so changing it orphans parameters
        /// already in projects.
        /// </summary>
        public const string PLANTMIXPARAMETERGUID = "b54277b9-637c-40a6-8816-98121210d214";

        #endregion




        /// <summary>
        /// بارگذاری مقدار پارامتر
        /// </summary>
        public static void SetParameterValue(Document activeDoc, string mixGuid,bool isUpdater)
        {
            // The stored groups JSON is required. When it is missing or empty the method returns
            // before touching the model.
            var groupsJson = GetFromDocument(activeDoc, JsonDataKeys.PlantingMixGroupsKey);

            if (string.IsNullOrEmpty(groupsJson))
                return;

            List<JsonGroup> deserializedGroups = null;
            // A malformed groups blob is swallowed here and leaves deserializedGroups null, which
            // the next check turns into a silent return.
            try
            {
                deserializedGroups = JsonConvert.DeserializeObject<List<JsonGroup>>(groupsJson);
            }
            catch (Exception)
            {
            }
            if (deserializedGroups == null)
                return;

            // Each stored group is converted to a mix entity, and the list is then searched by
            // UniqueId. If two groups share an id, the first one wins.
            var mixEntities = deserializedGroups.Select(Convert).ToList();

            var activeMix = mixEntities.FirstOrDefault(g => g.UniqueId == mixGuid);
            if (activeMix == null)
                return;

            // FloorId must resolve to a host type such as a floor type. An instance or a deleted
            // id ends the method without writing anything.
            var floor = activeDoc.GetElement(activeMix.FloorId);
            if (floor == null || !(floor is HostObjAttributes hObj))
                return;

            // The parameter is looked up by GUID. It is absent until CreateReadOnlyParameter has
            // bound it to the category, and in that case nothing is written.
            var plantMixparam = hObj.get_Parameter(new System.Guid(PLANTMIXPARAMETERGUID));
            if (plantMixparam == null)
                return;

            List<string> plantGuids;
            List<string> attributeNames, types;
            string separator;

            // The column settings are read second. Unlike the groups blob, an exception from
            // deserializing them is not caught here and reaches the caller.
            var parameterSettings = StorageUtils.GetFromDocument(activeDoc, JsonDataKeys.PlantingMixParameterKey);
            if (string.IsNullOrEmpty(parameterSettings))
                return;
            var jsonData = JsonConvert.DeserializeObject<JsonPlantingMixParameter>(parameterSettings);
            if (jsonData == null)
                return;

            // attributeNames and types are parallel lists: types[i] describes column i, and the
            // list order sets the order of values in each output line.
            attributeNames = jsonData.Attributes;
            types = jsonData.Types;
            separator = jsonData.Separator;

            // The general-parameter catalogue is rebuilt on every call. GetParameter uses it for
            // columns whose type names no direct lookup.
            var parameters = GetAllParameters();

            // A stored separator of null falls back to "; ". Any other value is widened by
            // GetSeperatorStr.
            var separatorStr = "; ";
            if (separator != null)
                separatorStr = GetSeperatorStr(separator);

            if (attributeNames == null)
                return;
            if (!attributeNames.Any())
                return;

            // Each index is -1 when the column is not configured, and the matching override below
            // is then skipped. GetParameterIndex prefers the column marked Constants.Count when
            // the same name appears twice.
            var indexOfName = GetParameterIndex(attributeNames, types, Constants.MixName);
            var indexOfDensity = GetParameterIndex(attributeNames, types, Constants.MixDensity);
            var indexOfSpacing = GetParameterIndex(attributeNames, types, Constants.MixSpacing);

            var mixText = string.Empty;
            var isFirstMaterial = true;

            foreach (var mixRatio in activeMix.Types)
            {
                var element = activeDoc.GetElement(mixRatio.TypeId);
                // One slot per column, prefilled with empty strings. A column that finds no value
                // stays empty and is dropped later by RemoveAll, so the line gets no gap. A type
                // id that no longer resolves gives an all-empty line.
                List<string> listValues = Enumerable.Repeat(string.Empty, attributeNames.Count).ToList();
                if (element != null)
                {
                    for (var i = 0; i < attributeNames.Count; i++)
                    {
                        var param = GetParameter(activeDoc, element, i, attributeNames, parameters, types);
                        // The unit-formatted AsValueString is preferred and AsString is the
                        // fallback. An exception from either leaves pStr null, and the slot stays
                        // empty.
                        if (param != null && param.HasValue == true)
                        {
                            string pStr = null;
                            try
                            {
                                if (param.AsValueString() != null)
                                {
                                    pStr = param.AsValueString();
                                }
                                else if (param.AsString() != null)
                                {
                                    pStr = param.AsString();
                                }
                            }
                            catch (Exception)
                            {
                            }
                            
                            if (!string.IsNullOrEmpty(pStr))
                            {
                                listValues[i] = pStr;
                            }
                        }
                    }
                }

                // The column at the MixName index is overwritten with the mix ratio, rounded and
                // suffixed with %. For example 33.6 gives "34%". Math.Round rounds halves to even,
                // so 32.5 gives "32%".
                if (indexOfName >= 0)
                {
                    var percentValue = mixRatio.RatioPercent;
                    var roundedPercentValue = Math.Round(percentValue);
                    listValues[indexOfName] = $"{roundedPercentValue}%";
                }

                if (indexOfDensity >= 0)
                {
                    var densityValue = mixRatio.Density;
                    // The density is scaled by this factor and then rounded to one significant
                    // digit. For a scaled value of 2.7: neg = 0, exactDigits = 1, result = 3. For
                    // 0.27: neg = -1, exactDigits = 0.1, 0.27 / 0.1 = 2.7, rounded to 3, giving
                    // 0.3. The decimal arithmetic keeps such results from picking up binary
                    // floating-point tails.
                    var roundValue = densityValue * 10.76391041671;
                    var neg = Math.Floor(Math.Log10(roundValue));
                    double exactDigits = Math.Pow(10, neg);
                    double result;
                    // A density of zero makes Log10 return negative infinity, and Pow then returns
                    // 0. This branch keeps the value unchanged, giving "0 #", instead of dividing
                    // by zero.
                    if (exactDigits <= 0)
                    {
                        result = roundValue;
                    }
                    else
                    {
                        decimal a = (decimal)roundValue;
                        decimal b = (decimal)exactDigits;
                        result = ((double)(Math.Round(a / b) * b));

                    }
                    // The invariant culture keeps the decimal point as "." whatever the user's
                    // locale is. The " #" suffix is appended to every density value.
                    listValues[indexOfDensity] = result.ToString(CultureInfo.InvariantCulture) + " #";
                }
                if (indexOfSpacing >= 0)
                {
                    var spacingFtValue = mixRatio.Spacing;
                    var oldFactory = new clOldConnector(activeDoc);
                    // The spacing value is formatted through the document's length units by the
                    // connector's Format with the 0.01 argument, and the returned string becomes
                    // the column text as is.
                    var result = oldFactory.Format(activeDoc.GetUnits(), InternalUnitType.UT_Length, spacingFtValue, 0.01);

                    listValues[indexOfSpacing] = result;
                }

                if (listValues != null)
                {
                    // Empty slots are removed before joining, so an unset column adds no extra
                    // separator. A type with no values at all adds no line.
                    listValues.RemoveAll(c => string.IsNullOrEmpty(c));
                    if (listValues.Any())
                    {
                        // The first non-empty type starts the text and each later type adds a new
                        // line. For example, two types giving ["34%", "Oak"] and ["66%", "Maple"]
                        // with "; " produce "34%; Oak", a line break, then "66%; Maple".
                        if (isFirstMaterial)
                        {
                            if (listValues.Count > 1)
                            {
                                mixText = string.Join(separatorStr, listValues);
                            }
                            else
                            {
                                mixText = listValues.First();
                            }

                            isFirstMaterial = false;
                        }
                        else
                        {
                            if (listValues.Count > 1)
                            {
                                mixText = $"{mixText}{Environment.NewLine}{string.Join(separatorStr, listValues)}";
                            }
                            else
                            {
                                mixText = $"{mixText}{Environment.NewLine}{listValues.First()}";
                            }
                        }

                    }
                }
            }
            // When isUpdater is true no transaction is opened here. The caller must then already
            // be in a context where the model may be modified, and the commit is left to that
            // context.
            Transaction trn = null;
            if(!isUpdater)
            {
                trn = new Transaction(activeDoc);
                trn.Start("Plant Leaf: Set Plant Mix Text".StringLt());
            }
            
            {
                // When no type produced any text, a run of spaces is written instead of an empty
                // string, so the parameter still receives a non-empty value.
                if (mixText == string.Empty)
                {
                    mixText = "           ";
                }
                plantMixparam.Set(mixText);
                if(!isUpdater)
                { trn.Commit(); }
                
            }
        }

       /// <summary>
       /// Widens a stored separator into the text placed between values. For example, a double
       /// quote becomes `; "; `, "-" becomes "-; ", "_" becomes "_; ", and any other value such as
       /// ", " is returned unchanged.
       /// </summary>
       private static string GetSeperatorStr(string separator)
        {
            var result = separator;

            if (separator == "\"")
            {
                result = $"; {separator}; ";
            }
            else if (separator == "-" || separator == "_")
            {
                result = $"{separator}; ";
            }

            return result;
        }

        #region Single Parameter
        /// <summary>
        /// Returns the first column with this name whose type equals Constants.Count, or else the
        /// first column with this name, or -1 if there is none. For example, with names [A, Mix,
        /// Mix] and types [x, y, Count], Mix gives 2, and without the Count type it gives 1. A
        /// types list shorter than the names list raises an index error, which the catch absorbs.
        /// </summary>
        private static int GetParameterIndex(List<string> attributeNames, List<string> types, string parameter)
        {
            var index = -1;
            var isFoundForCount = false;
            if (types != null)
            {
                for (var i = 0; i < attributeNames.Count; i++)
                {
                    if (attributeNames[i] == parameter)
                    {
                        try
                        {
                            if (types[i] == Constants.Count)
                            {
                                isFoundForCount = true;
                                index = i;
                                break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            if (!isFoundForCount)
                index = attributeNames.IndexOf(parameter);

            return index;
        }
        /// <summary>
        /// حذف پارامتر در صورت وجود
        /// </summary>
        public static  void DeleteExistingParameterIfExistsButWithoutBinding(Document doc)
        {
            // Scans every shared parameter element in the document. The first one whose GUID
            // string equals the plant-mix GUID is deleted in its own transaction. Category
            // bindings are not checked here.
            var collector = new FilteredElementCollector(doc).OfClass(typeof(SharedParameterElement));
            var sharedCollection = collector.Cast<SharedParameterElement>();
            SharedParameterElement syPrm = null;
            foreach (var sharedParameterElement in sharedCollection)
            {
                if (sharedParameterElement.GuidValue.ToString() == GetPlantingMixParameterGUID().ToString())
                {
                    syPrm = sharedParameterElement;
                    break;
                }
            }

            if (syPrm != null)
            {
                using (var trn = new Transaction(doc))
                {
                    trn.Start("Remove Empty Plant Mix Parameters.");
                    // Deleting the SharedParameterElement removes the parameter definition,
                    // together with any values it held, from the document.
                    doc.Delete(syPrm.Id);
                    trn.Commit();
                }
            }
        }

        #endregion

        #region GetParameters

        /// <summary>
        /// Resolves column i to a Parameter on the element. The column's type decides the route: a
        /// type containing '-', or equal to PlantsCountKey, searches the element by the column
        /// name, and both of these branches run the same search. Any other type, including null or
        /// a missing types[i], goes through the general catalogue.
        /// </summary>
        private static Parameter GetParameter(Document doc, Element element, int i, List<string> attributeNames, List<FamlParameter> allParameter, List<string> types = null)
        {
            Parameter result = null;
            string type = null;
            if (types!=null)
            {
                if (types.Any())
                {
                    try
                    {
                        type = types[i];
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            bool shouldLook = false;
            bool shouldLookGeneral = false;
            if (type != null)
            {
                if (type.Split('-').Count()>1)
                {
                    shouldLook = true;
                    shouldLookGeneral = true;
                }
                else if (type == JsonDataValues.PlantsCountKey)
                {
                    shouldLook = true;
                }
            }

            if (shouldLook)
            {
                if (shouldLookGeneral)
                {
                    // Several parameters can share one name. A single match is returned even if it
                    // is empty. With several matches, the first one holding non-empty text wins,
                    // then the first one holding any text, and otherwise the result is null.
                    var parrameters = element.GetParameters(attributeNames[i]).ToList();
                    if (parrameters.Any())
                    {
                        if (parrameters.Count == 1)
                        {
                            result = parrameters.FirstOrDefault();
                        }
                        else
                        {
                            var parametersWithValue = new List<Parameter>();
                            foreach (var parameter in parrameters)
                            {
                                var hasValue = false;
                                if (parameter != null)
                                {
                                    if (parameter.HasValue)
                                    {
                                        try
                                        {
                                            if (parameter.AsValueString() != null)
                                            {
                                                if (parameter.AsValueString() != string.Empty)
                                                {
                                                    hasValue = true;
                                                }
                                            }
                                            else if (parameter.AsString() != null)
                                            {
                                                if (parameter.AsString() != string.Empty)
                                                {
                                                    hasValue = true;
                                                }
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                                if (hasValue)
                                {
                                    parametersWithValue.Add(parameter);
                                }
                            }

                            if (parametersWithValue.Any())
                            {
                                result = parametersWithValue.FirstOrDefault();
                            }
                            else
                            {
                                parametersWithValue = new List<Parameter>();
                                foreach (var parameter in parrameters)
                                {
                                    var hasValue = false;
                                    if (parameter != null)
                                    {
                                        if (parameter.HasValue)
                                        {
                                            try
                                            {
                                                if (parameter.AsValueString() != null)
                                                {
                                                    hasValue = true;
                                                }
                                                else if (parameter.AsString() != null)
                                                {
                                                    hasValue = true;
                                                }
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }

                                    if (hasValue)
                                    {
                                        parametersWithValue.Add(parameter);
                                    }
                                }
                                if (parametersWithValue.Any())
                                {
                                    result = parametersWithValue.FirstOrDefault();
                                }
                            }
                        }

                    }
                }
                else
                {
                    // Same selection rule as the branch above: a single match is taken as is, and
                    // among several, non-empty text beats empty text, which beats no value.
                    var parrameters = element.GetParameters(attributeNames[i]).ToList();
                    if (parrameters.Any())
                    {
                        if (parrameters.Count == 1)
                        {
                            result = parrameters.FirstOrDefault();
                        }
                        else
                        {
                            var parametersWithValue = new List<Parameter>();
                            foreach (var parameter in parrameters)
                            {
                                var hasValue = false;
                                if (parameter != null)
                                {
                                    if (parameter.HasValue)
                                    {
                                        try
                                        {
                                            if (parameter.AsValueString() != null)
                                            {
                                                if (parameter.AsValueString() != string.Empty)
                                                {
                                                    hasValue = true;
                                                }
                                            }
                                            else if (parameter.AsString() != null)
                                            {
                                                if (parameter.AsString() != string.Empty)
                                                {
                                                    hasValue = true;
                                                }
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                                if (hasValue)
                                {
                                    parametersWithValue.Add(parameter);
                                }
                            }

                            if (parametersWithValue.Any())
                            {
                                result = parametersWithValue.FirstOrDefault();
                            }
                            else
                            {
                                parametersWithValue = new List<Parameter>();
                                foreach (var parameter in parrameters)
                                {
                                    var hasValue = false;
                                    if (parameter != null)
                                    {
                                        if (parameter.HasValue)
                                        {
                                            try
                                            {
                                                if (parameter.AsValueString() != null)
                                                {
                                                    hasValue = true;
                                                }
                                                else if (parameter.AsString() != null)
                                                {
                                                    hasValue = true;
                                                }
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                    if (hasValue)
                                    {
                                        parametersWithValue.Add(parameter);
                                    }
                                }
                                if (parametersWithValue.Any())
                                {
                                    result = parametersWithValue.FirstOrDefault();
                                }
                            }
                        }
                    }
                }
                
            }
            else
            {
                // The column name must exist among the General catalogue entries; otherwise First
                // throws InvalidOperationException. Names are compared exactly, so they must match
                // the localized text in GetAllParameters.
                var param = allParameter.Where(a => a.ParameterType == ParameterType.General).Where(a => a.Name == attributeNames[i]).First();

                // None, Coverage, Density and Spacing have no built-in parameter to read and
                // return null here. Density and spacing get their text in SetParameterValue
                // instead.
                if (param.GeneralParametersName != GeneralParameters.None &&
                    param.GeneralParametersName != GeneralParameters.Coverage &&
                    param.GeneralParametersName != GeneralParameters.Density &&
                    param.GeneralParametersName != GeneralParameters.Spacing)
                {
                    // FamilySymbol is tested before the more general ElementType. Both read the
                    // same built-in parameter, and an instance element gives null.
                    var familySymbol = element as FamilySymbol;
                    if (familySymbol != null)
                    {
                        result = familySymbol.get_Parameter(param.BuiltInName);
                    }
                    else
                    {
                        var elmType = element as ElementType;
                        if (elmType != null)
                        {
                            result = elmType.get_Parameter(param.BuiltInName);
                        }
                    }
                }
            }


            return result;
        }

        #endregion

        /// <summary>
        /// در دسترس قرار دادن تمامی پارامترها
        /// </summary>
        public static List<FamlParameter> GetAllParameters()
        {
            // The order matters: GetParameter takes the first General entry with a matching name.
            // The three localized entries without a BuiltInName come first, then one entry for
            // each item in Parameters().ParameterList, in list order.
            var fmParameters = new List<FamlParameter>();

            // اضافه کردن بخش عمومی

            var coverageParameter = new FamlParameter
            {
                Name = LanList.st5Aaat_CoverageMTAAtA.StringLt(),
                GeneralParametersName = GeneralParameters.Coverage,
                ParameterType = ParameterType.General,
                GlobalType = GlobalType.General,
            };
            fmParameters.Add(coverageParameter);

            var DensityParameter = new FamlParameter
            {
                Name = LanList.st5Aa_DensityMağAl.StringLt(),
                GeneralParametersName = GeneralParameters.Density,
                ParameterType = ParameterType.General,
                GlobalType = GlobalType.General,
            };
            fmParameters.Add(DensityParameter);

            var spacongParameter = new FamlParameter
            {
                Name = LanList.BHXFsfgG4X1eXYlJl3XlXb3XDU_SpacingFastTit.StringLt(),
                GeneralParametersName = GeneralParameters.Spacing,
                ParameterType = ParameterType.General,
                GlobalType = GlobalType.General,
            };
            fmParameters.Add(spacongParameter);
            var genParaeters = new Parameters();
            foreach (var parameter in genParaeters.ParameterList)
            {
                var famlParameter = new FamlParameter
                {
                    BuiltInName = parameter.BuiltInName,
                    Name = parameter.Name,
                    GeneralParametersName = parameter.GeneralParametersName,
                    ParameterType = ParameterType.General,
                    GlobalType = GlobalType.General,
                };
                fmParameters.Add(famlParameter);
            }

            return fmParameters;
        }

        #region Convert Table To Model

        /// <summary>
        /// تبدیل صفحاتی به نام و صفحات شامل سطر ها به مدل برای دادن به جیسون
        /// </summary>
        /// <param name="keyColumn">indexs of columns that separate rows</param>
        private static IEnumerable<IGrouping<IDictionary<string, object>, DataRow>> ConvertRowsToListGrouping<T>(List<DataRow> rows, string[] keyColumn) 
        {
            // The group key is a dictionary from each name in keyColumn to the row's field at the
            // same position. Columns are therefore matched by index, not by name: keyColumn[0]
            // reads column 0. Rows with equal keys are grouped through the supplied comparer.
            var members = keyColumn;
            var commonLineComparer = new EqualityComparer<IDictionary<string, object>>();


            var groupBy = rows.GroupBy(line =>
            {
                // A fresh ExpandoObject is built for each row, so keys of different rows never
                // share state.
                dynamic obj = new ExpandoObject();
                ((IDictionary<string, object>)obj).Clear();
                for (var i = 0; i < members.Count(); i++)
                    ((IDictionary<string, object>)obj)
                        .Add(members[i], line.Field<string>(i));

                return (IDictionary<string, object>)obj;
            }, commonLineComparer);
            return groupBy;
        }

       

        private static object GetPropValue(object src, string propName)
        {
            // Reads a public property by name through reflection. An unknown name makes
            // GetProperty return null, and the GetValue call then throws NullReferenceException.
            var obj = src.GetType().GetProperty(propName).GetValue(src, null);
            return obj;
        }

        #endregion

        /// <summary>
        /// چک کردن اینکه پارامتر در فلور تایپ وجود دارد یا خیر
        /// </summary>
        public static bool CheckIfParameterExist(Document doc)
        {
            // Only the first floor type from the TinyFloorBasedPlant family is inspected. The
            // result is false when the project has no such type, even if the parameter is bound.
            var floorSymboles = new FilteredElementCollector(doc)
                .WhereElementIsElementType()
                .OfClass(typeof(FloorType))
                .Cast<FloorType>().Where(a => a != null && a.FamilyName == Constants.TinyFloorBasedPlant);
            var floorTyoe = floorSymboles.FirstOrDefault();
            if (floorTyoe == null)
                return false;

            var parameter = floorTyoe.get_Parameter(GetPlantingMixParameterGUID());
            if (parameter != null)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Returns true, with the symbol id, for the first tag type in the floor or toposolid tag
        /// categories whose family contains the plant-mix shared parameter and whose family and
        /// type names equal the stored ones. Each family is opened with EditFamily, which the API
        /// refuses while a transaction is open, and is then closed without saving.
        /// </summary>
        public static bool CheckIfAssemblyTagExist(Document doc,out ElementId symbId)
        {
            var result = false;
            symbId = ElementId.InvalidElementId;
            var tag =StorageUtils.GetFromDocument(doc, JsonDataKeys.PlantingMixTagKey);
            // An empty stored tag string deserializes to null, and the method then returns false
            // with InvalidElementId.
            var jsonTag = JsonConvert.DeserializeObject<JsonMixTag>(tag);
            if (jsonTag != null)
            {
                if (!string.IsNullOrEmpty(jsonTag.TagFamily) && !string.IsNullOrEmpty(jsonTag.TagSymbol))
                {
                    var cateoryFilter = new List<BuiltInCategory>() { BuiltInCategory.OST_FloorTags, BuiltInCategory.OST_ToposolidTags };
                    var elementMultiCategoryFilter = new ElementMulticategoryFilter(cateoryFilter);

                    var collector = new FilteredElementCollector(doc)
                        .WherePasses(elementMultiCategoryFilter)
                        .WhereElementIsElementType();
                    var symbols = collector.Cast<FamilySymbol>().ToList();
                    foreach (var symbol in symbols)
                    {
                        var editDoc = doc.EditFamily(symbol.Family);
                        var cltr = new FilteredElementCollector(editDoc).OfClass(typeof(SharedParameterElement));
                        var shPrmElements = cltr.Cast<SharedParameterElement>();
                        var prmFound = false;
                        foreach (var shElement in shPrmElements)
                        {
                            if (shElement.GuidValue.ToString() == GetPlantingMixParameterGUID().ToString())
                            {
                                prmFound = true;
                                break;
                            }
                        }
                        editDoc.Close(false);
                        if (prmFound)
                        {
                            // The name check comes after the parameter search, so every tag family
                            // is opened until a match is found. A family that has the parameter
                            // but a different name does not stop the loop.
                            if (symbol.FamilyName == jsonTag.TagFamily && symbol.Name == jsonTag.TagSymbol)
                            {

                                result = true;
                                symbId = symbol.Id;
                                break;

                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// ایجاد پارامتر فقط برای خواندن
        /// </summary>
        public static void CreateReadOnlyParameter(Document doc)
        {
            // The application's shared parameter file is pointed at a new empty temporary file
            // only while the definition is created. It is restored and the temporary file is
            // deleted before the binding, so the user's own file never receives this definition.
            var oldPSharedParameterFile = doc.Application.SharedParametersFilename;
            string tempPSharedParameterPath;
            using (var tempPSharedParameterFile = File.Create(tempPSharedParameterPath = Path.GetTempFileName() + ".txt")) { }
            doc.Application.SharedParametersFilename = tempPSharedParameterPath;
            // The definition is multiline text, carries the fixed GUID, and is not
            // user-modifiable. Users cannot edit the value in the interface, and only code calling
            // Set, as SetParameterValue does, changes it.
            var externalDefinitionCreationOptions = new ExternalDefinitionCreationOptions(Constants.MixPlantParameterName, SpecTypeId.String.MultilineText);

            externalDefinitionCreationOptions.GUID = new Guid(PLANTMIXPARAMETERGUID);
            externalDefinitionCreationOptions.Visible = true;
            externalDefinitionCreationOptions.UserModifiable = false;
            externalDefinitionCreationOptions.HideWhenNoValue = true;
            var externalDefinition =
                (doc.Application.OpenSharedParameterFile().Groups.Create(UiL.gM0qM_PlantMixParameters)
                    .Definitions.Create(externalDefinitionCreationOptions)) as ExternalDefinition;
            doc.Application.SharedParametersFilename = oldPSharedParameterFile;
            File.Delete(tempPSharedParameterPath);
            // The parameter is bound as a type parameter to both Floors and Toposolid, which is
            // why SetParameterValue reads it from a host type rather than from an instance.
            var settingCategeraoy = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Floors);
            var categorySetPMix = doc.Application.Create.NewCategorySet();

            categorySetPMix.Insert(settingCategeraoy);

            var categorytT = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Toposolid);
            categorySetPMix.Insert(categorytT);

            var typeBindingPMix = doc.Application.Create.NewTypeBinding(categorySetPMix);
            Transaction trn = null;
            trn = new Transaction(doc);
            trn.Start(LanList.Lt0_CreateReadOnlyParameterTtLtLtLtLt);
            // The binding is inserted and the document regenerated inside one transaction, so the
            // parameter can be read after the commit.
            doc.ParameterBindings.Insert(externalDefinition, typeBindingPMix);
            doc.Regenerate();
            trn.Commit();
        }

        #region MyRegion

        /// <summary>
        /// Parses the constant on each call. Callers compare against its ToString form, which gives
        /// the same lowercase, hyphenated text as the constant.
        /// </summary>
        public static Guid GetPlantingMixParameterGUID()
        {
            var guid = new Guid(PLANTMIXPARAMETERGUID);
            return guid;
        }

        #endregion

        /// <summary>
        /// Maps a localized parameter name to its GeneralParameters value by exact string match.
        /// Any unknown name gives None.
        /// </summary>
        internal static GeneralParameters GetGeneralParameters(string name)
        {
            var sts = name;
            switch (sts)
            {
                case LanList.BLLt4768Lt4768LtAtBeDLt:
                    return GeneralParameters.Coverage;
                case LanList.D1DLtD3Nl1Jzt3Uzt3Vq3V8q:
                    return GeneralParameters.Density;
                case LanList.llllamdrestbhdiForm:
                    return GeneralParameters.Spacing;
                case LanList.lJlJegQtG4X1eXdSmJ44lJl3XlXb3X:
                    return GeneralParameters.Family;
                case LanList.lJlJegQtG4X1eXdSmJ44lJl3XlXb3Xt3NE:
                    return GeneralParameters.Type;
                case LanList.lJdrestsdPlascwordScrikde:
                    return GeneralParameters.Description;
                case LanList.lJlJegQtG4X1eXdSmEq4pointPq6q:
                    return GeneralParameters.Cost;
                case LanList.DZLtDZq9LpGr4X1eXdSmJ44lJl3XlXb3:
                    return GeneralParameters.TypeComments;
                case LanList.lJlJegQtG4X1eXdSmJ4lt14lJl3XlXb3:
                    return GeneralParameters.TypeMark;
                default:
                    return GeneralParameters.None;
            }
        }

        /// <summary>
        /// Inverse of GetGeneralParameters. For example, Density maps to the same localized
        /// constant that GetGeneralParameters turns back into Density, while None or any unlisted
        /// value returns defName unchanged.
        /// </summary>
        internal static string GetGeneralParameterName(GeneralParameters par, string defName)
        {
            switch (par)
            {
                case GeneralParameters.Coverage:
                    return LanList.BLLt4768Lt4768LtAtBeDLt;
                case GeneralParameters.Density:
                    return LanList.D1DLtD3Nl1Jzt3Uzt3Vq3V8q;
                case GeneralParameters.Spacing:
                    return LanList.llllamdrestbhdiForm;
                case GeneralParameters.Family:
                    return LanList.lJlJegQtG4X1eXdSmJ44lJl3XlXb3X;
                // نام نوع  
                case GeneralParameters.Type:
                    return LanList.lJlJegQtG4X1eXdSmJ44lJl3XlXb3Xt3NE;
                case GeneralParameters.Description:
                    return LanList.lJdrestsdPlascwordScrikde;
                case GeneralParameters.Cost:
                    return LanList.lJlJegQtG4X1eXdSmEq4pointPq6q;
                case GeneralParameters.TypeComments:
                    return LanList.DZLtDZq9LpGr4X1eXdSmJ44lJl3XlXb3;
                case GeneralParameters.TypeMark:
                    return LanList.lJlJegQtG4X1eXdSmJ4lt14lJl3XlXb3;
                default:
                    return defName;
            }
        }

        /// <summary>
        /// True only when the stored settings JSON deserializes to an object. An empty stored
        /// string gives null and therefore false.
        /// </summary>
        internal static bool IsParametersExist(Document doc)
        {
            var jPlantingMixParameter = StorageUtils.GetFromDocument(doc, JsonDataKeys.PlantingMixParameterKey);
            var jsonSettingValues = Newtonsoft.Json.JsonConvert.DeserializeObject<Entities.JsonEntities.JsonPlantingMixParameter>(jPlantingMixParameter);

            return jsonSettingValues != null;
        }
      
    }

   

    


 }
