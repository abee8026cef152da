/*
 * Builds the list of parameters the plant-mix settings offer. The list combines a fixed set of
 * general parameters, user-created parameters from editable loadable families, and shared or
 * project parameters bound to planting, floor or hardscape categories. StartJob reads the family
 * parameters from JSON cached in the document. UpdateJob rebuilds them by opening each qualifying
 * family under a progress dialog, then writes the fresh set back to the cache inside a
 * transaction. Both jobs then append project parameters and end with FilterParameters, which
 * filters, deduplicates by name and sorts the shared allParameters list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Newtonsoft.Json;
using PlantMixParameterSettings.Common;
using PlantMixParameterSettings.Messages;
using PlantMixParameterSettings.PlantMixParameterWPF;

namespace PlantMixParameterSettings.ParametersBL
{
    /// <summary>
    /// Holds the state of one collection run: the document, the families to scan and the
    /// accumulated parameter list that each public job rebuilds from scratch.
    /// </summary>
    public class ParametersUploader
    {
        #region Private Members

        Document document;
        List<ElementId> familiesToCheck;
        /// <summary>
        /// Replaced, not cleared, by each job and by FilterParameters, so a list obtained earlier
        /// through AllParameters does not see later results.
        /// </summary>
        List<FamlParameter> allParameters;
        Window parentWindow;
        bool customParametersEnabled;

        #endregion

        #region Constructor
        public ParametersUploader(Document document, Window parent)
        {
            this.document = document;
            familiesToCheck = new List<ElementId>();
            allParameters = new List<FamlParameter>();
            parentWindow = parent;
            customParametersEnabled = false;
        }
        #endregion

        #region Public Properties
        public Document Doc
        {
            get { return document; }
            set { document = value; }
        }

        /// <summary>
        /// UpdateJob overwrites this with the result of GetFamiliesToCheck, so a list assigned here
        /// beforehand is not used by that job.
        /// </summary>
        public List<ElementId> FamiliesToCheck
        {
            get { return familiesToCheck; }
            set { familiesToCheck = value; }
        }

        public List<FamlParameter> AllParameters
        {
            get { return allParameters; }
            set { allParameters = value; }
        }

        public Window ParentWindow
        {
            get { return parentWindow; }
            set { parentWindow = value; }
        }

        public bool IsCustomParametersEnabled
        {
            get { return customParametersEnabled; }
            set { customParametersEnabled = value; }
        }
        #endregion

        #region Public Methods
        public void UpdateJob()
        {
            // Starts from general parameters only. The family custom parameters are appended later
            // by the dialog's render handler instead of being read from the cache as in StartJob.
            allParameters = GetGeneralParameters(document);
            familiesToCheck = GetFamiliesToCheck();

            // The last argument, family count plus one, matches the final value the handler
            // reports. Family i reports i + 2, so 3 families report 2, 3 and 4 against a maximum
            // of 4.
            var writeCacheWindow = new FamilyLoaderProgress(1, 0, familiesToCheck.Count + 1);
            writeCacheWindow.Owner = parentWindow;
            // Must be subscribed before ShowDialog, because the scan runs inside this handler once
            // the window has rendered. ShowDialog returns only when the dialog closes, so the
            // lines below see the collected parameters.
            writeCacheWindow.ContentRendered += OnFamilyLoaderContentRendered;
            writeCacheWindow.ShowDialog();

            // Only family custom parameters are cached; general ones are rebuilt on every run. If
            // the user cancelled, the cache holds only the families scanned before cancelling.
            var locCustomParameters = allParameters.Where(p => p.ParameterType == ParameterType.Family && p.GlobalType == GlobalType.Custom).ToList();
            var customParamsJson = JsonConvert.SerializeObject(locCustomParameters);

            // Writing to document storage changes the model, which Revit allows only inside an
            // open transaction. The localized name is what appears in the undo list.
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(Localizer.GetLocalizedText(Properties.Resources.ProjectCustomParametersName));
                StorageUtils.SetToDocument(document, CacheManager.ProjectCustomParameters, customParamsJson, true);
                transaction.Commit();
            }
            // Project parameters are appended after the cache write, so they never enter the cache
            // and are queried afresh on each run.
            var sharedParametersFromCache = GetProjectParameters(document);
            if (Lists.IsAny<FamlParameter>(sharedParametersFromCache))
            {
                allParameters.AddRange(sharedParametersFromCache);
            }
            FilterParameters();
        }

        public void StartJob()
        {
            // Opens no families. Family custom parameters come only from JSON cached by an earlier
            // UpdateJob, so a document never updated gives only general and project parameters.
            allParameters = GetGeneralParameters(document);
            var customParametersFromCache = GetCustomParametersFromCache(document);
            // Null here means the document held no cached string, or an empty one.
            if (customParametersFromCache != null)
            {
                allParameters.AddRange(customParametersFromCache);
            }
            var sharedParametersFromCache = GetProjectParameters(document);
            if (Lists.IsAny<FamlParameter>(sharedParametersFromCache))
            {
                allParameters.AddRange(sharedParametersFromCache);
            }
            FilterParameters();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns null rather than an empty list when nothing is stored. Stored text that is not
        /// valid JSON for the list makes DeserializeObject throw.
        /// </summary>
        List<FamlParameter> GetCustomParametersFromCache(Document doc)
        {
            List<FamlParameter> customParametersFromCache = null;
            string locCustomParametersFromCacheString = StorageUtils.GetFromDocument(doc, CacheManager.ProjectCustomParameters);
            if (!string.IsNullOrEmpty(locCustomParametersFromCacheString))
            {
                customParametersFromCache = JsonConvert.DeserializeObject<List<FamlParameter>>(locCustomParametersFromCacheString);
            }

            return customParametersFromCache;
        }

        /// <summary>
        /// Runs the family scan on the UI thread after the progress window is first drawn, updating
        /// the window after each family.
        /// </summary>
        void OnFamilyLoaderContentRendered(object sender, EventArgs e)
        {
            var writeCacheWindow = sender as FamilyLoaderProgress;
            if (writeCacheWindow != null)
            {
                // The failures handler is attached only for the length of the loop and detached
                // after it. It therefore applies to failures raised while families are opened here
                // and not to later edits.
                document.Application.FailuresProcessing += DeleteWarning.EditFamilyWarnings;

                for (int i = 0; i < familiesToCheck.Count; i++)
                {
                    // A family that fails to open or read is skipped silently but still advances
                    // the progress, so one bad family does not stop the scan.
                    try
                    {
                        allParameters.AddRange(GetFamilyCustomParameters(familiesToCheck[i]));
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                    writeCacheWindow.UpdateStatus(i + 2);
                    // Cancellation is checked only after a family is finished. Parameters gathered
                    // so far stay in allParameters and are cached by UpdateJob.
                    if (writeCacheWindow.ProcessCancelled)
                    {
                        break;
                    }
                }
                document.Application.FailuresProcessing -= DeleteWarning.EditFamilyWarnings;
                writeCacheWindow.JobCompleted();
            }
        }

        /// <summary>
        /// Opens the family as a separate family document, turns its user-created parameters into
        /// custom family entries, and closes the copy. GetFamiliesToCheck passes only editable,
        /// non-in-place families, which EditFamily requires.
        /// </summary>
        List<FamlParameter> GetFamilyCustomParameters(ElementId id)
        {
            List<FamlParameter> locCustomParameters = new List<FamlParameter>();

            var fam = document.GetElement(id) as Family;
            var tempDoc = document.EditFamily(fam);
            var famManager = tempDoc.FamilyManager;
            var parameters = famManager.GetParameters().ToList();
            foreach (var fp in parameters)
            {
                var def = fp.Definition as InternalDefinition;
                if (def != null)
                {
                    // Only internal definitions with no built-in parameter are kept, meaning
                    // user-created parameters rather than Revit's own.
                    if (def.BuiltInParameter == BuiltInParameter.INVALID)
                    {
                        FamlParameter param = new FamlParameter()
                        {
                            Name = fp.Definition.Name,
                            Id = fp.Id.ToString(),
                            ElementId = fp.Id,
                            BuiltInName = BuiltInParameter.INVALID,
                            ParameterType = ParameterType.Family,
                            IsIntanceParameterForFamily = fp.IsInstance,
                            GlobalType = GlobalType.Custom,
                            FamilyName = fam.Name,
                            IsSeparateNeeded = true
                        };
                        // FamilyCategory can be null, in which case FamilyCategoryName stays
                        // unset.
                        if (fam.FamilyCategory != null)
                        {
                            param.FamilyCategoryName = fam.FamilyCategory.Name;
                        }

                        locCustomParameters.Add(param);
                    }
                }
            }
            // Closing with false discards the family copy without saving, leaving the family in
            // the project unchanged.
            tempDoc.Close(false);
            return locCustomParameters;
        }

        /// <summary>
        /// Keeps editable, non-in-place families that also pass ChecksParameters.IsParameterValue,
        /// the predicate name FilterParameters also applies to parameters.
        /// </summary>
        List<ElementId> GetFamiliesToCheck()
        {
            // Getting list of familiesFilter
            List<ElementId> families = new List<ElementId>();
            FilteredElementCollector collector = new FilteredElementCollector(document);
            var cFamilies = collector.OfClass(typeof(Family)).Cast<Family>();
            families =
                cFamilies.Where(e => e.IsEditable && !e.IsInPlace).Where(ChecksParameters.IsParameterValue).Select(p => p.Id)
                    .ToList();
            return families;
        }

        /// <summary>
        /// Builds the fixed part of the list in three steps. First come three localized entries
        /// (coverage, density, spacing), then one entry per item of Parameters.ParameterList, then
        /// the family parameters embedded as JSON in the resources.
        /// </summary>
        List<FamlParameter> GetGeneralParameters(Document doc)
        {
            List<FamlParameter> generalParameters = new List<FamlParameter>();
            FamlParameter famlParameter = new FamlParameter { Name = Localizer.GetLocalizedText(Properties.Resources.CoverageParameterName), GeneralParametersName = GeneralParameters.Coverage, ParameterType = ParameterType.General, GlobalType = GlobalType.General };
            generalParameters.Add(famlParameter);
            FamlParameter famlParameter2 = new FamlParameter { Name = Localizer.GetLocalizedText(Properties.Resources.DensityParameterName), GeneralParametersName = GeneralParameters.Density, ParameterType = ParameterType.General, GlobalType = GlobalType.General };
            generalParameters.Add(famlParameter2);
            FamlParameter famlParameter3 = new FamlParameter { Name = Localizer.GetLocalizedText(Properties.Resources.SpacingParameterName), GeneralParametersName = GeneralParameters.Spacing, ParameterType = ParameterType.General, GlobalType = GlobalType.General };
            generalParameters.Add(famlParameter3);
            FamlParameter famlParam;
            Parameters parameters = new Parameters();
            foreach (Parameter param in parameters.ParameterList)
            {
                famlParam = new FamlParameter();
                famlParam.BuiltInName = param.BuiltInName;
                famlParam.Name = param.Name;
                famlParam.ParameterType = ParameterType.General;
                famlParam.GlobalType = GlobalType.General;
                famlParam.GeneralParametersName = param.GeneralParametersName;
                generalParameters.Add(famlParam);
            }
            List<FamlParameter> famParameterslist = new List<FamlParameter>();
            famParameterslist = GetFamilyParameters();
            // Every entry from the embedded resource is forced to instance, whatever the JSON
            // held.
            famParameterslist.ForEach(fp => fp.IsIntanceParameterForFamily = true);

            generalParameters.AddRange(famParameterslist);
            return generalParameters;
        }

        /// <summary>
        /// Opens every editable, non-in-place family and collects its non-shared, user-created
        /// parameters whose spec type id contains both "autodesk.spec" and "bool", which is Revit's
        /// Yes/No spec. The result is sorted by name.
        /// </summary>
        List<FamlParameter> GetFamilyYesNoParameters(Document doc, object forCategories)
        {
            var paramsFromCache = new List<FamlParameter>();
            var locFamilies = new FilteredElementCollector(doc).OfClass(typeof(Family)).Cast<Family>().Where(f => f.IsEditable && !f.IsInPlace).ToList();
            for (int i = 0; i < locFamilies.Count; i++)
            {
                var tempDoc = doc.EditFamily(locFamilies[i]);
                var famManager = tempDoc.FamilyManager;

                var parameters = famManager.GetParameters().ToList();
                foreach (FamilyParameter fp in parameters)
                {
                    if (!fp.IsShared)
                    {
                        var locDefinition = fp.Definition as InternalDefinition;
                        if (locDefinition != null)
                        {
                            if (locDefinition.BuiltInParameter == BuiltInParameter.INVALID)
                            {
                                var typeId = locDefinition.GetTypeId().TypeId;
                                if (typeId.Contains(@"autodesk.spec") && typeId.Contains(@"bool"))
                                {
                                    var param = new FamlParameter
                                    {
                                        Name = fp.Definition.Name,
                                        Id = fp.Id.ToString(),
                                        ElementId = fp.Id,
                                        BuiltInName = BuiltInParameter.INVALID,
                                        ParameterType = ParameterType.Family,
                                        IsIntanceParameterForFamily = fp.IsInstance,
                                        GlobalType = GlobalType.Custom,
                                        FamilyName = locFamilies[i].Name,
                                        IsSeparateNeeded = true
                                    };
                                    if (locFamilies[i].FamilyCategory != null)
                                    {
                                        param.FamilyCategoryName = locFamilies[i].FamilyCategory.Name;
                                    }

                                    paramsFromCache.Add(param);
                                }
                            }
                        }
                    }
                }
                // Each family copy is closed unsaved before the next is opened, so only one is
                // open at a time.
                tempDoc.Close(false);
            }

            paramsFromCache = paramsFromCache.OrderBy(p => p.Name).ToList();
            return paramsFromCache;
        }

        /// <summary>
        /// Walks every ParameterElement in the project. It keeps shared parameters of any data type
        /// except the plant-mix parameter itself, matched by GUID. It keeps non-shared project
        /// parameters only if they are Yes/No. Either kind must be bound to a planting, floor or
        /// hardscape category, and is marked instance when bound by an InstanceBinding.
        /// </summary>
        List<FamlParameter> GetProjectParameters(Document doc)
        {
            var paramsFromCache = new List<FamlParameter>();
            // Bindings are read once into a dictionary keyed by the definition's ElementId text,
            // so each parameter needs only a lookup.
            var locCategoryBinding = GetCategoryBindings(doc);
            var projectParams = new FilteredElementCollector(doc).WhereElementIsNotElementType().OfClass(typeof(ParameterElement)).ToList();
            foreach (var element in projectParams)
            {
                var parameterElement = (ParameterElement)element;
                FamlParameter paramFromCache = null;
                if (parameterElement is SharedParameterElement)
                {
                    var sharedParameter = (SharedParameterElement)parameterElement;
                    // Keeps the plant-mix parameter itself out of the result.
                    if (sharedParameter.GuidValue != ParameterUtils.GetPlantingMixParameterGUID())
                    {
                        var definition = sharedParameter.GetDefinition();
                        // The key must match the one built in GetCategoryBindings,
                        // ElementId.ToString() of the same definition. A parameter with no binding
                        // gets an empty category list and is dropped.
                        var tempCategories = GetBindingCategories(locCategoryBinding, definition.Id.ToString());
                        bool nonMaterialBinding = HasPlantMixCategoryBinding(tempCategories);
                        if (nonMaterialBinding)
                        {
                            var isInstance = IsInstanceBinding(locCategoryBinding, definition.Id.ToString());

                            paramFromCache = new FamlParameter
                            {
                                Name = definition.Name,
                                Id = definition.Id.ToString(),
                                ElementId = definition.Id,
                                BuiltInName = BuiltInParameter.INVALID,
                                Guid = sharedParameter.GuidValue.ToString(),
                                ParameterType = ParameterType.Shared,
                                IsIntanceParameterForFamily = isInstance,
                                GlobalType = GlobalType.Custom
                            };
                            paramsFromCache.Add(paramFromCache);
                        }
                    }
                }
                else
                {
                    var definition = parameterElement.GetDefinition();
                    // Yes/No test for non-shared project parameters; shared ones above are
                    // accepted regardless of type.
                    if (definition.GetTypeId().TypeId.Contains(@"autodesk.spec") && definition.GetTypeId().TypeId.Contains(@"bool"))
                    {
                        var tempCategories = GetBindingCategories(locCategoryBinding, definition.Id.ToString());
                        bool nonMaterialBinding = HasPlantMixCategoryBinding(tempCategories);
                        if (nonMaterialBinding)
                        {
                            var isInstance = IsInstanceBinding(locCategoryBinding, definition.Id.ToString());
                            paramFromCache = new FamlParameter
                            {
                                Name = definition.Name,
                                Id = definition.Id.ToString(),
                                ElementId = definition.Id,
                                BuiltInName = BuiltInParameter.INVALID,
                                ParameterType = ParameterType.Project,
                                IsIntanceParameterForFamily = isInstance,
                                GlobalType = GlobalType.Custom
                            };
                        }
                    }
                    // Only this branch can leave paramFromCache null; the shared branch adds its
                    // entry directly.
                    if (paramFromCache != null)
                    {
                        paramsFromCache.Add(paramFromCache);
                    }
                }
            }
            return paramsFromCache;
        }

        /// <summary>
        /// True as soon as any category is planting, floors or hardscape. A null or empty list
        /// gives false; for example, Walls then Floors returns true at Floors.
        /// </summary>
        bool HasPlantMixCategoryBinding(List<Category> categories)
        {
            bool retVal = false;
            if (categories == null || categories.Count == 0)
            {
                retVal = false;
            }
            else
            {
                HashSet<BuiltInCategory> locMaterialTags = new HashSet<BuiltInCategory>()
                {
                    BuiltInCategory.OST_Planting,
                    BuiltInCategory.OST_Floors,
                    BuiltInCategory.OST_Hardscape
                };
                foreach (var locCategory in categories)
                {
                    bool isMaterialBinding = locMaterialTags.Contains(locCategory.BuiltInCategory);
                    if (isMaterialBinding)
                    {
                        retVal = true;
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Never returns null. The list is empty when the id has no binding or the binding is
        /// neither a TypeBinding nor an InstanceBinding.
        /// </summary>
        List<Category> GetBindingCategories(Dictionary<string, Binding> locCategoryBinding, string id)
        {
            List<Category> locParamCategories = new List<Category>();
            Binding locBinding = null;
            bool retVal = locCategoryBinding.TryGetValue(id, out locBinding);
            if (retVal)
            {
                var locTypeBinding = locBinding as TypeBinding;
                if (locTypeBinding != null)
                {
                    locParamCategories = locTypeBinding.Categories.Cast<Category>().ToList();
                }
                else
                {
                    var locInstanceBinding = locBinding as InstanceBinding;
                    if (locInstanceBinding != null)
                    {
                        locParamCategories = locInstanceBinding.Categories.Cast<Category>().ToList();
                    }
                }
            }
            return locParamCategories;
        }

        /// <summary>
        /// Maps each bound InternalDefinition, keyed by its ElementId text, to its binding; keys of
        /// any other definition type are skipped.
        /// </summary>
        Dictionary<string, Binding> GetCategoryBindings(Document doc)
        {
            Dictionary<string, Binding> locCategoryBinding = new Dictionary<string, Binding>();
            if (doc.ParameterBindings.Size > 0)
            {
                var iter = (DefinitionBindingMapIterator)doc.ParameterBindings.ForwardIterator();
                while (iter.MoveNext())
                {
                    InternalDefinition locDefinition = iter.Key as InternalDefinition;
                    Binding locBinding = iter.Current as Binding;
                    if (locDefinition != null)
                    {
                        locCategoryBinding.Add(locDefinition.Id.ToString(), locBinding);
                    }
                }
            }
            return locCategoryBinding;
        }

        /// <summary>
        /// False both for type bindings and for ids with no binding at all.
        /// </summary>
        bool IsInstanceBinding(Dictionary<string, Binding> locCategoryBinding, string id)
        {
            bool isInstance = false;
            Binding locBinding = null;
            bool retVal = locCategoryBinding.TryGetValue(id, out locBinding);
            if (retVal)
            {
                isInstance = locBinding is InstanceBinding;
            }
            return isInstance;
        }

        /// <summary>
        /// Order matters. Grouping keeps the first remaining item per name in list order, so
        /// general entries win over family custom ones, which win over project ones with the same
        /// name. Because filtering runs first, a later duplicate can survive when the earlier one
        /// is filtered out. OrderBy is stable, so entries with an equal SortRatio keep that order.
        /// </summary>
        void FilterParameters()
        {
            allParameters = allParameters.Where(ChecksParameters.IsParameterValue).ToList();
            allParameters = allParameters.GroupBy(p => p.Name).Select(p => p.FirstOrDefault()).ToList();
            allParameters = allParameters.OrderBy(p => p.SortRatio).ToList();
        }

        /// <summary>
        /// Deserializes a new list on every call, so GetGeneralParameters can change its entries
        /// without affecting later calls.
        /// </summary>
        List<FamlParameter> GetFamilyParameters()
        {
            List<FamlParameter> famParameterslist = JsonConvert.DeserializeObject<List<FamlParameter>>(Properties.Resources.FamilyParameters);
            return famParameterslist;
            #endregion
        }
    }
}
