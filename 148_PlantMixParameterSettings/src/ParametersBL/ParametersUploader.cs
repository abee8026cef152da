/*
 * Builds the list of FamlParameter entries that the settings window offers. The entries come from
 * fixed general parameters, JSON saved in the project's data storage, user-defined parameters
 * inside each model family, and shared or project parameters bound to planting, floor or hardscape
 * categories. StartJob is the quick path that reads the saved JSON. UpdateJob opens every model
 * family behind a modal progress dialog, whose ContentRendered handler does the family scan, then
 * writes the non-custom entries back to data storage. Both paths share _jsonParameterList and end
 * with CleanParameters, which drops one name, removes duplicate names and sorts by parameter type.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Newtonsoft.Json;
using PlantMixParameterSettings.Common;
using PlantMixParameterSettings.Messages;
using PlantMixParameterSettings.Modal;
using PlantMixParameterSettings.PlantMixParameterWPF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PlantMixParameterSettings.ParametersBL
{
    public class ParametersUploader
    {
        /// <summary>
        /// Project document that every query and the data-storage write run against; families are
        /// also opened for editing from it.
        /// </summary>
        Document _doc;
        /// <summary>
        /// Ids of model families gathered by GetAllFamilyIdList; the progress handler walks this
        /// list by index.
        /// </summary>
        List<ElementId> FamilieIdList;
        /// <summary>
        /// Working result list: StartJob and UpdateJob replace it, the progress handler appends
        /// family parameters to it, and CleanParameters reassigns it, so a reference taken from
        /// AllParameters before a job ends can point to an older list.
        /// </summary>
        List<FamlParameter> _jsonParameterList;
        /// <summary>
        /// Becomes the Owner of the progress dialog, so the dialog is tied to the settings window.
        /// </summary>
        Window _parentWindow;
        bool _isCustomParametersEnabled;

        /// <summary>
        /// Starts with empty lists and custom parameters disabled; nothing is loaded until StartJob
        /// or UpdateJob runs.
        /// </summary>
        public ParametersUploader(Document document, Window parent)
        {
            _doc = document;
            FamilieIdList = new List<ElementId>();
            _jsonParameterList = new List<FamlParameter>();
            _parentWindow = parent;
            _isCustomParametersEnabled = false;
        }

        public Document Doc
        {
            get { return _doc; }
            set { _doc = value; }
        }

        public List<ElementId> FamiliesToCheck
        {
            get { return FamilieIdList; }
            set { FamilieIdList = value; }
        }

        /// <summary>
        /// Exposes the list instance the jobs build; each job replaces it rather than clearing it.
        /// </summary>
        public List<FamlParameter> AllParameters
        {
            get { return _jsonParameterList; }
            set { _jsonParameterList = value; }
        }

        public Window ParentWindow
        {
            get { return _parentWindow; }
            set { _parentWindow = value; }
        }

        public bool IsCustomParametersEnabled
        {
            get { return _isCustomParametersEnabled; }
            set { _isCustomParametersEnabled = value; }
        }

        /// <summary>
        /// Full refresh; it writes the data-storage element, so it must run where Revit lets a
        /// transaction be started on the document.
        /// </summary>
        public void UpdateJob()
        {
            Document doc = _doc;

            // Building the fixed general entries first means they win any name clash in
            // CleanParameters, which keeps the first entry per name.
            _jsonParameterList = LoadProjectParameterBinding(doc);
            FamilieIdList = GetAllFamilyIdList();

            // The last status the handler reports is i + 2 for i = Count - 1, which equals this
            // Count + 1 argument; with 10 families the statuses run from 2 to 11.
            PlantMixParameterSettings.PlantMixParameterWPF.FamilyLoaderProgress thread = new PlantMixParameterSettings.PlantMixParameterWPF.FamilyLoaderProgress(1, 0, FamilieIdList.Count + 1);
            thread.Owner = _parentWindow;
            thread.ContentRendered += Thread_ParameterUploadContentRendered;
            // ShowDialog blocks while the dialog is open, and the family scan runs in the
            // ContentRendered handler during that time, so the family parameters are already in
            // the list when this call returns.
            thread.ShowDialog();

            // Only entries whose GlobalType is not Custom are stored, so family, shared and
            // project parameters found at run time are left out of the saved JSON and are
            // collected again on each run.
            var test = _jsonParameterList.Where<FamlParameter>(x => x.GlobalType != GlobalType.Custom).ToList();
            var parametersAsJson = JsonConvert.SerializeObject(test);

            // Writing the storage element changes the document, which Revit allows only inside a
            // started transaction.
            using (Transaction t = new Transaction(_doc))
            {
                t.Start("SetDataStorageElements");
                StorageAndDecoupling.setupDataStorage(_doc, ConstantVariables.DataStorageName, parametersAsJson);
                t.Commit();
            }

            // Shared and project parameters are appended after the save, so they appear in the
            // list but never in the stored JSON.
            var existingCustomList = GetParametersSharedProjectList(_doc);
            if (existingCustomList.Any())
            {
                _jsonParameterList.AddRange(existingCustomList);
            }
            CleanParameters();
        }

        /// <summary>
        /// Quick load without opening families: fixed general entries first, then the saved JSON,
        /// then bound shared and project parameters. This order decides which entry survives a
        /// duplicate name.
        /// </summary>
        public void StartJob()
        {
            _jsonParameterList = LoadProjectParameterBinding(_doc);

            List<FamlParameter> resultSaved = GetSavedParameters(_doc);

            if (resultSaved != null)
            {
                _jsonParameterList.AddRange(resultSaved);
            }

            var existingCustomList = GetParametersSharedProjectList(_doc);
            if (existingCustomList.Any())
            {
                _jsonParameterList.AddRange(existingCustomList);
            }

            CleanParameters();
        }

        /// <summary>
        /// Reads the JSON string stored under ConstantVariables.DataStorageName and returns null,
        /// not an empty list, when nothing is stored, which is why StartJob checks for null.
        /// </summary>
        private List<FamlParameter> GetSavedParameters(Document doc)
        {
            List<FamlParameter> parameterList = null;
            string resultJson = StorageAndDecoupling.getJSONString(doc, ConstantVariables.DataStorageName);
            if (!String.IsNullOrEmpty(resultJson))
            {
                parameterList = JsonConvert.DeserializeObject<List<FamlParameter>>(resultJson);
            }
            return parameterList;
        }

        /// <summary>
        /// Runs when the progress dialog is first drawn; if the sender is not a
        /// FamilyLoaderProgress the handler does nothing.
        /// </summary>
        private void Thread_ParameterUploadContentRendered(object sender, EventArgs e)
        {
            PlantMixParameterSettings.PlantMixParameterWPF.FamilyLoaderProgress thread = sender as PlantMixParameterSettings.PlantMixParameterWPF.FamilyLoaderProgress;
            if (thread != null)
            {
                // The DeleteWarning handler is attached to failure processing only for the length
                // of the scan and detached afterwards, so it acts on failures raised while
                // families are opened, not on later edits.
                _doc.Application.FailuresProcessing += PlantMixParameterSettings.Messages.DeleteWarning.EditFamilyWarnings;
                for (int i = 0; i < FamilieIdList.Count; i++)
                {
                    // An exception from one family leaves that family's parameters out, and the
                    // loop moves on to the next family.
                    try
                    {
                        _jsonParameterList.AddRange(GetAllFamilyParameterList(FamilieIdList[i]));
                    }
                    catch (Exception)
                    {
                    }
                    // Reported after each family whether or not it threw, so the progress still
                    // advances past a failed family.
                    thread.UpdateStatus(i + 2);
                    if (thread.ProcessCancelled == true)
                    {
                        // Setting i to Count ends the loop at the next condition check, so
                        // cancelling stops the scan after the current family and keeps what was
                        // already added.
                        i = FamilieIdList.Count;
                    }
                }
                _doc.Application.FailuresProcessing -= PlantMixParameterSettings.Messages.DeleteWarning.EditFamilyWarnings;
                thread.JobCompleted();
            }
        }

        /// <summary>
        /// Opens the family document with EditFamily and keeps each family parameter whose internal
        /// definition has no built-in parameter. Each one is recorded as a Custom family entry with
        /// the family's name and, when present, its category name. Unlike
        /// GetAllFamilyParameterListByJob, it applies no shared or length filter.
        /// </summary>
        private List<FamlParameter> GetAllFamilyParameterList(ElementId id)
        {
            List<FamlParameter> famlParameterList = new List<FamlParameter>();
            Family fam = _doc.GetElement(id) as Family;
            Document famDoc = _doc.EditFamily(fam);
            var parameters = famDoc.FamilyManager.GetParameters().ToList();
            foreach (var param in parameters)
            {
                if (param.Definition is InternalDefinition internalDefinition)
                {
                    if (internalDefinition.BuiltInParameter == BuiltInParameter.INVALID)
                    {
                        FamlParameter famlParameter = new FamlParameter
                        {
                            Name = param.Definition.Name,
                            Id = param.Id.ToString(),
                            ElementId = param.Id,
                            BuiltInName = BuiltInParameter.INVALID,
                            ParameterType = ParameterType.Family,
                            IsIntanceParameterForFamily = param.IsInstance,
                            GlobalType = GlobalType.Custom,
                            FamilyName = fam.Name,
                            IsSeparateNeeded = true
                        };
                        if (fam.FamilyCategory != null)
                        {
                            famlParameter.FamilyCategoryName = fam.FamilyCategory.Name;
                        }
                        famlParameterList.Add(famlParameter);
                    }
                }
            }
            // Closing with false discards the opened family document without saving, leaving the
            // project's family unchanged.
            famDoc.Close(false);
            return famlParameterList;
        }

        /// <summary>
        /// Keeps only families that have a category whose type is Model, so families in annotation
        /// and other non-model categories are never opened.
        /// </summary>
        private List<ElementId> GetAllFamilyIdList()
        {
            List<ElementId> elementIds = new List<ElementId>();
            FilteredElementCollector familyCollector = new FilteredElementCollector(_doc);
            var families = familyCollector.OfClass(typeof(Family)).Cast<Family>();
            elementIds = families.Where(x => x.FamilyCategory != null)
                .Where(x => x.FamilyCategory.CategoryType == CategoryType.Model)
                .Select(x => x.Id).ToList();
            return elementIds;
        }

        /// <summary>
        /// Builds the General entries: three fixed ones named by ConstantVariables constants, then
        /// one per item in Parameters.ParameterList, then the result of GetExistingCustomParameters
        /// with GeneralParametersName filled in from each name.
        /// </summary>
        private List<FamlParameter> LoadProjectParameterBinding(Document doc)
        {
            var famlParameterList = new List<FamlParameter>();
            FamlParameter famlParameter;
            // The variable is reused, but each fixed entry gets a fresh object before it is
            // filled, so the three entries in the list are distinct.
            FamlParameter parameterMulti = new FamlParameter();
            parameterMulti.Name = ConstantVariables.DW;
            parameterMulti.GeneralParametersName = GeneralParameters.Coverage;
            parameterMulti.ParameterType = ParameterType.General;
            parameterMulti.GlobalType = GlobalType.General;
            famlParameterList.Add(parameterMulti);

            parameterMulti = new FamlParameter();
            parameterMulti.Name = ConstantVariables.PlantingDensity;
            parameterMulti.GeneralParametersName = GeneralParameters.Density;
            parameterMulti.ParameterType = ParameterType.General;
            parameterMulti.GlobalType = GlobalType.General;
            famlParameterList.Add(parameterMulti);
            parameterMulti = new FamlParameter();

            parameterMulti.Name = ConstantVariables.SpacingBetweenCenters;
            parameterMulti.GeneralParametersName = GeneralParameters.Spacing;
            parameterMulti.ParameterType = ParameterType.General;
            parameterMulti.GlobalType = GlobalType.General;
            famlParameterList.Add(parameterMulti);

            Parameters parameters = new Parameters();
            foreach (Parameter parameter in parameters.ParameterList)
            {
                famlParameter = new FamlParameter();
                famlParameter.BuiltInName = parameter.BuiltInName;
                famlParameter.Name = parameter.Name;
                famlParameter.ParameterType = ParameterType.General;
                famlParameter.GlobalType = GlobalType.General;
                famlParameter.GeneralParametersName = parameter.GeneralParametersName;
                famlParameterList.Add(famlParameter);
            }

            // GetExistingCustomParameters returns an empty list, so this ForEach and AddRange add
            // no entries.
            var parameterSharedList = new List<FamlParameter>();
            parameterSharedList = GetExistingCustomParameters();
            parameterSharedList.ForEach(x => x.GeneralParametersName = ParameterUtils.GetGeneralParametesForPlantingMixByType(x.Name));
            famlParameterList.AddRange(parameterSharedList);

            return famlParameterList;
        }

        /// <summary>
        /// Scans every model family like the progress handler, but keeps only non-shared family
        /// parameters with no built-in id whose spec type id marks them as lengths. The result is
        /// sorted by name.
        /// </summary>
        private List<FamlParameter> GetAllFamilyParameterListByJob(Document doc, object baton)
        {
            var famlParameterList = new List<FamlParameter>();
            FilteredElementCollector familyCollector = new FilteredElementCollector(doc);
            var flist = familyCollector.OfClass(typeof(Family)).Cast<Family>()
                .Where(x => x.FamilyCategory != null)
                .Where(x => x.FamilyCategory.CategoryType == CategoryType.Model).ToList();

            for (int i = 0; i < flist.Count; i++)
            {
                Document tempFamilyDocument = doc.EditFamily(flist[i]);
                var parameters = tempFamilyDocument.FamilyManager.GetParameters().ToList();

                foreach (var param in parameters)
                {
                    if (!param.IsShared)
                    {
                        if (param.Definition is InternalDefinition internalDefinition)
                        {
                            if (internalDefinition.BuiltInParameter == BuiltInParameter.INVALID)
                            {
                                var typeId = internalDefinition.GetTypeId();
                                var typeIdValue = typeId.TypeId;
                                // Both substrings must appear in the spec type id; a parameter of
                                // any other data type is skipped.
                                if (typeIdValue.Contains("autodesk.spec.aec") && typeIdValue.Contains("length"))
                                {
                                    FamlParameter famlParameter = new FamlParameter
                                    {
                                        Name = param.Definition.Name,
                                        Id = param.Id.ToString(),
                                        ElementId = param.Id,
                                        BuiltInName = BuiltInParameter.INVALID,
                                        ParameterType = ParameterType.Family,
                                        IsIntanceParameterForFamily = param.IsInstance,
                                        GlobalType = GlobalType.Custom,
                                        FamilyName = flist[i].Name,
                                        IsSeparateNeeded = true
                                    };
                                    if (flist[i].FamilyCategory != null)
                                    {
                                        famlParameter.FamilyCategoryName = flist[i].FamilyCategory.Name;
                                    }
                                    famlParameterList.Add(famlParameter);
                                }
                            }
                        }
                    }
                }
                // Discards the family document without saving before the next family is opened.
                tempFamilyDocument.Close(false);
            }

            famlParameterList = famlParameterList.OrderBy(x => x.Name).ToList();
            return famlParameterList;
        }

        /// <summary>
        /// Lists shared and project parameter elements bound to an allowed category. A shared
        /// parameter is taken whatever its data type, unless its GUID equals
        /// ParameterUtils.GetPlantingMixParameterGUID(). A non-shared one is taken only if its spec
        /// type id marks it as a length. Each entry records whether its binding is an instance
        /// binding.
        /// </summary>
        private List<FamlParameter> GetParametersSharedProjectList(Document doc)
        {
            var parameterSharedList = new List<FamlParameter>();
            Dictionary<string, Binding> bindingMap = GetBindingsMap(doc);
            FilteredElementCollector parameterCollector = new FilteredElementCollector(doc);
            var parameters = parameterCollector.WhereElementIsNotElementType().OfClass(typeof(ParameterElement)).ToList();
            foreach (var item in parameters)
            {
                ParameterElement pelem = (ParameterElement)item;
                FamlParameter famlParameter = null;
                if (pelem is SharedParameterElement)
                {
                    SharedParameterElement spelem = pelem as SharedParameterElement;
                    if (spelem.GuidValue != ParameterUtils.GetPlantingMixParameterGUID())
                    {
                        InternalDefinition internalDefinition = pelem.GetDefinition() as InternalDefinition;
                        var resultListGetCategory = GetCategoryList(bindingMap, internalDefinition.Id.ToString());

                        // A parameter missing from the binding map yields an empty category list
                        // and is dropped here.
                        if (CheckAllowedCategory(resultListGetCategory))
                        {
                            var isInstanceParameter = IsParameterBoundAsInstance(bindingMap, internalDefinition.Id.ToString());
                            famlParameter = new FamlParameter
                            {
                                Name = internalDefinition.Name,
                                Id = internalDefinition.Id.ToString(),
                                ElementId = internalDefinition.Id,
                                BuiltInName = BuiltInParameter.INVALID,
                                Guid = spelem.GuidValue.ToString(),
                                ParameterType = ParameterType.Shared,
                                IsIntanceParameterForFamily = isInstanceParameter,
                                GlobalType = GlobalType.Custom
                            };
                            parameterSharedList.Add(famlParameter);
                        }
                    }
                }
                else
                {
                    InternalDefinition definition = pelem.GetDefinition() as InternalDefinition;
                    var typeId = definition.GetTypeId();
                    var typeIdValue = typeId.TypeId;
                    // Same length test as in the family scan; project parameters of other data
                    // types are not listed.
                    if (typeIdValue.Contains("autodesk.spec.aec") && typeIdValue.Contains("length"))
                    {
                        var resultListGetCategory = GetCategoryList(bindingMap, definition.Id.ToString());
                        if (CheckAllowedCategory(resultListGetCategory))
                        {
                            var isInstanceParameter = IsParameterBoundAsInstance(bindingMap, definition.Id.ToString());
                            famlParameter = new FamlParameter
                            {
                                Name = definition.Name,
                                Id = definition.Id.ToString(),
                                ElementId = definition.Id,
                                BuiltInName = BuiltInParameter.INVALID,
                                ParameterType = ParameterType.Project,
                                IsIntanceParameterForFamily = isInstanceParameter,
                                GlobalType = GlobalType.Custom
                            };
                            parameterSharedList.Add(famlParameter);
                        }
                    }
                }
            }
            return parameterSharedList;
        }

        /// <summary>
        /// Returns true as soon as one bound category is Planting, Floors or Hardscape; a null or
        /// empty list returns false, so unbound parameters never pass.
        /// </summary>
        private bool CheckAllowedCategory(List<Category> resultListGetCategory)
        {
            if (resultListGetCategory == null || resultListGetCategory.Count == 0)
            {
                return false;
            }

            var allowedCategories = new HashSet<BuiltInCategory>
            {
                BuiltInCategory.OST_Planting,
                BuiltInCategory.OST_Floors,
                BuiltInCategory.OST_Hardscape,
            };

            foreach (var c in resultListGetCategory)
            {
                if (allowedCategories.Contains(c.BuiltInCategory))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Looks up the binding by the definition id string and returns its categories for either a
        /// type or an instance binding. A missing key or another binding kind gives an empty list,
        /// never null.
        /// </summary>
        private List<Category> GetCategoryList(Dictionary<string, Binding> map, string definitionId)
        {
            List<Category> categoryList = new List<Category> { };
            Binding binding = null;
            if (map.TryGetValue(definitionId, out binding))
            {
                TypeBinding typeBinding = binding as TypeBinding;
                if (typeBinding != null)
                {
                    categoryList = typeBinding.Categories.Cast<Category>().ToList();
                }
                else
                {
                    InstanceBinding instanceBinding = binding as InstanceBinding;
                    if (instanceBinding != null)
                    {
                        categoryList = instanceBinding.Categories.Cast<Category>().ToList();
                    }
                }
            }
            return categoryList;
        }

        /// <summary>
        /// Copies the document's parameter bindings into a dictionary keyed by the definition's
        /// ElementId as a string, the same form callers pass in, so each lookup is one hash probe
        /// instead of a walk of the BindingMap. Keys whose definition is not an InternalDefinition
        /// are left out.
        /// </summary>
        private Dictionary<string, Binding> GetBindingsMap(Document doc)
        {
            Dictionary<string, Binding> rc = new Dictionary<string, Binding>();

            BindingMap map = doc.ParameterBindings;

            if (0 < map.Size)
            {
                DefinitionBindingMapIterator it = map.ForwardIterator();

                while (it.MoveNext())
                {
                    InternalDefinition definition = it.Key as InternalDefinition;
                    Binding binding = it.Current as Binding;

                    if (definition != null)
                    {
                        rc.Add(definition.Id.ToString(), binding);
                    }
                }
            }
            return rc;
        }

        /// <summary>
        /// Type bindings and missing entries both give false.
        /// </summary>
        private bool IsParameterBoundAsInstance(Dictionary<string, Binding> bindingMap, string definitionId)
        {
            //Method to check if parameter is bound as instance parameter in family instance in project
            bool isAsInstance = false;
            Binding binding = null;
            if (bindingMap.TryGetValue(definitionId, out binding))
            {
                isAsInstance = binding is InstanceBinding;
            }
            return isAsInstance;
        }

        private void CleanParameters()
        {
            // Entries named ConstantVariables.Height are removed, whichever source they came from.
            _jsonParameterList = _jsonParameterList.Where(x => x.Name != ConstantVariables.Height).ToList();
            // Keeps the first entry per name in list order, so a name found both as a general
            // entry and as a saved entry keeps the general one built first; names compare
            // case-sensitively.
            _jsonParameterList = _jsonParameterList.GroupBy(x => x.Name).Select(x => x.First()).ToList();
            // Ordering by the enum's integer value groups entries by type, and since OrderBy is
            // stable, entries of one type keep the order left by the earlier passes.
            _jsonParameterList = _jsonParameterList.OrderBy(x => (int)x.ParameterType).ToList();
        }

        /// <summary>
        /// Deserializes an empty JSON array, so it always returns a new, empty, non-null list that
        /// callers can pass to ForEach and AddRange without a null check.
        /// </summary>
        private List<FamlParameter> GetExistingCustomParameters()
        {
            List<FamlParameter> customParamList = JsonConvert.DeserializeObject<List<FamlParameter>>("[]");
            return customParamList;
        }
    }
}
