/*
 * Builds the text of a read-only multiline shared parameter on a planting-mix floor type and
 * manages that parameter in Revit documents. SetParameterValue reads the mix list and the user's
 * column setup from document storage and reads values from each plant type. It adds coverage,
 * density and spacing computed from the mix, joins the values into one line per plant type and
 * writes the result to the floor type. Other helpers create the parameter and bind it to floors
 * and floor tags, delete it, test whether it exists, and find a tag symbol whose family defines
 * it. A further pair maps between general-parameter enum values and their storage keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using PlantMixParameterSettings.Entities;
using PlantMixParameterSettings.Entities.JsonEntities;
using PlantMixParameterSettings.ParametersBL;
using Parameter = Autodesk.Revit.DB.Parameter;
using ParameterType = PlantMixParameterSettings.ParametersBL.ParameterType;


namespace PlantMixParameterSettings.Common;

public static partial class ParameterUtils
{
    /// <summary>
    /// Fixed GUID used to create, find and read the plant-mix shared parameter; changing it means
    /// parameters already in projects are no longer found.
    /// </summary>
    public const string PLANTMIXPARAMETERGUID = "b54277b9-637c-40a6-8816-98121210d214";


    /// <summary>
    /// Rebuilds the parameter text for the mix with the given guid. When isUpdater is true no
    /// transaction is started, so the caller must already have the document open for changes.
    /// </summary>
    public static void SetParameterValue(Document activeDoc, string mixGuid, bool isUpdater)
    {
        // Mixes are stored in the document as a JSON list of groups; with nothing stored there is
        // nothing to write.
        string mixesString = StorageUtils.GetFromDocument(activeDoc, EntityCommon.PlantingMixPlantsKey);
        if (string.IsNullOrEmpty(mixesString))
            return;
        List<JsonGroup>? allJsonGroups = null;
        // Malformed JSON is swallowed and handled like a missing list.
        try
        {
            allJsonGroups = JsonConvert.DeserializeObject<List<JsonGroup>>(mixesString);
        }
        catch (Exception)
        {
        }

        if (allJsonGroups == null)
            return;
        var currentMix = allJsonGroups.FirstOrDefault(x => x.GuidValue == mixGuid);
        if (currentMix == null)
            return;
        // FloorId names the floor type that carries the mix; the parameter is a type parameter, so
        // it is read from the type, not from floor instances.
        var floot = activeDoc.GetElement(currentMix.FloorId) as HostObjAttributes;
        if (floot == null)
            return;
        var param = floot.get_Parameter(new Guid(PLANTMIXPARAMETERGUID));
        if (param == null)
            return;
        string? fullMixParams = null;
        List<string>? types = null;
        List<string>? attr = null;
        // The user's setup holds Attributes (column names in display order), Types (the kind of
        // each attribute, matched by index) and an optional Separator.
        string? mixParamsString = StorageUtils.GetFromDocument(activeDoc, CustomUIKeys.CustomMixParameterKey);
        var mixParams = string.IsNullOrEmpty(mixParamsString)
            ? null
            : JsonConvert.DeserializeObject<JsonPlantingMixParameter>(mixParamsString);
        attr = mixParams?.Attributes;
        types = mixParams?.Types;
        fullMixParams = mixParams?.Separator;
        var allParams = GetAllParameters();
        // With no separator setting, columns are joined by a semicolon.
        string separator = EntityCommon.Semicolon;
        if (fullMixParams != null)
            separator = DefineSeparatorForLableView(fullMixParams);

        // With no attributes configured the method returns without touching the parameter, so any
        // old text stays.
        if (attr != null)
            if (attr.Any())
            {
                var indexOfCoverage = GetIndexForParameter(attr, types, EntityCommon.CoverageKey);
                var indexOfDensity =
                    GetIndexForParameter(attr, types, EntityCommon.DensityKey);
                var indexOfSpacing = GetIndexForParameter(attr, types, EntityCommon.SpacingKey);
                string targetString = string.Empty;
                bool isNew = true;
                foreach (var t in currentMix.Types)
                {
                    var type = activeDoc.GetElement(t.TypeId);
                    // One slot per attribute keeps every value at its configured column position
                    // until empty slots are dropped.
                    var lines = Enumerable.Repeat(string.Empty, attr.Count).ToList();
                    if (type != null)
                    {
                        for (int i = 0; i < attr.Count; i++)
                        {
                            var fromPlant = GetParameterFromSymbol(activeDoc, type, i, attr, allParams, types);
                            if (fromPlant != null)
                                if (fromPlant.HasValue)
                                {
                                    string? substring = null;
                                    try
                                    {
                                        // The formatted value (with units) is preferred over the
                                        // raw string; if reading throws, the slot stays empty.
                                        if (fromPlant.AsValueString() != null)
                                        {
                                            substring = fromPlant.AsValueString();
                                        }
                                        else if (fromPlant.AsString() != null)
                                        {
                                            substring = fromPlant.AsString();
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    if (!string.IsNullOrEmpty(substring)) lines[i] = substring;
                                }
                        }
                    }

                    // Values from the mix overwrite whatever was read from the type and are filled
                    // in even when the type element is missing. Math.Round rounds halves to even,
                    // so 12.5 gives "12%".
                    if (indexOfCoverage >= 0)
                        lines[indexOfCoverage] = $"{Math.Round(t.RatioPercent)}%";

                    if (indexOfDensity >= 0)
                    {
                        // Density is multiplied by the square feet in one square metre to get a
                        // per-m² value. It is then rounded to one significant figure: 0.5 gives
                        // 5.38, the power is 1 and the result is "5/m²"; 2.55 gives 27.45, the
                        // power is 10 and the result is "30/m²".
                        var m2 = t.Density * 10.76391041671;
                        var log = Math.Floor(Math.Log10(m2));
                        double deg = Math.Pow(10, log);

                        double m2Int;
                        // deg is 0 only when m2 is 0 (Log10 gives negative infinity), so zero is
                        // written unchanged instead of dividing by zero.
                        if (deg <= 0)
                        {
                            m2Int = m2;
                        }
                        else
                        {
                            // Decimal arithmetic avoids binary fractions such as
                            // 0.30000000000000004 in the output. Decimal Math.Round rounds halves
                            // to even, so 25 becomes 20.
                            var v1 = (decimal)m2;
                            var v2 = (decimal)deg;
                            var mm = Math.Round(v1 / v2) * v2;
                            m2Int = (double)mm;
                        }

                        lines[indexOfDensity] =
                            m2Int.ToString(CultureInfo.InvariantCulture) +
                            $"/m{(char)(0x00B2)}";
                    }

                    // NoOverlap is formatted as a length in the document's units by the converter,
                    // using an accuracy of 0.01.
                    if (indexOfSpacing >= 0)
                    {
                        var spacingRatio = t.NoOverlap;
                        var converter = new clOldConnector(activeDoc);
                        string formattedLength = converter.Format(activeDoc.GetUnits(), InternalUnitType.UT_Length,
                            spacingRatio, 0.01);
                        lines[indexOfSpacing] = formattedLength;
                    }

                    if (lines != null)
                    {
                        // Empty slots are dropped so that missing values leave no doubled
                        // separators. A type with no values at all adds no line.
                        lines.RemoveAll(x => x == string.Empty);
                        if (lines.Any())
                            if (isNew)
                            {
                                // The first non-empty type starts the text; each later type is
                                // appended after a newline, giving one line per plant type.
                                if (lines.Count > 1)
                                    targetString = string.Join(separator, lines);
                                else
                                    targetString = lines.First();
                                isNew = false;
                            }
                            else
                            {
                                if (lines.Count > 1)
                                    targetString += System.Environment.NewLine + string.Join(separator, lines);
                                else
                                    targetString += System.Environment.NewLine + lines.First();
                            }
                    }
                }

                Transaction? t1 = null;
                if (!isUpdater)
                {
                    t1 = new Transaction(activeDoc);
                    t1.Start(Localizer.GetLocalizedText("UpdatingMixParameter"));
                }

                // When no type produced any value, a fixed marker text is stored instead of an
                // empty string.
                if (Equals(targetString, string.Empty))
                    targetString = "NoSpecificParameters";
                param.Set(targetString);
                if (!isUpdater) t1!.Commit();
            }
    }

    /// <summary>
    /// Finds the parameter for attribute i on a plant type (from 148's GetParameter). A custom
    /// attribute (family, shared or project parameter) is looked up by name on the type: of several
    /// with that name, the first with a non-empty value wins, else the first with any value. A
    /// general attribute is read through its built-in parameter; coverage, density and spacing come
    /// from the mix, so they give null.
    /// </summary>
    private static Parameter? GetParameterFromSymbol(Document doc, Element element, int i, List<string> attr,
        List<FamlParameter> allParams, List<string>? types = null)
    {
        // types is matched to attr by index; if it is shorter, the attribute is treated as
        // general.
        string? type = null;
        if (types != null && i < types.Count)
            type = types[i];

        if (type != null && type.StartsWith(GlobalType.Custom.ToString()))
        {
            var parameters = element.GetParameters(attr[i]).Where(p => p != null && p.HasValue).ToList();
            return parameters.FirstOrDefault(p => !string.IsNullOrEmpty(p.AsValueString() ?? p.AsString()))
                   ?? parameters.FirstOrDefault(p => (p.AsValueString() ?? p.AsString()) != null);
        }

        // attr[i] must match the Name of a general entry from GetAllParameters; First throws
        // otherwise.
        var param = allParams.Where(a => a.ParameterType == ParameterType.General).First(a => a.Name == attr[i]);
        if (param.GeneralParametersName == GeneralParameters.None ||
            param.GeneralParametersName == GeneralParameters.Coverage ||
            param.GeneralParametersName == GeneralParameters.Density ||
            param.GeneralParametersName == GeneralParameters.Spacing)
            return null;
        return (element as ElementType)?.get_Parameter(param.BuiltInName);
    }

    /// <summary>
    /// Widens the stored separator for display: a comma gets a semicolon on both sides, and a line
    /// or enter separator gets a semicolon after it. Any other value is returned as it is.
    /// </summary>
    private static string DefineSeparatorForLableView(string separator)
    {
        string h = separator;
        if (separator == UnitSeparators.Coma)
        {
            h = EntityCommon.Semicolon + separator + EntityCommon.Semicolon;
        }
        else if (separator == UnitSeparators.Line || separator == UnitSeparators.Enter)
        {
            h = separator + EntityCommon.Semicolon;
        }

        return h;
    }

    /// <summary>
    /// Returns the index of parameterName in attr, preferring a position whose matching type is the
    /// instance key. If no such position exists it falls back to the first occurrence, and it
    /// returns -1 when the name is absent.
    /// </summary>
    private static int GetIndexForParameter(List<string> attr, List<string> types, string parameterName)
    {
        var indexOfADensity = -1;
        bool checkType = false;
        if (types != null)
            for (int i = 0; i < attr.Count; i++)
                if (attr[i] == parameterName)
                {
                    // The catch covers a types list shorter than attr; those positions simply fail
                    // the instance check.
                    try
                    {
                        if (types[i] == EntityCommon.InstanceKey)
                        {
                            checkType = true;
                            indexOfADensity = i;
                            break;
                        }
                    }
                    catch
                    {
                    }
                }

        // A null types list, or no instance-typed match, falls back to plain IndexOf.
        if (!checkType)
            indexOfADensity = attr.IndexOf(parameterName);

        return indexOfADensity;
    }


    /// <summary>
    /// Deletes the first shared parameter element whose GUID equals the plant-mix GUID. It starts
    /// its own transaction, so it must be called when no transaction is open.
    /// </summary>
    public static void DeleteExistingParameterIfExistsButWithoutBinding(Document doc)
    {
        var collector = new FilteredElementCollector(doc).OfClass(typeof(SharedParameterElement));
        var spe = from SharedParameterElement element in collector
            where element.GuidValue.ToString() ==
                  GetPlantingMixParameterGUID().ToString()
            select element;
        var pe = spe.FirstOrDefault();
        if (pe != null)
        {
            using (Transaction t2 = new Transaction(doc))
            {
                t2.Start("Deleting Existing Planting Mix Parameter");
                doc.Delete(pe.Id);
                t2.Commit();
            }
        }
    }

    /// <summary>
    /// Returns the three mix-derived entries (coverage, density, spacing) with localized names
    /// first, followed by a copy of each entry from the Parameters list. Every entry is marked as a
    /// general parameter, and GetParameterFromSymbol looks entries up by these names.
    /// </summary>
    public static List<FamlParameter> GetAllParameters()
    {
        var allParameters = new List<FamlParameter>();
        var generalCoverage = new FamlParameter();
        generalCoverage.Name = Localizer.GetLocalizedText("Coverage");
        generalCoverage.GeneralParametersName = GeneralParameters.Coverage;
        generalCoverage.ParameterType = ParameterType.General;
        generalCoverage.GlobalType = GlobalType.General;
        allParameters.Add(generalCoverage);

        var generalDensity = new FamlParameter();
        generalDensity.Name = Localizer.GetLocalizedText("Density");
        generalDensity.GeneralParametersName = GeneralParameters.Density;
        generalDensity.ParameterType = ParameterType.General;
        generalDensity.GlobalType = GlobalType.General;
        allParameters.Add(generalDensity);

        var generalSpacing = new FamlParameter();
        generalSpacing.Name = Localizer.GetLocalizedText("Spacing");
        generalSpacing.GeneralParametersName = GeneralParameters.Spacing;
        generalSpacing.ParameterType = ParameterType.General;
        generalSpacing.GlobalType = GlobalType.General;
        allParameters.Add(generalSpacing);

        var parametersExtractor = new Parameters();
        foreach (var item in parametersExtractor.ParameterList)
        {
            var parameter = new FamlParameter();
            parameter.BuiltInName = item.BuiltInName;
            parameter.Name = item.Name;
            parameter.GeneralParametersName = item.GeneralParametersName;
            parameter.ParameterType = ParameterType.General;
            parameter.GlobalType = GlobalType.General;
            allParameters.Add(parameter);
        }

        return allParameters;
    }

    /// <summary>
    /// Groups rows by a dictionary that maps each given name to the string in the column at the
    /// same position. The first parameterName.Length columns form the key, and keys are compared by
    /// the supplied EqualityComparer.
    /// </summary>
    private static IEnumerable<IGrouping<IDictionary<string, object>, DataRow>> GroupCommon<T>(
        List<DataRow> fromSQL, string[] parameterName)
    {
        var t = fromSQL
            .GroupBy(row =>
            {
                IDictionary<string, object> expando = new ExpandoObject();

                expando.Clear();

                for (int i = 0; i < parameterName.Count(); i++)
                {
                    expando.Add(parameterName[i], row.Field<string>(i));
                }

                return expando;
            }, new EqualityComparer<IDictionary<string, object>>());
        return t;
    }

    /// <summary>
    /// Reads a public property by name through reflection; the null-forgiving operators mean it
    /// throws if data is null or the property does not exist.
    /// </summary>
    private static object? GetValueFromDataRow(object? data, string fieldProperty)
    {
        var value = data!.GetType().GetProperty(fieldProperty)!.GetValue(data, null);
        return value;
    }

    /// <summary>
    /// Checks only the first floor type of the planting-mix family; true when that type has the
    /// plant-mix parameter.
    /// </summary>
    public static bool CheckIfParameterExist(Document doc)
    {
        var el = new FilteredElementCollector(doc).WhereElementIsElementType().OfClass(typeof(FloorType)).Cast<FloorType>()
            .Where(x => x.FamilyName == CommonFamilies.PlantingMix).FirstOrDefault();
        var param = el?.get_Parameter(GetPlantingMixParameterGUID());
        return param != null;
    }
    /// <summary>
    /// Returns true, with symbId set, for the first floor-tag or planting-tag symbol whose family
    /// defines the plant-mix parameter and whose family and type names match the stored tag
    /// setting. Otherwise symbId is InvalidElementId.
    /// </summary>
    public static bool CheckIfAssemblyTagExist(Document doc, out ElementId? symbId)
    {
        bool h = false;
        symbId = ElementId.InvalidElementId;
        var tag = StorageUtils.GetFromDocument(doc, CustomUIKeys.CustomMixTagKey);
        var a = JsonConvert.DeserializeObject<JsonMixTag>(tag);
        if (a != null)
        {
            if (!string.IsNullOrEmpty(a.TagFamily) && !string.IsNullOrEmpty(a.TagSymbol))
            {
                var f = new List<BuiltInCategory>(1) { BuiltInCategory.OST_FloorTags };
                f.Add(BuiltInCategory.OST_PlantingTags);
                var filter = new ElementMulticategoryFilter(f);
                
                var col = new FilteredElementCollector(doc).WherePasses(filter).WhereElementIsElementType();
                // Assumes every element type in these two categories is a FamilySymbol; Cast
                // throws on any other type.
                List<FamilySymbol> listOfSymbols = col.Cast<FamilySymbol>().ToList();
                foreach (var c in listOfSymbols)
                {
                    // Each family is opened as a separate family document to read its shared
                    // parameters. It is closed without saving afterwards, so the project is not
                    // changed.
                    var fam = doc.EditFamily(c.Family);
                    var params1 = new FilteredElementCollector(fam).OfClass(typeof(SharedParameterElement));
                    var paramsList = params1.Cast<SharedParameterElement>();

                    bool startCheckIfFind = false;
                    foreach (var param in paramsList)
                    {
                        if (param.GuidValue.ToString() == GetPlantingMixParameterGUID().ToString())
                        {
                            startCheckIfFind = true;
                            break;
                        }
                    }

                    fam.Close(false);

                    if (startCheckIfFind)
                    {
                        if (c.FamilyName == a.TagFamily && c.Name == a.TagSymbol)
                        {
                            h = true;
                            symbId = c.Id;
                            break;
                        }
                    }
                }
            }
        }

        return h;
    }

    /// <summary>
    /// Creates the plant-mix shared parameter and binds it as a type parameter to the Floors and
    /// Floor Tags categories. The definition is created in a temporary shared-parameter file, and
    /// the user's shared-parameter file setting is restored before that file is deleted.
    /// </summary>
    public static void CreateReadOnlyParameter(Document doc)
    {
        var appPath = doc.Application.SharedParametersFilename;
        string spFile = Path.GetTempFileName() + ".txt";

        var f = File.Create(spFile);
        f.Close();
        doc.Application.SharedParametersFilename = spFile;


        // The parameter is multiline text, visible, not editable by the user and hidden when it
        // has no value; its GUID is the fixed plant-mix GUID.
        var externalDefinition = new ExternalDefinitionCreationOptions("PlantMixParameter", SpecTypeId.String.MultilineText);
        externalDefinition.GUID = new Guid(PLANTMIXPARAMETERGUID);
        externalDefinition.Visible = true;
        externalDefinition.UserModifiable = false;
        externalDefinition.HideWhenNoValue = true;
        var parameterTemporary = (doc.Application.OpenSharedParameterFile().Groups.Create("2")).Definitions
            .Create(externalDefinition) as ExternalDefinition;
        doc.Application.SharedParametersFilename = appPath;

        File.Delete(spFile);
        var myPipes = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Floors);
        var myCategories = doc.Application.Create.NewCategorySet();
        myCategories.Insert(myPipes);
        var myPipes1 = doc.Settings.Categories.get_Item(BuiltInCategory.OST_FloorTags);
        myCategories.Insert(myPipes1);

        // A type binding makes the value belong to the floor type, which is where
        // SetParameterValue writes it.
        TypeBinding bind = doc.Application.Create.NewTypeBinding(myCategories);
        // Uses its own transaction, so the caller must not have one open.
        Transaction t = null!;
        t = new Transaction(doc);
        t.Start("CreatingNewReadOnlyParameter");
        doc.ParameterBindings.Insert(parameterTemporary!, bind);
        doc.Regenerate();
        t.Commit();
    }


    /// <summary>
    /// Maps a storage key to its general parameter; the mark key maps to Family. Unknown keys give
    /// None.
    /// </summary>
    internal static GeneralParameters ParseGeneralParameter(string parameterName)
    {
        switch (parameterName)
        {
            case EntityCommon.CoverageKey:
                return GeneralParameters.Coverage;
            case EntityCommon.DensityKey:
                return GeneralParameters.Density;
            case EntityCommon.SpacingKey:
                return GeneralParameters.Spacing;
            case EntityCommon.MarkKey:
                return GeneralParameters.Family;
            case EntityCommon.TypeKey:
                return GeneralParameters.Type;
            case EntityCommon.DescriptionKey:
                return GeneralParameters.Description;
            case EntityCommon.CostKey:
                return GeneralParameters.Cost;
            case EntityCommon.TypeCommentsKey:
                return GeneralParameters.TypeComments;
            case EntityCommon.TypeMarkKey:
                return GeneralParameters.TypeMark;
            default:
                return GeneralParameters.None;
        }
    }

    /// <summary>
    /// The inverse of ParseGeneralParameter for the nine named values. For None and other values
    /// the given name is returned, so custom parameters keep their own name as the storage key.
    /// </summary>
    internal static string ToStorageName(GeneralParameters item, string name)
    {
        switch (item)
        {
            case GeneralParameters.Coverage:
                return EntityCommon.CoverageKey;
            case GeneralParameters.Density:
                return EntityCommon.DensityKey;
            case GeneralParameters.Spacing:
                return EntityCommon.SpacingKey;
            case GeneralParameters.Family:
                return EntityCommon.MarkKey;
            case GeneralParameters.Type:
                return EntityCommon.TypeKey;
            case GeneralParameters.Description:
                return EntityCommon.DescriptionKey;
            case GeneralParameters.Cost:
                return EntityCommon.CostKey;
            case GeneralParameters.TypeComments:
                return EntityCommon.TypeCommentsKey;
            case GeneralParameters.TypeMark:
                return EntityCommon.TypeMarkKey;
            default:
                return name;
        }
    }
    public static Guid GetPlantingMixParameterGUID()
    {
        var guid = new Guid(PLANTMIXPARAMETERGUID);
        return guid;
    }

    /// <summary>
    /// True whenever the stored parameter setup deserializes to an object, whatever its contents.
    /// </summary>
    internal static bool HasPlantMixParameter(Document doc)
    {
        var guids = StorageUtils.GetFromDocument(doc, CustomUIKeys.CustomMixParameterKey);
        var h = JsonConvert.DeserializeObject<JsonPlantingMixParameter>(guids);
        bool h2 = false;
        if (h != null) h2 = true;
        return h2;
    }
}
