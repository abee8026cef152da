/*
 * Writes the add-in's shared parameters onto filled regions and their types, creating and binding
 * the shared definitions when a project lacks them. Public entry points store a Document and
 * Application in static fields. GetDefinition's helpers then read those fields to open or create
 * the shared parameter file and to find or create the definition in Data's group. They bind that
 * definition to Detail Components as a type or instance parameter. CopyParametersToValidParameters
 * migrates values from extensible storage or from same-named parameters with other GUIDs.
 * RemoveInvalidBindings unbinds same-named duplicates and records that any were found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using FilledRegionMy.IoC;

namespace FilledRegionMy.Common
{
    public static class ParametersSetter
    {
        /// <summary>
        /// Set by the public entry points and read by the shared-definition helpers, so those
        /// helpers act on whichever document was assigned last.
        /// </summary>
        private static Document doc;
        private static Application app;
        /// <summary>
        /// Not assigned anywhere in this class, so it stays 0. It is the fallback returned when
        /// gathered values are absent or disagree.
        /// </summary>
        private static int modificationDifferentOrigin;
        /// <summary>
        /// Only RemoveInvalidBindings writes it in this class, and only to true. Clearing it is
        /// left to callers through the public setter.
        /// </summary>
        public static bool AreDoubleParametersWereFound { get; set; } = false;

        /// <summary>
        /// Writes the modifiable flag (1 by default) and the parent element's id, as text, onto the
        /// region. The null-conditional Set skips a parameter the element does not carry. Every
        /// exception is swallowed, so a failure midway leaves the region partly written without
        /// notice.
        /// </summary>
        public static void SetParamsToFilledRegion(Element elem, Element parentElement, int isModifiable = 1)
        {
            var startupHandler = IoCContainer.MainResolve<IStartupHandler>();
            try
            {
                doc = elem.Document;
                app = elem.Document.Application;
                startupHandler.OnStartup(elem.Document.Application);
                Definition paramDefinition = GetDefinition(elem, Data.ParamModifiableGUID);
                _ = elem.get_Parameter(paramDefinition)?.Set(isModifiable);
                Definition hostParamDefinition = GetDefinition(elem, Data.ParamHostElementGUID);
                _ = elem.get_Parameter(hostParamDefinition)?.Set(parentElement.Id.ToString());
            }
            catch
            {
            }
            finally
            {
                // Runs whether the body succeeds or throws, pairing with the
                // OnStartup(Application) call made at the start of the try block.
                startupHandler.OnStartup();
            }
        }

        /// <summary>
        /// Type-level counterpart that stores the host material name and host type name. Unlike the
        /// instance version it has no catch, so exceptions propagate after the finally block runs.
        /// </summary>
        public static void SetParamsToFilledRegionType(ElementType elemType, string matName, string typeName)
        {
            var startupHandler = IoCContainer.MainResolve<IStartupHandler>();
            try
            {
                startupHandler.OnStartup(elemType.Document.Application);
                doc = elemType.Document;
                app = elemType.Document.Application;
                Definition materialParamDefinition = GetDefinition(elemType, Data.ParamHostedMaterialGUID);
                _ = elemType.get_Parameter(materialParamDefinition)?.Set(matName);
                Definition typeParamDefinition = GetDefinition(elemType, Data.ParamHostedTypeGUID);
                _ = elemType.get_Parameter(typeParamDefinition)?.Set(typeName);
            }
            finally
            {
                startupHandler.OnStartup();
            }
        }

        /// <summary>
        /// Prefers the definition of a parameter the element already carries with this GUID. Only
        /// when none exists does it go through the shared parameter file, which may create the
        /// file, the group and the definition, and which inserts the binding again on every such
        /// call.
        /// </summary>
        private static Definition GetDefinition(Element elem, Guid guid)
        {
            Definition paramDefinition;
            // This check and GetProjectParameterDefinition scan the same parameter list with the
            // same GUID test, so a true result here guarantees a non-null definition on the next
            // step.
            bool isValidProject = IsValidProjectParameter(elem, guid);
            if (isValidProject)
            {
                paramDefinition = GetProjectParameterDefinition(elem, guid);
            }
            else
            {
                DefinitionFile sharedDefinitionFile = GetOrCreateSharedDefinitionFile();
                DefinitionGroup definitionGroup = GetOrCreateDefinitionGroup(sharedDefinitionFile);
                paramDefinition = GetOrCreateSharedDefinition(definitionGroup, guid);
            }

            return paramDefinition;
        }

        private static Definition GetProjectParameterDefinition(Element elem, Guid guid)
        {
            Definition paramDefinition = elem.Parameters.Cast<Parameter>().FirstOrDefault(x =>
                                                        x.GUID.Equals(guid))?.Definition;
            return paramDefinition;
        }

        private static bool IsValidProjectParameter(Element elem, Guid guid)
        {
            bool isValidProject = elem.Parameters.Cast<Parameter>().Any(x =>
                                                        x.GUID.Equals(guid));
            return isValidProject;
        }

        /// <summary>
        /// Opens the file the application already points to, if that path is set and exists.
        /// Otherwise it creates an empty Params.txt in a subfolder of the temp directory and
        /// repoints the application-wide SharedParametersFilename at it; that setting stays in
        /// effect after this call.
        /// </summary>
        private static DefinitionFile GetOrCreateSharedDefinitionFile()
        {
            string filename = app.SharedParametersFilename;
            DefinitionFile sharedDefinitionFile;
            if (!string.IsNullOrWhiteSpace(filename)
            && File.Exists(filename))
            {
                sharedDefinitionFile = app.OpenSharedParameterFile();
            }
            else
            {
                string tempFolderPath = Path.GetTempPath();
                string directoryPath = Path.Combine(tempFolderPath, "FilledRegionUpdaterEllavex");
                if (!Directory.Exists(directoryPath))
                {
                    _ = Directory.CreateDirectory(directoryPath);
                }

                string filePath = Path.Combine(directoryPath, "Params.txt");
                if (!File.Exists(filePath))
                {
                    FileStream file = File.Create(filePath);
                    file.Close();
                }

                app.SharedParametersFilename = filePath;
                sharedDefinitionFile = app.OpenSharedParameterFile();
            }
            return sharedDefinitionFile;
        }

        /// <summary>
        /// Looks the group up by Data.DefinitionFileGroupName and creates it when the lookup yields
        /// null.
        /// </summary>
        private static DefinitionGroup GetOrCreateDefinitionGroup(DefinitionFile sharedDefinitionFile)
        {
            DefinitionGroup definitionGroup = sharedDefinitionFile.Groups[Data.DefinitionFileGroupName]
                                          ?? sharedDefinitionFile.Groups.Create(Data.DefinitionFileGroupName);
            return definitionGroup;
        }

        /// <summary>
        /// Reuses an external definition whose GUID matches, or creates one from the
        /// Data.ParamDefinitions entry, with that GUID as its fixed identity. The dictionary
        /// indexer throws KeyNotFoundException for any GUID outside the table, so only the five
        /// GUIDs listed in Data can be passed.
        /// </summary>
        private static Definition GetOrCreateSharedDefinition(DefinitionGroup sharedDefinitionGroup,
                                                       Guid parameterGuid)
        {
            Definition paramDefinition = sharedDefinitionGroup.Definitions.Where(def => def is ExternalDefinition)
                                                              .Cast<ExternalDefinition>()
                                                              .FirstOrDefault(def => def.GUID.Equals(parameterGuid));
            ParamDefinition paramForAssign = Data.ParamDefinitions[parameterGuid];
            if (paramDefinition is null)
            {
                paramDefinition = sharedDefinitionGroup.Definitions.Create(
                                  new ExternalDefinitionCreationOptions(paramForAssign.Name,
                                                                        paramForAssign.ParameterType)
                                  {
                                      UserModifiable = paramForAssign.IsModifiable,
                                      GUID = parameterGuid
                                  });
            }

            // The binding covers only the Detail Components category. For example,
            // ParamUpdatePatternGUID is marked BindingType.Type and gets a type binding, while
            // ParamModifiableGUID is Instance and gets an instance binding.
            CategorySet paramCategorySet = app.Create.NewCategorySet();
            paramCategorySet.Insert(doc.Settings.Categories[BuiltInCategory.OST_DetailComponents]);
            Binding binding;
            if (paramForAssign.BindingType != BindingType.Instance)
            {
                binding = app.Create.NewTypeBinding(paramCategorySet);
            }
            else
            {
                binding = app.Create.NewInstanceBinding(paramCategorySet);
            }

            // Inserting into ParameterBindings changes the document, so callers need an open
            // transaction. The bool result of Insert is discarded.
            BindingMap bindings = doc.ParameterBindings;
            _ = bindings.Insert(paramDefinition,
                            binding,
                            new ForgeTypeId(String.Empty));
            return paramDefinition;
        }

        /// <summary>
        /// Writes the update-pattern flag on a type, defaulting to 1. It goes through
        /// GetDefinition, so the shared definition may be created and bound first.
        /// </summary>
        public static void SetTypeModifiable(ElementType elemType, int value = 1)
        {
            var startupHandler = IoCContainer.MainResolve<IStartupHandler>();
            try
            {
                startupHandler.OnStartup(elemType.Document.Application);
                Definition paramDefinition = GetDefinition(elemType, Data.ParamUpdatePatternGUID);
                if (elemType is null)
                {
                    return;
                }

                _ = elemType.get_Parameter(paramDefinition)?.Set(value);
            }
            finally
            {
                startupHandler.OnStartup();
            }
        }

        /// <summary>
        /// Migration entry point: fixes the document in the static fields, then processes all
        /// region types before all region instances.
        /// </summary>
        public static void CopyParametersToValidParameters(Document doc)
        {
            ParametersSetter.doc = doc;
            ParametersSetter.app = doc.Application;
            SetSharedParamsToFilledRegionTypes();
            CopySharedParamsToFilledRegions();
        }

        /// <summary>
        /// Removes the document-level binding of each given definition; the result for each one is
        /// ignored.
        /// </summary>
        private static void RemoveBindingsIfExist(IList<Definition> invalidDefinitions)
        {
            BindingMap bindings = doc.ParameterBindings;
            foreach (Definition definition in invalidDefinitions)
            {
                _ = bindings.Remove(definition);
            }
        }

        private static void CopySharedParamsToFilledRegions()
        {
            List<FilledRegion> modelFilledRegions = GetFilledRegions();
            modelFilledRegions.ForEach(region => SetParamsToFilledRegion(region));
        }

        private static void SetSharedParamsToFilledRegionTypes()
        {
            List<FilledRegionType> modelFilledRegionTypes = GetFilledRegionTypesWithStorage();
            modelFilledRegionTypes.ForEach(regionType => SetParamsToFilledRegionType(regionType));
        }

        /// <summary>
        /// Example: a type whose stored type name is empty or whitespace falls back to
        /// regionType.Name. A type whose stored material id is invalid gets an empty material name
        /// but is still written.
        /// </summary>
        private static void SetParamsToFilledRegionType(FilledRegionType regionType)
        {
            string materialName = GetMaterialName(regionType);
            string typeName = GetTypeName(regionType);

            if (string.IsNullOrWhiteSpace(typeName))
            {
                typeName = regionType.Name;
            }

            SetParamsToFilledRegionType(regionType, materialName, typeName);
            int updatePatternValue = GetIsUpdatePatternModifiable(regionType);
            SetTypeModifiable(regionType, updatePatternValue);
        }

        private static void SetParamsToFilledRegion(FilledRegion region)
        {
            // Regions whose identity storage yields no hosted element are left untouched.
            Element parentElement = FindParentElement(region);
            if (parentElement is null)
            {
                return;
            }

            int isModifiable = GetIsModificationPossible(region);
            SetParamsToFilledRegion(region, parentElement, isModifiable);
        }

        /// <summary>
        /// An existing value on the shared parameter wins. Otherwise the same-named parameters with
        /// other GUIDs decide: distinct values {1} give 1. Values {0, 1} (two entries) and an empty
        /// list both fall back to modificationDifferentOrigin, which is 0.
        /// </summary>
        private static int GetIsModificationPossible(FilledRegion region)
        {
            Parameter modificationParam = region.get_Parameter(Data.ParamModifiableGUID);
            int value;
            if (modificationParam?.HasValue ?? false)
            {
                value = modificationParam.AsInteger();
                return value;
            }

            IList<int> modificationValues = GetGatheredModificationParameterValues(region);
            if (modificationValues.Count == 1)
            {
                value = modificationValues[0];
            }
            else
            {
                value = modificationDifferentOrigin;
            }

            return value;
        }
        /// <summary>
        /// AsInteger reads Yes/No parameters as 0 or 1. Distinct collapses equal values from
        /// several duplicate parameters, so when they agree the list has one entry.
        /// </summary>
        private static IList<int> GetGatheredModificationParameterValues(FilledRegion region)
        {
            IList<int> modificationValues = region.Parameters.Cast<Parameter>()
                                    .Where(param => Data.ParamDefinitions[Data.ParamModifiableGUID].Name
                                                        .Equals(param.Definition.Name, StringComparison.InvariantCultureIgnoreCase)
                                                    && !Data.ParamModifiableGUID.Equals(param.GUID))
                                    .Select(param => param.AsInteger())
                                    .Distinct()
                                    .ToList();
            return modificationValues;
        }
        private static Element FindParentElement(FilledRegion region)
        {
            Element parentElement = IdentityStorage.GetHostedElements(region)
                                                        .FirstOrDefault();
            return parentElement;
        }

        /// <summary>
        /// GetDefinition may create and bind the shared definition as a side effect before the
        /// value is read. A freshly bound parameter has no value, so the gathered fallback decides.
        /// </summary>
        private static int GetIsUpdatePatternModifiable(FilledRegionType regionType)
        {
            Definition updatePatternDefinition = GetDefinition(regionType, Data.ParamUpdatePatternGUID);
            Parameter updatePatternParam = regionType.get_Parameter(updatePatternDefinition);
            int value;
            if (updatePatternParam?.HasValue ?? false)
            {
                value = updatePatternParam.AsInteger();
                return value;
            }

            value = GetGatheredUpdatePatternParameterValue(regionType);

            return value;
        }

        /// <summary>
        /// Same rule as for instances: exactly one distinct gathered value is used, and zero or
        /// several give modificationDifferentOrigin (0).
        /// </summary>
        private static int GetGatheredUpdatePatternParameterValue(FilledRegionType regionType)
        {
            IList<int> updateValues = GetGatheredUpdateParameterValues(regionType);
            int value;
            if (updateValues.Count == 1)
            {
                value = updateValues[0];
            }
            else
            {
                value = modificationDifferentOrigin;
            }

            return value;
        }

        /// <summary>
        /// Names are compared with invariant culture ignoring case, and parameters carrying the
        /// add-in's own GUID are excluded.
        /// </summary>
        private static IList<int> GetGatheredUpdateParameterValues(FilledRegionType regionType)
        {
            IList<int> updateValues = regionType.Parameters.Cast<Parameter>()
                                    .Where(param => Data.ParamDefinitions[Data.ParamUpdatePatternGUID].Name
                                                        .Equals(param.Definition.Name, StringComparison.InvariantCultureIgnoreCase)
                                                    && !Data.ParamUpdatePatternGUID.Equals(param.GUID))
                                    .Select(param => param.AsInteger())
                                    .Distinct()
                                    .ToList();
            return updateValues;
        }

        private static string GetTypeName(FilledRegionType regionType)
        {
            string typeName = TypeNameStorage.GetTypeName(regionType);
            return typeName;
        }

        /// <summary>
        /// Returns empty text when storage gives InvalidElementId, when no element has that id, or
        /// when the element is no longer valid; otherwise it returns the material's name.
        /// </summary>
        private static string GetMaterialName(FilledRegionType filledRegionType)
        {
            ElementId materialId = MaterialStorage.GetMaterialId(filledRegionType);
            if (materialId.Equals(ElementId.InvalidElementId))
            {
                return string.Empty;
            }

            Element material = doc.GetElement(materialId);
            if (material is null)
            {
                return string.Empty;
            }

            if (material.IsValidObject is false)
            {
                return string.Empty;
            }

            return material.Name;
        }

        /// <summary>
        /// ExtensibleStorageFilter keeps only types holding data of the material schema. Types
        /// without that storage are therefore not migrated, even if they carry a stored type name.
        /// </summary>
        private static List<FilledRegionType> GetFilledRegionTypesWithStorage()
        {
            var regionTypeFilter = new ExtensibleStorageFilter(new Guid(Data.MaterialStorageGuid));
            List<FilledRegionType> filledRegionTypes = new FilteredElementCollector(doc)
                                                       .WhereElementIsElementType()
                                                       .OfClass(typeof(FilledRegionType))
                                                       .WherePasses(regionTypeFilter)
                                                       .Cast<FilledRegionType>()
                                                       .ToList();
            return filledRegionTypes;
        }

        /// <summary>
        /// Keeps only region instances holding data of the identity schema; only these are
        /// candidates for migration.
        /// </summary>
        private static List<FilledRegion> GetFilledRegions()
        {
            var filledRegionFilter = new ExtensibleStorageFilter(new Guid(Data.IdentityStorageGuid));
            List<FilledRegion> modelFilledRegions = new FilteredElementCollector(doc)
                                                    .WhereElementIsNotElementType()
                                                    .OfClass(typeof(FilledRegion))
                                                    .WherePasses(filledRegionFilter)
                                                    .Cast<FilledRegion>()
                                                    .ToList();
            return modelFilledRegions;
        }

        /// <summary>
        /// True when the table entry's name matches the parameter's name ignoring case while the
        /// GUIDs differ. An example is a parameter that has the same name but was not created from
        /// this shared definition.
        /// </summary>
        private static bool IsParameterSameNameButNotGuid(KeyValuePair<Guid, ParamDefinition> keyValuePair, Parameter param)
        {
            bool equalNameButNotGuidParameter = keyValuePair.Value.Name
                                                            .Equals(param.Definition.Name,
                                                                    StringComparison.InvariantCultureIgnoreCase)
                                                && false == keyValuePair.Key.Equals(param.GUID);
            return equalNameButNotGuidParameter;
        }

        /// <summary>
        /// Collects duplicates from the region and from its type, unbinds them, then latches the
        /// flag. Any exception, such as the type element being null, ends the method silently. If
        /// it happens before RemoveBindingsIfExist, every binding stays in place.
        /// </summary>
        public static void RemoveInvalidBindings(FilledRegion filledRegion)
        {
            try
            {
                IList<Definition> invalidElementDefinitions = FindDuplicateBindings(filledRegion);
                Element filledRegionType = filledRegion.Document.GetElement(filledRegion.GetTypeId());
                IList<Definition> invalidTypeDefinitions = FindDuplicateBindings(filledRegionType);
                List<Definition> invalidDefinitions = invalidElementDefinitions.Concat(invalidTypeDefinitions).ToList();
                RemoveBindingsIfExist(invalidDefinitions);

                // Once true, the flag is not re-evaluated, so later calls that find no duplicates
                // cannot clear it.
                if (!AreDoubleParametersWereFound)
                {
                    AreDoubleParametersWereFound = invalidDefinitions.Any()? true : false;
                }
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Keeps parameters attached to an element whose GUID equals Guid.Empty and whose name
        /// matches any table entry. None of the table's GUIDs is empty, so the GUID-mismatch half
        /// of the test always holds for these parameters.
        /// </summary>
        private static IList<Definition> FindDuplicateBindings(Element element)
        {
            List<Definition> invalidDefinitions = element.Parameters.Cast<Parameter>()
                                                         .Where(param => param.Element != null
                                                                         && param.GUID.Equals(Guid.Empty))
                                                         .Where(param => Data.ParamDefinitions.Any(paramDefPair =>
                                                                             IsParameterSameNameButNotGuid(paramDefPair, param)))
                                                         .Select(param => param.Definition)
                                                         .ToList();

            return invalidDefinitions;
        }
    }
}
