/*
 * Builds a text summary of an assembly's member elements and writes it into the assembly's shared
 * multiline text parameter identified by ASSEMBLYCONTENTGUID, along with helpers that set up and
 * probe that parameter. SetParameterValue reads the configured parameter list, separator and
 * display names from StorageUtils and resolves each member's values through
 * GetParameterByNameAndType. It then writes either one line per member or, when an amount column
 * is configured, one line per group of identical rows with the group's count.
 * CreateReadOnlyParameter defines and binds the parameter, CheckIfParameterExist probes for it
 * inside a rolled-back transaction group, and CheckIfAssemblyTagExist searches tag families for
 * it.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using AssemblyContentParameterSettings.Messages;
using System.Windows.Forms;
using AssemblyContentParameterSettings.ParametersBL;
using Autodesk.Revit.DB.Events;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;
using Parameter = Autodesk.Revit.DB.Parameter;
using ParameterType = AssemblyContentParameterSettings.ParametersBL.ParameterType;

namespace AssemblyContentParameterSettings.Common
{
    /// <summary>
    /// contains a list of methods required to operate with the data of the plug-in
    /// </summary>
    public static class ParameterUtils
    {
        /// <summary>
        /// Fixed GUID of the shared assembly parameter. SetParameterValue, CheckIfParameterExist
        /// and GetAsmblContParameterGUID all parse this string. CreateReadOnlyParameter writes the
        /// same value out as a literal, so lookups find the parameter it creates only while the two
        /// strings agree.
        /// </summary>
        public const string ASSEMBLYCONTENTGUID = @"c4e33dc5-21da-45bf-a340-ca296a1b407e";

        /// <summary>
        /// It's for defining a needed combination of telling parameters and its value by indexes. Sets a parameter value for a desired assembly instance
        /// </summary>
        /// <param name="activeDoc">active document</param>
        /// <param name="asmblId">assembly instance id</param>
        /// <param name="isUpdater">true, if used by AssemblyContentParameterSettings; false, if used  by AssemblyContentParameterPropagationCollector</param>
        public static void SetParameterValue(Document activeDoc, ElementId asmblId, bool isUpdater)
        {
            // Returns without writing anything when the id is not an assembly instance. It also
            // returns when the assembly has no parameter with the GUID, for example before
            // CreateReadOnlyParameter has bound it to the Assemblies category.
            var currentAssembly = activeDoc.GetElement(asmblId) as AssemblyInstance;
            if (currentAssembly == null)
                return;
            // The lookup is by GUID rather than by name, so a parameter that only shares the name
            // is never written.
            var assemblyContentPar = currentAssembly.get_Parameter(new Guid(AssemblyContentParameterSettings.Common.ParameterUtils.ASSEMBLYCONTENTGUID));
            if (assemblyContentPar == null)
                return;
            string valuesSequence = string.Empty;
            string currentFlParameters = null;
            string currentFlNamedParameters = null;
            string tagFamilyType = null;
            // parametersNamesSeq holds the configured internal parameter names in output order.
            // The out values carry the separator setting and a pipe-separated list of display
            // names. GetParameterByNameAndType and GetAmountParameterIndex read the display names
            // by the same index as parametersNamesSeq.
            List<string> parametersNamesSeq = StorageUtils.GetCurrentAsmblContSettings(activeDoc, out currentFlParameters, out currentFlNamedParameters, out tagFamilyType);
            List<string> namedParametersSeq = null;
            // Built once per call and passed to every lookup; only the branch for names without a
            // qualifying display name in GetParameterByNameAndType reads it.
            var allParameterStorage = GetAllParameters();
            // namedParametersSeq stays null when the display-name setting is null or empty. In
            // that case GetAmountParameterIndex falls back to a plain search, and
            // GetParameterByNameAndType treats every name as a built-in one.
            if (currentFlNamedParameters != null)
            {
                if (currentFlNamedParameters != string.Empty)
                {
                    // Split keeps empty entries, so "A||B" gives [A, "", B] and the positions
                    // still count one per separator.
                    namedParametersSeq = currentFlNamedParameters.Split('|').ToList();
                }
            }

            // The literal holds a single tab character, which is used between fields unless the
            // settings supply a separator. A non-null setting is passed through
            // ChangeStringToTabSeparator and replaces it.
            string tabSeparator = @"	";
            if (currentFlParameters != null)
            {
                tabSeparator = ChangeStringToTabSeparator(currentFlParameters);
            }

            // Checked only after the settings are read. With no configured names the parameter
            // keeps its previous text and no transaction is opened.
            if (parametersNamesSeq == null)
                return;
            if (parametersNamesSeq.Any() == false)
                return;
            // Member ids are read once and used by both paths. Their order sets the order of lines
            // in the per-member path and the order in which groups first appear in the grouped
            // path.
            var memberIds = currentAssembly.GetMemberIds().ToList();
            // -1 means no amount column, so every member gets its own line. Any other index
            // selects the grouped path.
            var amountParIndex = GetAmountParameterIndex(parametersNamesSeq, namedParametersSeq);
            valuesSequence = string.Empty;
            bool isFirstValue = true;
            List<string> resultList;
            if (amountParIndex == -1) //no amount param
            {
                // One output line per member. Each configured parameter that resolves to a
                // non-empty value contributes one field, and missing fields are dropped rather
                // than left blank, so later values shift left. For names [A, B] where only B
                // resolves, the line is just B's value.
                for (int i = 0; i < memberIds.Count; i++)
                {
                    var elem = activeDoc.GetElement(memberIds[i]);
                    // GetElement returns null for an id that no longer resolves to an element, and
                    // such a member adds no line.
                    if (elem == null)
                        continue;
                    resultList = null;
                    bool isFirst = true;
                    for (int j = 0; j < parametersNamesSeq.Count; j++)
                    {
                        var param = GetParameterByNameAndType(activeDoc, elem, j, parametersNamesSeq, allParameterStorage, namedParametersSeq);
                        if (param == null)
                            continue;
                        if (param.HasValue == false)
                            continue;
                        string value = null;
                        // AsValueString gives the unit-formatted display text and is preferred,
                        // with AsString as the fallback. An exception from either call leaves
                        // value null, so that parameter is skipped.
                        try
                        {
                            if (param.AsValueString() != null)
                            {
                                value = param.AsValueString();
                            }
                            else if (param.AsString() != null)
                            {
                                value = param.AsString();
                            }
                        }
                        catch (Exception) { }

                        // Null and empty values are both skipped, so a parameter holding an empty
                        // string adds no field.
                        if (value == null)
                            continue;
                        if (value == string.Empty)
                            continue;
                        // resultList is created only on the first usable value. It stays null for
                        // a member with nothing to show, which the check after the loop uses to
                        // skip that member.
                        if (isFirst == true)
                        {
                            resultList = new List<string>();
                            isFirst = false;
                        }
                        resultList.Add(value);
                    }
                    if (resultList == null)
                        continue;
                    if (resultList.Any() == false)
                        continue;
                    // The first non-empty member line starts the text and each later one is
                    // appended after Environment.NewLine, so there is no leading or trailing line
                    // break. With a tab separator and members [W1, 2400] and [W2], the text is W1,
                    // tab, 2400, newline, W2.
                    if (isFirstValue == true)
                    {
                        if (resultList.Count > 1)
                        {
                            valuesSequence = string.Join(tabSeparator, resultList);
                        }
                        else
                        {
                            valuesSequence = resultList.First();
                        }
                        isFirstValue = false;
                    }
                    else
                    {
                        if (resultList.Count > 1)
                        {
                            valuesSequence = valuesSequence + System.Environment.NewLine + string.Join(tabSeparator, resultList);
                        }
                        else
                        {
                            valuesSequence = valuesSequence + System.Environment.NewLine + resultList.First();
                        }
                    }
                }
            }
            else
            {
                #region remove amount
                //remove amount
                parametersNamesSeq.RemoveAt(amountParIndex);

                // The amount entry is removed from both lists so the remaining names map
                // one-to-one onto the DataTable columns. The display-name removal is wrapped
                // because that list may be shorter. An out-of-range exception is then ignored and
                // the list is left unchanged.
                if (namedParametersSeq != null)
                {
                    if (namedParametersSeq.Any())
                    {
                        try
                        {
                            namedParametersSeq.RemoveAt(amountParIndex);
                        }
                        catch (Exception) { }
                    }
                }
                #endregion
                if (parametersNamesSeq.Any())
                {
                    // Adds one unnamed column per remaining parameter; columns are addressed by
                    // position p, the same index used into parametersNamesSeq.
                    var datatable = new DataTable();

                    foreach (var par in parametersNamesSeq)
                    {
                        datatable.Columns.Add();
                    }

                    foreach (var elemId in memberIds)
                    {
                        var elem = activeDoc.GetElement(elemId);
                        // Rows.Add with no arguments appends an empty row whose cells are then set
                        // by index. Every member gets a row and every cell gets a value, with an
                        // empty string whenever the element, parameter or value is missing. A
                        // member that fails to load therefore becomes an all-empty row that still
                        // takes part in grouping and counting.
                        var row = datatable.Rows.Add();

                        for (int p = 0; p < parametersNamesSeq.Count; p++)
                        {
                            if (elem != null)
                            {
                                var param = GetParameterByNameAndType(activeDoc, elem, p, parametersNamesSeq, allParameterStorage, namedParametersSeq);

                                if (param != null)
                                {
                                    if (param.HasValue)
                                    {
                                        string value = null;
                                        try
                                        {
                                            if (param.AsValueString() != null)
                                            {
                                                value = param.AsValueString();
                                            }
                                            else if (param.AsString() != null)
                                            {
                                                value = param.AsString();
                                            }
                                        }
                                        catch (Exception) { }

                                        if (value != null)
                                        {
                                            row[p] = value;
                                        }
                                        else
                                        {
                                            row[p] = string.Empty;
                                        }
                                    }
                                    else
                                    {
                                        row[p] = string.Empty;
                                    }
                                }
                                else
                                {
                                    row[p] = string.Empty;
                                }
                            }
                            else
                            {
                                row[p] = string.Empty;
                            }
                        }
                    }

                    // Rows are grouped by the values of all remaining columns, each keyed by its
                    // parameter name. The EqualityComparer type passed inside GroupBy decides
                    // which keys count as equal, and so which rows share one count.
                    var groupedData = GroupBy<DataRow>(datatable.AsEnumerable().ToList(), parametersNamesSeq.ToArray());
                    isFirstValue = true;

                    // Enumerable.GroupBy yields groups in the order their first row appears, so
                    // the output follows member order by first occurrence.
                    foreach (var gData in groupedData)
                    {
                        int gDataCount = gData.Count();
                        if (gDataCount > 0)
                        {
                            resultList = new List<string>();
                            // The group's first row supplies one value per column in column order.
                            // Each cell is turned into text, and a null cell becomes an empty
                            // string.
                            for (int d = 0; d < gData.First().Table.Columns.Count; d++)
                            {
                                if (gData.First()[d] != null)
                                {
                                    resultList.Add(gData.First()[d].ToString());
                                }
                                else
                                {
                                    resultList.Add(string.Empty);
                                }
                            }
                            // The count is inserted before empty cells are removed, so it lands at
                            // the configured amount position among all columns. With names [F,
                            // Amount, T], index 1, and a group of 3 rows holding (F1, T1), the
                            // fields are [F1, 3, T1]. If F were empty, removal would leave [3,
                            // T1].
                            resultList.Insert(amountParIndex, gDataCount.ToString());
                            // The count string is never empty, so at least one field always
                            // survives this removal.
                            resultList.RemoveAll(str => str == string.Empty);

                            if (resultList.Any())
                            {
                                // As in the per-member path, fields are joined with the separator
                                // and lines with Environment.NewLine, and the first line sets the
                                // text instead of appending.
                                if (isFirstValue == true)
                                {
                                    if (resultList.Count > 1)
                                    {
                                        valuesSequence = string.Join(tabSeparator, resultList);
                                    }
                                    else
                                    {
                                        valuesSequence = resultList.First();
                                    }
                                    isFirstValue = false;
                                }
                                else
                                {
                                    if (resultList.Count > 1)
                                    {
                                        valuesSequence = valuesSequence + System.Environment.NewLine + string.Join(tabSeparator, resultList);
                                    }
                                    else
                                    {
                                        if (valuesSequence != string.Empty)
                                        {
                                            valuesSequence = valuesSequence + System.Environment.NewLine + resultList.First();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // When the amount is the only configured column, the text is just the number
                    // of member ids, including any whose element fails to load. For 5 members it
                    // is "5".
                    valuesSequence = memberIds.Count.ToString();
                }
            }

            // A transaction is opened only when isUpdater is false. With isUpdater true, the write
            // happens inside whatever transaction the caller is already running, as in an
            // updater's Execute, where Revit does not allow starting one.
            Transaction t = null;
            if (isUpdater == false)
            {
                t = new Transaction(activeDoc);
                t.Start(Localizer.Translate("Nswer"));
            }
            // An empty summary is written as a single zero-width space (U+200B), so the parameter
            // never receives an empty string but still displays as blank.
            if (valuesSequence == string.Empty)
            {
                valuesSequence = "\u200B";
            }

            // Replaces the whole previous text of the parameter with the new summary.
            assemblyContentPar.Set(valuesSequence);
            if (isUpdater == false)
            {
                t.Commit();
            }
        }

        /// <summary>
        /// pads a separator symbol with tab characters
        /// </summary>
        /// <param name="separator">string with a separator symbol</param>
        /// <returns>padded separator</returns>
        private static string ChangeStringToTabSeparator(string separator)
        {
            // A separator other than the three recognised constants is returned unchanged. The
            // dash constant is wrapped with a tab on each side, and the hash and oblique-stroke
            // constants get one trailing tab. Fields A and B joined with the dash constant
            // therefore read A, tab, dash constant, tab, B.
            string result = separator;
            bool res2 = (separator == Constants.EXCELDASHSEPARATOR);
            if (res2)
            {
                result = "\t" + separator + "\t";
            }
            bool res3 = (separator == Constants.EXCELHASHSEPARATOR || separator == Constants.EXCELOBLIQUESTROKESEPARATOR);
            if (res3)
            {
                result = separator + "\t";
            }
            return result;
        }

        /// <summary>
        /// gets an AmountParameter index in value list
        /// </summary>
        /// <param name="parametersNamesSeq">value list</param>
        /// <param name="namedParametersSeq">value list in user settings language</param>
        /// <returns>index of Amount parameter</returns>
        private static int GetAmountParameterIndex(List<string> parametersNamesSeq, List<string> namedParametersSeq)
        {
            // Returns the position of the amount column, or -1 when there is none. When display
            // names exist, the first position wins whose internal name is GENERALPARAMETERAMOUNT
            // and whose display name at the same index is GENERAL_PARAMETER_QUANTITY. If no
            // position qualifies, the first occurrence of GENERALPARAMETERAMOUNT is used.
            int amountIndex = -1;
            bool isFound = false;
            if (namedParametersSeq != null)
            {
                for (int i = 0; i < parametersNamesSeq.Count; i++)
                {
                    if (parametersNamesSeq[i] == Constants.GENERALPARAMETERAMOUNT)
                    {
                        try
                        {
                            // A display list shorter than the name list throws here, and the
                            // exception is ignored. For internal names [X, AMOUNT, AMOUNT] with
                            // display names [x, y, QUANTITY], the loop returns 2, where the
                            // fallback alone would return 1.
                            if (namedParametersSeq[i] == Constants.GENERAL_PARAMETER_QUANTITY)
                            {
                                isFound = true;
                                amountIndex = i;
                                break;
                            }
                        }
                        catch (Exception) { }
                    }
                }
            }

            if (isFound == false)
            {
                amountIndex = parametersNamesSeq.IndexOf(Constants.GENERALPARAMETERAMOUNT);
            }
            return amountIndex;
        }

        /// <summary>
        /// deletes a shared parameter from a document
        /// </summary>
        /// <param name="doc">current revit document</param>
        public static void DeleteExistingParameterIfExistsButWithoutBinding(Document doc)
        {
            // Scans every SharedParameterElement in the document and stops at the first one whose
            // GUID matches the assembly content GUID; both sides are compared in their string
            // form.
            var collector = new FilteredElementCollector(doc).OfClass(typeof(SharedParameterElement));
            var sharedParams = collector.Cast<SharedParameterElement>();
            SharedParameterElement paramEl = null;
            foreach (var sParam in sharedParams)
            {
                if (sParam.GuidValue.ToString() == GetAsmblContParameterGUID().ToString())
                {
                    paramEl = sParam;
                    break;
                }
            }
            // Deletion runs in its own transaction, so the call must come while no other
            // transaction is open on doc. When no element matches, no transaction is started.
            if (paramEl is not null)
            {
                using var t = new Transaction(doc);
                t.Start("ANSMDelExParamt");
                doc.Delete(paramEl.Id);
                t.Commit();
            }
        }

        /// <summary>
        /// Gets a parameter inside an element by its name and type
        /// </summary>
        /// <param name="doc">current revit document</param>
        /// <param name="elem">element inside assembly instance</param>
        /// <param name="index">index of parameter</param>
        /// <param name="parameterNames">list of built in parameters</param>
        /// <param name="allParameters">settings storage with all parameters</param>
        /// <param name="namedParameters">list of parameter names with user settings language</param>
        /// <returns>needed parameter</returns>
        private static Parameter GetParameterByNameAndType(Document doc, Element elem, int index, List<string> parameterNames, List<FamlParameter> allParameters, List<string> namedParameters)
        {
            // The display name at the same index decides where the value is read from. A display
            // name containing '-' reads the named parameter from the element's type. A display
            // name equal to GENERALPARAMETERTYPE reads it from the element itself. Any other
            // display name, or none, reads a built-in parameter found through allParameters from
            // the type. Returns null when nothing suitable is found.
            Parameter result = null;
            var namedParameterName = (string)null;
            if (namedParameters is not null)
            {
                if (namedParameters.Any())
                {
                    try
                    {
                        // A display list shorter than index throws here and leaves
                        // namedParameterName null, which selects the built-in branch.
                        namedParameterName = namedParameters[index];
                    }
                    catch (Exception) { }
                }
            }

            var isShared = false;
            var isExactType = false;
            // Split('-') yields more than one piece whenever the name contains at least one '-';
            // for example "Wall-Width" splits into two pieces and selects the type-level lookup.
            if (namedParameterName != null)
            {
                //obtain the type
                if (namedParameterName.Split('-').Count() > 1)
                {
                    isShared = true;
                    isExactType = true;
                }
                else
                {
                    if (namedParameterName == Constants.GENERALPARAMETERTYPE)
                    {
                        isShared = true;
                    }
                }
            }

            if (isShared == true)
            {
                if (isExactType == true)
                {
                    // The element's type id is resolved through the document, and every parameter
                    // carrying the configured name is fetched from that type element.
                    var elemType = doc.GetElement(elem.GetTypeId());
                    List<Parameter> paramList = elemType.GetParameters(parameterNames[index]).ToList();

                    if (paramList.Any())
                    {
                        // A single match is used as is, even without a value. With several
                        // same-named parameters, the first with non-empty text wins; failing that,
                        // the first with any non-null text, even empty. For three matches whose
                        // texts are null, "" and "5", the third is chosen; with only null and "",
                        // the second.
                        if (paramList.Count == 1)
                        {
                            result = paramList.FirstOrDefault();
                        }
                        else
                        {
                            List<Parameter> onlyWithValues = new List<Parameter>();
                            foreach (var p in paramList)
                            {
                                bool isProperValue = false;
                                if (p is not null)
                                {
                                    if (p.HasValue == true)
                                    {
                                        try
                                        {
                                            if (p.AsValueString() != null)
                                            {
                                                if (p.AsValueString() != string.Empty)
                                                {
                                                    isProperValue = true;
                                                }
                                            }
                                            else if (p.AsString() != null)
                                            {
                                                if (p.AsString() != string.Empty)
                                                {
                                                    isProperValue = true;
                                                }
                                            }
                                        }
                                        catch (Exception) { }
                                    }
                                }
                                if (isProperValue == true)
                                {
                                    onlyWithValues.Add(p);
                                }
                            }

                            if (onlyWithValues.Any())
                            {
                                result = onlyWithValues.FirstOrDefault();
                            }
                            else
                            {
                                onlyWithValues = new List<Parameter>();
                                foreach (var p in paramList)
                                {
                                    bool isProperValue = false;
                                    if (p is not null)
                                    {
                                        if (p.HasValue == true)
                                        {
                                            try
                                            {
                                                if (p.AsValueString() != null)
                                                {
                                                    isProperValue = true;
                                                }
                                                else if (p.AsString() != null)
                                                {
                                                    isProperValue = true;
                                                }
                                            }
                                            catch (Exception) { }
                                        }
                                    }
                                    if (isProperValue == true)
                                    {
                                        onlyWithValues.Add(p);
                                    }
                                }
                                if (onlyWithValues.Any())
                                {
                                    result = onlyWithValues.FirstOrDefault();
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Same selection rules as the type branch, applied to the parameters found on
                    // the element instance itself.
                    var paramList = elem.GetParameters(parameterNames[index]).ToList();
                    if (paramList.Any())
                    {
                        if (paramList.Count == 1)
                        {
                            result = paramList.FirstOrDefault();
                        }
                        else
                        {
                            List<Parameter> onlyWithValues = new List<Parameter>();
                            foreach (var p in paramList)
                            {
                                bool isProperValue = false;
                                if (p is not null)
                                {
                                    if (p.HasValue == true)
                                    {
                                        try
                                        {
                                            if (p.AsValueString() != null)
                                            {
                                                if (p.AsValueString() != string.Empty)
                                                {
                                                    isProperValue = true;
                                                }
                                            }
                                            else if (p.AsString() != null)
                                            {
                                                if (p.AsString() != string.Empty)
                                                {
                                                    isProperValue = true;
                                                }
                                            }
                                        }
                                        catch (Exception) { }
                                    }
                                }
                                if (isProperValue == true)
                                {
                                    onlyWithValues.Add(p);
                                }
                            }

                            if (onlyWithValues.Any())
                            {
                                result = onlyWithValues.FirstOrDefault();
                            }
                            else
                            {
                                onlyWithValues = new List<Parameter>();
                                foreach (var p in paramList)
                                {
                                    bool isProperValue = false;
                                    if (p is not null)
                                    {
                                        if (p.HasValue == true)
                                        {
                                            try
                                            {
                                                if (p.AsValueString() != null)
                                                {
                                                    isProperValue = true;
                                                }
                                                else if (p.AsString() != null)
                                                {
                                                    isProperValue = true;
                                                }
                                            }
                                            catch (Exception) { }
                                        }
                                    }
                                    if (isProperValue == true)
                                    {
                                        onlyWithValues.Add(p);
                                    }
                                }

                                if (onlyWithValues.Any())
                                {
                                    result = onlyWithValues.FirstOrDefault();
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Takes the first entry of allParameters that is not marked shared and whose Name
                // equals the configured name. First throws InvalidOperationException when none
                // matches, and the exception is not caught here.
                var rightParameter = allParameters.Where(param => param.Name == parameterNames[index]).Where(param => param.IsShared == false).First();
                // The built-in parameter is read from the type element. When the element has no
                // type, or its type is not an ElementType, result stays null.
                var type = doc.GetElement(elem.GetTypeId());

                if (type is FamilySymbol isFamilyType)
                {
                    result = isFamilyType.get_Parameter(rightParameter.BuiltInName);

                }
                else if (type is ElementType isElemType)
                {
                    result = isElemType.get_Parameter(rightParameter.BuiltInName);
                }
            }

            return result;
        }

        /// <summary>
        /// gets a data of all general builtin parameters
        /// </summary>
        /// <returns>List of class object</returns>
        public static List<FamlParameter> GetAllParameters()
        {
            // The list is rebuilt on every call. Its first entry is the localized Amount entry,
            // which is given no BuiltInName here. After it comes one entry per item of
            // Parameters.ParameterList, copying the built-in name, name and general-parameter
            // value. Every entry is marked General in both type fields.
            var list = new List<FamlParameter>();
            var general = new FamlParameter();
            general.Name = Localizer.Translate("Amount");
            general.GeneralParametersName = GeneralParameters.Amount;
            general.ParameterType = ParameterType.General;
            general.GlobalType = GlobalType.General;
            list.Add(general);

            var parameters = new Parameters();
            foreach (var item in parameters.ParameterList)
            {
                var b = new FamlParameter();
                b.BuiltInName = item.BuiltInName;
                b.Name = item.Name;
                b.GeneralParametersName = item.GeneralParametersName;
                b.ParameterType = ParameterType.General;
                b.GlobalType = GlobalType.General;
                list.Add(b);
            }
            return list;
        }

        /// <summary>
        /// groups data with similar items
        /// </summary>
        /// <param name="source">target list of DataRow</param>
        /// <param name="args">array of parameter names</param>
        /// <returns>grouped data</returns>
        private static IEnumerable<IGrouping<IDictionary<string, object>, DataRow>> GroupBy<T>(List<DataRow> source, string[] args)
        {
            // Each row's key is an ExpandoObject used as a dictionary from parameter name to the
            // row's string in the column at the same position, so args must be in column order. A
            // repeated name in args makes Add throw ArgumentException. The query is deferred and
            // runs when SetParameterValue enumerates it.
            var query = source.GroupBy(x => {
                var res = new ExpandoObject() as IDictionary<string, Object>;
                res.Clear();
                for (int i = 0; i < args.Count(); i++)
                {
                    res.Add(args[i], x.Field<string>(i));
                }
                return res;
            }, new EqualityComparer<IDictionary<string, Object>>());
           
            return query;
        }

        /// <summary>
        /// returns a property value
        /// </summary>
        /// <param name="obj">target object</param>
        /// <param name="name">name of parameter</param>
        /// <returns>value</returns>
        private static object GetProp(object obj, string name)
        {
            // Reads a public instance property by name through reflection; obj must not be null
            // and must expose a property with that name.
            var pInfo = obj.GetType().GetProperty(name);
            var value = pInfo.GetValue(obj, null);
            return value;
        }

        /// <summary>
        /// checks if the parameter is inplaced and launches this
        /// </summary>
        /// <param name="doc">current revit document</param>
        /// <returns>if true - everything is fine; if false - this is a project file</returns>
        public static bool CheckIfParameterExist(Document doc)
        {
            // Checks whether the GUID parameter is bound to assemblies by building a real wall and
            // an assembly around it and then reading the parameter from that assembly. Rolling
            // back the transaction group afterwards leaves the document as it was. The wall is
            // committed in its own transaction before the assembly is created from its id.
            bool result = false;
            var tg = new TransactionGroup(doc);
            try
            {
                tg.Start((Localizer.Translate("Proverka parametra assemblikontent ustanovlen summa vseh maxkolichestvo")));
                AssemblyInstance assemblyAdsk = null;

                Wall dummyWall = null;

                using (Transaction t = new Transaction(doc))
                {
                    // The failure handler is attached only around the wall transaction, so
                    // failures raised when the wall commits go to
                    // DeleteWarning.DeleteDummyWallWarn. It is detached right after the commit.
                    doc.Application.FailuresProcessing += AssemblyContentParameterSettings.Messages.DeleteWarning.DeleteDummyWallWarn;
                    t.Start(Localizer.Translate("Sozdanie dummywall"));
                    dummyWall = CreateDummyWall(doc);
                    t.Commit();
                    doc.Application.FailuresProcessing -= AssemblyContentParameterSettings.Messages.DeleteWarning.DeleteDummyWallWarn;
                }

                using (Transaction t = new Transaction(doc))
                {
                    t.Start("tempAssembly");
                    // The assembly contains only the temporary wall and uses the walls category as
                    // its naming category.
                    assemblyAdsk = AssemblyInstance.Create(doc, new List<ElementId>() { dummyWall.Id }, new ElementId(BuiltInCategory.OST_Walls));
                    t.Commit();
                }

                var par = assemblyAdsk.get_Parameter(new Guid(AssemblyContentParameterSettings.Common.ParameterUtils.ASSEMBLYCONTENTGUID));
                if (par is not null)
                {
                    result = true;
                }
                // The rollback undoes both committed transactions, removing the wall and the
                // assembly, and the finally block disposes the group even if creation throws.
                tg.RollBack();
            }
            finally
            {
                tg.Dispose();
            }
            return result; 
        }

        //check if there are any assembly tags

        /// <summary>
        /// checks if there is a correct AssemblyTag
        /// </summary>
        /// <param name="doc">current revit document</param>
        /// <param name="symbId">AssemblyTag Id</param>
        /// <returns>if true, then at least one Assembly Tag exists; else returns false</returns>
        public static bool CheckIfAssemblyTagExist(Document doc, out ElementId symbId)
        {
            // Succeeds only when the stored tag family and type names are both non-empty and an
            // assembly tag type has exactly those names and a family containing the GUID shared
            // parameter. Otherwise symbId remains InvalidElementId.
            var result = false;
            symbId = ElementId.InvalidElementId;
            var resultTag = StorageUtils.GetCurrentAsmblTag(doc, out string tagFamilyName, out string tagTypeName);
            if (resultTag == true)
            {
                if (tagFamilyName is not null && tagTypeName is not null)
                {
                    if (tagFamilyName != string.Empty && tagTypeName != string.Empty)
                    {
                        // Each assembly tag type is visited in collector order. Its family
                        // document is opened with EditFamily, scanned for the shared parameter,
                        // and closed without saving before the names are compared. Revit does not
                        // allow EditFamily while a transaction is open on doc.
                        var col2 = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_AssemblyTags).WhereElementIsElementType();
                        var symbolList = col2.Cast<FamilySymbol>().ToList();
                        foreach (var symb in symbolList)
                        {
                            var famDoc = doc.EditFamily(symb.Family);

                            var collector = new FilteredElementCollector(famDoc).OfClass(typeof(SharedParameterElement));
                            var sharedParams = collector.Cast<SharedParameterElement>();
                            var flagFindProperParameter = false;
                            foreach (var sParam in sharedParams)
                            {
                                if (sParam.GuidValue.ToString() == GetAsmblContParameterGUID().ToString())
                                {
                                    flagFindProperParameter = true;
                                    break;
                                }
                            }

                            famDoc.Close(false);

                            if (flagFindProperParameter == true)
                            {
                                if (symb.FamilyName == tagFamilyName && symb.Name == tagTypeName)
                                {
                                    result = true;
                                    symbId = symb.Id;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// creates temporary wall
        /// </summary>
        /// <param name="doc">revit document</param>
        /// <returns>a wall</returns>
        private static Wall CreateDummyWall(Document doc)
        {
            // Uses the first level found and the first basic wall type; First throws
            // InvalidOperationException when either is missing. The wall runs from the origin 10
            // units along X in Revit's internal units (feet), is 20 units high with zero offset,
            // and is neither flipped nor structural.
            var levelCollector = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Levels).OfClass(typeof(Level));
            var level = levelCollector.First() as Level;
            var wallCol = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Walls).WhereElementIsElementType();
            var wallTypes = wallCol.Cast<WallType>();
            var wallType = wallTypes.Where(x => x.Kind == WallKind.Basic).First();
            var loc = Line.CreateBound(XYZ.Zero, 10 * XYZ.BasisX);
            var levelId = level.Id;
            var wall = Wall.Create(doc, loc, wallType.Id, levelId, 20, 0, false, false);
            return wall;
        }

        /// <summary>
        /// creates a shared parameter in the document
        /// </summary>
        /// <param name="doc">revit document</param>
        public static void CreateReadOnlyParameter(Document doc)
        {
            // The definition is created in a fresh, empty shared parameter file. The application's
            // shared parameter file setting is switched to that file and then restored to its
            // previous value.
            var originalSharedParFileName = doc.Application.SharedParametersFilename;
            // ".txt" is appended to the temp name and File.Create makes that file empty, because
            // OpenSharedParameterFile needs an existing file.
            var tempSharedParFilePath = Path.GetTempFileName() + ".txt";
            using (var stream = File.Create(tempSharedParFilePath))
            {
            }
            doc.Application.SharedParametersFilename = tempSharedParFilePath;
            // A multiline text definition with the fixed GUID, visible, with UserModifiable false
            // so the value cannot be edited in the interface.
            var creationOptions = new ExternalDefinitionCreationOptions("Assembly Content", SpecTypeId.String.MultilineText);
            creationOptions.GUID = new Guid(@"c4e33dc5-21da-45bf-a340-ca296a1b407e");
            creationOptions.Visible = true;
            creationOptions.UserModifiable = false;
            var definition = doc.Application.OpenSharedParameterFile().Groups.Create("Parameters").Definitions.Create(creationOptions) as ExternalDefinition;
            // The previous file name is restored as soon as the definition exists; the
            // ExternalDefinition returned above is then used for the binding.
            doc.Application.SharedParametersFilename = originalSharedParFileName;
            File.Delete(tempSharedParFilePath);

            // Binds the definition as an instance parameter on the Assemblies category only. The
            // insert runs in its own transaction, so no transaction may already be open on doc,
            // and the document is regenerated before the commit.
            var category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Assemblies);
            CategorySet catSet = doc.Application.Create.NewCategorySet();
            catSet.Insert(category);
            InstanceBinding binding = doc.Application.Create.NewInstanceBinding(catSet);

            Transaction t = null;
            t = new Transaction(doc);
            t.Start(Localizer.Translate("Nswnp"));
            doc.ParameterBindings.Insert(definition, binding);
            doc.Regenerate();
            t.Commit();
        }

        /// <summary>
        /// gets a guid of a shared assembly parameter
        /// </summary>
        /// <returns>guid of parameter</returns>
        public static Guid GetAsmblContParameterGUID()
        {
            // Parses ASSEMBLYCONTENTGUID on each call; callers compare the result with
            // SharedParameterElement.GuidValue through string form.
            Guid myGuid = new Guid(AssemblyContentParameterSettings.Common.ParameterUtils.ASSEMBLYCONTENTGUID);
            return myGuid;
        }

        /// <summary>
        /// gets a General parameter indexes
        /// </summary>
        /// <param name="parameterName">string with general parameter name</param>
        /// <returns>Revit API builtin parameter name</returns>
        internal static GeneralParameters GetGeneralParameter(string parameterName)
        {
            // Maps each of the seven general-parameter constants to its GeneralParameters value.
            // Any other string, including null, gives GeneralParameters.None.
            GeneralParameters resultGeneralParameter = GeneralParameters.None;
            switch (parameterName)
            {
                case Constants.GENERALPARAMETERAMOUNT:
                    resultGeneralParameter = GeneralParameters.Amount;
                    break;
                case Constants.GENERALPARAMETERFAMILY:
                    resultGeneralParameter = GeneralParameters.Family;
                    break;
                case Constants.GENERALPARAMETERTYPE:
                    resultGeneralParameter = GeneralParameters.Type;
                    break;
                case Constants.GENERALPARAMETERDESCRIPTION:
                    resultGeneralParameter =  GeneralParameters.Description;
                    break;
                case Constants.GENERALPARAMETERCOST:
                    resultGeneralParameter = GeneralParameters.Cost;
                    break;
                case Constants.GENERALPARAMETERTYPECOMMENT:
                    resultGeneralParameter = GeneralParameters.TypeComments;
                    break;
                case Constants.GENERALPARAMETERTYPEMARK:
                    resultGeneralParameter = GeneralParameters.TypeMark;
                    break;
                default:
                    break;
            }
            return resultGeneralParameter;
        }

        /// <summary>
        /// converts General Parameter indexes to users language general parameter names
        /// </summary>
        /// <param name="generalParameter">general parameter index</param>
        /// <param name="defaultName">language setting</param>
        /// <returns>string list of user general parameters</returns>
        internal static string GetGeneralParameterString(GeneralParameters generalParameter, string defaultName)
        {
            // Inverse of GetGeneralParameter for the seven known values, and None or any other
            // value returns defaultName unchanged. For example, passing
            // GetGeneralParameter(Constants.GENERALPARAMETERCOST) with "x" returns
            // GENERALPARAMETERCOST, while an unknown string maps back to "x".
            switch (generalParameter)
            {
                case GeneralParameters.Amount:
                    return Constants.GENERALPARAMETERAMOUNT;
                case GeneralParameters.Family:
                    return Constants.GENERALPARAMETERFAMILY;
                case GeneralParameters.Type:
                    return Constants.GENERALPARAMETERTYPE;
                case GeneralParameters.Description:
                    return Constants.GENERALPARAMETERDESCRIPTION;
                case GeneralParameters.Cost:
                    return Constants.GENERALPARAMETERCOST;
                case GeneralParameters.TypeComments:
                    return Constants.GENERALPARAMETERTYPECOMMENT;
                case GeneralParameters.TypeMark:
                    return Constants.GENERALPARAMETERTYPEMARK;
                default:
                    return defaultName;
            }
        }
    }
}
