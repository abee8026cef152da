/*
 * Reads, creates and assigns materials, shared parameters and image parameters for planting
 * families, working against both the project document and family documents that are opened for
 * editing. Material data flows out of elements through GetMaterialForCurrentElement into the Env
 * wrapper objects, and back in through CreateMaterialFamilyParameters and
 * PaintElementWithMaterial, which expect the family parameters to be created before elements are
 * painted. SetMaterials opens a family, walks its types, links nested graphics parameters to
 * family material parameters and then reloads the family into the project. Shared parameters count
 * as usable only when the document binds them to the Planting category as type parameters. The
 * image helpers either reuse an ImageType or import one from a file path, and write its id back
 * onto the parameter wrapper so the next call reuses it.
 */
using Autodesk.Revit.DB;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Entities;
using PlantingFamilyManager.Entities.EnvFamilyElements;
using PlantingFamilyManager.Entities.EnvParameters;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Properties;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvGeometryObject = PlantingFamilyManager.Entities.EnvFamilyElements.EnvGeometryObject;

namespace PlantingFamilyManager.Main
{
    public static class ParametersBL
    {
        /// <summary>
        /// Fills at most one of the two outputs: an associated family parameter together with its
        /// material when the element's material is driven by a family parameter, or otherwise the
        /// material assigned directly. Both stay null when the element has no material value. Both
        /// also stay null when the parameter is associated but its id does not resolve to a
        /// Material, because the direct branch is skipped once an association is found.
        /// </summary>
        public static void GetMaterialForCurrentElement(Document document, CombinableElement combinableElement, out EnvMaterial envMaterial, out EnvFamilyAssociatedMaterialParameter envFamilyAssociatedMaterialParameter)
        {
            envMaterial = null;
            envFamilyAssociatedMaterialParameter = null;

            // Elements without a material parameter, or whose parameter holds no value, leave both
            // outputs null.
            Parameter mainMaterialParameter = combinableElement.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM);
            if (mainMaterialParameter != null && mainMaterialParameter.HasValue)
            {
                bool isAssociatedFamilyMaterial = false;
                // An associated element parameter reports as read-only, so only read-only
                // parameters are checked for a family parameter that drives them.
                if (mainMaterialParameter.IsReadOnly)
                {
                    FamilyParameter associatedFamilyParameter = document.FamilyManager.GetAssociatedFamilyParameter(mainMaterialParameter);
                    if (associatedFamilyParameter != null)
                    {
                        // Set before the material lookup, so an associated parameter whose element
                        // is not a Material still blocks the direct-material branch below.
                        isAssociatedFamilyMaterial = true;
                        ElementId materialElementId = mainMaterialParameter.AsElementId();
                        if (document.GetElement(materialElementId) is Autodesk.Revit.DB.Material materialUsedByAssociatedParameter)
                        {
                            envFamilyAssociatedMaterialParameter = new EnvFamilyAssociatedMaterialParameter();
                            envFamilyAssociatedMaterialParameter.ParameterName = associatedFamilyParameter.Definition.Name;
                            envFamilyAssociatedMaterialParameter.Id = associatedFamilyParameter.Id;
                            EnvMaterial EnvMaterial = new EnvMaterial(materialUsedByAssociatedParameter);
                            envFamilyAssociatedMaterialParameter.Material = EnvMaterial;
                        }
                    }
                }

                // not associated paramter, direct material
                if (!isAssociatedFamilyMaterial)
                {
                    ElementId materialElementId = mainMaterialParameter.AsElementId();
                    if (document.GetElement(materialElementId) is Autodesk.Revit.DB.Material materialNotAssociatedParameter)
                    {
                        envMaterial = new EnvMaterial(materialNotAssociatedParameter);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one type-level material parameter to the family document for each collected
        /// associated parameter, gives it the matching material, and stores the new parameter's id
        /// in NewFamilyId so later painting can find it. Everything runs in a single transaction.
        /// If any AddParameter call throws, for example on a name already in use, disposing the
        /// uncommitted transaction rolls back every parameter added before it.
        /// </summary>
        public static void CreateMaterialFamilyParameters(Document familyDocument, EnvPlantingGeometry envPlantingGeometry)
        {
            Transaction tr = new Transaction(familyDocument);
            try
            {
                tr.Start(Resources.ConfigureFamilyFile);

                foreach (EnvFamilyAssociatedMaterialParameter materialFamilyParameter in envPlantingGeometry.FamilyMaterialParameters.Parameters)
                {
                    // The last argument false makes this a type parameter, not an instance
                    // parameter.
                    FamilyParameter familyParameter = familyDocument.FamilyManager.AddParameter(materialFamilyParameter.ParameterName, GroupTypeId.Materials, SpecTypeId.Reference.Material, false);
                    ElementId materialId = CommonRevitBL.GetOrCreateMaterial(familyDocument, materialFamilyParameter.Material);
                    // When no material id comes back, the parameter is still created and recorded,
                    // just without a value.
                    if (materialId != null)
                    {
                        familyDocument.FamilyManager.Set(familyParameter, materialId);
                    }
                    // NewFamilyId is recorded whether or not a material was set.
                    materialFamilyParameter.NewFamilyId = familyParameter.Id;
                }
                tr.Commit();
            }
            finally
            {
                tr.Dispose();
            }
        }

        /// <summary>
        /// Links one element's material to the source geometry's material setting. This method
        /// opens no transaction of its own, so it has to be called while the caller already holds
        /// one open on the element's document. An association to a global parameter takes
        /// precedence, and the local material is used only when there is no association. Run
        /// CreateMaterialFamilyParameters first, because the association branch looks the target
        /// parameter up by name among the family parameters that already exist.
        /// </summary>
        public static void PaintElementWithMaterial(EnvPlantingGeometry envPlantingGeometry, CombinableElement elementForPaint, EnvGeometryObject objItem)
        {
            var materialParameter = elementForPaint.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM);
            if (materialParameter != null)
            {
                // associated parameter
                if (objItem.EnvGlobalAssotiatedParameter != null)
                {
                    // Finds which collected family material parameter stands for the source
                    // object's global association.
                    EnvFamilyAssociatedMaterialParameter createdParameterForGlobalAssociatedParameter =
                        envPlantingGeometry.FamilyMaterialParameters.Parameters.Where(c =>
                            c.IsAssociatedGlobalParameter(objItem.EnvGlobalAssotiatedParameter)).FirstOrDefault();

                    if (createdParameterForGlobalAssociatedParameter != null)
                    {
                        // Resolves that entry to a live FamilyParameter by name, because the Env
                        // entry holds names and ids rather than the Revit object.
                        Autodesk.Revit.DB.FamilyParameter associatedParameter = elementForPaint.Document.FamilyManager.Parameters.Cast<Autodesk.Revit.DB.FamilyParameter>().Where(c => createdParameterForGlobalAssociatedParameter.IsParameterWithNameExists(c.Definition.Name)).FirstOrDefault();

                        elementForPaint.Document.FamilyManager.AssociateElementParameterToFamilyParameter(materialParameter, associatedParameter);
                    }
                }
                else
                {
                    // local material
                    if (objItem.EnvMaterial != null)
                    {
                        ElementId materialId = CommonRevitBL.GetOrCreateMaterial(elementForPaint.Document, objItem.EnvMaterial);
                        // An InvalidElementId from material creation leaves the element's current
                        // material unchanged.
                        if (materialId != ElementId.InvalidElementId)
                        {
                            materialParameter.Set(materialId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes a batch of parameter values inside one transaction. Read-only parameters are
        /// skipped. Only three value types are handled: string, ElementId and double, and any other
        /// type is ignored without error.
        /// </summary>
        public static void UpdateCurrentParametersValue(Document doc, List<(Parameter param, object newValue)> parametersToUpdate)
        {
            Transaction tr = new Transaction(doc);
            try
            {
                tr.Start(Resources.SetParametersValues);

                foreach (var tuple in parametersToUpdate)
                {
                    if (!tuple.param.IsReadOnly)
                    {
                        if (tuple.newValue is string newStrValue)
                        {
                            // SetValueString parses display text with units, for example "1500 mm"
                            // on a length parameter. When it returns false, as it does for text
                            // parameters, the raw string is stored with Set instead.
                            if (!tuple.param.SetValueString(newStrValue))
                            {
                                tuple.param.Set(newStrValue);
                            }
                        }
                        else if (tuple.newValue is ElementId valueId)
                        {
                            tuple.param.Set(valueId);
                        }
                        else if (tuple.newValue is double doubleVal)
                        {
                            tuple.param.Set(doubleVal);
                        }
                    }
                }

                tr.Commit();
            }
            finally
            {
                tr.Dispose();
            }
        }

        /// <summary>
        /// Builds a wrapper for every parameter of the type, including parameters with no value.
        /// The value is chosen in order of preference: the internal double for measurable specs,
        /// then a non-empty AsString, then a non-empty AsValueString, and null otherwise. For
        /// example, a length parameter yields its double in internal units rather than its
        /// formatted text, and an ElementId parameter with no string form yields its display name
        /// through AsValueString.
        /// </summary>
        public static List<EnvPlantingParameter> GetAllFamilyTypeParametersForCurrentSymbol(FamilySymbol symbolItem, Dictionary<ElementId, ElementType> allTypesCache)
        {
            List<EnvPlantingParameter> existingParameters = new List<EnvPlantingParameter>();
            ParameterSet currentTypeParameters = symbolItem.Parameters;
            foreach (Autodesk.Revit.DB.Parameter pr in currentTypeParameters)
            {
                object value = null;
                if (UnitUtils.IsMeasurableSpec(pr.Definition.GetDataType()))
                {
                    value = pr.AsDouble();
                }
                else if (!string.IsNullOrEmpty(pr.AsString()))
                {
                    value = pr.AsString();
                }
                else if (!string.IsNullOrEmpty(pr.AsValueString()))
                {
                    value = pr.AsValueString();
                }

                EnvPlantingParameter newParameter = new EnvPlantingParameter(symbolItem, pr, value, allTypesCache);
                existingParameters.Add(newParameter);
            }

            return existingParameters;
        }

        /// <summary>
        /// Lists the parameters a new planting type can have, in this order: the writable type
        /// parameters of a fresh family made from the configured template, then project parameters
        /// bound to Planting as type parameters, then two extra entries for type name and family
        /// name. The template family is created in memory only to read its parameters, and it is
        /// closed without saving before the method returns.
        /// </summary>
        public static List<EnvPlantingParameter> GetAllFamilyTypeParametersForTheNewSymbol(Document doc)
        {
            List<EnvPlantingParameter> existingParameters = new List<EnvPlantingParameter>();
            Document familyTemplate = doc.Application.NewFamilyDocument(ApplicationSettings.FamilyTemplate);

            FamilyParameterSet familyParameterSet = familyTemplate.FamilyManager.Parameters;

            foreach (Autodesk.Revit.DB.FamilyParameter item in familyParameterSet)
            {
                // Only user-editable type parameters are kept: read-only, formula-driven and
                // instance parameters are excluded.
                if (!item.IsReadOnly && !item.IsDeterminedByFormula && !item.IsInstance)
                {
                    EnvPlantingParameter envProjectParameter = new EnvPlantingParameter(doc, item);
                    existingParameters.Add(envProjectParameter);
                }
            }

            familyTemplate.Close(false);

            // Collects every ParameterElement in the project. A parameter is kept only if its
            // binding is a TypeBinding that includes the Planting category.
            var sharedParameterBindings = GetSharedParametersBindigsOfDocument(doc);
            FilteredElementCollector parCollector = new FilteredElementCollector(doc).WhereElementIsNotElementType();
            List<Element> sharedParameterList = parCollector.OfClass(typeof(ParameterElement)).ToList();
            foreach (ParameterElement item in sharedParameterList)
            {
                var itemIsOk = IsParameterBindingIsOk(sharedParameterBindings, item.Id.ToString());
                if (itemIsOk)
                {
                    EnvPlantingParameter envProjectParameter = new EnvPlantingParameter(doc, item);
                    existingParameters.Add(envProjectParameter);
                }
            }

            // add additional params
            existingParameters.Add(new EnvPlantingParameter(doc, Resources.TYPE_NAME, false, true));
            existingParameters.Add(new EnvPlantingParameter(doc, Resources.FAMILY_NAME, true, false));
            return existingParameters;
        }

        /// <summary>
        /// Maps each bound parameter's element id, as a string, to its binding so it can be looked
        /// up quickly by id. Keys that are not InternalDefinitions are skipped. An empty binding
        /// map returns an empty dictionary.
        /// </summary>
        static Dictionary<string, Autodesk.Revit.DB.Binding> GetSharedParametersBindigsOfDocument(Document doc)
        {
            Dictionary<string, Autodesk.Revit.DB.Binding> bindingsGuids = new Dictionary<string, Autodesk.Revit.DB.Binding>();

            Autodesk.Revit.DB.BindingMap parameterBindingMap = doc.ParameterBindings;
            if (0 < parameterBindingMap.Size)
            {
                var iter = parameterBindingMap.ForwardIterator();
                while (iter.MoveNext())
                {
                    if (iter.Key is Autodesk.Revit.DB.InternalDefinition parameter)
                    {
                        bindingsGuids.Add(parameter.Id.ToString(), iter.Current as Autodesk.Revit.DB.Binding);
                    }
                }
            }
            return bindingsGuids;
        }

        /// <summary>
        /// Returns true only when the id has a binding, that binding is a TypeBinding, and its
        /// categories include Planting. Instance bindings and unbound parameters return false.
        /// </summary>
        static bool IsParameterBindingIsOk(Dictionary<string, Autodesk.Revit.DB.Binding> sharedParameterBindings, string itemId)
        {
            bool result = false;
            Autodesk.Revit.DB.Binding bind = null;
            bool thisIdParameterExistsOnDocument = sharedParameterBindings.TryGetValue(itemId, out bind);
            if (thisIdParameterExistsOnDocument)
            {
                if (bind is Autodesk.Revit.DB.TypeBinding paramBinding)
                {
                    foreach (Category category in paramBinding.Categories)
                    {
                        if (category.Id.Equals(new ElementId(BuiltInCategory.OST_Planting)))
                        {
                            return true;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the shared parameters of Image type that are bound to Planting as type
        /// parameters. A shared parameter element without a definition is skipped.
        /// </summary>
        public static List<EnvImageParameter> GetAllImageParameters(Document doc)
        {
            List<EnvImageParameter> newList = new List<EnvImageParameter>();
            var sharedParameterBindings = GetSharedParametersBindigsOfDocument(doc);
            FilteredElementCollector parCollector = new FilteredElementCollector(doc)
                .WhereElementIsNotElementType();
            List<Element> sharedParameterList = parCollector.OfClass(typeof(SharedParameterElement)).ToList();
            foreach (SharedParameterElement item in sharedParameterList)
            {
                InternalDefinition definition = item.GetDefinition();
                if (definition != null)
                {
                    ForgeTypeId dataType = definition.GetDataType();
                    // Compares spec ids as strings, so only an exact Image spec id matches.
                    if (string.Equals(dataType.TypeId, SpecTypeId.Reference.Image.TypeId))
                    {
                        var itemIsOk = IsParameterBindingIsOk(sharedParameterBindings, item.Id.ToString());
                        if (itemIsOk)
                        {
                            EnvImageParameter envImageParameter = new EnvImageParameter(item);
                            newList.Add(envImageParameter);
                        }
                    }
                }
            }
            return newList;
        }

        /// <summary>
        /// Creates and binds a real shared Image parameter for each parameter wrapper that has not
        /// been saved yet, keeping the GUID already assigned to it. The definition is written to a
        /// throwaway shared-parameter file so the user's own file is left unchanged, then bound to
        /// Planting as a type parameter and moved to the Graphics group. The new element id is
        /// written back to each wrapper.
        /// </summary>
        public static void CreateImageSharedParameterFromVirtual(Document doc, List<EnvPlantingParameter> virtualParameters)
        {
            foreach (var parameter in virtualParameters)
            {
                // The user's shared-parameter file path is saved here and restored once the
                // definition exists.
                string originalFile = doc.Application.SharedParametersFilename;
                string TempFilePath = Path.GetTempFileName() + ".txt";
                // Creates an empty file at the temporary path, so that OpenSharedParameterFile has
                // a file to open.
                using (FileStream fs = File.Create(TempFilePath)) { }
                doc.Application.SharedParametersFilename = TempFilePath;
                ExternalDefinitionCreationOptions externalDefinitionCreationOptions = new ExternalDefinitionCreationOptions(parameter.Name, SpecTypeId.Reference.Image);
                // Reusing the wrapper's GUID lets the created parameter be found again below, and
                // lets SetAssociateImageParameters address it later through get_Parameter(Guid).
                externalDefinitionCreationOptions.GUID = parameter.SharedGuid;
                externalDefinitionCreationOptions.Visible = true;
                externalDefinitionCreationOptions.UserModifiable = true;
                ExternalDefinition def = doc.Application.OpenSharedParameterFile().Groups.Create("TemporaryDefinitionGroup").Definitions.Create(externalDefinitionCreationOptions) as ExternalDefinition;
                // The path is restored and the temporary file deleted right after the definition
                // is created, before the binding is done.
                doc.Application.SharedParametersFilename = originalFile;
                File.Delete(TempFilePath);

                // A type binding limited to the Planting category is what IsParameterBindingIsOk
                // looks for, so parameters created here pass that check later on.
                Category gCat = doc.Settings.Categories[BuiltInCategory.OST_Planting];
                CategorySet catgSet = doc.Application.Create.NewCategorySet();
                catgSet.Insert(gCat);
                TypeBinding typeBinding = doc.Application.Create.NewTypeBinding(catgSet);
                Transaction insertParameterInTransaction = null;
                insertParameterInTransaction = new Transaction(doc);
                insertParameterInTransaction.Start(Resources.Family_BindSharedParameterToAnnotationCategory);
                doc.ParameterBindings.Insert(def, typeBinding);
                // Regenerates before committing so the newly bound parameter is available when the
                // collector below searches for it.
                doc.Regenerate();
                insertParameterInTransaction.Commit();

                FilteredElementCollector col2 = new FilteredElementCollector(doc).WhereElementIsNotElementType();
                List<Element> parList = col2.OfClass(typeof(SharedParameterElement)).ToList();
                // Finds the project element of the new parameter by GUID, by comparing the GUIDs'
                // string forms.
                var sharedParameter = parList.Cast<SharedParameterElement>().Where(c => parameter.SharedGuid.ToString() == c.GuidValue.ToString()).FirstOrDefault();

                // When the element cannot be found, the group is left unchanged and the wrapper's
                // Id is not updated.
                InternalDefinition definition = sharedParameter?.GetDefinition();
                if (definition != null)
                {
                    Transaction tr = new Transaction(doc);
                    try
                    {
                        tr.Start(Resources.SetPropertyTab);
                        definition.SetGroupTypeId(GroupTypeId.Graphics);
                        tr.Commit();
                    }
                    finally
                    {
                        tr.Dispose();
                    }
                }

                if (sharedParameter != null)
                {
                    parameter.Id = sharedParameter.Id;
                }
            }
        }

        /// <summary>
        /// Creates only an in-memory wrapper in Image mode. No Revit parameter exists until
        /// CreateImageSharedParameterFromVirtual runs on it.
        /// </summary>
        public static EnvPlantingParameter CreateNewImageSharedParameter(Document doc, string parameterName)
        {
            EnvPlantingParameter newParameter = new EnvPlantingParameter(doc, parameterName, Views.PlantingFamilyManagerView.ViewEntities.TempParameterMode.Image);
            return newParameter;
        }

        /// <summary>
        /// Reports whether the name is already in use, either by a shared parameter in the project
        /// or by one of the wrappers that are still pending. Both comparisons are exact and
        /// case-sensitive, so "Photo" and "photo" count as different names.
        /// </summary>
        public static bool CheckIfSharedParameterWithThisNameAlreadyExists(Document doc, IEnumerable<EnvPlantingParameter> alreadyCreatedParameters, string parameterName)
        {
            var result = false;
            FilteredElementCollector parCollector = new FilteredElementCollector(doc).WhereElementIsNotElementType();
            List<Element> parList = parCollector.OfClass(typeof(SharedParameterElement)).ToList();
            result = parList.Any(c => c.Name == parameterName);
            if (!result)
            {
                result = alreadyCreatedParameters.Any(c => c.Name == parameterName);
            }
            return result;
        }

        /// <summary>
        /// Opens the selected symbol's family for editing, links each added graphics family's
        /// material parameters to family material parameters, then loads the family back into the
        /// project and closes it. When the family has more than one type, each type in turn is made
        /// current, because setting a family parameter's value only affects the current type.
        /// Nothing is done when the id does not resolve to a FamilySymbol.
        /// </summary>
        public static void SetMaterials(Document doc, EnvPlantingFamilySymbol selectedFamilySymbol, List<EnvAddedGraphics> addedGraphicsFamilies)
        {
            if (doc.GetElement(selectedFamilySymbol.Id) is Autodesk.Revit.DB.FamilySymbol symbol)
            {
                Document familyDocument = doc.EditFamily(symbol.Family);

                // Stays null when the family has a single type, because that path never reads the
                // list.
                List<(ElementId, ElementId)> alreadyAssignedMaterialToParameterDict = null;
                bool multiTypes = familyDocument.FamilyManager.Types.Size > 1;
                if (multiTypes)
                {
                    alreadyAssignedMaterialToParameterDict = new List<(ElementId, ElementId)>();
                    foreach (FamilyType item in familyDocument.FamilyManager.Types)
                    {
                        Transaction tr = new Transaction(familyDocument);
                        try
                        {
                            // Changing the current family type is a document change, so it needs
                            // its own transaction.
                            tr.Start("changing type to: ");
                            familyDocument.FamilyManager.CurrentType = item;
                            tr.Commit();
                        }
                        finally
                        {
                            tr.Dispose();
                        }

                        // The first type does the full linking and returns the pairs of (family
                        // parameter id, material id) it assigned. Later types only copy those
                        // values. While the list is still empty, which happens when no valid
                        // material was found, each following type runs the full linking again.
                        if (!alreadyAssignedMaterialToParameterDict.Any())
                        {
                            alreadyAssignedMaterialToParameterDict = SetMaterialToFamily(familyDocument, addedGraphicsFamilies);
                        }
                        else
                        {
                            SetAssociatedParametersForTheNextSymbol(familyDocument, alreadyAssignedMaterialToParameterDict);
                        }
                    }
                }
                else
                {
                    SetMaterialToFamily(familyDocument, addedGraphicsFamilies);
                }

                try
                {
                    // FamilyLoadOption controls how an existing copy of the family in the project
                    // is treated during the reload. An exception while loading or closing is
                    // caught here and does not reach the caller.
                    familyDocument.LoadFamily(doc, new FamilyLoadOption());
                    familyDocument.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Copies the recorded material ids onto the current family type. Pairs with a null or
        /// invalid element are skipped, and so are parameter ids that no longer exist in the
        /// family. Each value is set in its own transaction.
        /// </summary>
        static void SetAssociatedParametersForTheNextSymbol(Document doc, List<(ElementId, ElementId)> alreadyAssignedMaterialToParameter)
        {
            foreach ((ElementId, ElementId) item in alreadyAssignedMaterialToParameter)
            {
                if (item.Item1 != null && item.Item2 != null)
                {
                    if (!item.Item1.Equals(ElementId.InvalidElementId) && !item.Item2.Equals(ElementId.InvalidElementId))
                    {
                        FamilyParameter parameterFromFamily = doc.FamilyManager.Parameters.Cast<Autodesk.Revit.DB.FamilyParameter>().Where(d => d.Id == item.Item1).FirstOrDefault();
                        if (parameterFromFamily != null)
                        {
                            Transaction tr = new Transaction(doc);
                            try
                            {
                                tr.Start(Resources.SetParameterWithMaterial);
                                doc.FamilyManager.Set(parameterFromFamily, item.Item2);
                                tr.Commit();
                            }
                            finally
                            {
                                tr.Dispose();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each added graphics family, finds the nested family loaded in this family document
        /// by name, takes its first symbol, and for each of that symbol's material parameters makes
        /// sure a family type parameter with the same name exists. It then copies the symbol's
        /// current material onto that family parameter and associates the two, so the nested
        /// graphics follow the host family's material. It returns the (family parameter id,
        /// material id) pairs it assigned, which are replayed onto other types.
        /// </summary>
        static List<(ElementId, ElementId)> SetMaterialToFamily(Document doc, List<EnvAddedGraphics> addedGraphicsFamilies)
        {
            List<(ElementId, ElementId)> alreadyAssignedMaterialToParameter = new List<(ElementId, ElementId)>();
            foreach (EnvAddedGraphics item in addedGraphicsFamilies)
            {
                string addedGraphicsFamilyName = GetFamilyName(item);
                Element fa = new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Family))
                    .Where(c => c.Name == addedGraphicsFamilyName).FirstOrDefault();
                if (fa is Autodesk.Revit.DB.Family family)
                {
                    // Only the first symbol of the nested family is read, and its type parameters
                    // are the ones linked.
                    Autodesk.Revit.DB.FamilySymbol graphicsSymbol = doc.GetElement(family.GetFamilySymbolIds().First()) as Autodesk.Revit.DB.FamilySymbol;

                    //graph family symbols
                    foreach (Parameter parameter in graphicsSymbol.Parameters)
                    {
                        bool isMaterialParameter = false;
                        ForgeTypeId graphicsSymbolSpecTypeId = parameter.Definition.GetDataType();
                        if (graphicsSymbolSpecTypeId.NameEquals(SpecTypeId.Reference.Material))
                        {
                            isMaterialParameter = true;
                        }
                        if (isMaterialParameter)
                        {
                            var materialPar = parameter.Definition.Name;
                            FamilyParameter newParam = null;
                            // An existing family parameter with the same name is reused instead of
                            // being added again, which keeps repeated runs and later types from
                            // creating duplicates.
                            bool parExists = doc.FamilyManager.Parameters.Cast<Autodesk.Revit.DB.FamilyParameter>().Any(f => f.Definition.Name == materialPar);
                            if (parExists)
                            {
                                newParam = doc.FamilyManager.Parameters.Cast<Autodesk.Revit.DB.FamilyParameter>().Where(f => f.Definition.Name == materialPar).FirstOrDefault();
                            }
                            else
                            {
                                Transaction tr = new Transaction(doc);
                                try
                                {
                                    tr.Start(Resources.AddMaterialParameterToTypeFamily);
                                    newParam = doc.FamilyManager.AddParameter(materialPar, GroupTypeId.Materials, SpecTypeId.Reference.Material, false);
                                    tr.Commit();
                                }
                                finally
                                {
                                    tr.Dispose();
                                }
                            }

                            bool secondIsMaterialParameter = false;
                            // A reused parameter with the same name may have another data type, so
                            // its spec is checked again before a material id is written to it.
                            ForgeTypeId newParamSpecTypeId = newParam.Definition.GetDataType();
                            if (newParamSpecTypeId.NameEquals(SpecTypeId.Reference.Material))
                            {
                                secondIsMaterialParameter = true;
                            }
                            if (secondIsMaterialParameter)
                            {
                                // The material currently set on the nested symbol becomes the
                                // family parameter's value. An invalid id leaves the value unset
                                // and records no pair.
                                ElementId materialId = parameter.AsElementId();
                                if (materialId != null)
                                {
                                    if (!materialId.Equals(ElementId.InvalidElementId))
                                    {
                                        Transaction tr = new Transaction(doc);
                                        try
                                        {
                                            tr.Start(Resources.SetPropertyTab);
                                            alreadyAssignedMaterialToParameter.Add((newParam.Id, materialId));
                                            doc.FamilyManager.Set(newParam, materialId);
                                            tr.Commit();
                                        }
                                        finally
                                        {
                                            tr.Dispose();
                                        }
                                    }
                                }
                            }
                            // The association runs even when no value was set, so the nested
                            // parameter is still driven by the family parameter.
                            Transaction tr2 = new Transaction(doc);
                            try
                            {
                                tr2.Start(Resources.UpdateMaterialParameter);
                                doc.FamilyManager.AssociateElementParameterToFamilyParameter(parameter, newParam);
                                tr2.Commit();
                            }
                            finally
                            {
                                tr2.Dispose();
                            }
                        }
                    }
                }
            }

            return alreadyAssignedMaterialToParameter;
        }

        /// <summary>
        /// Chooses the name used to find the nested family: the 2D name first, then the 3D name,
        /// then the filled-region name. For example, an entry with an empty 2D name and a 3D name
        /// set resolves to the 3D name.
        /// </summary>
        static string GetFamilyName(EnvAddedGraphics item)
        {
            string familyGraphicsName = string.Empty;
            if (!string.IsNullOrEmpty(item.FamilyName2D))
            {
                familyGraphicsName = item.FamilyName2D;
            }
            else if (!string.IsNullOrEmpty(item.FamilyName3D))
            {
                familyGraphicsName = item.FamilyName3D;
            }
            else
            {
                familyGraphicsName = item.FamilyNameFilledRegion;
            }

            return familyGraphicsName;
        }

        /// <summary>
        /// Renames the type in the project and copies the name back into the wrapper only after the
        /// commit succeeds. The name is read back from Revit, so the wrapper holds exactly the name
        /// Revit accepted. Nothing happens when the id does not resolve to a FamilySymbol.
        /// </summary>
        public static void UpdateCurrentTypeNameParameterValue(Document doc, EnvPlantingFamilySymbol symbol, EnvPlantingParameter modifiedTypeParameter)
        {
            if (doc.GetElement(symbol.Id) is FamilySymbol symbolToRename)
            {
                Transaction tr = new Transaction(doc);
                try
                {
                    tr.Start(Resources.NamingType);
                    symbolToRename.Name = modifiedTypeParameter.Value;
                    tr.Commit();

                    symbol.Name = symbolToRename.Name;
                }
                finally
                {
                    tr.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads the instance's detail-level visibility value. When the parameter is missing or
        /// holds zero, the instance is treated as visible. Any other value is passed to
        /// RevitElementVisibilityUtils along with the view's detail level.
        /// </summary>
        public static bool CheckIfCurrentInstanceIsVisibleOnCurrentDetail(FamilyInstance instanceItem, ViewDetailLevel viewDetailLevel)
        {
            Parameter viewVisibleParam = instanceItem.get_Parameter(BuiltInParameter.FAMILY_LEVEL_DETAIL_PARAM);
            if (viewVisibleParam != null)
            {
                int actualDetailVisibility = viewVisibleParam.AsInteger();
                if (actualDetailVisibility != 0)
                {
                    return RevitElementVisibilityUtils.IsElementVisibleOnCurrentDetailLevel(actualDetailVisibility, viewDetailLevel);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the id of the ImageType for this parameter: an existing one when the wrapper
        /// already holds a valid id, otherwise one imported from the wrapper's path. It returns
        /// InvalidElementId when neither is available or the import fails. A newly created id is
        /// also written back into the wrapper, so later calls reuse it instead of importing again.
        /// </summary>
        public static Autodesk.Revit.DB.ElementId SetAssociateImageParameter(Document document, EnvPlantingParameter imageParameter)
        {
            var imageTypeId = Autodesk.Revit.DB.ElementId.InvalidElementId;
            bool imageTypeExists = false;
            Autodesk.Revit.DB.ImageType imageType = null;
            if (imageParameter.ImageValue.ImageTypeId != null)
            {
                if (!imageParameter.ImageValue.ImageTypeId.Equals(Autodesk.Revit.DB.ElementId.InvalidElementId))
                {
                    // A valid stored id counts as an existing image even if it does not resolve to
                    // an ImageType, and in that case no import is attempted and the result is
                    // InvalidElementId.
                    imageTypeExists = true;
                    imageType = document.GetElement(imageParameter.ImageValue.ImageTypeId) as Autodesk.Revit.DB.ImageType;
                }
            }

            if (!imageTypeExists)
            {
                // An import is attempted only when the wrapper has both a loaded image source and
                // a non-empty file path.
                if (imageParameter.ImageValue.ImageSource != null)
                {
                    if (!string.IsNullOrEmpty(imageParameter.ImageValue.Path))
                    {
                        Transaction createImageInTransaction = new Transaction(document);
                        try
                        {
                            createImageInTransaction.Start(Resources.Family_LoadImageParameters);
                            // An import failure is caught inside the transaction, so the empty
                            // transaction still commits and the image type stays null.
                            try
                            {
                                var imageTypeOptions = new Autodesk.Revit.DB.ImageTypeOptions(imageParameter.ImageValue.Path, false, Autodesk.Revit.DB.ImageTypeSource.Import);
                                imageType = Autodesk.Revit.DB.ImageType.Create(document, imageTypeOptions);
                                imageParameter.ImageValue.ImageTypeId = imageType.Id;
                            }
                            catch (Exception)
                            {
                            }
                            createImageInTransaction.Commit();
                        }
                        finally
                        {
                            createImageInTransaction.Dispose();
                        }
                    }
                }
            }
            if (imageType != null)
            {
                imageTypeId = imageType.Id;
            }
            return imageTypeId;
        }

        /// <summary>
        /// Applies every image parameter to the given symbol inside one transaction group, which
        /// Assimilate merges into a single undo entry. For each item it resolves or imports the
        /// image type the same way SetAssociateImageParameter does, then sets the symbol's
        /// parameter, found by shared GUID, to that type. The parameter is cleared to
        /// InvalidElementId when no image type is available. Items whose GUID is not a parameter of
        /// the symbol are skipped.
        /// </summary>
        public static void SetAssociateImageParameters(Document document, ElementId symbolId, List<EnvPlantingParameter> imageParameters)
        {
            TransactionGroup tg = new TransactionGroup(document);
            try
            {
                tg.Start(Resources.Family_ImportImages);
                foreach (EnvPlantingParameter item in imageParameters)
                {
                    bool imageTypeExists = false;
                    Autodesk.Revit.DB.ImageType imageType = null;
                    if (item.ImageValue.ImageTypeId != null)
                    {
                        if (!item.ImageValue.ImageTypeId.Equals(Autodesk.Revit.DB.ElementId.InvalidElementId))
                        {
                            imageTypeExists = true;
                            imageType = document.GetElement(item.ImageValue.ImageTypeId) as Autodesk.Revit.DB.ImageType;
                        }
                    }

                    if (!imageTypeExists)
                    {
                        if (item.ImageValue.ImageSource != null)
                        {
                            if (!string.IsNullOrEmpty(item.ImageValue.Path))
                            {
                                Transaction createImageInTransaction = new Transaction(document);
                                try
                                {
                                    createImageInTransaction.Start(Resources.Family_LoadImageParameters);
                                    try
                                    {
                                        var imageTypeOptions = new Autodesk.Revit.DB.ImageTypeOptions(item.ImageValue.Path, false, Autodesk.Revit.DB.ImageTypeSource.Import);
                                        imageType = Autodesk.Revit.DB.ImageType.Create(document, imageTypeOptions);
                                        item.ImageValue.ImageTypeId = imageType.Id;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    createImageInTransaction.Commit();
                                }
                                finally
                                {
                                    createImageInTransaction.Dispose();
                                }
                            }
                        }
                    }

                    // The symbol is looked up again for each item. An id that is not a
                    // FamilySymbol leaves every parameter unchanged.
                    Autodesk.Revit.DB.Element findedSymbol = document.GetElement(symbolId);
                    if (findedSymbol != null)
                    {
                        if (findedSymbol is Autodesk.Revit.DB.FamilySymbol symbol)
                        {
                            Autodesk.Revit.DB.Parameter imageParameter = symbol.get_Parameter(item.SharedGuid);
                            if (imageParameter != null)
                            {
                                Transaction createImageInTransaction = new Transaction(document);
                                try
                                {
                                    createImageInTransaction.Start(Resources.Family_AssociateImageToSharedParams);
                                    // When no image type is available, the value is cleared rather
                                    // than left at its old value, so removing an image in the
                                    // wrapper also removes it from the type.
                                    if (imageType != null)
                                    {
                                        imageParameter.Set(imageType.Id);
                                    }
                                    else
                                    {
                                        imageParameter.Set(Autodesk.Revit.DB.ElementId.InvalidElementId);
                                    }
                                    createImageInTransaction.Commit();
                                }
                                finally
                                {
                                    createImageInTransaction.Dispose();
                                }
                            }
                        }
                    }
                }
                // Assimilate merges all the inner transactions into a single entry in the undo
                // history.
                tg.Assimilate();
            }
            finally
            {
                tg.Dispose();
            }
        }
    }
}
