/*
 * Reads and writes a Revit document's planting-mix settings, all tied to one shared parameter
 * identified by the GUID from ParameterUtils. Tag discovery opens each candidate annotation family
 * to look for that parameter, and default tag families are loaded from the running assembly's
 * folder. The writers serialize user choices to JSON and store them through StorageUtils under
 * separate keys, each in its own Transaction, so no other transaction may be open when they run.
 * SilentCreatingDefaultSettings chains parameter creation, default attributes and default tag
 * loading in one TransactionGroup, and ApplyToTypesWithParameterValue reads stored group JSON back
 * onto matching host types.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PlantMixParameterSettings.Entities.JsonEntities;
using PlantMixParameterSettings.ParametersBL;
using PlantMixParameterSettings.Common;
using PlantMixParameterSettings.Entities;
using PlantMixParameterSettings.Handlers;
using PlantMixParameterSettings.MultilanguageSupport;
using Newtonsoft.Json;

namespace PlantMixParameterSettings.MainBL
{
    public static class Main
    {
        /// <summary>
        /// Returns the site property line segment tag and generic annotation types whose family
        /// contains the planting-mix shared parameter. Each type's family is opened with
        /// EditFamily, which Revit refuses while doc has an open transaction, and a family with
        /// three types is opened and closed three times.
        /// </summary>
        public static List<FamilySymb> GetAllAssemblyTags(Document doc)
        {
            List<FamilySymb> result = new List<FamilySymb>();
            //Категории: площадки и узлы проекта
            List<BuiltInCategory> mCategories = new List<BuiltInCategory>(1)
            {
                BuiltInCategory.OST_SitePropertyLineSegmentTags,
                BuiltInCategory.OST_GenericAnnotation
            };

            // Matches elements of either category, not only elements in both.
            ElementMulticategoryFilter multiCatFilter = new ElementMulticategoryFilter(mCategories);
            //найдено все тэги категорий Site Specific или Generic Annotation
            List<FamilySymbol> assemblyTags = new FilteredElementCollector(doc)
                .WherePasses(multiCatFilter)
                .WhereElementIsElementType().Cast<FamilySymbol>().ToList();
            
            //проверка на наличие параметра
            foreach (FamilySymbol famSymb in assemblyTags)
            {
                // EditFamily gives a separate in-memory family document, which has to be closed
                // below or it stays open.
                Document docFam = doc.EditFamily(famSymb.Family);
                //Проверяем на наличие параметра
                FilteredElementCollector collector = new FilteredElementCollector(docFam)
                    .OfClass(typeof(SharedParameterElement));

                IEnumerable<SharedParameterElement> collectorCasted = collector.Cast<SharedParameterElement>();
                bool isExistingParameter = false;
                foreach (SharedParameterElement p in collectorCasted)
                {
                    // Comparing by GUID finds the parameter even if it carries a different name
                    // inside the family.
                    bool isRightPlantingMixParameter = p.GuidValue == ParameterUtils.GetPlantingMixParameterGUID();
                    if (isRightPlantingMixParameter)
                    {
                        isExistingParameter = true;
                        break;
                    }
                }

                // Passing false closes without saving, so the family file is left unchanged; the
                // flag was read before closing and is used afterwards.
                docFam.Close(false);

                if (isExistingParameter)
                {
                    FamilySymb currentFamilySymb = new FamilySymb();
                    currentFamilySymb.FamilyName = famSymb.FamilyName;
                    currentFamilySymb.FamilySymbol = famSymb.Name;
                    // The display name joins family and type, e.g. family "MixTag" and type
                    // "Default" give "MixTag - Default".
                    currentFamilySymb.Name = currentFamilySymb.FamilyName + " - " + currentFamilySymb.FamilySymbol;
                    currentFamilySymb.Id = famSymb.Id;
                    // Id is the type's element id while UniqueId is the family's, so all types of
                    // one family share the same UniqueId.
                    currentFamilySymb.UniqueId = famSymb.Family.UniqueId;
                    // Category may be null, in which case BuiltInCategoryName keeps its default
                    // value.
                    if (famSymb.Category != null)
                        currentFamilySymb.BuiltInCategoryName = famSymb.Category.BuiltInCategory;
                    result.Add(currentFamilySymb);
                }
            }
            
            return result;
        }

        /// <summary>
        /// Loads each bundled tag family found in the assembly folder inside one transaction.
        /// Returns true if any load succeeded, and loadedFaml then holds the last family loaded, so
        /// with both files present it is the second one. Missing files are skipped and load
        /// exceptions are swallowed, so false means nothing new was loaded.
        /// </summary>
        public static bool LoadDefaultTagFamily(Document doc, out Family loadedFaml)
        {
            bool result = false;
            loadedFaml = null;
            string executingAssemblyPath = Assembly.GetExecutingAssembly().Location;
            string assemblyFolderPath = Path.GetDirectoryName(executingAssemblyPath);
            var familyFilenames = new List<string>
            {
                "Генерал_общий_LORRERIO_PlantingMix.rfa",
                "Однолинейный условный знак_посадки_LORRERIO_PlantingMix.rfa"
            };
            
            using (Transaction transB = new Transaction(doc))
            {
                transB.Start("Загрузка стандартного семейства маркера для смесей посадок");

                foreach (var filename in familyFilenames)
                {
                    var filePath = System.IO.Path.Combine(assemblyFolderPath, filename);
                    if (File.Exists(filePath))
                    {
                        try
                        {
                            // LoadFamily returns false when a family of that name is already in
                            // the document, so an earlier load does not count as success here.
                            var loadSuccessful = doc.LoadFamily(filePath, out var family);
                            if (loadSuccessful)
                            {
                                result = true;
                                loadedFaml = family;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                // The transaction is committed even when nothing was loaded.
                transB.Commit();
            }
            return result;
        }
        #region Применение команды
        /// <summary>
        /// Collects the names of host object types (HostObjAttributes, such as wall or floor types)
        /// whose planting-mix parameter holds a non-empty string, then reads the stored group list
        /// and, for each name, passes the GuidValue of the first group whose FloorId element
        /// carries that name to ParameterUtils.SetParameterValue. Matching is by type name only, so
        /// same-named types in different categories map to the same group.
        /// </summary>
        public static void ApplyToTypesWithParameterValue(Document activeDoc)
        {
            Guid mixGUID = ParameterUtils.GetPlantingMixParameterGUID();
            IEnumerable<Element> collector = new FilteredElementCollector(activeDoc)
                .OfClass(typeof(HostObjAttributes));
            // The filters run in order, so the later checks only run once get_Parameter has
            // returned non-null, and AsString is read only for string parameters that have a
            // value.
            List<string> typeNamesWithMixParam = collector
                .Where(el => el.get_Parameter(mixGUID) != null)
                .Where(el => el.get_Parameter(mixGUID).StorageType == StorageType.String)
                .Where(el => el.get_Parameter(mixGUID).HasValue)
                .Where(el => !string.IsNullOrEmpty(el.get_Parameter(mixGUID).AsString()))
                .Select(el => el.Name)
                .ToList();
            // The group makes the transactions opened by SetParameterValue show up as one undo
            // step once assimilated.
            using (TransactionGroup transGroup = new TransactionGroup(activeDoc))
            {
                transGroup.Start(Localizer.GetLocalizedText("Применить"));
                if (typeNamesWithMixParam != null)
                {
                    bool isExist = Lists.CheckExistList(typeNamesWithMixParam);
                    if (isExist)
                    {
                        #region Получаем из схемы кэш значений
                        
                        // Nothing is applied when no group JSON is stored in the document.
                        string jsonGroups = StorageUtils.GetFromDocument(activeDoc,
                            MultiNamesModule.BaseNameGroup);
                        if(string.IsNullOrEmpty(jsonGroups))
                            return;
                        
                        List<JsonGroup> jsonGroupsDes = null;
                        try
                        {
                            // Malformed JSON leaves jsonGroupsDes null, which ends the method
                            // below.
                            jsonGroupsDes = JsonConvert.DeserializeObject<List<JsonGroup>>(jsonGroups);
                        }
                        catch (Exception)
                        {
                            // ignored
                        }

                        if (jsonGroupsDes == null)
                            return;
                        #endregion
                        foreach (string typeName in typeNamesWithMixParam)
                        {
                            // GetElement returns null for a FloorId no longer in the document, and
                            // the ?. makes that group never match; e.g. type "Floor 150" matches
                            // only a group whose FloorId element is named "Floor 150".
                            string groupVal = jsonGroupsDes
                                .FirstOrDefault(gr => activeDoc.GetElement(gr.FloorId)?.Name == typeName)?.GuidValue;
                            if (groupVal != null)
                            {
                                ParameterUtils.SetParameterValue(activeDoc, groupVal, false);
                            }
                        }
                    }
                }

                transGroup.Assimilate();
            }
        }
        #endregion End Фильтрация "Применить"

        #region Сохранение выбранной группировки и параметров "Применить и закрыть"
        //Сохраняет выбранный тэг в качестве тэга по умолчанию в глобальное хранилище данных
        public static void UpdateAssemblyTagOption(Document activeDoc, FamilySymb selectedTag)
        {
            //Формируем единую строку значений
            JsonMixTag jsonMixTag = new JsonMixTag
            {
                TagFamily = selectedTag.FamilyName,
                TagSymbol = selectedTag.FamilySymbol
            };
            // Only the family and type names are stored; the Id and UniqueId of selectedTag are
            // not saved.
            string semiResultFilterValue = JsonConvert.SerializeObject(jsonMixTag);
            // A Transaction is needed because writing storage changes the document; Revit does not
            // allow starting it while another transaction is open, though an enclosing
            // TransactionGroup is fine.
            using (Transaction transaction = new Transaction(activeDoc))
            {
                transaction.Start(Localizer.GetLocalizedText("Обновить выбор смеси посадок"));

                StorageUtils.SetToDocument(activeDoc,
                    MultiNamesModule.StorPlantingMixTag,
                    semiResultFilterValue, true);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Stores the chosen attributes as two lists of equal length, with Attributes holding the
        /// names and Types the matching GlobalType text at the same index, plus the separator,
        /// under the StorPlantingMixAttributes key. A parameter with IsIntanceParameterForFamily
        /// false gets " (Т)" appended, so GlobalType.General becomes "General (Т)", while null or
        /// true keep the plain name.
        /// </summary>
        public static void UpdateAssemblyParameterAttributes(Document activeDoc,
            List<FamlParameter> selectedAttributes,
            string sepr)
        {
            //формирование списка типов
            List<string> semiResultTypesValue = new List<string>();
            foreach (var famlParameter in selectedAttributes)
            {
                // isSkipped only stops the plain entry from being added as well, keeping exactly
                // one Types entry per attribute.
                bool isSkipped = false;
                if (famlParameter.IsIntanceParameterForFamily != null)
                {
                    if (famlParameter.IsIntanceParameterForFamily == false)
                    {
                        isSkipped = true;
                        semiResultTypesValue.Add(famlParameter.GlobalType.ToString() + " (Т)");
                    }
                }

                if (!isSkipped)
                {
                    semiResultTypesValue.Add(famlParameter.GlobalType.ToString());
                }
            }
            JsonPlantingMixParameter jsonParameterNames = new JsonPlantingMixParameter
            {
                Attributes = selectedAttributes.Select(p => p.Name).ToList(),
                Types = semiResultTypesValue,
                Separator = sepr
            };
            
            
            //Формируем единую строку значений
            string semiResultFilterValue = JsonConvert.SerializeObject(jsonParameterNames);

            using (Transaction transaction = new Transaction(activeDoc))
            {
                transaction.Start(Localizer.GetLocalizedText("Обновить выбор атрибутов смеси посадок"));

                StorageUtils.SetToDocument(activeDoc,
                    MultiNamesModule.StorPlantingMixAttributes,
                    semiResultFilterValue, true);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Ensures the document has the planting-mix parameter, default attributes and a default
        /// tag, all inside one TransactionGroup. When the parameter is missing, a leftover copy
        /// without binding is deleted before a read-only one is created, and the coverage and type
        /// attributes are stored with separator "; ". When it exists but HasPlantMixParameter
        /// returns false, only those defaults are rewritten. Without a tag, the bundled family is
        /// loaded and its first type becomes the stored default tag.
        /// </summary>
        public static void SilentCreatingDefaultSettings(Document doc)
        {
            var result = false.ToString();
            FamilySymbol loadedFam;
            ElementId parameterIdModelText = ElementId.InvalidElementId;
            //Начало группы транзакций
            using (TransactionGroup transGroup = new TransactionGroup(doc))
            {
                transGroup.Start(Localizer.GetLocalizedText("Автоматическое создание параметра для проекта"));

                if (!ParameterUtils.CheckIfParameterExist(doc))
                {
                    ParameterUtils.DeleteExistingParameterIfExistsButWithoutBinding(doc);
                    ParameterUtils.CreateReadOnlyParameter(doc);
                    //Включить фильтры по умолчанию в документ
                    List<FamlParameter> famParamsByDefault = new List<FamlParameter>()
                    {
                        new FamlParameter()
                        {
                            Name = Localizer.GetLocalizedText("Покрываемая площадь, зоны"),
                            GlobalType = GlobalType.General,
                            GeneralParametersName = GeneralParameters.Coverage
                        },
                        new FamlParameter()
                        {
                            Name = Localizer.GetLocalizedText("Тип, тег"),
                            GlobalType = GlobalType.General,
                            GeneralParametersName = GeneralParameters.Type,
                            BuiltInName = BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM
                        }
                    };
                    UpdateAssemblyParameterAttributes(doc, famParamsByDefault, "; ");
                }



                else
                {
                    bool isActual = ParameterUtils.HasPlantMixParameter(doc);
                    if (!isActual)
                    {
                        //Включить фильтры по умолчанию в документ
                        List<FamlParameter> famParamsByDefault = new List<FamlParameter>()
                        {
                            new FamlParameter()
                            {
                                Name = Localizer.GetLocalizedText("Покрываемая площадь, зоны"),
                                GlobalType = GlobalType.General,
                                GeneralParametersName = GeneralParameters.Coverage
                            },
                            new FamlParameter()
                            {
                                Name = Localizer.GetLocalizedText("Тип, тег"),
                                GlobalType = GlobalType.General,
                                GeneralParametersName = GeneralParameters.Type,
                                BuiltInName = BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM
                            }
                        };
                        UpdateAssemblyParameterAttributes(doc, famParamsByDefault, "; ");
                    }
                }

                bool isTagExist = ParameterUtils.CheckIfAssemblyTagExist(doc, out parameterIdModelText);
                if (!isTagExist)
                {
                    bool successLoadFamily = LoadDefaultTagFamily(doc, out Family loadedFaml);
                    if (successLoadFamily)
                    {
                        // Only reached after a successful load, so loadedFaml is set; the family's
                        // first type id is taken as the default tag.
                        loadedFam = doc.GetElement(loadedFaml.GetFamilySymbolIds().First()) as FamilySymbol;
                        FamilySymb famSy = new FamilySymb()
                        {
                            FamilyName = loadedFam.FamilyName,
                            FamilySymbol = loadedFam.Name,
                            Name = loadedFam.FamilyName + " - " + loadedFam.Name,
                            Id = loadedFam.Id
                        };
                        UpdateAssemblyTagOption(doc, famSy);
                    }
                }
                // Assimilate merges the inner transactions into one undo item named after the
                // group.
                transGroup.Assimilate();
            }
        }
        /// <summary>
        /// Builds the same parallel Attributes and Types lists as UpdateAssemblyParameterAttributes
        /// but stores them as JsonCurrentStateForEditTag under BaseNameCurrentState, so the editor
        /// form's current state is kept apart from the saved attribute settings.
        /// </summary>
        public static void SaveCurrentState(Document activeDoc, 
            List<FamlParameter> selectedAttributes, string sepr)
        {
            //формирование списка типов
            List<string> semiResultTypesValue = new List<string>();
            foreach (var famlParameter in selectedAttributes)
            {
                bool isSkipped = false;
                if (famlParameter.IsIntanceParameterForFamily != null)
                {
                    if (famlParameter.IsIntanceParameterForFamily == false)
                    {
                        isSkipped = true;
                        semiResultTypesValue.Add(famlParameter.GlobalType.ToString() + " (Т)");
                    }
                }

                if (!isSkipped)
                {
                    semiResultTypesValue.Add(famlParameter.GlobalType.ToString());
                }
            }
            JsonCurrentStateForEditTag jsonParameterNames = new JsonCurrentStateForEditTag
            {
                Attributes = selectedAttributes.Select(p => p.Name).ToList(),
                Types = semiResultTypesValue,
                Separator = sepr
            };
            
            
            //Формируем единую строку значений
            string semiResultFilterValue = JsonConvert.SerializeObject(jsonParameterNames);

            using (Transaction transaction = new Transaction(activeDoc))
            {
                transaction.Start(Localizer.GetLocalizedText("Обновить состояние формы создания смесей посадок"));

                StorageUtils.SetToDocument(activeDoc,
                    MultiNamesModule.BaseNameCurrentState,
                    semiResultFilterValue, true);
                transaction.Commit();
            }
        }
        #endregion
    }
}
