/*
 * Builds the text stored in the Assembly Content shared parameter of an assembly instance, and
 * manages that parameter and its tag in a Revit document. SetParameterValue reads the field list,
 * per-field mapping and separator from StorageUtils, then gathers each member element's values
 * through GetParam. It either writes one line per member or, when an amount field is configured,
 * groups members with equal values and starts each line with its count. Helpers create the
 * parameter from a temporary shared parameter file, delete it, and test for it by building a
 * throwaway wall and assembly inside a transaction group that is rolled back.
 * ParseGeneralParameter and GetGeneralParameterName translate between stored key strings and
 * GeneralParameters values.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Dynamic;
using System.Data;
using System.IO;
using Autodesk.Revit.DB;
using AssemblyContentParameterSettings.Messages;
using AssemblyContentParameterSettings.ParametersBL;
using System.Windows.Forms;
using Autodesk.Revit.DB.Events;
#endregion

namespace AssemblyContentParameterSettings.Common
{
    public static partial class ParameterUtils
    {
        #region Constants
        // parameter GUID: c4e33dc5-21da-45bf-a340-ca296a1b407e
        public const string ASSEMBLYCONTENTGUID = "c4e33dc5-21da-45bf-a340-ca296a1b407e";
        #endregion

        #region Public
        /// <summary>
        // Main method of getting values from parameters and sum it into
        // Assembly Content parameter.
        /// </summary>
        /// <param name="activeDoc">Main Revit document</param>
        /// <param name="asmblId">Current Assembly Id</param>
        /// <param name="isUpdater">Is parameter updater or set is called</param>
        public static void SetParameterValue(Document activeDoc, ElementId asmblId, bool isUpdater)
        {
            // Ids that are not assembly instances give null here, and the method returns without
            // changing anything.
            var asmblInst = activeDoc.GetElement(asmblId) as AssemblyInstance;
            if (asmblInst is not null)
            {
                // The parameter is looked up by GUID rather than by name; if the assembly has no
                // such parameter, nothing is written.
                var asmblyContentParameterValue = asmblInst.get_Parameter(new Guid(ASSEMBLYCONTENTGUID));
                if (asmblyContentParameterValue is not null)
                {
                    //getting values from storage 
                    string paramDescrForView = null;
                    string asmblContParameter = null;
                    string tagsettings = null;
                    // All three out values come from stored settings; fieldsList holds the field
                    // keys in display order, and the method does nothing further when it is null
                    // or empty.
                    var fieldsList = StorageUtils.GetCurrentAsmblContSettings(activeDoc, out paramDescrForView, out asmblContParameter, out tagsettings);
                    List<string> currentMappingFieldsToAssemblyInstanceLoDP = null;
                    // The full parameter catalogue is passed to every GetParam call below,
                    // together with the field list and the mapping.
                    var paramList = GetAllParameters();
                    // The stored mapping is a '|'-separated list that lines up with fieldsList by
                    // position, e.g. "a||b" gives ["a","","b"]; a null or empty setting leaves the
                    // mapping null.
                    if (asmblContParameter is not null)
                    {
                        if (asmblContParameter != string.Empty)
                        {
                            currentMappingFieldsToAssemblyInstanceLoDP = asmblContParameter.Split('|').ToList();
                        }
                    }
                    // A single space separates values within one line unless a stored separator
                    // exists.
                    var ParamListSeparator = " ";
                    if (paramDescrForView is not null)
                    {
                        // The stored view description serves as the separator and passes through
                        // GetParameterVal, which only pads certain marker strings.
                        ParamListSeparator = GetParameterVal(paramDescrForView);
                    }
                    if (fieldsList is not null)
                    {
                        if (fieldsList.Any())
                        {
                            // Member ids are listed once and reused in both branches, so N members
                            // give N element lookups or N table rows.
                            var currentAssemblyInstanceMembers = asmblInst.GetMemberIds().ToList();
                            // -1 means no amount field is configured, which selects the per-member
                            // listing; any other value is the position of the amount field in
                            // fieldsList.
                            int currentParamIndex = GetCorrectParamIndexFromStorage(fieldsList, currentMappingFieldsToAssemblyInstanceLoDP);

                            string paramValue = string.Empty;
                            var setValue = true;

                            // Per-member branch: each member that yields at least one nonempty
                            // value adds one line, e.g. members giving ["Wall","Basic"] and
                            // ["Door"] with separator " " produce "Wall Basic", a newline, then
                            // "Door".
                            if (currentParamIndex == -1)
                            {
                                foreach (var elemId in currentAssemblyInstanceMembers)
                                {
                                    var doc = activeDoc.GetElement(elemId);
                                    List<string> currentElParamsVals = null;
                                    var elParamValsIsnull = true;

                                    if (doc is not null)
                                    {
                                        for (int j = 0; j < fieldsList.Count; j++)
                                        {
                                            // j indexes fieldsList and the mapping together, so
                                            // the two lists must stay aligned by position.
                                            var currentFamilyParam = GetParam(activeDoc, doc, j, fieldsList, paramList, currentMappingFieldsToAssemblyInstanceLoDP);
                                            if (currentFamilyParam is not null)
                                            {
                                                if (currentFamilyParam.HasValue)
                                                {
                                                    string paramValueStr = null;
                                                    try
                                                    {
                                                        // The formatted display string is preferred and the
                                                        // plain string is the fallback; values with neither
                                                        // form, or whose read throws, stay null and are left
                                                        // out.
                                                        if (currentFamilyParam.AsValueString() is not null)
                                                            paramValueStr = currentFamilyParam.AsValueString();
                                                        else if (currentFamilyParam.AsString() is not null)
                                                            paramValueStr = currentFamilyParam.AsString();
                                                    }
                                                    catch (Exception) { }

                                                    if (paramValueStr is not null)
                                                    {
                                                        if (paramValueStr != string.Empty)
                                                        {
                                                            // The list is created only on the first nonempty
                                                            // value, so members with nothing to show keep it
                                                            // null and add no line.
                                                            if (elParamValsIsnull)
                                                            {
                                                                currentElParamsVals = new List<string>();
                                                                elParamValsIsnull = false;
                                                            }
                                                            currentElParamsVals.Add(paramValueStr);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    if (currentElParamsVals is not null)
                                    {
                                        if (currentElParamsVals.Any())
                                        {
                                            // setValue marks whether paramValue is still
                                            // unstarted; the first contributing member sets it,
                                            // and later ones are appended after a newline.
                                            if (setValue)
                                            {
                                                if (currentElParamsVals.Count > 1)
                                                    paramValue = string.Join(ParamListSeparator, currentElParamsVals);
                                                else
                                                    paramValue = currentElParamsVals.First();
                                                setValue = false;
                                            }
                                            else
                                            {
                                                if (currentElParamsVals.Count > 1)
                                                    paramValue = paramValue + Environment.NewLine + string.Join(ParamListSeparator, currentElParamsVals);
                                                else
                                                    paramValue = paramValue + Environment.NewLine + currentElParamsVals.First();
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Amount branch: the amount field is removed so the remaining
                                // fields alone decide grouping, and the count is inserted back at
                                // the same index later.
                                fieldsList.RemoveAt(currentParamIndex);
                                if (currentMappingFieldsToAssemblyInstanceLoDP is not null)
                                {
                                    if (currentMappingFieldsToAssemblyInstanceLoDP.Any())
                                    {
                                        try
                                        {
                                            // The mapping is trimmed at the same index to stay
                                            // parallel; if it is shorter than fieldsList, the
                                            // out-of-range exception is swallowed and the mapping
                                            // keeps its length.
                                            currentMappingFieldsToAssemblyInstanceLoDP.RemoveAt(currentParamIndex);
                                        }
                                        catch (Exception) { }
                                    }
                                }
                                // If removing the amount field leaves no fields, grouping is
                                // skipped and only the member total is written.
                                if (fieldsList.Any())
                                {
                                    // Columns get default names; only their position matters,
                                    // since column j is filled from field j and read back by
                                    // index.
                                    var membersTable = new DataTable();
                                    foreach (var field in fieldsList)
                                    {
                                        membersTable.Columns.Add();
                                    }
                                    foreach (var elemId in currentAssemblyInstanceMembers)
                                    {
                                        var element = activeDoc.GetElement(elemId);
                                        // Every member gets a row even when its element cannot be
                                        // resolved, so such members still count toward a group of
                                        // all-empty values.
                                        var row = membersTable.Rows.Add();
                                        for (int j = 0; j < fieldsList.Count; j++)
                                        {
                                            string paramValueStr = null;
                                            if (element is not null)
                                            {
                                                var currentFamilyParam = GetParam(activeDoc, element, j, fieldsList, paramList, currentMappingFieldsToAssemblyInstanceLoDP);
                                                if (currentFamilyParam is not null && currentFamilyParam.HasValue)
                                                {
                                                    try
                                                    {
                                                        if (currentFamilyParam.AsValueString() is not null)
                                                            paramValueStr = currentFamilyParam.AsValueString();
                                                        else if (currentFamilyParam.AsString() is not null)
                                                            paramValueStr = currentFamilyParam.AsString();
                                                    }
                                                    catch (Exception) { }
                                                }
                                            }
                                            // Empty strings replace missing values, so every cell
                                            // holds a string for grouping and for Field<string>.
                                            row[j] = paramValueStr ?? string.Empty;
                                        }
                                    }
                                    // Rows are grouped by a per-row dictionary of field name to
                                    // cell value, compared with the EqualityComparer declared for
                                    // this code; each group's size becomes its amount.
                                    var groupedRows = GetDistinctProductMembers<DataRow>(membersTable.AsEnumerable().ToList(), fieldsList.ToArray());
                                    setValue = true;
                                    foreach (var group in groupedRows)
                                    {
                                        // Each group comes from at least one row, so amount starts
                                        // at 1.
                                        var amount = group.Count();
                                        if (amount > 0)
                                        {
                                            var rowValues = new List<string>();
                                            var firstRow = group.First();
                                            // Only the first row's columns are copied, because all
                                            // rows in a group share their key values.
                                            for (int k = 0; k < firstRow.Table.Columns.Count; k++)
                                            {
                                                if (firstRow[k] != null)
                                                    rowValues.Add(firstRow[k].ToString());
                                                else
                                                    rowValues.Add(string.Empty);
                                            }
                                            // Example: fields [Amount, Family, Type] give index 0;
                                            // after removal, two rows of ("A","X") form one group,
                                            // so ["A","X"] becomes ["2","A","X"] and the line
                                            // reads "2 A X". The index never exceeds
                                            // rowValues.Count, because that equals the number of
                                            // remaining fields.
                                            rowValues.Insert(currentParamIndex, amount.ToString());
                                            // Empty cells are dropped only after the count is
                                            // inserted, so the Insert position is not shifted, and
                                            // a group whose values are all empty still shows its
                                            // count.
                                            rowValues.RemoveAll(x => string.IsNullOrEmpty(x));
                                            if (rowValues.Any())
                                            {
                                                if (setValue)
                                                {
                                                    if (rowValues.Count > 1)
                                                        paramValue = string.Join(ParamListSeparator, rowValues);
                                                    else
                                                        paramValue = rowValues.First();
                                                    setValue = false;
                                                }
                                                else
                                                {
                                                    // After the first line, a group contributing a
                                                    // single value is appended only when paramValue is
                                                    // already nonempty.
                                                    if (rowValues.Count > 1)
                                                        paramValue = paramValue + Environment.NewLine + string.Join(ParamListSeparator, rowValues);
                                                    else if (paramValue != string.Empty)
                                                        paramValue = paramValue + Environment.NewLine + rowValues.First();
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // With the amount as the only field, the value is just the
                                    // member total, e.g. five members give "5".
                                    paramValue = currentAssemblyInstanceMembers.Count.ToString();
                                }
                            }
                            Transaction tr = null;
                            // When called from an updater, the change runs inside Revit's
                            // transaction already in progress; a transaction is opened only for
                            // direct calls and is committed right after the Set.
                            if (!isUpdater)
                            {
                                tr = new Transaction(activeDoc);
                                tr.Start(Localizer.Translate("CompleteSetParameterString"));
                            }
                            // An empty result is stored as "0", so the parameter never ends up
                            // blank after a run.
                            if (paramValue == string.Empty)
                            {
                                paramValue = "0";
                            }
                            asmblyContentParameterValue.Set(paramValue);
                            if (!isUpdater)
                            {
                                tr.Commit();
                            }
                        }
                    }
                }
            }
        }

        #region helpmethods For SetValue
        /// <summary>
        /// One marker string gets a space on each side and two others get a trailing space; every
        /// other value, including ordinary separators, is returned unchanged.
        /// </summary>
        private static string GetParameterVal(String ParamListSeparator1)
        {
            var ParamListSeparator2 = ParamListSeparator1; // assume that not needed edit
            if (ParamListSeparator1 == "_${QA}$_")
            {
                ParamListSeparator2 = " " + ParamListSeparator1 + " ";
            }
            else if (ParamListSeparator1 == "_${Q}$_" || ParamListSeparator1 == "_${WQ}$_")
            {
                ParamListSeparator2 = ParamListSeparator1 + " ";

            }
            return ParamListSeparator2;
        }
        /// <summary>
        /// Returns the index of an amount field whose mapping entry is empty, otherwise the first
        /// amount field, otherwise -1. Example: fields [Amount, Family, Amount] with mapping
        /// ["x","",""] return 2; with no mapping they return 0.
        /// </summary>
        private static int GetCorrectParamIndexFromStorage(List<string> fieldsList, List<string> currentMappingFieldsToAssemblyInstanceLoDP)
        {
            int currentParamIndex = -1;
            var amountIndexFound = false;
            if (currentMappingFieldsToAssemblyInstanceLoDP is not null)
            {
                for (int index = 0; index < fieldsList.Count; index++)
                {
                    if (fieldsList[index] == ParamConsts.KeyAmount)
                    {
                        try
                        {
                            // A mapping shorter than fieldsList throws here; the exception is
                            // swallowed and that index is skipped.
                            if (currentMappingFieldsToAssemblyInstanceLoDP[index] == string.Empty)
                            {
                                amountIndexFound = true;
                                currentParamIndex = index;
                                break;
                            }
                        }
                        catch (Exception) { }
                    }
                }
            }

            if (!amountIndexFound)
            {
                currentParamIndex = fieldsList.IndexOf(ParamConsts.KeyAmount);
            }

            return currentParamIndex;
        }
        #endregion helpmethods For SetValue


        /// <summary>
        /// Deletes the first shared parameter element whose GUID, compared as a string, matches the
        /// Assembly Content GUID, in its own transaction; only the GUID is tested, and nothing
        /// happens when no element matches.
        /// </summary>
        public static void DeleteExistingParameterIfExistsButWithoutBinding(Document doc)
        {
            var sharedParameter = new FilteredElementCollector(doc)
                .OfClass(typeof(SharedParameterElement));
            var sharedParameterElements = from s in sharedParameter.Cast<SharedParameterElement>()
                                          select s;
            SharedParameterElement existingParameter = null;
            foreach (SharedParameterElement item in sharedParameterElements)
            {
                if (item.GuidValue.ToString() == GetAsmblContParameterGUID().ToString())
                {
                    existingParameter = item;
                    break;
                }
            }
            if (existingParameter is not null)
            {
                using (var transParam = new Transaction(doc))
                {
                    transParam.Start(ModelPurger.DELETEPARAM);
                    doc.Delete(existingParameter.Id);
                    transParam.Commit();
                }
            }
        }
        /// <summary>
        /// Returns the quantity entry at index 0, followed by a copy of each entry from the
        /// Parameters list; every entry is marked with the General parameter type and global type.
        /// </summary>
        public static List<FamlParameter> GetAllParameters()
        {
            var result = new List<FamlParameter>();
            // first parameter is standart and is belong to AssemblyInstances
            var param = new FamlParameter()
            {
                Name = Localizer.Translate("qty"),
                GeneralParametersName = AssemblyContentParameterSettings.ParametersBL.GeneralParameters.Amount,
                ParameterType = AssemblyContentParameterSettings.ParametersBL.ParameterType.General,
                GlobalType = AssemblyContentParameterSettings.ParametersBL.GlobalType.General
            };
            result.Add(param);
            // other parameters are all built-in parameters which can be in Assemblyinstances
            var famlParams = new Parameters();
            foreach (var item in famlParams.ParameterList)
            {
                param = new FamlParameter()
                {
                    BuiltInName = item.BuiltInName,
                    Name = item.Name,
                    GeneralParametersName = item.GeneralParametersName,
                    ParameterType = AssemblyContentParameterSettings.ParametersBL.ParameterType.General,
                    GlobalType = AssemblyContentParameterSettings.ParametersBL.GlobalType.General
                };
                result.Add(param);
            }
            return result;
        }
        /// <summary>
        /// Groups DataRows by each row's key dictionary; GroupBy is deferred, so keys are built
        /// only when the result is enumerated.
        /// </summary>
        private static IEnumerable<IGrouping<IDictionary<string, object>, DataRow>>
                                        GetDistinctProductMembers<T>(List<DataRow> oldList, string[] arrayOfPropNames)
        {
            var comparer = new EqualityComparer<IDictionary<string, Object>>();
            var newList = oldList.GroupBy(op => GetDynamicMemberKeyValues(op, arrayOfPropNames), comparer);
            return newList;
        }
        /// <summary>
        /// Keys are the field names and each value is the cell at the same position, so
        /// arrayOfPropNames must match the table's column order; a repeated name makes Add throw.
        /// </summary>
        private static IDictionary<string, object> GetDynamicMemberKeyValues(DataRow dataRow, string[] arrayOfPropNames)
        {
            IDictionary<string, object> dynamicMember = new ExpandoObject();
            dynamicMember.Clear();
            for (int i = 0; i < arrayOfPropNames.Count(); i++)
            {
                dynamicMember.Add(arrayOfPropNames[i], dataRow.Field<string>(i));
            }
            return dynamicMember;
        }
        /// <summary>
        /// Reads a public property by name through reflection; if no such property exists,
        /// GetProperty returns null and the GetValue call throws.
        /// </summary>
        private static Object GetPropValue(Object obj, String name)
        {
            return obj.GetType().GetProperty(name).GetValue(obj, null);
        }
        /// <summary>
        /// Tests whether assemblies carry the Assembly Content parameter by creating a temporary
        /// wall and assembly and reading the parameter from that assembly; the transaction group is
        /// rolled back, so neither element remains in the model.
        /// </summary>
        public static bool CheckIfParameterExist(Document doc)
        {
            bool IsCorrectParamExist = false;
            using (var depGroup = new TransactionGroup(doc))
            {
                depGroup.Start(Localizer.Translate(ModelPurger.CHECKPARAM));

                AssemblyInstance asmInst = null;
                Wall dummyWall = null;

                using (var trWall = new Transaction(doc))
                {
                    // The failure handler is attached only around the wall creation and removed
                    // right after that commit, so it does not affect the later transaction.
                    doc.Application.FailuresProcessing += DeleteWarning.DeleteDummyWallWarn;
                    trWall.Start("Dummy_Wall");
                    dummyWall = CreateDummyWall(doc);
                    trWall.Commit();
                    doc.Application.FailuresProcessing -= DeleteWarning.DeleteDummyWallWarn;
                }

                using (var trParamCheck = new Transaction(doc))
                {
                    trParamCheck.Start("ChekParam");
                    List<ElementId> wallToAssemblyList = new List<ElementId>();
                    wallToAssemblyList.Add(dummyWall.Id);
                    // The assembly is committed in its own transaction before the parameter is
                    // read; its naming category is Walls, matching its single member.
                    asmInst = AssemblyInstance.Create(doc, wallToAssemblyList, new ElementId(BuiltInCategory.OST_Walls));
                    trParamCheck.Commit();
                }


                if (asmInst is not null)
                {
                    var paramGuidCheck = asmInst.get_Parameter(new Guid(ASSEMBLYCONTENTGUID));
                    if (paramGuidCheck is not null)
                    {
                        IsCorrectParamExist = true;
                    }
                }
                // RollBack discards both committed transactions in the group, including the wall
                // and the assembly, whatever the check found.
                depGroup.RollBack();
            }

            return IsCorrectParamExist;
        }
        /// <summary>
        /// Returns true and sets symbId only for an assembly tag type whose family and type names
        /// equal the two stored tag settings and whose family contains the Assembly Content shared
        /// parameter; otherwise symbId stays InvalidElementId.
        /// </summary>
        public static bool CheckIfAssemblyTagExist(Document doc, out ElementId symbId)
        {
            bool IsCorrectTagExist = false;
            symbId = ElementId.InvalidElementId;
            // Both settings must be present and nonempty; otherwise no tag types are examined.
            if (StorageUtils.GetCurrentAsmblTag(doc, out string tagsettings1, out string tagsettings2))
            {
                if (tagsettings1 is not null && tagsettings2 is not null)
                {
                    if (tagsettings1 != string.Empty && tagsettings2 != string.Empty)
                    {
                        var symbolFamList = new FilteredElementCollector(doc)
                        .OfCategory(BuiltInCategory.OST_AssemblyTags)
                        .WhereElementIsElementType()
                        .Cast<FamilySymbol>()
                        .ToList();

                        // Each assembly tag type is checked in turn, and the loop stops at the
                        // first one that passes both tests.
                        foreach (var fsym in symbolFamList)
                        {
                            // This opens a family document for every tag type that is checked.
                            var docf = doc.EditFamily(fsym.Family);
                            var collector = new FilteredElementCollector(docf)
                            .OfClass(typeof(SharedParameterElement));
                            var sharedParameterElements = from s in collector.Cast<SharedParameterElement>()
                                                          select s;
                            bool paramIsExist = false;
                            foreach (SharedParameterElement item in sharedParameterElements)
                            {
                                if (item.GuidValue.ToString() == GetAsmblContParameterGUID().ToString())
                                {
                                    paramIsExist = true;
                                    break;
                                }
                            }
                            // The family document is closed without saving, so inspecting it
                            // leaves the family unchanged.
                            docf.Close(false);
                            if (paramIsExist)
                            {
                                // The name test runs only after the parameter test, so a family is
                                // opened even for tag types whose names do not match.
                                var isCorrectTag = (fsym.FamilyName == tagsettings1) && (fsym.Name == tagsettings2);
                                if (isCorrectTag)
                                {
                                    IsCorrectTagExist = true;
                                    symbId = fsym.Id;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return IsCorrectTagExist;
        }
        /// <summary>
        /// Requires at least one level and one basic wall type, since First throws when either is
        /// missing; the wall uses the first level the collector returns.
        /// </summary>
        private static Wall CreateDummyWall(Document doc)
        {
            var levelFilterList = new FilteredElementCollector(doc)
                                .OfCategory(BuiltInCategory.OST_Levels)
                                .OfClass(typeof(Level))
                                .ToList();
            var firtsLevel = levelFilterList.First() as Level;
            var symbolWallList = new FilteredElementCollector(doc)
                                    .OfCategory(BuiltInCategory.OST_Walls)
                                    .WhereElementIsElementType()
                                    .Cast<WallType>();
            var wallType = symbolWallList.Where(x => x.Kind == WallKind.Basic).First();
            // The line runs from the origin ten units along X, in Revit's internal length unit of
            // feet; the height argument 20 below uses the same unit.
            var line = Line.CreateBound(XYZ.Zero, 10 * XYZ.BasisX);
            var levelId = firtsLevel.Id;
            // The arguments after the level are height 20, base offset 0, not flipped and not
            // structural.
            Wall wall = Wall.Create(doc, line, wallType.Id, levelId, 20, 0, false, false);
            return wall;
        }


        /// <summary>
        /// Creates the Assembly Content definition in a temporary shared parameter file and binds
        /// it to the Assemblies category as an instance parameter. The user's shared parameter file
        /// setting is restored, and the temporary file deleted, once the definition object exists
        /// and before the binding step.
        /// </summary>
        public static void CreateReadOnlyParameter(Document doc)
        {
            // remember original shared param file
            var originalParamFile = doc.Application.SharedParametersFilename;

            // create temp shared param file
            var tempFile = System.IO.Path.GetTempFileName() + ".txt";
            // The file is created empty and closed at once so it exists when Revit opens it as the
            // shared parameter file.
            using (File.Create(tempFile)) { }
            // Creating temporary shared parameter file
            doc.Application.SharedParametersFilename = tempFile;

            // creating shared parameter with given name
            var opt = new ExternalDefinitionCreationOptions("Assembly_Content", Autodesk.Revit.DB.ParameterType.MultilineText)
            {
                GUID = new Guid(ASSEMBLYCONTENTGUID),
                Visible = true,
                UserModifiable = false
            };

            // The group and definition are created in the fresh temporary file, which holds no
            // other groups.
            Definition definition = doc.Application.OpenSharedParameterFile()
                    .Groups.Create("a_cgroup").Definitions.Create(opt) as ExternalDefinition;

            // set shared param file to original
            doc.Application.SharedParametersFilename = originalParamFile;

            // delete temp param file
            System.IO.File.Delete(tempFile);

            // Only the Assemblies category is placed in the set, so the binding applies to
            // assembly instances only.
            var cat = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Assemblies);

            // create a category set
            CategorySet cSet = doc.Application.Create.NewCategorySet();
            cSet.Insert(cat);

            // Binding
            var ib = doc.Application.Create.NewInstanceBinding(cSet);

            // Creating parameter
            Transaction t = null;
            t = new Transaction(doc);
            t.Start(Localizer.Translate("CreateReadOnlyParameter"));
            // Regenerate runs inside the same transaction, after the binding is inserted and
            // before the commit.
            doc.ParameterBindings.Insert(definition, ib);
            doc.Regenerate();
            t.Commit();
        }
        #region Different methods
        /// <summary>
        /// Parses the constant on each call, returning a Guid equal to ASSEMBLYCONTENTGUID.
        /// </summary>
        public static Guid GetAsmblContParameterGUID()
        {
            Guid guid = new Guid(ASSEMBLYCONTENTGUID);
            return guid;
        }
        #endregion 
        #endregion 

        #region Internal
        /// <summary>
        /// Maps a stored key string to its GeneralParameters value; any unknown key, including
        /// null, gives None, and KeyMark maps to TypeMark.
        /// </summary>
        internal static GeneralParameters ParseGeneralParameter(string name)
        {
            string val = name;
            switch (val)
            {
                case ParamConsts.KeyAmount:
                    return GeneralParameters.Amount;
                case ParamConsts.KeyFamily:
                    return GeneralParameters.Family;
                case ParamConsts.KeyType:
                    return GeneralParameters.Type;
                case ParamConsts.KeyDescription:
                    return GeneralParameters.Description;
                case ParamConsts.KeyCost:
                    return GeneralParameters.Cost;
                case ParamConsts.KeyTypeComments:
                    return GeneralParameters.TypeComments;
                case ParamConsts.KeyMark:
                    return GeneralParameters.TypeMark;
                default:
                    return GeneralParameters.None;
            }
        }
        /// <summary>
        /// Reverses ParseGeneralParameter for the seven known values; for None or any other value,
        /// the given properties string is returned as the name, e.g. None with "Width" returns
        /// "Width".
        /// </summary>
        internal static string GetGeneralParameterName(GeneralParameters namesr, string properties)
        {
            GeneralParameters gpm = namesr;
            string name;
            switch (gpm)
            {
                case GeneralParameters.Amount:
                    name = ParamConsts.KeyAmount;
                    break;
                case GeneralParameters.Family:
                    name = ParamConsts.KeyFamily;
                    break;
                case GeneralParameters.Type:
                    name = ParamConsts.KeyType;
                    break;
                case GeneralParameters.Description:
                    name = ParamConsts.KeyDescription;
                    break;
                case GeneralParameters.Cost:
                    name = ParamConsts.KeyCost;
                    break;
                case GeneralParameters.TypeComments:
                    name = ParamConsts.KeyTypeComments;
                    break;
                case GeneralParameters.TypeMark:
                    name = ParamConsts.KeyMark;
                    break;
                default:
                    name = properties;
                    break;
            }

            return name;
        }

        #endregion
    }

}
