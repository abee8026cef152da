/*
 * Writes this add-in's shared parameters onto filled regions and filled region types, creating and
 * binding their definitions on demand. Each public setter resolves an IStartupHandler, calls
 * OnStartup with the document's application before the work and the parameterless OnStartup in
 * finally, and relies on the static doc and app fields that the definition helpers read instead of
 * taking the document as an argument. GetDefinition reuses a shared parameter the element already
 * has by GUID, or else takes the definition from the shared parameter file and binds it to the
 * Detail Components category. CopyParametersToValidParameters walks the types and regions carrying
 * the add-in's storage schemas and rewrites their parameters from storage and from same-named
 * parameters. RemoveInvalidBindings unbinds definitions that share a name with the add-in's
 * parameters but carry another GUID.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;

using FilledRegionMy.IoC;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FilledRegionMy.Common
{
    /// <summary>
    /// Класс для настройки значений параметров штриховок и типов штриховок
    /// </summary>
    public static partial class ParametersSetter
    {
        /// <summary>
        /// Активный документ
        /// </summary>
        private static Document doc;

        /// <summary>
        /// Приложение
        /// </summary>
        private static Application app;

        /// <summary>
        /// Описание статуса "Не определено"
        /// </summary>
        private static int statusInderterminate;

        /// <summary>
        /// Set only by RemoveInvalidBindings, and only while it is still false, so once
        /// CheckForDoubleParameters reports true the check is no longer run and the flag stays true
        /// unless other code resets it.
        /// </summary>
        public static bool AreDoubleParametersWereFound { get; set; }

        // задать параметры штриховкам
        public static void SetParamsToFilledRegion(Element elem, Element parentElement, int isModifiable = 1)
        {
            // Resolved before the try so that the finally block can reach the same handler; if
            // resolving throws, neither OnStartup call happens.
            var startupHandler = IoCContainer.MainResolve<IStartupHandler>();

            try
            {
                // doc and app must be assigned before any GetDefinition call, because
                // GetDefinitionFile and GetParamDefinition read these static fields rather than
                // the element passed in.
                doc = elem.Document;
                app = elem.Document.Application;

                // Paired with the parameterless OnStartup in finally, which runs whether the
                // parameter writes succeed or throw.
                startupHandler.OnStartup(elem.Document.Application);

                var isModifiableDefinition = GetDefinition(elem, Data.ParamModifiableGUID);
                // The ?. skips the write when the element exposes no parameter for this
                // definition; isModifiable, 1 by default, is written as an integer into a
                // parameter declared as Yes/No in Data.ParamDefinitions.
                elem.get_Parameter(isModifiableDefinition)?.Set(isModifiable);

                //нужно, чтобы найти topoElement для последующего пересчёта
                var elemIDdefinition = GetDefinition(elem, Data.ParamHostElementGUID);
                // The host is stored as the text form of its ElementId, matching the Text data
                // type declared for this parameter in Data.ParamDefinitions.
                elem.get_Parameter(elemIDdefinition)?.Set(parentElement.Id.ToString());
            }
            catch { }
            finally
            {
                startupHandler.OnStartup();
            }
        }

        /// <summary>
        /// Writes the material name and the type name into the two Text type parameters of a filled
        /// region type; there is no catch here, so an exception reaches the caller after the
        /// finally has run.
        /// </summary>
        public static void SetParamsToFilledRegionType(ElementType elemType, string matName, string typeName)
        {
            var startupHandler = IoCContainer.MainResolve<IStartupHandler>();

            try
            {
                startupHandler.OnStartup(elemType.Document.Application);

                // Here the handler is started before doc and app are switched, but both are still
                // set before GetDefinition reads them below.
                doc = elemType.Document;
                app = elemType.Document.Application;

                //параметры типа штриховки
                var matNameDefinition = GetDefinition(elemType, Data.ParamHostedMaterialGUID);
                // matName may be an empty string when SetTypeValues found no valid material, and
                // it is written as is.
                elemType.get_Parameter(matNameDefinition)?.Set(matName);

                var typeNameDefinition = GetDefinition(elemType, Data.ParamHostedTypeGUID);
                elemType.get_Parameter(typeNameDefinition)?.Set(typeName);
            }
            finally
            {
                startupHandler.OnStartup();
            }
        }

        /// <summary>
        /// Получить определение параметра для объекта
        /// </summary>
        /// <param name="element">Объект</param>
        /// <param name="paramGUID">ГУИД определения параметра</param>
        /// <returns></returns>
        private static Definition GetDefinition(Element element, Guid paramGUID)
        {
            // Lookup is by GUID only, so a same-named shared parameter with another GUID is never
            // reused here.
            var isParamAdded = CheckParamAdded(element, paramGUID);

            if (isParamAdded)
            {
                return GetExistingParamDefinition(element, paramGUID);
            }

            // Reached only when the element lacks the parameter; the definition then comes from
            // the shared parameter file, and GetParamDefinition adds a binding to the document's
            // binding map.
            var sharedParameterFile = GetDefinitionFile();
            var group = GetDefinitionGroup(sharedParameterFile);
            var parameterDefinition = GetParamDefinition(group, paramGUID);

            return parameterDefinition;
        } 

        private static Definition GetExistingParamDefinition(Element element, Guid paramGUID)
        {
            // FirstOrDefault gives null when no shared parameter carries the GUID, which makes the
            // returned definition null too; GetDefinition calls this only after CheckParamAdded
            // found a match.
            var except = element
                   .Parameters
                   .Cast<Parameter>()
                   .FirstOrDefault(x => x.IsShared && x.GUID == paramGUID);
            var definition = except?.Definition;

            return definition;
        }
        private static bool CheckParamAdded(Element element, Guid paramGUID)
        {
            // Uses the same predicate as GetExistingParamDefinition, matching only shared
            // parameters, by GUID.
            var isParamAdded = element
                .Parameters
                .Cast<Parameter>()
                .Any(x => x.IsShared && x.GUID == paramGUID);
           
            return isParamAdded;
        }


        /// <summary>
        /// Получить файл общих параметров
        /// </summary>
        /// <returns></returns>
        private static DefinitionFile GetDefinitionFile()
        {
            // A blank setting, or a path whose file does not exist, falls through to the temporary
            // file below.
            var sharedParametersFilename = app.SharedParametersFilename;

            //если файл не существует, надо создать его 
            if(!string.IsNullOrWhiteSpace(sharedParametersFilename)
                && File.Exists(sharedParametersFilename))
            {
                return app.OpenSharedParameterFile();
            }
            else
            {
                // The fallback file sits in a FilledRegionMyParams folder under the system temp
                // path and is reused by later calls once it exists.
                var tempPath = Path.GetTempPath();
                //если папка не существует, надо создать её
                var tempDirectoryPath = Path.Combine(tempPath, "FilledRegionMyParams");
                if (!Directory.Exists(tempDirectoryPath))
                {
                    Directory.CreateDirectory(tempDirectoryPath);
                }

                var definitionFilePath = Path.Combine(tempDirectoryPath, "FilledRegionMyDefinitionFile.txt");
                //если файла не существует, надо создать его
                if (!File.Exists(definitionFilePath))
                {
                    // An empty file is created and its stream closed at once, so the file handle
                    // is released before the application opens the file.
                    var stream = File.Create(definitionFilePath);
                    stream.Close();
                }        
     
                // The application's shared parameter file setting itself is redirected to the
                // temporary file, so later reads of that setting in the session see this path as
                // well.
                app.SharedParametersFilename = definitionFilePath;
                return app.OpenSharedParameterFile();
            }
        }

        /// <summary>
        /// Получить группу для определения параметра
        /// </summary>
        /// <param name="definitionFile">Файл определений</param>
        /// <returns></returns>
        private static DefinitionGroup GetDefinitionGroup(DefinitionFile definitionFile)
        {
            // The Groups indexer yields null for an unknown name, so the group named by
            // Data.DefinitionFileGroupName is created on first use and found on later calls.
            var definitionGroup = definitionFile.Groups[Data.DefinitionFileGroupName]
                                  ?? definitionFile.Groups.Create(Data.DefinitionFileGroupName);

            return definitionGroup;
        }

        /// <summary>
        /// Получить определение параметра
        /// </summary>
        /// <param name="definitionGroup">Группа определений</param>
        /// <param name="paramGUID">ГУИД определения параметра</param>
        /// <returns></returns>
        private static Definition GetParamDefinition(DefinitionGroup definitionGroup, Guid paramGUID)
        {
            // Only ExternalDefinition entries carry a GUID, so other definitions are filtered out
            // before matching.
            Definition existingDefinition = definitionGroup
                                         .Definitions
                                         .Where(x => typeof(ExternalDefinition).IsInstanceOfType(x))
                                         .Cast<ExternalDefinition>()
                                         .FirstOrDefault(x => x.GUID == paramGUID);

            // The indexer throws KeyNotFoundException for any GUID other than the five keys of
            // Data.ParamDefinitions, so only those GUIDs may reach this method.
            var paramDefinition = Data.ParamDefinitions[paramGUID];

            if (existingDefinition is null)
            {
                // A missing definition is created with the name, data type and user-modifiable
                // flag from Data.ParamDefinitions and with the requested GUID; for example
                // ParamUpdatePatternGUID yields a Yes/No definition that users can edit.
                var options = new ExternalDefinitionCreationOptions(paramDefinition.Name, paramDefinition.ParameterType)
                {
                    UserModifiable = paramDefinition.IsModifiable,
                    GUID = paramGUID
                };

                existingDefinition = definitionGroup.Definitions.Create(options);
            }

            // The binding is built and inserted even when the definition already existed in the
            // file, so a definition present in the file but never bound in this document still
            // gets bound.
            var categorySet = app.Create.NewCategorySet();
            categorySet.Insert(doc.Settings.Categories[BuiltInCategory.OST_DetailComponents]);
            // BindingType.Instance gives an instance binding and any other value a type binding;
            // for example ParamHostedTypeGUID is declared with BindingType.Type and becomes a type
            // parameter.
            var binding = paramDefinition.BindingType == BindingType.Instance
                ? app.Create.NewInstanceBinding(categorySet) as ElementBinding
                : app.Create.NewTypeBinding(categorySet);
            var bindingMap = doc.ParameterBindings;
            bindingMap.Insert(existingDefinition, binding, BuiltInParameterGroup.INVALID);

            return existingDefinition;
        }


        /// <summary>
        /// Задать типу штриховки значение параметра "Изменять по шаблону"
        /// </summary>
        /// <param name="elemType">Тип штриховки</param>
        /// <param name="value">Значение параметра</param>
        public static void SetTypeModifiable(ElementType elemType, int value = 1)
        {
            var startupHandler = IoCContainer.MainResolve<IStartupHandler>();

            try
            {
                // This setter does not assign doc and app, so GetDefinition relies on them already
                // pointing at elemType's document, as SetTypeValues ensures by calling
                // SetParamsToFilledRegionType first.
                startupHandler.OnStartup(elemType.Document.Application);

                var definition = GetDefinition(elemType, Data.ParamUpdatePatternGUID);

                elemType?
                   .get_Parameter(definition)
                   ?.Set(value);
            }
            finally
            {
                startupHandler.OnStartup();
            }
        }


        /// <summary>
        /// The static doc and app are taken from the argument, then all types are processed before
        /// all regions, each pass writing through the public setters.
        /// </summary>
        public static void CopyParametersToValidParameters(Document doc)
        {
            ParametersSetter.doc = doc;
            app = doc.Application;

            UpdateFilledRegionByTypeStorages();
            UpdateFilledRegionsStorages();
        }

        /// <summary>
        /// Удалить привязку из модели для заданного определения
        /// </summary>
        /// <param name="definitions">Удаляемые параметры</param>
        private static void RemoveDefinitionBindings(IList<Definition> definitions)
        {
            var bindingMap = doc.ParameterBindings;
            foreach (var def in definitions)
            {
                bindingMap.Remove(def);
            }
        }

        #region Установить значения
        /// <summary>
        /// Установить значения хранилища типов штриховок штриховкам
        /// по образцу их типов
        /// </summary>
        private static void UpdateFilledRegionsStorages()
        {
            var filledRegions = GetFilledRegions();

            filledRegions.ForEach(SetRepeatMaterialAndStatusValues);
        }

        /// <summary>
        /// Установить значения хранилища id родителей для типов штриховок
        /// Если не получается, выбрать первое значение в списке
        /// </summary>
        private static void UpdateFilledRegionByTypeStorages()
        {
            var filledRegionTypes = GetFilledRegionTypes();

            filledRegionTypes.ForEach(SetTypeValues);
        }
        #endregion

        /// <summary>
        /// Установить значения для типа штриховок
        /// </summary>
        /// <param name="filledRegionType">Тип штриховок</param>
        private static void SetTypeValues(FilledRegionType filledRegionType)
        {
            // Comes back empty when the type stores no valid material id or the material element
            // is gone.
            var matName = GetParentMaterialName(filledRegionType);
            var typeName = GetFilledRegionTypeName(filledRegionType);

            // Falls back to the type's current Revit name when the type-name storage gives null,
            // empty or whitespace.
            if(string.IsNullOrWhiteSpace(typeName))
            {
                typeName = filledRegionType.Name;
            }

            SetParamsToFilledRegionType(filledRegionType, matName, typeName);

            // Read after the text parameters are written; GetTypeStatus may itself bind the
            // update-by-pattern parameter before reading it.
            var status = GetTypeStatus(filledRegionType);
            SetTypeModifiable(filledRegionType, status);
        }

        /// <summary>
        /// Установить значения для штриховки
        /// </summary>
        /// <param name="filledRegion">Штриховка</param>
        private static void SetRepeatMaterialAndStatusValues(FilledRegion filledRegion)
        {
            // A region whose parent comes back null is skipped and keeps its current parameter
            // values.
            var parent = GetFilledRegionParent(filledRegion);

            if (parent == null)
            {
                return;
            }

            var status = GetFilledRegionStatus(filledRegion);
            SetParamsToFilledRegion(filledRegion, parent, status);
        }

        /// <summary>
        /// Получить статус штриховки
        /// </summary>
        /// <param name="filledRegion">Штриховка</param>
        /// <returns></returns>
        private static int GetFilledRegionStatus(FilledRegion filledRegion)
        {
            // Looked up directly by GUID without GetDefinition, so this read never creates a
            // binding.
            var statusParameter = filledRegion.get_Parameter(Data.ParamModifiableGUID);
            //сначала ищем настоящее значение, потом dev-value
            int? statusValue;

            // The comparison with true treats a missing parameter the same as one that has no
            // value.
            var hasValue = statusParameter?.HasValue == true;
            if(hasValue)
            {
                statusValue = statusParameter.AsInteger();
            }
            else
            {
                // Falls back to all parameters named like the Modifiable parameter, whatever their
                // GUID. For example values 1 and 1 collapse to {1} and give 1, while values 0 and
                // 1, or no such parameters, give statusInderterminate.
                var statuses = GetStatuses(filledRegion);
                if(statuses.Count == 1)
                {
                    statusValue = statuses[0]; //0 or 1
                }
                else
                {
                    statusValue = statusInderterminate;
                }

            }

            return statusValue.Value;
        }

        /// <summary>
        /// Получить актуальную информацию о статусах (значениях параметра "Доступен для изменения")
        /// из одноимённых параметров штриховки
        /// </summary>
        /// <param name="filledRegion">Штриховка</param>
        /// <returns></returns>
        private static IList<int> GetStatuses(FilledRegion filledRegion)
        {

            // Matching is by exact, case-sensitive definition name, so parameters from any shared
            // parameter file count; Distinct reduces them to the set of values found.
            var regionTypeIds = filledRegion
                                      .Parameters
                                      .Cast<Parameter>()
                                      .Where(x => x.Definition.Name == Data.ParamModifiableName)
                                      .Select(x => x.AsInteger())
                                      .Distinct()
                                      .ToList();

            return regionTypeIds;
        }

        /// <summary>
        /// Получить статус (значение) параметра "Доступен для изменения" для типа штриховки
        /// </summary>
        /// <param name="filledRegionType">Тип штриховки</param>
        /// <returns></returns>
        private static int GetTypeStatus(FilledRegionType filledRegionType)
        {
            // Unlike the region status, this read goes through GetDefinition, so a type lacking
            // the parameter gets it bound before its value is read.
            var definition = GetDefinition(filledRegionType, Data.ParamUpdatePatternGUID);
            var statusParameter = filledRegionType.get_Parameter(definition);

            int statusValue;

            var hasValue = statusParameter?.HasValue == true;
            if (hasValue)
            {
                statusValue = statusParameter.AsInteger();
            }
            else
            {
                // The fallback collapses same-named type parameters the way GetStatuses does for
                // regions.
                statusValue = GetTypeStatusFromStorage(filledRegionType);
            }

            return statusValue;
        }

        /// <summary>
        /// Получить актуальное значение статуса по одноимённым параметрам типа
        /// </summary>
        /// <param name="filledRegionType">Тип штриховки</param>
        /// <returns></returns>
        private static int GetTypeStatusFromStorage(FilledRegionType filledRegionType)
        {
            var statuses = GetTypeStatuses(filledRegionType);

            int result;
            // Exactly one distinct value is used, e.g. {1} gives 1; no values, or conflicting ones
            // such as {0, 1}, give statusInderterminate.
            if(statuses.Count == 1)
            {
                result = statuses[0];
            }
            else
            {
                result = statusInderterminate;
            }

            return result;
        }

        private static IList<int> GetTypeStatuses(FilledRegionType filledRegionType)
        {
            // Same name-only, case-sensitive match as GetStatuses, here against
            // ParamUpdatePatternName.
            var statuses = filledRegionType
                          .Parameters
                          .Cast<Parameter>()
                          .Where(x => x.Definition.Name == Data.ParamUpdatePatternName)
                          .Select(x => x.AsInteger())
                          .Distinct()
                          .ToList();

            return statuses;
        }

        /// <summary>
        /// Получить имя пользователя типа штриховки
        /// </summary>
        /// <param name="filledRegionType">Тип штриховки</param>
        /// <returns></returns>
        private static string GetFilledRegionTypeName(FilledRegionType filledRegionType)
        {
            var name = TypeNameStorage.GetTypeName(filledRegionType);
            return name;
        }

        /// <summary>
        /// Получить имя материала-родителя
        /// </summary>
        /// <param name="filledRegionType">Тип штриховки</param>
        /// <returns></returns>
        private static string GetParentMaterialName(FilledRegionType filledRegionType)
        {
            // An InvalidElementId, an id that resolves to no element and an element that is no
            // longer valid each yield an empty string.
            var matElementId = MaterialStorage.GetMaterialId(filledRegionType);

            var emptyId = ElementId.InvalidElementId;
            if(matElementId.Equals(emptyId))
            {
                return string.Empty;
            }

            var matElement = doc.GetElement(matElementId);

            if(matElement == null)
            {
                return string.Empty;
            }

            if(matElement.IsValidObject == false)
            {
                return string.Empty;
            }

            return matElement.Name;
        }

        /// <summary>
        /// Получить все типы штриховок в документе
        /// </summary>
        /// <returns></returns>
        private static List<FilledRegionType> GetFilledRegionTypes()
        {
            // Only types carrying a MaterialStorage schema entity are visited; other filled region
            // types are left untouched.
            var filter = new ExtensibleStorageFilter(new Guid(Data.MaterialStorageGuid));
            var filledRegionTypes = new FilteredElementCollector(doc)
                                    .WhereElementIsElementType()
                                    .OfClass(typeof(FilledRegionType))
                                    .WherePasses(filter)
                                    .Cast<FilledRegionType>()
                                    .ToList();


            return filledRegionTypes;
        }

        /// <summary>
        /// Получить все штриховки в документе
        /// </summary>
        /// <returns></returns>
        private static List<FilledRegion> GetFilledRegions()
        {
            // Only regions carrying an IdentityStorage schema entity are visited.
            var filter = new ExtensibleStorageFilter(new Guid(Data.IdentityStorageGuid));
            var filledRegions = new FilteredElementCollector(doc)
                        .WhereElementIsNotElementType()
                        .OfClass(typeof(FilledRegion))
                        .WherePasses(filter)
                        .Cast<FilledRegion>()
                        .ToList();

            return filledRegions;
        }


        /// <summary>
        /// Целевой параметр имеет то же имя, что и параметр модели 
        /// но значение GUID различаются
        /// </summary>
        /// <param name="paramDefinition">Целевой параметр</param>
        /// <param name="parameter">Имеющийся параметр</param>
        /// <returns></returns>
        private static bool IsTargetDifferentParam(KeyValuePair<Guid, ParamDefinition> paramDefinition, Parameter parameter)
        {
            // The name comparison ignores case under the invariant culture, and the GUID must
            // differ: a model parameter named like ParamModifiableName in another letter case with
            // a different GUID matches, while the add-in's own parameter with ParamModifiableGUID
            // does not.
            var isTargetDifferentParam = paramDefinition.Value.Name.Equals(
                                   parameter.Definition.Name, System.StringComparison.InvariantCultureIgnoreCase)
                                   && !paramDefinition.Key.Equals(parameter.GUID);

            return isTargetDifferentParam;
        }

        /// <summary>
        /// Удалить ссылки на неиспользуемые параметры
        /// </summary>
        /// <param name="filledRegion">Элемент штриховки</param>
        public static void RemoveInvalidBindings(FilledRegion filledRegion)
        {
            try
            {
                // Shared external definitions on the region and its type that share a name with
                // this add-in's parameters but carry another GUID are gathered.
                IList<Definition> regionDefinitions = GetElementDefinitions(filledRegion);

                // If the region has no type, GetElement returns null and the next call throws; the
                // catch then ends the method before any binding is removed.
                var element = filledRegion.Document.GetElement(filledRegion.GetTypeId());
                IList<Definition> typeDefinitions = GetElementDefinitions(element);

                var definitions = regionDefinitions
                                 .Concat(typeDefinitions)
                                 .ToList();

                // Removing from the document's binding map takes each definition off the
                // categories it is bound to, not only off this region.
                RemoveDefinitionBindings(definitions);

                if (AreDoubleParametersWereFound == false)
                {
                    AreDoubleParametersWereFound = CollectionHelpers.CheckForDoubleParameters(definitions);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Получить используемые в элементе определения
        /// </summary>
        /// <param name="element">Элемент</param>
        /// <returns></returns>
        private static IList<Definition> GetElementDefinitions(Element element)
        {
            // Keeps shared external definitions that clash by name with some entry of
            // Data.ParamDefinitions; the add-in's own parameters drop out because their GUIDs
            // match.
            IList<Definition> definitions = element.Parameters
                                     .Cast<Parameter>()
                                     .Where(param => param.IsShared)
                                     .Where(param => param.Definition is ExternalDefinition)
                                     .Where(param => Data.ParamDefinitions.Any(pd => IsTargetDifferentParam(pd, param)))
                                     .Select(param => param.Definition)
                                     .ToList();
            return definitions;
        }
    }
}
