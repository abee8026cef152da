/*
 * Reads and writes the assembly-content settings of a Revit document and applies them to assembly
 * instances and to the planting regions linked to them. Tag discovery opens each assembly tag
 * family and looks for the shared parameter whose GUID ParameterUtils supplies. The same GUID is
 * later read on assemblies to decide which ones already carry a value.
 * SilentCreatingDefaultSettings creates the parameter and a default attribute list when they are
 * absent and loads a default tag family. The Update and Save methods write user choices into
 * storage, each in one transaction. The Apply methods call ParameterUtils.SetParameterValue per
 * assembly inside a TransactionGroup, and for chosen ids ModifyExistingAssembbliesTags copies
 * assembly names or parameter values into the comments of linked planting regions inside a nested
 * Transaction.
 */
using AssemblyContentParameterSettings.Common;
using AssemblyContentParameterSettings.ParametersBL;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Parameter = Autodesk.Revit.DB.Parameter;

namespace AssemblyContentParameterSettings.MainBL
{
    /// <summary>
    /// main business logic
    /// </summary>
    public static class Main
    {
        /// <summary>
        /// gets all assembly tags in doc
        /// </summary>
        /// <param name="doc">Document</param>
        /// <returns>List of FamilySymb</returns>
        public static List<FamilySymb> GetAllAssemblyTags(Document doc)
        {
            // Gets one FamilySymb per tag type whose family contains the content shared parameter;
            // the list is empty when no tag family in the document has it.
            List<FamilySymb> famlSymbList = new List<FamilySymb>();
            // Only element types are collected, so tags placed in views are not returned; the
            // query on the next line casts every collected type to FamilySymbol.
            var famlSymbs = (new FilteredElementCollector(doc)).OfCategory(BuiltInCategory.OST_AssemblyTags).WhereElementIsElementType();
            var list = (from FamilySymbol e in famlSymbs select e).ToList();

            foreach (var famlTag in list)
            {
                // EditFamily opens a separate family document for every tag type, so a family with
                // several types is opened once per type. The opened document is closed after the check.
                var famlEditDoc = doc.EditFamily(famlTag.Family);
                // The search runs in the opened family document rather than the project, because
                // the shared parameter is defined inside the family.
                var sharedParams = new FilteredElementCollector(famlEditDoc).OfClass(typeof(SharedParameterElement));

                bool hasProperParam = false;
                foreach (var param in sharedParams.Cast<SharedParameterElement>())
                {
                    // Both sides are Guid strings in the same default format, so they match
                    // exactly when the GUIDs are equal; the first match ends the scan.
                    if (param.GuidValue.ToString() == ParameterUtils.GetAsmblContParameterGUID().ToString())
                    {
                        hasProperParam = true;
                        break;
                    }
                }

                // Passing false closes the family document without saving, so the check leaves the
                // family unchanged.
                famlEditDoc.Close(false);

                if (hasProperParam)
                {
                    FamilySymb famlSymb = new FamilySymb();
                    famlSymb.FamilyName = famlTag.FamilyName;
                    famlSymb.FamilySymbol = famlTag.Name;
                    // The display name joins family and type, e.g. family "Tag A" with type
                    // "Standard" gives "Tag A->Standard".
                    famlSymb.Name = famlSymb.FamilyName + "->" + famlSymb.FamilySymbol;
                    famlSymb.Id = famlTag.Id;
                    // The UniqueId is taken from the family, not the type, so several types of one
                    // family get the same value here.
                    famlSymb.UniqueId = famlTag.Family.UniqueId;
                    famlSymbList.Add(famlSymb);
                }
            }

            return famlSymbList;
        }

        /// <summary>
        /// loads default Region Tag
        /// </summary>
        /// <param name="doc">Document</param>
        /// <param name="loadedFaml">loaded Family</param>
        /// <returns>bool</returns>
        public static bool LoadDefaultTagFamily(Document doc, out Family loadedFaml)
        {
            // Stays false unless LoadFamily reports success and the transaction commits; the out
            // family stays null when the file is missing.
            bool result = false;
            loadedFaml = null;

            // The family file is looked up in the folder of the running add-in assembly.
            string dir = (Assembly.GetExecutingAssembly().Location);
            dir = Path.GetDirectoryName(dir);

            // VersionNumber is the host year as text, e.g. "2026" parses to 2026, which is above
            // 2025 and switches to the per-version folder.
            int revitVer = int.Parse(doc.Application.VersionNumber);
            if (revitVer > 2025)
            {
                //задвоение кода, такая проблема возникает из за того что для 2025 подписанные и не подписанные файлы
                //вкладываются в разные папки, по сути просто подбирается условие при котором будут ука.
                //зывать на папку на 1 уровень ниже если попадалась сборка ниже текущего года
                dir = Directory.GetParent(dir)?.FullName;
                // For an add-in folder ...\bin and version 2026 the folder becomes ...\en-US\2026,
                // and the default family name is appended below it.
                dir = Path.Combine(dir, $"en-US\\{revitVer}");
            }

            string path = Path.Combine(dir, Constants.DefaultFamilyName);

            // When the file is missing, the method returns false without touching the document.
            if (File.Exists(path))
            {
                // LoadFamily needs an open transaction; if an exception skips Commit, disposing
                // the started transaction rolls the load back and result stays false.
                using (Transaction tr = new Transaction(doc))
                {
                    try
                    {
                        tr.Start($"Loading family {Constants.DefaultFamilyName}");
                        // LoadFamily returns false when it does not load the family, for example
                        // when a family of that name is already in the document; the caller then
                        // skips the tag setup.
                        bool loaded = doc.LoadFamily(path, out loadedFaml);
                        tr.Commit();
                        result = loaded;
                    }
                    catch (Exception)
                    {
                        //на всякий случай важен отлов исключения
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// applies settings to current existing assemblies(view settings)
        /// </summary>
        /// <param name="activeDoc">current document</param>
        public static void ApplyToExistingAssemblies(Document activeDoc)
        {
            // A null schema here disables every filter and list below that depends on it.
            var asmblStorage = StorageUtils.GetStorageIfExist(activeDoc, false, AppEnums.StorageMode.Assembly);
            var lineAsmblStorage = StorageUtils.GetStorageIfExist(activeDoc, false, AppEnums.StorageMode.LineScatterAsmbl);
            var areaAsmblStorage = StorageUtils.GetStorageIfExist(activeDoc, false, AppEnums.StorageMode.AreaScatterAsmbl);
            var guid = ParameterUtils.GetAsmblContParameterGUID();

            //проходим все сборки, избавляемся от тех в которых не было никогда utilities проставлено
            //дальше избавляемся от строчных и площадных посевных сборок
            //что бы остался вариант чистой сборки или сборки с зонами, зонными элементами и посевом
            var scanList = new FilteredElementCollector(activeDoc).OfCategory(BuiltInCategory.OST_Assemblies).OfClass(typeof(AssemblyInstance));
            // Starting set: assemblies whose content parameter has a non-empty value and that
            // carry no valid line or area scatter entity. A missing parameter yields null through
            // ?. and drops the assembly.
            List<ElementId> ids = (from Element e in scanList
                                   where e.get_Parameter(guid)?.AsString() != null
                                   where e.get_Parameter(guid)?.AsString() != string.Empty
                                   where lineAsmblStorage == null || !e.GetEntity(lineAsmblStorage).IsValid() || e.GetEntity(lineAsmblStorage).Schema == null
                                   where areaAsmblStorage == null || !e.GetEntity(areaAsmblStorage).IsValid() || e.GetEntity(areaAsmblStorage).Schema == null
                                   select e.Id).ToList();

            // All updates below run inside one group named by the localized undo name, and
            // Assimilate at the end merges them.
            using (var tr = new TransactionGroup(activeDoc))
            {
                tr.Start(Constants.CommandNames.ParameterCommandUndoGroupName.Localize());

                // When none of the three schemas exists, this block is skipped and every id from
                // the starting set goes straight to the final loop.
                if (asmblStorage != null || lineAsmblStorage != null || areaAsmblStorage != null)
                {
                    //дополнительные обработки доп параметров
                    //для обычных сборок - доп параметры скрытые и необходимые для работы с доп данными посевных сборок
                    //тут выборка только для сборок и их обработка
                    List<AssemblyInstance> asmblInstancesList, asmblLineList, asmblAreaList;
                    asmblInstancesList = null;
                    asmblLineList = null;
                    asmblAreaList = null;

                    if (lineAsmblStorage != null)
                    {
                        // Line scatter assemblies are those holding a valid entity of the line
                        // schema; the parameter value is not checked, so assemblies without a
                        // value are included.
                        asmblLineList = (from AssemblyInstance e in
                                            scanList.Where
                                                (e => e.GetEntity(lineAsmblStorage).IsValid()
                                                && e.GetEntity(lineAsmblStorage).Schema != null)
                                         select e).ToList();

                        // Ids that are in the line list are removed, so those assemblies are
                        // updated by the line-list loop and not again by the final loop.
                        ids = (from element in ids
                               where !asmblLineList.Select(e => e.Id).Contains(element)
                               select element).ToList();
                    }

                    if (asmblStorage != null)
                    {
                        if (lineAsmblStorage != null)
                        {
                            // Here plain assemblies are all assemblies without a valid line
                            // entity, which includes area scatter ones and ones without a
                            // parameter value.
                            asmblInstancesList = (from AssemblyInstance e in
                                                     scanList.Where
                                                    (e => !e.GetEntity(lineAsmblStorage).IsValid()
                                                    || e.GetEntity(lineAsmblStorage).Schema == null)
                                                  select e).ToList();

                            // Ids found in the plain list are removed from the remaining set, so
                            // the plain-list loop updates them instead of the final loop.
                            ids = (from element in ids
                                   where !asmblInstancesList.Select(e => e.Id).Contains(element)
                                   select element).ToList();
                        }
                        else
                        {
                            // In this branch lineAsmblStorage is null, so the first condition holds
                            // for every element and each one is counted as plain.
                            asmblInstancesList = (from AssemblyInstance e in
                                                     scanList.Where
                                                    ((Element e) => lineAsmblStorage == null
                                                    || !e.GetEntity(lineAsmblStorage).IsValid()
                                                    || e.GetEntity(lineAsmblStorage).Schema == null
                                                    || !e.GetEntity(areaAsmblStorage).IsValid()

                                                    || e.GetEntity(areaAsmblStorage).Schema == null)
                                                  select e).ToList();
                            // As in the line case, ids found in the plain list are left to the
                            // plain-list loop.
                            ids = (from element in ids
                                   where !asmblInstancesList.Select(e => e.Id).Contains(element)
                                   select element).ToList();
                        }
                    }

                    if (areaAsmblStorage != null)
                    {
                        // Area scatter assemblies are those holding a valid entity of the area
                        // schema, whatever their parameter value.
                        asmblAreaList = (from AssemblyInstance e in
                                            scanList.Where
                                            ((Element e) => e.GetEntity(areaAsmblStorage).IsValid()
                                            && e.GetEntity(areaAsmblStorage).Schema != null)
                                         select e).ToList();
                        // Area scatter ids are taken out of the remaining set, so they are updated
                        // only through the area list.
                        ids = (from element in ids
                               where !asmblAreaList.Select(e => e.Id).Contains(element)
                               select element).ToList();
                    }

                    //хардкод CALC_CONT_02012022
                    if (asmblInstancesList != null)
                    {
                        // Each list is null when its schema was missing and may be empty; both
                        // cases skip the updates for that list.
                        if (asmblInstancesList.Any())
                        {
                            foreach (var e in asmblInstancesList)
                            {
                                // An assembly can sit in the plain list and in the area list at
                                // once, and then it receives this call from both loops.
                                ParameterUtils.SetParameterValue(activeDoc, e.Id, false);
                            }
                        }
                    }

                    if (lineAsmblStorage != null)
                    {
                        if (asmblLineList != null)
                        {
                            if (asmblLineList.Any())
                            {
                                foreach (var e2 in asmblLineList)
                                {
                                    // Line scatter assemblies are updated whether or not they had
                                    // a parameter value before.
                                    ParameterUtils.SetParameterValue(activeDoc, e2.Id, false);
                                }
                            }
                        }
                    }

                    if (areaAsmblStorage != null)
                    {
                        if (asmblAreaList != null)
                        {
                            if (asmblAreaList.Any())
                            {
                                foreach (var e2 in asmblAreaList)
                                {
                                    // Area scatter assemblies are updated the same way, regardless
                                    // of their parameter value.
                                    ParameterUtils.SetParameterValue(activeDoc, e2.Id, false);
                                }
                            }
                        }
                    }
                }

                //для старых версий данный parameterModifier также используется для скрытия параметров, в обычных сборках
                if (ids != null)
                {
                    // Only ids left after the list filtering get the value update and the region
                    // pass; an empty set skips both, including the region comments.
                    if (ids.Any())
                    {
                        foreach (var id in ids)
                        {
                            ParameterUtils.SetParameterValue(activeDoc, id, false);
                        }

                        // Writing region comments needs an open Transaction; it is opened inside
                        // the group, so it joins the same undo step as the value updates.
                        using (var trGroup = new Transaction(activeDoc))
                        {
                            trGroup.Start(Constants.CommandNames.ParameterCommandTextKeyName);

                            // Linked regions are updated only for the remaining ids, not for the
                            // assemblies handled through the lists.
                            ModifyExistingAssembbliesTags(activeDoc, ids);

                            trGroup.Commit();
                        }
                    }
                }

                // Assimilate merges the transactions started inside the group into one undo entry;
                // without it, each would appear as a separate step.
                tr.Assimilate();
            }
        }

        /// <summary>
        /// modifies assembly tags
        /// </summary>
        /// <param name="doc">Document</param>
        /// <param name="assemblyIds">list of assembly ids</param>
        private static void ModifyExistingAssembbliesTags(Document doc, List<ElementId> assemblyIds)
        {
            //выборка существующих расширяемых данных для областей посева
            //для сборок отвечает за параметр, который будет автозаполняться названием 
            //соответствующей категории в каждой из существующих сборок(столбец)
            Schema plantingRegionAssmblName = StorageUtils.GetStorageIfExist(doc,
                    false, AppEnums.StorageMode.PlantingRegionAssemblyRead);
            // The content parameter GUID is used both to filter assemblies and as the value source
            // in the type mode below.
            Guid guid = ParameterUtils.GetAsmblContParameterGUID();
            Schema plantingRegionName = StorageUtils.GetStorageIfExist(doc,
                            false, AppEnums.StorageMode.PlantingRegionRead);

            // Both schemas must exist, otherwise nothing is written; the caller must have a
            // Transaction open because Set changes the model.
            if (plantingRegionAssmblName != null && plantingRegionName != null)
            {
                // Ids that no longer resolve to an AssemblyInstance are dropped, as are assemblies
                // whose content parameter is missing or empty.
                var assemblies = (from Element element in
                                      from ElementId id in assemblyIds select doc.GetElement(id)
                                  where element is AssemblyInstance
                                  select element).Cast<AssemblyInstance>()
                                    .Where(s => s.get_Parameter(guid)?.AsString() != null)
                                 .Where(s => s.get_Parameter(guid)?.AsString() != string.Empty).ToList();

                if (assemblies.Any())
                {
                    //эл. расширения для меления, в них хранятся данные распределения элементов посева по областям
                    Field entityId = plantingRegionAssmblName.GetField(Constants.EntityFullName);

                    foreach (var assmbl in assemblies)
                    {
                        // Each assembly may store a map keyed by planting region id; only its keys
                        // are used here.
                        Entity entity = assmbl.GetEntity(plantingRegionAssmblName);
                        List<ElementId> plantingRegionAllId = null;
                        // Get is called only on a valid entity, so an assembly without this
                        // schema's entity has no region ids.
                        IDictionary<ElementId, string> plantingRegionAll = entity.IsValid() ? entity.Get<IDictionary<ElementId, string>>(entityId) : null;

                        if (plantingRegionAll != null)
                        {
                            if (plantingRegionAll.Any())
                            {
                                // The region ids are copied out; the string values in the map are
                                // not read.
                                plantingRegionAllId = plantingRegionAll.Keys.ToList();
                            }
                        }

                        if (plantingRegionAllId != null)
                        {
                            if (plantingRegionAllId.Any())
                            {
                                foreach (var plantingRegId in plantingRegionAllId)
                                {
                                    //перебираем id элементов областей посева
                                    Element plantingRegion = doc.GetElement(plantingRegId);
                                    // Regions that were deleted but are still listed in the map
                                    // resolve to null and are skipped.
                                    if (plantingRegion == null)
                                    {
                                        continue;
                                    }
                                    
                                    Field plantingRegionAssmblNameField = plantingRegionName.GetField(Constants.FieldName);
                                    // When the region schema has no such field, no region gets a
                                    // comment.
                                    if (plantingRegionAssmblNameField != null)
                                    {
                                        string plantingRegionAssmblNameValue = null;
                                        // For a region without data for this schema, GetEntity
                                        // returns an entity with no schema; such regions keep
                                        // their comments.
                                        if (plantingRegion.GetEntity(plantingRegionName).Schema != null)
                                        {
                                            Entity plantingRegionAssmblNameEnt = plantingRegion.GetEntity(plantingRegionName);
                                            // The stored mode string picks what goes into the
                                            // region comments: the assembly name for the instance
                                            // value, the content parameter text for the type
                                            // value; any other string writes nothing.
                                            plantingRegionAssmblNameValue = plantingRegionAssmblNameEnt.Get<string>(plantingRegionAssmblNameField);
                                            if (plantingRegionAssmblNameValue != null)
                                            {
                                                //по умному нужно делать тригер на создание, но так как удаление элементов пока не требуется
                                                //делаем через транзакции и обработчики событий изменения документа но узкие
                                                if (plantingRegionAssmblNameValue != string.Empty)
                                                {
                                                    if (plantingRegionAssmblNameValue == Constants.EntityFieldInstanceValue)
                                                    {
                                                        //write param instance name
                                                        Parameter plantingRegionParamInst = plantingRegion.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                                        if (plantingRegionParamInst != null)
                                                        {
                                                            // Example: an assembly named "A1" writes "A1" into
                                                            // the region's instance comments and replaces what
                                                            // was there.
                                                            plantingRegionParamInst.Set(assmbl.Name);
                                                        }
                                                    }
                                                    else if (plantingRegionAssmblNameValue == Constants.EntityFieldTypeValue)
                                                    {
                                                        //write param type name
                                                        Parameter plantingRegionParamType = plantingRegion.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                                        if (plantingRegionParamType != null)
                                                        {
                                                            if (assmbl.get_Parameter(guid) != null)
                                                            {
                                                                if (assmbl.get_Parameter(guid).HasValue)
                                                                {
                                                                    if (assmbl.get_Parameter(guid).AsString() != null)
                                                                    {
                                                                        if (assmbl.get_Parameter(guid).AsString() != string.Empty)
                                                                        {
                                                                            // The value is written only when it is a non-empty
                                                                            // string, so an empty value leaves the previous
                                                                            // comment in place.
                                                                            string paramVal = assmbl.get_Parameter(guid).AsString();
                                                                            plantingRegionParamType.Set(paramVal);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                }
                                            }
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
        /// UpdateAssemblyTagOption
        /// </summary>
        /// <param name="activeDoc">Document</param>
        /// <param name="selectedTag">selected FamilySymb</param>
        public static void UpdateAssemblyTagOption(Document activeDoc, FamilySymb selectedTag)
        {
            // The method opens its own Transaction, so it can run inside a TransactionGroup, as
            // SilentCreatingDefaultSettings does, but not while another Transaction is open.
            using (Transaction tr = new Transaction(activeDoc))
            {
                tr.Start(Constants.CommandNames.ParameterCommandUndoGroupName.Localize());
                // Only the family and type names go to storage; the Id and UniqueId of selectedTag
                // are not used.
                StorageUtils.SetCurrentAsmblTag(activeDoc, selectedTag.FamilyName, selectedTag.FamilySymbol);
                tr.Commit();
            }
        }

        /// <summary>
        /// UpdateAssemblyParameterAttributes
        /// </summary>
        /// <param name="activeDoc">Document</param>
        /// <param name="selectedAttributes">List of FamlParameter</param>
        /// <param name="sepr">string sepr</param>
        /// <param name="applyToAllValue">string applyToAll value</param>
        public static void UpdateAssemblyParameterAttributes(Document activeDoc, List<FamlParameter> selectedAttributes, string sepr, string applyToAllValue)
        {
            // The loop adds exactly one type string per attribute, in order, so the list lines up
            // index by index with the name list passed at the save.
            List<string> stringCollection = new List<string>();

            foreach (FamlParameter familyParameter in selectedAttributes)
            {
                bool applyGlobalTypeWithInst = false;
                // A null flag or true counts as instance; only an explicit false adds the " I"
                // marker.
                if (familyParameter.IsIntanceParameterForFamily != null)
                {
                    if (!familyParameter.IsIntanceParameterForFamily.Value)
                    {
                        //ParameterModifier check
                        applyGlobalTypeWithInst = true;
                        // Example: GlobalType General with the flag false gives "General I"; with
                        // the flag true or null, the next branch gives "General".
                        stringCollection.Add(familyParameter.GlobalType + " I");
                    }
                }

                if (!applyGlobalTypeWithInst)
                {
                    stringCollection.Add(familyParameter.GlobalType.ToString());
                }
            }
            using (Transaction tr = new Transaction(activeDoc))
            {
                tr.Start("Save settings".Localize());
                // Names, type strings, separator and apply-to-all text are stored in one call,
                // inside one transaction.
                StorageUtils.SetCurrentAsmblContSettings(activeDoc, selectedAttributes.Select(e => e.Name).ToList(), stringCollection, sepr, applyToAllValue);
                tr.Commit();
            }
        }

        /// <summary>
        /// autoinit alghoritm execution method
        /// </summary>
        /// <param name="doc">Document</param>
        public static void SilentCreatingDefaultSettings(Document doc)
        {
            FamilySymbol defTag;

            // Every transaction started by the calls below is merged into one undo step by the
            // Assimilate at the end.
            using (var trGroup = new TransactionGroup(doc))
            {
                trGroup.Start(Constants.CommandNames.ParameterCommandUndoGroupName.Localize());
                //проверка на существование shared параметра
                bool parameter;
                // false.ToString() yields "False", the text form stored as the apply-to-all
                // setting.
                string applyAll = false.ToString();

                parameter = ParameterUtils.CheckIfParameterExist(doc);

                // When the parameter check fails, an unbound leftover parameter is deleted first,
                // then the read-only parameter is created and the default Amount and Type
                // attributes are saved with "-" as separator.
                if (!parameter)
                {
                    ParameterUtils.DeleteExistingParameterIfExistsButWithoutBinding(doc);
                    ParameterUtils.CreateReadOnlyParameter(doc);

                    List<FamlParameter> FamilyParameterList = new List<FamlParameter>()
                    {
                        new FamlParameter() { Name = Constants.AmountParameterName.Localize(), GlobalType = GlobalType.General, GeneralParametersName = GeneralParameters.Amount},
                        new FamlParameter() { Name = Constants.TypeParameterName.Localize(), GlobalType = GlobalType.General, GeneralParametersName = GeneralParameters.Type, BuiltInName = BuiltInParameter.SYMBOL_NAME_PARAM},
                    };
                    UpdateAssemblyParameterAttributes(doc, FamilyParameterList, "-", applyAll);
                }

                //проверка на существование параметра и его привязки и shared параметра у сборок
                bool assmblTagExist;

                ElementId resultTag = ElementId.InvalidElementId;

                // When a suitable tag already exists, no family is loaded and the stored tag
                // choice is left as it is.
                assmblTagExist = ParameterUtils.CheckIfAssemblyTagExist(doc, out resultTag);

                //если не существует, то загружаем, ставим на кат лист видимым
                if (!assmblTagExist)
                {
                    //load and set as default
                    Family defaultTagFamily;
                    //добавляем бирки если надо
                    bool loadedSuccess = LoadDefaultTagFamily(doc, out defaultTagFamily);

                    // A failed or skipped load leaves the stored tag setting untouched.
                    if (loadedSuccess)
                    {
                        // The first type of the loaded family becomes the default tag.
                        defTag = (doc.GetElement(defaultTagFamily.GetFamilySymbolIds().First())) as FamilySymbol;

                        FamilySymb selectedFs = new FamilySymb();
                        selectedFs.FamilyName = defTag.FamilyName;
                        selectedFs.FamilySymbol = defTag.Name;
                        selectedFs.Name = defTag.FamilyName + "->" + defTag.Name;
                        selectedFs.Id = defTag.Id;

                        // The tag choice is saved in UpdateAssemblyTagOption's own transaction
                        // inside this group.
                        UpdateAssemblyTagOption(doc, selectedFs);
                    }
                }

                trGroup.Assimilate();
            }
        }

        /// <summary>
        /// base parameter value modification method
        /// </summary>
        /// <param name="activeDoc">Document</param>
        /// <param name="selectedAttributes">List of FamlParameter</param>
        /// <param name="sepr">string sepr</param>
        /// <param name="selectedTag">selected FamilySymb</param>
        /// <param name="applyToAllCheckBoxValue">string applyToAll value</param>
        public static void SaveCurrentState(Document activeDoc, List<FamlParameter> selectedAttributes, string sepr, FamilySymb selectedTag, string applyToAllCheckBoxValue)
        {
            // Builds the same per-attribute type strings as UpdateAssemblyParameterAttributes,
            // e.g. "General I" for an explicit type parameter.
            List<string> stringCollection = new List<string>();

            foreach (FamlParameter familyParameter in selectedAttributes)
            {
                bool applyGlobalTypeWithInst = false;
                if (familyParameter.IsIntanceParameterForFamily != null)
                {
                    if (!familyParameter.IsIntanceParameterForFamily.Value)
                    {
                        //ParameterModifier check
                        applyGlobalTypeWithInst = true;
                        stringCollection.Add(familyParameter.GlobalType + " I");
                    }
                }

                if (!applyGlobalTypeWithInst)
                {
                    stringCollection.Add(familyParameter.GlobalType.ToString());
                }
            }
            using (Transaction tr = new Transaction(activeDoc))
            {
                tr.Start(Constants.CommandNames.ParameterCommandTextKeyName.Localize());

                // Attributes and tag names are stored together in one transaction here, so a
                // single undo reverts both.
                StorageUtils.SaveCurrentAsmblContSettingsState(activeDoc,
                    selectedAttributes.Select(e => e.Name).ToList(),
                    stringCollection,
                    sepr,
                    selectedTag.FamilyName,
                    selectedTag.FamilySymbol,
                    applyToAllCheckBoxValue);

                tr.Commit();
            }
        }

        /// <summary>
        /// applies settings to all assemblies(view settings)
        /// </summary>
        /// <param name="activeDoc">current document</param>
        public static void ApplyToAllAssemblies(Document activeDoc)
        {
            // Every assembly instance is processed, with or without a parameter value, unlike the
            // filtered set in ApplyToExistingAssemblies.
            var scanList = new FilteredElementCollector(activeDoc).OfCategory(BuiltInCategory.OST_Assemblies).OfClass(typeof(AssemblyInstance));

            if (scanList != null)
            {
                // When the document has no assemblies, no group is started and nothing is recorded
                // for undo.
                if (scanList.Any())
                {
                    using (var trGroup = new TransactionGroup(activeDoc))
                    {
                        trGroup.Start(Constants.CommandNames.ParameterCommandUndoGroupName.Localize());

                        foreach (var assembly in scanList)
                        {
                            // Each assembly gets the value update first; then region comments for
                            // the same ids are written in one transaction.
                            ParameterUtils.SetParameterValue(activeDoc, assembly.Id, false);
                        }

                        using (var tr = new Transaction(activeDoc))
                        {
                            tr.Start(Constants.CommandNames.ParameterCommandTextKeyName);

                            // The filter inside ModifyExistingAssembbliesTags still skips
                            // assemblies whose content parameter is empty after the updates.
                            ModifyExistingAssembbliesTags(activeDoc, scanList.Select(e => e.Id).ToList());

                            tr.Commit();
                        }

                        // The per-assembly updates and the region pass are merged into one undo
                        // entry.
                        trGroup.Assimilate();
                    }
                }
            }
        }

        /// <summary>
        /// applies settings to new assemblies(currently created)
        /// </summary>
        /// <param name="activeDoc">current document</param>
        public static void ApplyToNewAssembliesWithoutParameters(Document activeDoc)
        {
            var guid = ParameterUtils.GetAsmblContParameterGUID();
            //хардкод CALC_CONT_02012022
            var scanList = new FilteredElementCollector(activeDoc).OfCategory(BuiltInCategory.OST_Assemblies).OfClass(typeof(AssemblyInstance));
            // Selects assemblies whose content parameter is missing (null through ?.) or holds an
            // empty string.
            List<ElementId> ids = (from Element e in scanList
                                   where e.get_Parameter(guid)?.AsString() == null
                                   || e.get_Parameter(guid)?.AsString() == string.Empty
                                   select e.Id).ToList();

            if (ids != null)
            {
                if (ids.Any())
                {
                    using (var trGroup = new TransactionGroup(activeDoc))
                    {
                        trGroup.Start(Constants.CommandNames.ParameterCommandUndoGroupName.Localize());

                        // Only parameter values are set here; linked region comments are not
                        // touched.
                        foreach (var id in ids)
                        {
                            ParameterUtils.SetParameterValue(activeDoc, id, false);
                        }

                        trGroup.Assimilate();
                    }
                }

            }
        }

        /// <summary>
        /// checks assemblies without parameter value update
        /// </summary>
        /// <param name="activeDoc">Doc</param>
        /// <returns>bool</returns>
        public static bool CheckIfAssembliesWithoutParameterValueExist(Document activeDoc)
        {
            bool result = false;

            var guid = ParameterUtils.GetAsmblContParameterGUID();
            var scanList = new FilteredElementCollector(activeDoc).OfCategory(BuiltInCategory.OST_Assemblies).OfClass(typeof(AssemblyInstance));
            // The result is true when at least one assembly has a non-empty content parameter
            // value, and false when there are no assemblies or none has a value.
            List<ElementId> ids = (from Element e in scanList
                                   where e.get_Parameter(guid)?.AsString() != null
                                   where e.get_Parameter(guid)?.AsString() != string.Empty
                                   select e.Id).ToList();

            if (ids != null)
            {
                if (ids.Any())
                {
                    result = true;
                }
            }

            return result;
        }
    }
}
