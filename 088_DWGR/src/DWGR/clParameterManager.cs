/*
 * Writes a text value into a named or keyed shared parameter of a Revit element, creating and
 * binding the parameter first when the element lacks it. SetSharedParameter and SetAverage are the
 * entry points. Each stores the element's document and application in the static fields, then
 * takes one of two paths: bind a definition already present in the shared parameter file, or
 * create one in a group and bind it. Only after that does it look up the parameter on the element
 * and write it. Every helper reads those statics, so none of them may run before an entry point
 * has set them. None of these methods opens a transaction, although Revit only accepts binding and
 * value changes inside one.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Globalization;

using prjDWGRCSConnector;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;

using VELRORIA;
#endregion

namespace DWGR
{
	public partial class clParameterManager
	{
		#region "Variables"
        /// <summary>
        /// Shared by all static helpers; overwritten by each entry-point call, so concurrent use
        /// with different documents would mix them.
        /// </summary>
        private static Document doc;
        private static Autodesk.Revit.ApplicationServices.Application app;
        /// <summary>
        /// Maps each fixed key to the GUID and name of its shared parameter; only
        /// IfcPhysicalCompoundId is present, so a key-based lookup with any other key throws
        /// KeyNotFoundException.
        /// </summary>
        private static Dictionary<SharedParamKey, ParamInfo> dictBuiltInParam = new Dictionary<SharedParamKey, ParamInfo>
        {
            {SharedParamKey.IfcPhysicalCompoundId, new ParamInfo(new Guid("979ff642-f76d-4a65-9541-aae388b363d5"), "IfcPhysicalCompoundId")}

        };
        #endregion

        #region "Constructors"
        public clParameterManager()
		{
		}
		#endregion

		#region "Methods"
		/// <summary>Создает и заполняет общий параметр с именем name</summary>
		/// <param name="elem">элемент</param>
		/// <param name="name">имя параметра</param>
		/// <param name="value">значение параметра</param>
		public static void SetSharedParameter(Element elem, string name, string value, AttrTypes attrType)
		{
            // Must be assigned before the existence checks below, which read the static
            // application and document.
            doc = elem.Document;
            app = elem.Document.Application;
            // The check here matches shared parameters by case-insensitive name only, so "Mark"
            // matches "MARK".
            bool IsParameterExistOnElement = IsExistsSharedParameterOnElement(elem, name);
            if (!IsParameterExistOnElement)
            {
                bool IsSharedParameterDefenitionExistInFile = IsExistsSharedParameterInFile(name);
                if (IsSharedParameterDefenitionExistInFile)
                {
                    AddExistsSharedParameterToElement(name, elem.Category);
                }
                else
                {
                    AddNewSharedParameterToElement(name, attrType, elem.Category);
                }
            }

            // Picks the first writable parameter with a case-insensitive name match, shared or
            // not, in the element's enumeration order.
            Parameter parameter = elem.Parameters.Cast<Parameter>().
                FirstOrDefault(p => p.IsReadOnly == false && string.Compare(p.Definition.Name, name, true) == default(int));
            if (parameter != null)
            {
                try
                {
                    // Converts the text according to the parameter's storage type; ElementId and
                    // other storage types are left untouched.
                    if (parameter.StorageType == StorageType.String)
                        parameter.Set(value);
                    else if (parameter.StorageType == StorageType.Integer)
                    {
                        int intValue;
                        // NumberStyles.Any with the invariant culture accepts thousands
                        // separators, so "1,000" becomes 1000. On a failed parse the parameter
                        // keeps its old value.
                        var returnResult = Int32.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out intValue);
                        if (returnResult)
                        {
                            parameter.Set(intValue);
                        }
                    }
                    else if (parameter.StorageType == StorageType.Double)
                    {
                        double returnDouble;
                        var returnResult = Double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out returnDouble);
                        // The unit converter is chosen from the Revit version: "2022" gives
                        // clConvertAfter2021 and "2020" gives clConvertBefore2021. The parsed
                        // number, for example 3.5, is passed through it before being stored.
                        IUnitConvertor converter = Convert.ToInt32(app.VersionNumber) >= 2021 ? new clConvertAfter2021(parameter) : new clConvertBefore2021(parameter);
                        if (returnResult)
                        {
                            parameter.Set(converter.Convert(returnDouble));
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
		/// <summary>
		/// Writes value as a string into the IfcPhysicalCompoundId shared parameter. It first
		/// ensures the parameter is bound to every bindable category, so it matches by GUID rather
		/// than by name.
		/// </summary>
		public static void SetAverage(Element elem, string value)
		{
            doc = elem.Document;
            app = elem.Document.Application;

            bool IsParameterExistOnElement = IsExistsSharedParameterOnElement(elem, SharedParamKey.IfcPhysicalCompoundId);
			if (!IsParameterExistOnElement)
			{
				bool IsSharedParameterDefenitionExistInFile = IsExistsSharedParameterInFile(SharedParamKey.IfcPhysicalCompoundId);
				if (IsSharedParameterDefenitionExistInFile)
				{
                    AddExistsSharedParameterToElement(SharedParamKey.IfcPhysicalCompoundId);
				}
				else
				{
                    AddNewSharedParameterToElement(SharedParamKey.IfcPhysicalCompoundId);
				}
			}

			// Unlike SetSharedParameter, this lookup neither skips read-only parameters nor
			// catches exceptions from Set.
			Parameter parameter = elem.Parameters.Cast<Parameter>()
				.FirstOrDefault((Parameter p) => check_parameter(p));

			if ((parameter != null))
			{
				parameter.Set(value);
			}
		}
		#endregion
		/// <summary>
		/// Matches by the GUID stored for the key, so a renamed definition with the same GUID still
		/// counts.
		/// </summary>
		private static bool IsExistsSharedParameterOnElement(Element elem, SharedParamKey srcParamToCheckExists)
        {
            bool retVal = elem.Parameters.Cast<Parameter>().Any<Parameter>((Parameter p) =>
                    p.IsShared && p.GUID.Equals(dictBuiltInParam[srcParamToCheckExists].GUID));
            return retVal;
        }

        private static bool IsExistsSharedParameterOnElement(Element elem, string srcParamToCheckExists)
        {
            return elem.Parameters.Cast<Parameter>().
                Any<Parameter>(p => p.IsShared &&
                    string.Compare(p.Definition.Name, srcParamToCheckExists, true) == default(int));
        }

        /// <summary>
        /// Returns false when no shared parameter file path is set or the file cannot be opened.
        /// Otherwise it searches every group of the file for a definition with the key's GUID.
        /// </summary>
        private static bool IsExistsSharedParameterInFile(SharedParamKey paramToCheckExist)
        {
            var retValue = false;
            string filepath = app.SharedParametersFilename;
            if (string.IsNullOrWhiteSpace(filepath))
                return retValue;
            DefinitionFile definitionFile = app.OpenSharedParameterFile();
            if (definitionFile == null)
            {
                return retValue;
            }
            retValue = definitionFile.Groups.Cast<DefinitionGroup>().SelectMany<DefinitionGroup, Definition>((DefinitionGroup dg) => dg.Definitions)
                .Cast<ExternalDefinition>().Any<ExternalDefinition>((ExternalDefinition d) => d.GUID.Equals(dictBuiltInParam[paramToCheckExist].GUID));
            return retValue;
        }

        /// <summary>
        /// Same as the keyed overload, but it matches definitions by case-insensitive name in any
        /// group.
        /// </summary>
        private static bool IsExistsSharedParameterInFile(string nameToCheckExist)
        {
            var retValue = false;
            string filepath = app.SharedParametersFilename;
            if (string.IsNullOrWhiteSpace(filepath))
                return retValue;
            DefinitionFile definitionFile = app.OpenSharedParameterFile();
            if (definitionFile == null)
                return retValue;

            retValue = definitionFile.Groups.Cast<DefinitionGroup>().SelectMany<DefinitionGroup, Definition>((DefinitionGroup dg) => dg.Definitions)
                .Cast<ExternalDefinition>().Any<ExternalDefinition>((ExternalDefinition d) => string.Compare(d.Name, nameToCheckExist, true) == default(int));
            return retValue;
        }

        /// <summary>
        /// Binds the file's definition with the key's GUID as an instance parameter to every
        /// category that allows bound parameters, under Identity Data. The caller has already
        /// confirmed that the definition exists in the file.
        /// </summary>
        private static void AddExistsSharedParameterToElement(SharedParamKey paramToAdd)
        {
            DefinitionFile definitionFile = app.OpenSharedParameterFile();
            ExternalDefinition externalDefinition = definitionFile.Groups.Cast<DefinitionGroup>().SelectMany<DefinitionGroup, Definition>((DefinitionGroup dg) => dg.Definitions).Cast<ExternalDefinition>().FirstOrDefault<ExternalDefinition>((ExternalDefinition ed) => ed.GUID.Equals(dictBuiltInParam[paramToAdd].GUID));
            CategorySet categorySet = GetCategorySetToBind(app, doc);
            InstanceBinding instanceBinding = app.Create.NewInstanceBinding(categorySet);

            BindingMap bindingMap = doc.ParameterBindings;
            bindingMap.Insert(externalDefinition, instanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
        }

        /// <summary>
        /// Binds the named definition as an instance parameter under Identity Data to the element's
        /// category, keeping any categories already bound.
        /// </summary>
        private static void AddExistsSharedParameterToElement(string paramToAdd, Category categorySource)
        {
            DefinitionFile definitionFile = app.OpenSharedParameterFile();
            ExternalDefinition externalDefinition = definitionFile.Groups.Cast<DefinitionGroup>().SelectMany<DefinitionGroup, Definition>((DefinitionGroup dg) => dg.Definitions)
                .Cast<ExternalDefinition>().FirstOrDefault<ExternalDefinition>((ExternalDefinition ed) => string.Compare(ed.Name, paramToAdd, true) == default(int));
            CategorySet categorySetToBind = new CategorySet();
            BindingMap bindingMap = doc.ParameterBindings;
            // Categories already bound to this definition are kept alongside the element's one.
            InstanceBinding existingBinding = bindingMap.get_Item(externalDefinition) as InstanceBinding;
            if (existingBinding != null)
            {
                foreach (Category boundCategory in existingBinding.Categories)
                    categorySetToBind.Insert(boundCategory);
            }
            // Example: a definition bound to Walls, set from a door, ends up bound to {Walls,
            // Doors}. If an existing binding is a type binding, the cast gives null and Insert is
            // used instead.
            categorySetToBind.Insert(categorySource);
            InstanceBinding instanceBinding = app.Create.NewInstanceBinding(categorySetToBind);

            // ReInsert replaces the existing binding; Insert is used only when the definition had
            // no instance binding.
            if (existingBinding != null)
                bindingMap.ReInsert(externalDefinition, instanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
            else
                bindingMap.Insert(externalDefinition, instanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
        }


        /// <summary>
        /// Creation path for keyed parameters: open or create the shared parameter file, get or
        /// create the group, then create the definition and bind it.
        /// </summary>
        private static void AddNewSharedParameterToElement(SharedParamKey paramToAdd)
        {
            DefinitionFile definitionFile = GetExternalDefinitionFile();
            DefinitionGroup definitionGroup = GetSharedParameterGroup(definitionFile);
            AddParameterToGroup(definitionGroup, paramToAdd);
        }
        private static void AddNewSharedParameterToElement(string paramToAdd, AttrTypes attrType, Category categorySource)
        {
            DefinitionFile definitionFile = GetExternalDefinitionFile();
            DefinitionGroup definitionGroup = GetSharedParameterGroup(definitionFile);
            AddParameterToGroup(paramToAdd, attrType, categorySource, definitionGroup);
        }
        /// <summary>
        /// Uses the configured shared parameter file if it exists. Otherwise it creates an empty
        /// file under the temp folder, for example
        /// %TEMP%\settings\share\parametrs\BIMTTR2REVIT.txt. It then points the application's
        /// shared parameter setting at that file, which changes which file later calls open.
        /// </summary>
        private static DefinitionFile GetExternalDefinitionFile()
        {
            if (!string.IsNullOrWhiteSpace(app.SharedParametersFilename) && File.Exists(app.SharedParametersFilename))
            {
                return app.OpenSharedParameterFile();
            }

            string tempFolderPath = Path.GetTempPath();
            string folder = Path.Combine(tempFolderPath, "settings\\share\\parametrs");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            var path = Path.Combine(folder, "BIMTTR2REVIT.txt");
            if (!File.Exists(path))
            {
                File.Create(path).Close();
            }
            app.SharedParametersFilename = path;
            return app.OpenSharedParameterFile();
        }
        /// <summary>
        /// Returns the group with this fixed name, creating it on first use.
        /// </summary>
        private static DefinitionGroup GetSharedParameterGroup(DefinitionFile definitionFile)
        {
            var groupSharedParameter = definitionFile.Groups["CADbyVELRORIA"];
            if (groupSharedParameter == null)
            {
                groupSharedParameter = definitionFile.Groups.Create("CADbyVELRORIA");
            }
            return groupSharedParameter;
        }

        /// <summary>
        /// Looks for the definition only inside the given group, by lower-cased name. It creates
        /// the definition with a fresh random GUID when missing, then binds it to the element's
        /// category plus Site.
        /// </summary>
        private static void AddParameterToGroup(string paramToAdd, AttrTypes atrType, Category categorySource, DefinitionGroup groupSharedParameter)
        {
            Func<ExternalDefinition, bool> funcFindSource = (d) => (d != null);
            Definition definition = groupSharedParameter.Definitions.Cast<ExternalDefinition>().
                Where(funcFindSource).
                FirstOrDefault(d => d.Name.ToLower().CompareTo(paramToAdd.ToLower()) == default(int));
            DWGRCSConnector connector = new DWGRCSConnector(doc);
            // The connector supplies the creation options, such as name and data type, for this
            // parameter name. It is called even when an existing definition is reused, in which
            // case the options are discarded.
            ExternalDefinitionCreationOptions externalDefinitionCreationOption = connector.GetParameterDefiniotion(paramToAdd);
            if (definition == null)
            {
                externalDefinitionCreationOption.UserModifiable = true;
                externalDefinitionCreationOption.GUID = Guid.NewGuid();
                definition = groupSharedParameter.Definitions.Create(externalDefinitionCreationOption);
            }
            CategorySet categorySet = new CategorySet();

            categorySet.Insert(categorySource);
            categorySet.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_Site));

            InstanceBinding instanceBinding = app.Create.NewInstanceBinding(categorySet);

            // Get the BingdingMap of current document.
            BindingMap bindingMap = doc.ParameterBindings;

            // Bind the definitions to the document
            bindingMap.Insert(definition, instanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
        }

        /// <summary>
        /// Keyed variant: finds or creates the definition with the fixed GUID from the dictionary,
        /// then binds it to all bindable categories plus Site.
        /// </summary>
        private static void AddParameterToGroup(DefinitionGroup groupSharedParameter, SharedParamKey paramToAdd)
        {
            Func<ExternalDefinition, bool> funcFindSource = (d) => (d != null);
            Definition definition = groupSharedParameter.Definitions.Cast<ExternalDefinition>().
                Where(funcFindSource).
                FirstOrDefault(d => d != null && d.GUID.Equals(dictBuiltInParam[paramToAdd].GUID));

            DWGRCSConnector connector = new DWGRCSConnector(doc);
            ExternalDefinitionCreationOptions externalDefinitionCreationOption = connector.GetParameterDefiniotion("0");
            if (definition == null)
            {
                externalDefinitionCreationOption.UserModifiable = true;
                // Reusing the fixed GUID keeps the GUID-based checks and check_parameter matching
                // this definition in any project.
                externalDefinitionCreationOption.GUID = dictBuiltInParam[paramToAdd].GUID;
                definition = groupSharedParameter.Definitions.Create(externalDefinitionCreationOption);
            }

            CategorySet categorySet = GetCategorySetToBind(app, doc);
            // Site is inserted explicitly; if it already allows bound parameters it is already in
            // the set.
            categorySet.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_Site));
            InstanceBinding instanceBinding = app.Create.NewInstanceBinding(categorySet);

            // Get the BingdingMap of current document.
            BindingMap bindingMap = doc.ParameterBindings;

            // Bind the definitions to the document
            bindingMap.Insert(definition, instanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
        }
        /// <summary>
        /// Collects every category of the document whose AllowsBoundParameters is true.
        /// </summary>
        private static CategorySet GetCategorySetToBind(Autodesk.Revit.ApplicationServices.Application app, Document doc)
        {
            CategorySet categorySetToBind = app.Create.NewCategorySet();
            foreach (Category item in doc.Settings.Categories)
            {
                if (item.AllowsBoundParameters)
                {
                    categorySetToBind.Insert(item);
                }
            }

            return categorySetToBind;
        }

        /// <summary>
        /// Same GUID predicate as the keyed existence check; SetAverage uses it to find the
        /// parameter to write.
        /// </summary>
        private static bool check_parameter(Parameter parameter)
        {
            return parameter.IsShared && parameter.GUID.Equals(dictBuiltInParam[SharedParamKey.IfcPhysicalCompoundId].GUID);
        }
    }
}
