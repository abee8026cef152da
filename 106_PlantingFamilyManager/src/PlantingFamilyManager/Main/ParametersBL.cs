/*
 * Static Revit helpers that move material, type and image parameter data between project
 * documents, family documents and the add-in's Env models. Material data flows in three steps:
 * GetMaterialForCurrentElement reads an element's material or the family parameter driving it.
 * CreateMaterialFamilyParameters recreates those family parameters in a target family and records
 * their new ids. PaintElementWithMaterial then uses those ids to associate or paint elements.
 * SetMaterials reopens a planting family, promotes material parameters of nested graphics families
 * to family parameters, copies their values across every family type and reloads the family into
 * the project. Image parameters are created as type-bound shared parameters on the Planting
 * category and filled with linked ImageType elements; most edits run in transactions the methods
 * open themselves, while PaintElementWithMaterial relies on one the caller has open.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using MaterialBrowser;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Entities;
using PlantingFamilyManager.Entities.EnvFamilyElements;
using PlantingFamilyManager.Entities.EnvParameters;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using System;
using System.Collections.Generic;
using System.Linq;

using TempParameterMode = ImportList.UI.Views.DataBaseView.ViewEntities.TempParameterMode; // which 024 holds
namespace PlantingFamilyManager.Main
{
    public static class ParametersBL
    {
        public static void GetMaterialForCurrentElement(Document document, CombinableElement combinableElement, out EnvMaterial envMaterial, out EnvFamilyAssociatedMaterialParameter envFamilyAssociatedMaterialParameter)
        {
            // At most one output is filled. It is the associated family parameter when the
            // material parameter is read-only and driven by a family parameter, otherwise the
            // plain material. Both stay null when the element has no material parameter, the
            // parameter has no value, or the id does not resolve to a Material.
            envMaterial = null;
            envFamilyAssociatedMaterialParameter = null;
            Parameter mparam = combinableElement.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM);
            if (mparam != null)
            {
                if (mparam.HasValue)
                {
                    bool isAssociatedFamilyParameter = false;
                    // A read-only material parameter is checked for a family parameter
                    // association, because an associated element parameter cannot be set directly.
                    if (mparam.IsReadOnly)
                    {
                        FamilyParameter fparam = document.FamilyManager.GetAssociatedFamilyParameter(mparam);
                        if (fparam != null)
                        {
                            // Once an association is found the plain-material branch below is
                            // skipped, even if the id does not resolve to a Material, so both
                            // outputs can stay null in that case.
                            isAssociatedFamilyParameter = true;
                            ElementId materialId = mparam.AsElementId();
                            if (document.GetElement(materialId) is Autodesk.Revit.DB.Material material)
                            {
                                envFamilyAssociatedMaterialParameter = new EnvFamilyAssociatedMaterialParameter();
                                envFamilyAssociatedMaterialParameter.ParameterName = fparam.Definition.Name;
                                envFamilyAssociatedMaterialParameter.Id = fparam.Id;
                                EnvMaterial envAssociatedMaterial = new EnvMaterial(material);
                                envFamilyAssociatedMaterialParameter.Material = envAssociatedMaterial;
                            }
                        }
                    }

                    if (!isAssociatedFamilyParameter)
                    {
                        ElementId materialId = mparam.AsElementId();
                        if (document.GetElement(materialId) is Autodesk.Revit.DB.Material material)
                        {
                            envMaterial = new EnvMaterial(material);
                        }
                    }
                }
            }
        }

        public static void CreateMaterialFamilyParameters(Document familyDocument, EnvPlantingGeometry envPlantingGeometry)
        {
            Transaction t = new Transaction(familyDocument);
            try
            {
                t.Start("Create material Family Parameters");

                foreach (var parameter in envPlantingGeometry.FamilyMaterialParameters.Parameters)
                {
                    // Each entry becomes a type-level (isInstance false) family parameter of
                    // material type, grouped under Materials, named as in the source family.
                    FamilyParameter newFamilyParam = familyDocument.FamilyManager.AddParameter(parameter.ParameterName, GroupTypeId.Materials, SpecTypeId.Reference.Material, false);

                    // The material is looked up or created in the family document, so the default
                    // value refers to an element that exists there.
                    ElementId persistedMaterialId = CommonRevitBL.GetOrCreateMaterial(familyDocument, parameter.Material);

                    if (persistedMaterialId != null)
                    {
                        familyDocument.FamilyManager.Set(newFamilyParam, persistedMaterialId);
                    }
                    // NewFamilyId maps the source parameter to its new counterpart;
                    // PaintElementWithMaterial finds the new parameter through it, so this method
                    // must run first for associations to be made.
                    parameter.NewFamilyId = newFamilyParam.Id;
                }

                t.Commit();
            }
            finally
            {
                t.Dispose();
            }
        }

        /// <summary>
        /// Opens no transaction, so the caller must already have one open on elementForPaint's
        /// document.
        /// </summary>
        public static void PaintElementWithMaterial(EnvPlantingGeometry envPlantingGeometry, CombinableElement elementForPaint, EnvGeometryObject objItem)
        {
            if (elementForPaint.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM) is Parameter parameter)
            {
                // An associated family parameter takes priority over a plain material; an element
                // with both gets the association, and one with neither is left unchanged.
                if (objItem.EnvGlobalAssotiatedParameter != null)
                {
                    // objItem's parameter Id comes from the source family, so it is matched
                    // against the Id stored in FamilyMaterialParameters, not against the target
                    // family's parameters.
                    EnvFamilyAssociatedMaterialParameter materialParameter = envPlantingGeometry.FamilyMaterialParameters.Parameters.Where(x => x.Id == objItem.EnvGlobalAssotiatedParameter.Id).FirstOrDefault();

                    if (materialParameter != null)
                    {
                        // The target family parameter is then found by the NewFamilyId that
                        // CreateMaterialFamilyParameters recorded for that entry.
                        FamilyParameter newFamilyParameter = elementForPaint.Document.FamilyManager.Parameters.Cast<FamilyParameter>().Where(x => x.Id == materialParameter.NewFamilyId).FirstOrDefault();
                        elementForPaint.Document.FamilyManager.AssociateElementParameterToFamilyParameter(parameter, newFamilyParameter);
                    }
                }
                else if (objItem.EnvMaterial != null)
                {
                    ElementId persistedMaterialId = CommonRevitBL.GetOrCreateMaterial(elementForPaint.Document, objItem.EnvMaterial);

                    if (persistedMaterialId != null)
                    {
                        parameter.Set(persistedMaterialId);
                    }
                }
            }
        }

        /// <summary>
        /// All updates share one transaction, so they are committed together. Read-only parameters
        /// are skipped, and values that are not a string, ElementId or double are ignored without
        /// error.
        /// </summary>
        public static void UpdateCurrentParametersValue(Document doc, List<(Parameter Parameter, object ParemeterValue)> parametersToUpdate)
        {
            Transaction tr = new Transaction(doc);
            try
            {
                tr.Start("Mod Instance Param");
                foreach ((Parameter Parameter, object ParemeterValue) parameter in parametersToUpdate)
                {
                    if (!parameter.Parameter.IsReadOnly)
                    {
                        if (parameter.ParemeterValue is string)
                        {
                            string strVal = parameter.ParemeterValue as string;
                            // A string is first parsed as a display value in document units, so
                            // "1500" on a length parameter is read in the project's display unit;
                            // if parsing is rejected, the raw text is stored instead, as for text
                            // parameters.
                            bool setStrValue = parameter.Parameter.SetValueString(strVal);
                            if (!setStrValue)
                            {
                                parameter.Parameter.Set(strVal);
                            }
                        }
                        else if (parameter.ParemeterValue is ElementId id)
                        {
                            parameter.Parameter.Set(id);
                        }
                        else if (parameter.ParemeterValue is double)
                        {
                            // A double is written as is, so it must already be in Revit internal
                            // units.
                            double val = (double)parameter.ParemeterValue;
                            parameter.Parameter.Set(val);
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
        /// Builds one EnvPlantingParameter per parameter of the symbol, including parameters with
        /// no value, which get a null value.
        /// </summary>
        public static List<EnvPlantingParameter> GetAllFamilyTypeParametersForCurrentSymbol(FamilySymbol symbolItem, Dictionary<ElementId, ElementType> allTypesCache = null)
        {
            List<EnvPlantingParameter> parametersList = new List<EnvPlantingParameter>();
            ParameterSet parameters = symbolItem.Parameters;

            foreach (Parameter parameterItem in parameters)
            {
                object paramValue = null;
                // Value priority: measurable specs give the raw double in internal units;
                // otherwise a non-empty AsString; otherwise a non-empty AsValueString, such as the
                // formatted text of a non-text value. A parameter matching none of these gets
                // null.
                if (UnitUtils.IsMeasurableSpec(parameterItem.Definition.GetDataType()))
                {
                    paramValue = parameterItem.AsDouble();
                }
                else if (!string.IsNullOrEmpty(parameterItem.AsString()))
                {
                    paramValue = parameterItem.AsString();
                }
                else if (!string.IsNullOrEmpty(parameterItem.AsValueString()))
                {
                    paramValue = parameterItem.AsValueString();
                }

                EnvPlantingParameter parameter = new EnvPlantingParameter(symbolItem, parameterItem, paramValue, allTypesCache);
                parametersList.Add(parameter);
            }

            return parametersList;
        }

        /// <summary>
        /// Lists the type parameters a new planting type can have: editable built-in ones from the
        /// family template, project parameters type-bound to Planting, and two synthetic entries
        /// for type mark and type name.
        /// </summary>
        public static List<EnvPlantingParameter> GetAllFamilyTypeParametersForTheNewSymbol(Document doc)
        {
            List<EnvPlantingParameter> parametersList = new List<EnvPlantingParameter>();

            // A throwaway family document is created from the configured template only to read its
            // default family parameters, and it is closed without saving once they are read.
            Document newFamilyDocument = doc.Application.NewFamilyDocument(ApplicationSettings.FamilyTemplate);
            FamilyParameterSet parameters = newFamilyDocument.FamilyManager.Parameters;

            foreach (FamilyParameter parameterItem in parameters)
            {
                // Keeps only parameters a user can set per type: not read-only, not formula-driven
                // and not instance parameters.
                if (!parameterItem.IsReadOnly && !parameterItem.IsDeterminedByFormula && !parameterItem.IsInstance)
                {
                    EnvPlantingParameter parameter = new EnvPlantingParameter(doc, parameterItem);
                    parametersList.Add(parameter);
                }
            }
            newFamilyDocument.Close(saveModified: false);

            // The binding map is keyed by definition id text, so each ParameterElement below is
            // matched by its own Id as text.
            Dictionary<string, Binding> bindingMapToPair = GetBindingPairFromCurrentDocument(doc);

            List<Element> parameters2 = new FilteredElementCollector(doc)
                .WhereElementIsNotElementType()
                .OfClass(typeof(ParameterElement))     // Define filter as a class of objects
                .ToList();                              // Create list of elements parameters 

            foreach (ParameterElement parameterItem in parameters2)
            {
                if (CheckIfFamilySpecificParameterNameTypeIsCurrent(bindingMapToPair, parameterItem.Id.ToString()))
                {
                    EnvPlantingParameter parameter = new EnvPlantingParameter(doc, parameterItem);
                    parametersList.Add(parameter);
                }
            }
            // The two appended entries are flag-driven models for type mark and type name rather
            // than real parameter elements.
            parametersList.Add(new EnvPlantingParameter(doc, ParameterModeSettings.TYPE_PARAMETER_NAME, isTypeName: false, isTypeMark: true));
            parametersList.Add(new EnvPlantingParameter(doc, ParameterModeSettings.TYPE_NAME_PARAMETER_NAME, isTypeName: true, isTypeMark: false));
            return parametersList;
        }

        /// <summary>
        /// Maps each internal definition's id, as text, to its binding, so later lookups can work
        /// from a ParameterElement Id alone. Definitions that are not InternalDefinition are
        /// skipped, and an empty binding map gives an empty dictionary.
        /// </summary>
        private static Dictionary<string, Binding> GetBindingPairFromCurrentDocument(Document document)
        {
            Dictionary<string, Binding> parameterBindings = new Dictionary<string, Binding>();

            BindingMap bindingMap = document.ParameterBindings;
            int paramCount = bindingMap.Size;

            if (0 < paramCount)
            {
                DefinitionBindingMapIterator iter = bindingMap.ForwardIterator();

                while (iter.MoveNext())
                {
                    if (iter.Key is InternalDefinition def)
                    {
                        Binding binding = iter.Current as Binding;

                        if (def != null)
                        {
                            parameterBindings.Add(def.Id.ToString(), binding);
                        }
                    }
                }
            }

            return parameterBindings;
        }

        /// <summary>
        /// Returns true only when the id has a TypeBinding whose categories include Planting;
        /// instance bindings, other categories and unknown ids give false.
        /// </summary>
        private static bool CheckIfFamilySpecificParameterNameTypeIsCurrent(Dictionary<string, Binding> bindingsPair, string id)
        {
            bool bindMapVisible = false;
            Binding binding = null;
            if (bindingsPair.TryGetValue(id, out binding))
            {
                if (binding is TypeBinding typeBinding)
                {
                    foreach (Category category in typeBinding.Categories)
                    {
                        bool isCurrentCategory = category.Id.Equals(new ElementId(BuiltInCategory.OST_Planting));

                        if (isCurrentCategory)
                        {
                            return true;
                        }
                    }
                }
            }
            return bindMapVisible;
        }

        /// <summary>
        /// Collects shared parameters whose data type is Image and that are type-bound to the
        /// Planting category; shared parameters without a definition are skipped.
        /// </summary>
        public static List<EnvImageParameter> GetAllImageParameters(Document doc)
        {
            List<EnvImageParameter> parametersList = new List<EnvImageParameter>();

            Dictionary<string, Binding> bindingMapToPair = GetBindingPairFromCurrentDocument(doc);

            List<Element> parameters = new FilteredElementCollector(doc)
                .WhereElementIsNotElementType()
                .OfClass(typeof(SharedParameterElement))     // Define filter as a class of objects
                .ToList();                              // Create list of elements parameters 

            foreach (SharedParameterElement parameterItem in parameters)
            {
                var definition = parameterItem.GetDefinition();

                if (definition != null)
                {
                    ForgeTypeId forgeTypeId = definition.GetDataType();
                    // The spec is compared by its TypeId string, which identifies the data type.
                    bool isImageType = string.Equals(forgeTypeId.TypeId, SpecTypeId.Reference.Image.TypeId);

                    if (isImageType)
                    {
                        bool isAssigned = CheckIfFamilySpecificParameterNameTypeIsCurrent(bindingMapToPair, parameterItem.Id.ToString());

                        if (isAssigned)
                        {
                            EnvImageParameter parameter = new EnvImageParameter(parameterItem);
                            parametersList.Add(parameter);
                        }
                    }
                }
            }

            return parametersList;
        }

        /// <summary>
        /// For each pending image parameter model, this creates a shared parameter definition with
        /// the model's GUID, binds it to Planting types, moves it to the Graphics group and writes
        /// the new element Id back onto the model.
        /// </summary>
        public static void CreateImageSharedParameterFromVirtual(Document doc, List<EnvPlantingParameter> virtualParameters)
        {
            foreach (EnvPlantingParameter parameterModel in virtualParameters)
            {
                // An ExternalDefinition can only be created through a shared parameter file. An
                // empty temporary file is swapped in here, and the configured path is restored
                // right after the definition is created.
                string oldPath = doc.Application.SharedParametersFilename;
                string tempFile = System.IO.Path.GetTempFileName() + ".txt";
                using (System.IO.FileStream fs = System.IO.File.Create(tempFile)) { }
                doc.Application.SharedParametersFilename = tempFile;

                ExternalDefinitionCreationOptions defOptions = new ExternalDefinitionCreationOptions(parameterModel.Name, SpecTypeId.Reference.Image)
                {
                    GUID = parameterModel.SharedGuid,
                    Visible = true,
                    UserModifiable = true
                };

                ExternalDefinition externalDefinition = doc.Application.OpenSharedParameterFile().Groups.Create("PlantingImageParameter").Definitions.Create(defOptions) as ExternalDefinition;
                doc.Application.SharedParametersFilename = oldPath;

                System.IO.File.Delete(tempFile);
                Category category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Planting);
                CategorySet categories = doc.Application.Create.NewCategorySet();
                categories.Insert(category);
                TypeBinding typeBinding = doc.Application.Create.NewTypeBinding(categories);

                Transaction transaction = default;

                transaction = new Transaction(doc);
                transaction.Start("Sample Transaction");

                // Inserting the definition with a type binding adds it as a type parameter to
                // every Planting family in the document; the regeneration makes the new element
                // available to the collector below.
                doc.ParameterBindings.Insert(externalDefinition, typeBinding);
                doc.Regenerate();
                transaction.Commit();

                FilteredElementCollector col = new FilteredElementCollector(doc)
                       .WhereElementIsNotElementType();

                // The parameter element created by the binding is located by GUID, because the
                // definition itself carries no document element Id.
                SharedParameterElement parameterElement = col.OfClass(typeof(SharedParameterElement)).Cast<SharedParameterElement>().Where(x => x.GuidValue == parameterModel.SharedGuid).FirstOrDefault();

                InternalDefinition paramDef = parameterElement.GetDefinition();

                if (paramDef != null)
                {
                    Transaction t = new Transaction(doc);
                    try
                    {
                        t.Start("Modify Shared Parameter Types");
                        // The group change runs in its own transaction after the binding has been
                        // committed.
                        paramDef.SetGroupTypeId(GroupTypeId.Graphics);
                        t.Commit();
                    }
                    finally
                    {
                        t.Dispose();
                    }
                }

                if (parameterElement != null)
                {
                    // Storing the Id turns the in-memory model into one backed by a document
                    // element.
                    parameterModel.Id = parameterElement.Id;
                }
            } 
        }

        /// <summary>
        /// Builds only an in-memory image parameter model; nothing is written to the document until
        /// CreateImageSharedParameterFromVirtual processes it.
        /// </summary>
        public static EnvPlantingParameter CreateNewImageSharedParameter(Document doc, string parameterName)
        {
            EnvPlantingParameter parameterModel = new EnvPlantingParameter(doc, parameterName, TempParameterMode.Image);
            
            return parameterModel;
        }

        /// <summary>
        /// Returns true when the name is used by a shared parameter in the document or by a pending
        /// model not yet created; the comparison is exact and case-sensitive.
        /// </summary>
        public static bool CheckIfSharedParameterWithThisNameAlreadyExists(Document doc, IEnumerable<EnvPlantingParameter> alreadyCreatedParameters, string parameterName)
        {
            bool flag = false;
            FilteredElementCollector col = new FilteredElementCollector(doc)
                .WhereElementIsNotElementType();

            List<Autodesk.Revit.DB.Element> shparameter = col.OfClass(typeof(SharedParameterElement)).ToList();
            flag = shparameter.Any(x => x.Name == parameterName);

            if (!flag)
            {
                flag = alreadyCreatedParameters.Any(x => x.Name == parameterName);
            }

            return flag;
        }

        /// <summary>
        /// Reopens the selected symbol's family for editing, links material parameters of nested
        /// graphics families to family parameters, and reloads the family into doc. With a single
        /// type, the values are set once on that type.
        /// </summary>
        public static void SetMaterials(Document doc, EnvPlantingFamilySymbol selectedFamilySymbol, List<EnvAddedGraphics> addedGraphicsFamilies)
        {
            if (doc.GetElement(selectedFamilySymbol.Id) is FamilySymbol familySymbolItem)
            {
                Document richeckFamDocument = doc.EditFamily(familySymbolItem.Family);

                // With several types, each type is made current in turn because family parameter
                // values are stored per type. For types A, B and C, A's pass collects (parameter,
                // material) pairs, and B and C are then set to the same materials.
                if (richeckFamDocument.FamilyManager.Types.Size > 1)
                {
                    List<(ElementId LineId, ElementId MaterialId)> setValueToFamilyParameters = new List<(ElementId LineId, ElementId MaterialId)>();
                    foreach (FamilyType familyTypeItem in richeckFamDocument.FamilyManager.Types)
                    {
                        Transaction t = new Transaction(richeckFamDocument);
                        try
                        {
                            t.Start("Modify Family Type");
                            richeckFamDocument.FamilyManager.CurrentType = familyTypeItem;
                            t.Commit();
                        }
                        finally
                        {
                            t.Dispose();
                        }

                        // The pairs are collected on the first type only; if that pass yields no
                        // pairs, the next type runs the collection again.
                        if (setValueToFamilyParameters.Count == 0)
                        {
                            setValueToFamilyParameters = GetValuesToSetOnReload(richeckFamDocument, addedGraphicsFamilies);
                        }
                        else
                        {
                            SetValuesOnCurrentReloadedFamily(richeckFamDocument, setValueToFamilyParameters);
                        }
                    }
                }
                else
                {
                    GetValuesToSetOnReload(richeckFamDocument, addedGraphicsFamilies);
                }

                // The edited family is loaded back into the project document and closed, so its
                // changes reach the project.
                LoadReceipeIntoGraphics(doc, richeckFamDocument);
            }
        }

        /// <summary>
        /// Any exception from loading or closing is swallowed, so the caller gets no signal of
        /// failure.
        /// </summary>
        private static void LoadReceipeIntoGraphics(Document doc, Document familyDocument)
        {
            try
            {
                familyDocument.LoadFamily(doc, new FamilyLoadOptions());
                familyDocument.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reapplies collected material ids to the current type. Pairs with null or invalid ids are
        /// skipped, as are parameter ids that no longer exist in the family; each value is set in
        /// its own transaction.
        /// </summary>
        private static void SetValuesOnCurrentReloadedFamily(Document familyDocument, List<(ElementId LineId, ElementId MaterialId)> setValueToFamilyParameters)
        {
            foreach ((ElementId LineId, ElementId MaterialId) parameterSetting in setValueToFamilyParameters)
            {
                if (parameterSetting.LineId != null && parameterSetting.MaterialId != null)
                {
                    if (!parameterSetting.LineId.Equals(ElementId.InvalidElementId) && !parameterSetting.MaterialId.Equals(ElementId.InvalidElementId))
                    {
                        FamilyParameter modifiedFamilyParameter = familyDocument.FamilyManager.Parameters.Cast<FamilyParameter>().Where(x => x.Id == parameterSetting.LineId).FirstOrDefault();

                        if (modifiedFamilyParameter != null)
                        {
                            Transaction t = new Transaction(familyDocument);
                            try
                            {
                                t.Start("Modify Family Parameter Value");
                                familyDocument.FamilyManager.Set(modifiedFamilyParameter, parameterSetting.MaterialId);
                                t.Commit();
                            }
                            finally
                            {
                                t.Dispose();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each added graphics family, finds the nested family by name and mirrors every
        /// material parameter of its first symbol as a family parameter of the same name. It copies
        /// the nested value, associates the two, and returns the (family parameter, material) pairs
        /// it set.
        /// </summary>
        private static List<(ElementId Id, ElementId MaterialId)> GetValuesToSetOnReload(Document familyDocument, List<EnvAddedGraphics> addedGraphicsFamilies)
        {
            List<(ElementId LineId, ElementId MaterialId)> setValueToFamilyParameters = new List<(ElementId LineId, ElementId MaterialId)>();

            foreach (EnvAddedGraphics addedGraphicItem in addedGraphicsFamilies)
            {
                // The lookup name is chosen in order 2D, then 3D, then filled region, so an entry
                // with both 2D and 3D names is matched by its 2D name only.
                string familyName = GetOnlyNotNullFamilyNameFromFamiliesList(addedGraphicItem);

                Element element = new FilteredElementCollector(familyDocument)
                .OfClass(typeof(Family))
                .Where(x => x.Name == familyName)
                .FirstOrDefault();

                if (element is Family createdFamily)
                {
                    // Only the first symbol of the nested family is read, and First() throws if
                    // the family has no symbols.
                    FamilySymbol firstSybmol = familyDocument.GetElement(createdFamily.GetFamilySymbolIds().First()) as FamilySymbol;

                    foreach (Parameter parameter in firstSybmol.Parameters)
                    {
                        bool isMaterialParameter = false;

                        ForgeTypeId parameterFamilyType = parameter.Definition.GetDataType();

                        if (parameterFamilyType.NameEquals(SpecTypeId.Reference.Material))
                        {
                            isMaterialParameter = true;
                        }

                        if (isMaterialParameter)
                        {
                            string lineColorName = parameter.Definition.Name;

                            FamilyParameter lineColorFamilyParameter = null;

                            // A family parameter with the same name is reused, so several nested
                            // families with equally named material parameters share one family
                            // parameter.
                            if (familyDocument.FamilyManager.Parameters.Cast<FamilyParameter>().Any(x => x.Definition.Name == lineColorName))
                            {
                                lineColorFamilyParameter = familyDocument.FamilyManager.Parameters.Cast<FamilyParameter>().Where(x => x.Definition.Name == lineColorName).FirstOrDefault();
                            }
                            else
                            {
                                Transaction t = new Transaction(familyDocument);
                                try
                                {
                                    t.Start("Created Family Parameter");
                                    // Otherwise a new type-level material parameter is created
                                    // under the Materials group.
                                    lineColorFamilyParameter = familyDocument.FamilyManager.AddParameter(lineColorName, GroupTypeId.Materials, SpecTypeId.Reference.Material, false);
                                    t.Commit();
                                }
                                finally
                                {
                                    t.Dispose();
                                }
                            }

                            bool isLineColorMaterialParameter = false;
                            // A reused parameter may have a different data type; the value is only
                            // copied when it is a material parameter.
                            ForgeTypeId lineColorParameterType = lineColorFamilyParameter.Definition.GetDataType();

                            if (lineColorParameterType.NameEquals(SpecTypeId.Reference.Material))
                            {
                                isLineColorMaterialParameter = true;
                            }
                            if (isLineColorMaterialParameter)
                            {
                                ElementId id = parameter.AsElementId();

                                if (id != null)
                                {
                                    // Only a valid material id is recorded and set, so nested
                                    // parameters with no material leave the family parameter's
                                    // current value alone.
                                    if (!id.Equals(ElementId.InvalidElementId))
                                    {
                                        Transaction t = new Transaction(familyDocument);
                                        try
                                        {
                                            t.Start("Set Value");
                                            // The pair is recorded before the value is set, so it
                                            // is in the returned list even if the set call throws.
                                            setValueToFamilyParameters.Add(new(lineColorFamilyParameter.Id, id));
                                            familyDocument.FamilyManager.Set(lineColorFamilyParameter, id);
                                            t.Commit();
                                        }
                                        finally
                                        {
                                            t.Dispose();
                                        }
                                    }
                                }
                            }

                            Transaction t2 = new Transaction(familyDocument);
                            try
                            {
                                t2.Start("Set Association Parameter");
                                // The association is made whether or not a value was copied, so
                                // the nested parameter is driven by the family parameter from then
                                // on.
                                familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter(parameter, lineColorFamilyParameter);
                                t2.Commit();
                            }
                            finally
                            {
                                t2.Dispose();
                            }
                        }
                    }
                }
            }

            return setValueToFamilyParameters;
        }
        /// <summary>
        /// Returns the first non-empty name of 2D and 3D, falling back to the filled-region name
        /// even if that one is null or empty.
        /// </summary>
        private static string GetOnlyNotNullFamilyNameFromFamiliesList(EnvAddedGraphics addedGraphic)
        {
            string familyName;

            if (!string.IsNullOrEmpty(addedGraphic.FamilyName2D))
            {
                familyName = addedGraphic.FamilyName2D;
            }
            else if (!string.IsNullOrEmpty(addedGraphic.FamilyName3D))
            {
                familyName = addedGraphic.FamilyName3D;
            }
            else
            {
                familyName = addedGraphic.FamilyNameFilledRegion;
            }

            return familyName;
        }

        /// <summary>
        /// Renames the document symbol to the edited value and, once that is committed, copies the
        /// stored name back into the model so both agree. If Revit rejects the name, the exception
        /// leaves the transaction uncommitted and the model unchanged.
        /// </summary>
        public static void UpdateCurrentTypeNameParameterValue(Document doc, EnvPlantingFamilySymbol symbol, EnvPlantingParameter modifiedTypeParameter)
        {
            if (doc.GetElement(symbol.Id) is FamilySymbol familySymbol)
            {
                Transaction t = new(doc);
                try
                {
                    t.Start("Set Type Name");
                    familySymbol.Name = modifiedTypeParameter.Value;
                    t.Commit();
                    symbol.Name = familySymbol.Name;
                }
                finally
                {
                    t.Dispose();
                }
            }
        }

        /// <summary>
        /// A missing style parameter or a value of 0 counts as visible; any other value is passed
        /// to the detail-level check together with the view's level.
        /// </summary>
        public static bool CheckIfCurrentInstanceIsVisibleOnCurrentDetail(FamilyInstance instanceItem, ViewDetailLevel viewDetailLevel)
        {
            if (instanceItem.get_Parameter(BuiltInParameter.MODEL_GRAPHICS_STYLE) is Parameter parameter)
            {
                int currentDetailLevel = parameter.AsInteger();
                if (currentDetailLevel != 0)
                {
                    return RevitElementVisibilityUtils.IsElementVisibleOnCurrentDetailLevel(currentDetailLevel, viewDetailLevel);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the ImageType id for the model: an existing one when the model already holds a
        /// valid ImageTypeId, otherwise a new linked image created from Path. It returns
        /// InvalidElementId when neither applies.
        /// </summary>
        public static ElementId SetAssociateImageParameter(Document document, EnvPlantingParameter imageParameter)
        {
            ImageType imageType = default;
            bool isImageChanged = false;
            imageType = null;
            ElementId imageValueId = ElementId.InvalidElementId;

            if (imageParameter.ImageValue.ImageTypeId != null)
            {
                // An id that does not resolve to an ImageType yields InvalidElementId, and no new
                // image is created in that case.
                if (!imageParameter.ImageValue.ImageTypeId.Equals(ElementId.InvalidElementId))
                {
                    isImageChanged = true;
                    imageType = document.GetElement(imageParameter.ImageValue.ImageTypeId) as ImageType;
                }
            }

            if (!isImageChanged)
            {
                // A new image is created only when the model has an image source and a non-empty
                // path.
                if (imageParameter.ImageValue.ImageSource != null)
                {
                    if (!string.IsNullOrEmpty(imageParameter.ImageValue.Path))
                    {
                        Transaction transaction = default;

                        transaction = new Transaction(document);
                        try
                        {
                            transaction.Start("Create New Image");

                            try
                            {
                                // The image is created as a link to the file at Path, not
                                // embedded.
                                ImageTypeOptions imgOptions = new ImageTypeOptions(imageParameter.ImageValue.Path, false, ImageTypeSource.Link);
                                imageType = ImageType.Create(document, imgOptions);

                                // Writing the new id back makes later calls reuse this ImageType
                                // instead of creating another.
                                imageParameter.ImageValue.ImageTypeId = imageType.Id;
                            }
                            catch (Exception)
                            {
                            }

                            transaction.Commit();
                        }
                        finally
                        {
                            transaction.Dispose();
                        }
                    }
                }
            }

            if (imageType != null)
            {
                imageValueId = imageType.Id;
            }

            return imageValueId;
        }

        /// <summary>
        /// Resolves or creates the ImageType for each model as SetAssociateImageParameter does,
        /// then writes it to the symbol's parameter with the model's shared GUID. All transactions
        /// are assimilated into one undo step.
        /// </summary>
        public static void SetAssociateImageParameters(Document document, ElementId symbolId, List<EnvPlantingParameter> imageParameters)
        {
            ImageType imageType = default;

            TransactionGroup transGroup = new TransactionGroup(document);
            try
            {
                transGroup.Start("Set Image Parameter");

                foreach (EnvPlantingParameter imageParameter in imageParameters)
                {
                    bool isImageChanged = false;
                    // Reset for every parameter, so an image from a previous iteration never
                    // carries over to the next parameter.
                    imageType = null;

                    if (imageParameter.ImageValue.ImageTypeId != null)
                    {
                        if (!imageParameter.ImageValue.ImageTypeId.Equals(ElementId.InvalidElementId))
                        {
                            isImageChanged = true;
                            imageType = document.GetElement(imageParameter.ImageValue.ImageTypeId) as ImageType;
                        }
                    }

                    if (!isImageChanged)
                    {
                        if (imageParameter.ImageValue.ImageSource != null)
                        {
                            if (!string.IsNullOrEmpty(imageParameter.ImageValue.Path))
                            {
                                Transaction transaction = default;

                                transaction = new Transaction(document);
                                try
                                {
                                    transaction.Start("Create New Image");

                                    try
                                    {
                                        ImageTypeOptions imgOptions = new ImageTypeOptions(imageParameter.ImageValue.Path, false, ImageTypeSource.Link);
                                        imageType = ImageType.Create(document, imgOptions);

                                        imageParameter.ImageValue.ImageTypeId = imageType.Id;
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    transaction.Commit();
                                }
                                finally
                                {
                                    transaction.Dispose();
                                }
                            }

                        }
                    }

                    Element element = document.GetElement(symbolId);

                    if (element != null)
                    {
                        if (element is FamilySymbol familySymbol)
                        {
                            // The parameter is looked up by shared GUID, so a symbol whose family
                            // lacks it is skipped.
                            if (familySymbol.get_Parameter(imageParameter.SharedGuid) is Parameter parameter)
                            {
                                Transaction transaction = default;

                                transaction = new Transaction(document);
                                try
                                {
                                    transaction.Start("Set new family symbol parameter value");

                                    if (imageType != null)
                                    {
                                        parameter.Set(imageType.Id);
                                    }
                                    else
                                    {
                                        // With no image resolved, the value is cleared to
                                        // InvalidElementId instead of keeping the old one.
                                        parameter.Set(ElementId.InvalidElementId);
                                    }

                                    transaction.Commit();
                                }
                                finally
                                {
                                    transaction.Dispose();
                                }
                            }
                        }
                    }
                }

                // Assimilate merges the inner transactions into one entry; if an exception skips
                // this line, disposing the group rolls them all back.
                transGroup.Assimilate();
            }
            finally
            {
                transGroup.Dispose();
            }
        }
    }
}
