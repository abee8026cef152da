/*
 * Rebuilds the graphics of a planting family in Revit and manages the temporary preview copy
 * edited along the way. CreateTemporaryPreviewCopyOfSelectedFamily saves the selected family to a
 * temp .rfa, loads it back, and keeps the loaded symbol id and path in an EnvRecoveryStorage.
 * UpdateFamilyGeometry opens that preview family and deletes old planes, 2D models or 3D symbols.
 * It then nests new RPC, symbol and filled-region families and loads the result back while saving
 * it over the stored path. Families added by those steps are recorded in the caller's
 * addedGraphicsFamilies list, which later steps read.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Entities;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlantingFamilyManager.Main
{
    /// <summary>
    /// Holds no state of its own besides three constant parameter ids. Results pass between steps
    /// through the caller's EnvAddedGraphics list and the EnvRecoveryStorage kept on the selected
    /// symbol.
    /// </summary>
    public static class FamilesBL
    {
        /// <summary>
        /// Built-in parameters addressed by raw numeric id. This one is read on the owner family
        /// element: EditImportModelsNaming sets it to 3 unless it already holds 3, and
        /// CreateUpdatedRPC sets it to 4 on a newly created family.
        /// </summary>
        private const BuiltInParameter FamilyContentTypeParameter = (BuiltInParameter)(-1005196);
        /// <summary>
        /// Looked up through the family manager of the new RPC family, where CreateUpdatedRPC
        /// writes the item's RpcId into it if the parameter exists.
        /// </summary>
        private const BuiltInParameter RpcIdParameter = (BuiltInParameter)(-1005195);
        /// <summary>
        /// Looked up both on a loaded nested symbol and in the host family manager. When both exist
        /// they are associated, so the nested symbol's value is driven by the host family
        /// parameter.
        /// </summary>
        private const BuiltInParameter AssociatedTypeParameter = (BuiltInParameter)(-1005193);

        /// <summary>
        /// Rebuilds the family of recoveryStorage.SymbolIdForPreview from the collection's items,
        /// adding the names of the families it nests to addedGraphicsFamilies. It then loads the
        /// result into doc and saves it over recoveryStorage.PathForFamilyInTemp. The symbol id
        /// must resolve to a FamilySymbol. doc must have no open transaction, because EditFamily is
        /// called on it.
        /// </summary>
        public static void UpdateFamilyGeometry(
            Document doc,
            EnvRecoveryStorage recoveryStorage,
            EnvFamilyGeometriesForCombineCollection envFamilyGeometriesForCombineCollection,
            List<EnvAddedGraphics> addedGraphicsFamilies)
        {
            Document doc_Family;
            List<ElementId> elementIds_PlanesAnd2dModels;
            List<ElementId> elementIds_3dSymbols;
            // Each flag is true when at least one item of ToCombineList has that kind, and an
            // empty list leaves all three false. The cast on IsPlane needs every item's IsPlane to
            // hold a value.
            bool is3D = envFamilyGeometriesForCombineCollection.ToCombineList.Any(x => x.Is3D);
            bool is2DModel = envFamilyGeometriesForCombineCollection.ToCombineList.Any(x => x.Is2DModel);
            bool isPlane = envFamilyGeometriesForCombineCollection.ToCombineList.Any(x => (bool)x.IsPlane);

            // The symbol comes from the recovery storage, so the family edited is the copy that
            // CreateTemporaryPreviewCopyOfSelectedFamily or ReloadPreviewFamily stored there.
            FamilySymbol familySymbol = doc.GetElement(recoveryStorage.SymbolIdForPreview) as FamilySymbol;

            bool hasVirtualPlantType = false;

            // Captures the type name, not the family name, before editing. EditImportModelsNaming
            // uses it to pick the matching type inside the family document.
            string familyNameForSave = familySymbol.Name;
            doc_Family = doc.EditFamily(familySymbol.Family);
            // Nested instances whose family name contains PlantTypVirtual are deleted in their own
            // committed transaction before any decision is made. Their presence alone forces the
            // edit below.
            hasVirtualPlantType = RemoveVirtualPlantTypeInstances(doc_Family);

            // An edit is needed for a 3D or plane item, a custom filled region, removed virtual
            // instances or a set symbol size. A request of only 2D-model items with none of these
            // closes the family unchanged.
            bool needEdit = (is3D || isPlane || envFamilyGeometriesForCombineCollection.FilledRegionCustom != null) || hasVirtualPlantType || envFamilyGeometriesForCombineCollection.IsSymbolSizeSetted;

            if (needEdit)
            {
                //import by name
                if (is3D)
                {
                    // Runs before the ids are collected, in its own transaction on the family
                    // document, outside the group started below.
                    EditImportModelsNaming(doc_Family, familyNameForSave);
                }

                // Both lists are taken before deletion so the first transaction knows what to
                // remove. One holds planting elements with real geometry in the Ref. Level view;
                // the other holds that view's generic-model elements not in the first list.
                elementIds_PlanesAnd2dModels = GetElementIds_PlaneAnd2DModel_InFamily(doc_Family, false);
                elementIds_3dSymbols = GetElementIds_3DSymbol_InFamily(doc_Family, elementIds_PlanesAnd2dModels);

                // Gathers the transactions below so that Assimilate merges them into one undo step
                // in the family document.
                using (TransactionGroup tg = new TransactionGroup(doc_Family))
                {
                    tg.Start("....");
                    using (Transaction t = new Transaction(doc_Family))
                    {
                        t.Start(RevitRepository.TransactionNameSpellingCorrecter);
                        try
                        {
                            // Existing 3D symbols are deleted whenever any item is a plane.
                            if ((isPlane || envFamilyGeometriesForCombineCollection.FilledRegionCustom != null) && isPlane)
                            {
                                doc_Family.Delete(elementIds_3dSymbols);
                            }
                        }
                        catch (Exception) { }
                        // When a 3D item is requested, existing planes and 2D models are deleted.
                        // The two deletions sit in separate try blocks, so a failure in one still
                        // lets the other run and the transaction commit.
                        try
                        {
                            if (is3D)
                            {
                                doc_Family.Delete(elementIds_PlanesAnd2dModels);
                            }
                        }
                        catch (Exception) { }
                        t.Commit();
                    }

                    // Collected again because the deletions above can remove either list, leaving
                    // the earlier ids stale.
                    elementIds_PlanesAnd2dModels = GetElementIds_PlaneAnd2DModel_InFamily(doc_Family, false);
                    elementIds_3dSymbols = GetElementIds_3DSymbol_InFamily(doc_Family, elementIds_PlanesAnd2dModels);

                    // Records the names of the nested families still present as Existing2DSymbols
                    // before their planes are stripped. CreateCustomFilledRegion later sizes the
                    // region from them.
                    AddExistingSymbolsToAddedGraphics(doc_Family, elementIds_3dSymbols, addedGraphicsFamilies);

                    // Cleans planting geometry out of each nested family. It may show a dialog and
                    // reloads changed families into doc_Family.
                    RemovePlanesFromNestedSymbols(doc_Family, elementIds_3dSymbols);

                    // Visibility of existing planes and 2D models is only adjusted when no 3D item
                    // is requested, since a 3D item already caused their deletion above.
                    if (!is3D)
                    {
                        // Example: a plane item with no 2D model makes the remaining planes
                        // visible. A 2D model or removed virtual instances, with planes left and
                        // no 3D symbols, hides them instead. SetElementsVisibility relies on the
                        // transaction opened around it.
                        if (!is2DModel && (isPlane || envFamilyGeometriesForCombineCollection.FilledRegionCustom != null))
                        {
                            using (Transaction t = new Transaction(doc_Family))
                            {
                                t.Start(RevitRepository.TransactionNameSpellingCorrecter);
                                SetElementsVisibility(doc_Family, elementIds_PlanesAnd2dModels, true);
                                t.Commit();
                            }
                        }
                        else if ((is2DModel || hasVirtualPlantType) && elementIds_PlanesAnd2dModels.Any() && !elementIds_3dSymbols.Any())
                        {
                            using (Transaction t = new Transaction(doc_Family))
                            {
                                t.Start(RevitRepository.TransactionNameSpellingCorrecter);
                                SetElementsVisibility(doc_Family, elementIds_PlanesAnd2dModels, false);
                                t.Commit();
                            }
                        }
                    }


                    // Items flagged IsNoneItem are skipped. RPC items get a family built from the
                    // template, and the others load their RfaPath. Both receive the post-deletion
                    // 3D symbol ids, whose presence decides how new 3D instances get their
                    // visibility.
                    foreach (var item in envFamilyGeometriesForCombineCollection.ToCombineList)
                    {
                        if (!item.IsNoneItem)
                        {
                            if (item.IsRPC)
                            {
                                CreateUpdatedRPC(doc_Family, item, addedGraphicsFamilies, isPlane, envFamilyGeometriesForCombineCollection, elementIds_3dSymbols);
                            }
                            else
                            {
                                CreateUpdatedSymbol(doc_Family, item, envFamilyGeometriesForCombineCollection.IsSymbolSizeSetted, addedGraphicsFamilies, isPlane, envFamilyGeometriesForCombineCollection, elementIds_3dSymbols);
                            }
                        }
                    }


                    // Built last so the region can size itself from the families the loop above
                    // recorded in addedGraphicsFamilies.
                    if (envFamilyGeometriesForCombineCollection.FilledRegionCustom != null)
                    {
                        CreateCustomFilledRegion(
                            doc_Family,
                            envFamilyGeometriesForCombineCollection.FilledRegionCustom,
                            familySymbol,
                            envFamilyGeometriesForCombineCollection.IsSymbolSizeSetted,
                            envFamilyGeometriesForCombineCollection.SymbolSize,
                            addedGraphicsFamilies
                            );
                    }
                    tg.Assimilate();
                }

                Family family = null;
                try
                {
                    // The edited family replaces its copy in doc through FamilyLoadOptions and is
                    // then saved over the temp path, so a later ReloadPreviewFamily reads this
                    // version. An exception skips the rest of the block. family stays null only
                    // when the load itself failed, and then no refresh happens.
                    family = doc_Family.LoadFamily(doc, new FamilyLoadOptions());

                    SaveAsOptions saveAsOptions = new SaveAsOptions();
                    saveAsOptions.OverwriteExistingFile = true;
                    saveAsOptions.MaximumBackups = 1;

                    doc_Family.SaveAs(recoveryStorage.PathForFamilyInTemp, saveAsOptions);
                    doc_Family.Close();
                }
                catch (Exception) { }

                // The view refresh is requested only when the load returned a family.
                if (family != null)
                {
                    var uidoc = new UIDocument(doc);
                    uidoc.RefreshActiveView();
                }
            }
            else
            {
                // Nothing to change, so the family document is closed without saving. No virtual
                // instances were removed on this path, because removing them would have set
                // needEdit.
                doc_Family.Close(false);
            }
        }

        /// <summary>
        /// Collects the distinct family names of the nested instances among elementIds_3dSymbols
        /// and appends them as one EnvAddedGraphics entry. Ids that are not family instances, or
        /// lack a symbol or family, are skipped. When none qualifies nothing is appended, so no
        /// entry with Existing2DSymbols appears in the list.
        /// </summary>
        private static void AddExistingSymbolsToAddedGraphics(Document doc_Family, List<ElementId> elementIds_3dSymbols, List<EnvAddedGraphics> addedGraphicsFamilies)
        {
            List<string> listNames = null;
            FamilyInstance familyInstance;
            Element elem;

            foreach (ElementId elementId in elementIds_3dSymbols)
            {
                elem = doc_Family.GetElement(elementId);

                familyInstance = elem as FamilyInstance;
                if (familyInstance != null)
                {
                    if (familyInstance.Symbol != null)
                    {
                        if (familyInstance.Symbol.Family != null)
                        {
                            // Created lazily, so a null list means no name was found.
                            if (listNames == null)
                                listNames = new List<string>();

                            listNames.Add(familyInstance.Symbol.Family.Name);
                        }
                    }
                }
            }
            if (listNames != null)
            {
                // Several instances of one nested family give a single name.
                listNames = listNames.Distinct().ToList();
                addedGraphicsFamilies.Add(
                    new EnvAddedGraphics()
                    {
                        Existing2DSymbols = listNames
                    }
                    );
            }
        }

        /// <summary>
        /// Deletes every instance of a nested family whose name contains the case-sensitive text
        /// PlantTypVirtual, and reports whether any were found. The result is true even if the
        /// delete throws, since the exception is caught inside the committed transaction.
        /// </summary>
        private static bool RemoveVirtualPlantTypeInstances(Document doc_Family)
        {
            bool hasVirtualInstances = false;
            List<ElementId> virtualInstanceIds = new FilteredElementCollector(doc_Family)
                .OfClass(typeof(FamilyInstance))
                .Cast<FamilyInstance>()
                .Where(x => x.Symbol != null)
                .Where(x => x.Symbol.Family != null)
                .Where(x => x.Symbol.Family.Name.Contains("PlantTypVirtual"))
                .Select(x => x.Id)
                .ToList();

            if (virtualInstanceIds.Any())
            {
                hasVirtualInstances = true;
                using (Transaction t = new Transaction(doc_Family))
                {
                    t.Start(RevitRepository.TransactionNameSpellingCorrecter);
                    try
                    {
                        doc_Family.Delete(virtualInstanceIds);
                    }
                    catch (Exception) { }
                    t.Commit();
                }
            }
            return hasVirtualInstances;
        }

        /// <summary>
        /// Runs in its own transaction on the family document. With more than one type, the type
        /// whose name equals newFamilyName becomes current; a single type is left as it is.
        /// FamilyContentTypeParameter on the owner family is then set to 3 unless it already holds
        /// 3. A missing owner family or parameter is skipped.
        /// </summary>
        private static void EditImportModelsNaming(Document doc_Family, string newFamilyName)
        {
            using (Transaction t = new Transaction(doc_Family))
            {
                t.Start(RevitRepository.TransactionNameSpellingCorrecter);

                if (doc_Family.FamilyManager.Types.Size > 1)
                {
                    doc_Family.FamilyManager.CurrentType = doc_Family.FamilyManager.Types.Cast<FamilyType>().Where(x => x.Name == newFamilyName).FirstOrDefault();
                }

                Family family = doc_Family.OwnerFamily;
                if (family != null)
                {
                    Parameter needFamilyParameter = family.get_Parameter(FamilyContentTypeParameter);
                    if (needFamilyParameter != null)
                    {
                        bool isAlreadySet = needFamilyParameter.AsInteger() == 3;
                        if (!isAlreadySet)
                        {
                            needFamilyParameter.Set(3);
                        }
                    }
                }

                t.Commit();
            }
        }

        /// <summary>
        /// Rewrites each element's GEOM_VISIBILITY_PARAM value. GetVisibilityFromMagicNumber splits
        /// the current value into a triple of flags, and GetVisibilityParameterValue rebuilds it
        /// with isVisible. Missing elements, elements without the parameter and elements whose
        /// value is 0 are left untouched. The caller must have a transaction open on doc_Family.
        /// </summary>
        private static void SetElementsVisibility(Document doc_Family, List<ElementId> elementIds, bool isVisible)
        {
            Parameter parametr;
            Element elem;

            int visibilityValue;
            (bool, bool, bool) resultVisibilityMN;
            int resultValueVisibilityMN;

            foreach (ElementId elementId in elementIds)
            {
                elem = doc_Family.GetElement(elementId);

                if (elem != null)
                {
                    parametr = elem.get_Parameter(BuiltInParameter.GEOM_VISIBILITY_PARAM);

                    if (parametr != null)
                    {
                        visibilityValue = parametr.AsInteger();
                        if (visibilityValue != 0)
                        {
                            resultVisibilityMN = RevitElementVisibilityUtils.GetVisibilityFromMagicNumber(visibilityValue);
                            resultValueVisibilityMN = RevitElementVisibilityUtils.GetVisibilityParameterValue(resultVisibilityMN, isVisible);
                            parametr.Set(resultValueVisibilityMN);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Получается все созданные реально 2D и 3D контуры
        /// </summary>
        /// <param name="doc_Family"></param>
        /// <param name="includInstancedVisible"></param>
        /// <returns></returns>
        private static List<ElementId> GetElementIds_PlaneAnd2DModel_InFamily(Document doc_Family, bool includInstancedVisible)
        {
            List<ElementId> elementIds_Planes = new List<ElementId>();

            // Takes the first view whose name starts with Ref. Level. First throws
            // InvalidOperationException when the family has no such view.
            var listViewsCollected = new FilteredElementCollector(doc_Family).OfClass(typeof(View)).Cast<View>().Where(x => x.Name.StartsWith("Ref. Level")).First();
            // A view-scoped collector limits the candidates to elements shown in that view, and
            // only non-type elements of the Planting category are kept.
            FilteredElementCollector col = new FilteredElementCollector(doc_Family, listViewsCollected.Id);
            ICollection<Element> elMs = col.WhereElementIsNotElementType().Where(x => x.Category != null).Where(x => x.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Planting).ToList();

            Options m_options = null;
            // With includInstancedVisible the geometry also contains objects hidden in the view,
            // so an element whose only geometry is hidden still counts. UpdateFamilyGeometry
            // passes false, and both nested-family cleanups pass true.
            if (includInstancedVisible)
            {
                m_options = new Options() { View = listViewsCollected, IncludeNonVisibleObjects = true };
            }
            else
            {
                m_options = new Options() { View = listViewsCollected };
            }
            
            // An element is kept only when CheckGeometryValue finds real geometry. A null geometry
            // element excludes it.
            foreach (Element elM in elMs)
            {
                bool _append = false;
                GeometryElement geomElem = elM.get_Geometry(m_options);
                if (geomElem != null)
                {
                    _append = CheckGeometryValue(geomElem);
                }
                if (_append == true)
                {
                    elementIds_Planes.Add(elM.Id);
                }
            }
            return elementIds_Planes;
        }

        /// <summary>
        /// Получаются все элементы 3D которые уже есть в семействе
        /// </summary>
        /// <param name="doc_Family"></param>
        /// <param name="elementIds_Planes"></param>
        /// <returns></returns>
        private static List<ElementId> GetElementIds_3DSymbol_InFamily(Document doc_Family, List<ElementId> elementIds_Planes)
        {
            List<ElementId> elementIds_3dSymbols = new List<ElementId>();
            // This view is matched by Contains, and only non-type elements of the Generic Models
            // category are taken from it.
            var listViewsCollected = new FilteredElementCollector(doc_Family).OfClass(typeof(View)).Cast<View>().Where(x => x.Name.Contains("Ref. Level")).First();
            FilteredElementCollector col = new FilteredElementCollector(doc_Family, listViewsCollected.Id);
            ICollection<Element> elMs = col.WhereElementIsNotElementType().Where(x => x.Category != null).Where(x => x.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel).ToList();
            // Except removes any id already listed as a plane or 2D model and also drops
            // duplicates.
            elementIds_3dSymbols = elMs.Select(x => x.Id).Except(elementIds_Planes).ToList();
            return elementIds_3dSymbols;
        }

        /// <summary>
        /// Builds a new RPC family from ApplicationSettings.FamilyTemplate, writes item.RpcId into
        /// it, saves it through FileSystemBL.CreateTempFamilyForPreview, and loads it into doc,
        /// which here is the family being edited. On a successful load the family is recorded as
        /// FamilyName3D and one instance of it is placed at the origin.
        /// </summary>
        private static void CreateUpdatedRPC(
            Document doc,
            EnvFamilyGeometriesForCombine item,
            List<EnvAddedGraphics> addedGraphicsFamilies,
            bool isPlane,
            EnvFamilyGeometriesForCombineCollection envFamilyGeometriesForCombineCollection,
            List<ElementId> elementIds_3dSymbols
            )
        {
            // A new family document, separate from doc. Each change to it below opens its own
            // transaction on it.
            Document doc_Family = doc.Application.NewFamilyDocument(ApplicationSettings.FamilyTemplate);

            using (Transaction t = new Transaction(doc_Family))
            {
                t.Start(RevitRepository.TransactionNameSpellingCorrecter);
                var famManager = doc_Family.OwnerFamily;
                if (famManager != null)
                {
                    var famParam = ((Element)famManager).get_Parameter(FamilyContentTypeParameter);
                    if (famParam != null)
                    {
                        // Set to 4 on the new family in a transaction committed before the RPC id
                        // is written.
                        famParam.Set(4);
                    }
                }
                t.Commit();
            }
            using (Transaction t = new Transaction(doc_Family))
            {
                t.Start(RevitRepository.TransactionNameSpellingCorrecter);
                FamilyParameter familyParameter = doc_Family.FamilyManager.get_Parameter(RpcIdParameter);
                if (familyParameter != null)
                {
                    doc_Family.FamilyManager.Set(familyParameter, item.RpcId);
                }
                t.Commit();
            }

            string loadPath = FileSystemBL.CreateTempFamilyForPreview(doc_Family, item.FamilyName);

            // Any family in doc named exactly item.FamilyName is deleted first, so the load below
            // does not meet a family of that name already present. A failed delete is ignored.
            using (Transaction t = new Transaction(doc))
            {
                t.Start(RevitRepository.TransactionNameSpellingCorrecter);
                //JustDelete
                var collector_2 = new FilteredElementCollector(doc);
                var elem_2 = collector_2.OfClass(typeof(Family)).Where(x => string.Equals(x.Name, item.FamilyName)).FirstOrDefault();
                if (elem_2 != null)
                {
                    try
                    {
                        doc.Delete(elem_2.Id);
                    }
                    catch { }
                }
                t.Commit();
            }

            Family family = null;
            bool result = false;

            using (Transaction t = new Transaction(doc))
            {
                t.Start(RevitRepository.TransactionNameSpellingCorrecter);
                // When LoadFamily returns false, nothing is recorded and no instance is placed.
                result = doc.LoadFamily(loadPath, new FamilyLoadOptions(), out family);
                if (result)
                {
                    addedGraphicsFamilies.Add(new EnvAddedGraphics()
                    {
                        FamilyName3D = family.Name
                    });

                    // Uses the first symbol id of the loaded family. The symbol is activated
                    // because an instance cannot be placed from an inactive symbol.
                    FamilySymbol familySymbolLoaded = doc.GetElement(family.GetFamilySymbolIds().First()) as FamilySymbol;
                    familySymbolLoaded.Activate();

                    FamilyInstance newSymbol = doc.FamilyCreate.NewFamilyInstance(XYZ.Zero, familySymbolLoaded, StructuralType.NonStructural);

                    int newVisibilityValue;
                    // Example: with a plane item, a custom filled region or any 3D symbol left in
                    // the host, the visibility value is built with true. A lone RPC in an
                    // otherwise empty host gets the value built with false.
                    if (isPlane || envFamilyGeometriesForCombineCollection.FilledRegionCustom != null || elementIds_3dSymbols.Any())
                    {
                        newVisibilityValue = RevitElementVisibilityUtils.GetVisibilityParameterValue(item, true);
                    }
                    else
                    {
                        newVisibilityValue = RevitElementVisibilityUtils.GetVisibilityParameterValue(item, false);
                    }

                    Parameter visibilityParameter = newSymbol.get_Parameter(BuiltInParameter.GEOM_VISIBILITY_PARAM);
                    if (visibilityParameter != null)
                    {
                        visibilityParameter.Set(newVisibilityValue);
                    }

                    // When both parameters exist, the nested symbol's parameter is associated with
                    // the host family parameter of the same id.
                    Parameter _planting_name_parameter = familySymbolLoaded.get_Parameter(AssociatedTypeParameter);
                    FamilyParameter _symbol_family_name_parameter = doc.FamilyManager.get_Parameter(AssociatedTypeParameter);
                    if (_planting_name_parameter != null && _symbol_family_name_parameter != null)
                    {
                        doc.FamilyManager.AssociateElementParameterToFamilyParameter(_planting_name_parameter, _symbol_family_name_parameter);
                    }
                }
                t.Commit();
            }
        }

        /// <summary>
        /// Loads item.RfaPath into doc, the family being edited, after removing any family of the
        /// same name. It is recorded as FamilyName2D for FloorPlan items and FamilyName3D for all
        /// others. ThreeD items get an instance and a linked associated-type parameter. FloorPlan
        /// items get an instance and, unless a symbol size is set, a height taken from their own 2D
        /// bounds.
        /// </summary>
        private static void CreateUpdatedSymbol(
            Document doc,
            EnvFamilyGeometriesForCombine item,
            bool hasSetSymbolSize,
            List<EnvAddedGraphics> addedGraphicsFamilies,
            bool isPlane,
            EnvFamilyGeometriesForCombineCollection envFamilyGeometriesForCombineCollection,
            List<ElementId> elementIds_3dSymbols
            )
        {
            Family family = null;
            bool result = false;

            // The same delete-by-name as in CreateUpdatedRPC, in its own committed transaction
            // before the load.
            using (Transaction t = new Transaction(doc))
            {
                t.Start(RevitRepository.TransactionNameSpellingCorrecter);
                //JustDelete
                var collector_2 = new FilteredElementCollector(doc);
                var elem_2 = collector_2.OfClass(typeof(Family)).Where(x => string.Equals(x.Name, item.FamilyName)).FirstOrDefault();
                if (elem_2 != null)
                {
                    try
                    {
                        doc.Delete(elem_2.Id);
                    }
                    catch { }
                }
                t.Commit();
            }

            using (Transaction t = new Transaction(doc))
            {
                t.Start(RevitRepository.TransactionNameSpellingCorrecter);
                // The load has its own transaction, so a failed load leaves the delete above
                // committed and nothing else happens.
                result = doc.LoadFamily(item.RfaPath, new FamilyLoadOptions(), out family);
                t.Commit();
            }

            if (result)
            {
                ViewType viewType = item.ViewType;
                if (viewType.Equals(ViewType.FloorPlan))
                {
                    // Any view type other than FloorPlan is recorded as 3D, including those that
                    // get no instance below.
                    addedGraphicsFamilies.Add(new EnvAddedGraphics()
                    {
                        FamilyName2D = family.Name
                    });
                }
                else
                {
                    addedGraphicsFamilies.Add(new EnvAddedGraphics()
                    {
                        FamilyName3D = family.Name
                    });
                }

                // Takes the first symbol of the loaded family and activates it in a separate
                // transaction before any instance is created.
                FamilySymbol familySymbolLoaded = doc.GetElement(family.GetFamilySymbolIds().First()) as FamilySymbol;

                using (Transaction t = new Transaction(doc))
                {
                    t.Start(RevitRepository.TransactionNameSpellingCorrecter);
                    familySymbolLoaded.Activate();
                    t.Commit();
                }

                FamilyInstance newSymbol = null;

                using (Transaction t = new Transaction(doc))
                {
                    t.Start(RevitRepository.TransactionNameSpellingCorrecter);

                    // An item whose view type is neither ThreeD nor FloorPlan leaves newSymbol
                    // null, and no visibility value is then set for it.
                    if (viewType.Equals(ViewType.ThreeD))
                    {
                        newSymbol = doc.FamilyCreate.NewFamilyInstance(XYZ.Zero, familySymbolLoaded, StructuralType.NonStructural);
                    }
                    else
                    if (viewType.Equals(ViewType.FloorPlan))
                    {
                        // Floor plan symbols are placed raised to Z = 3.44 in internal units,
                        // while 3D symbols sit at the origin.
                        newSymbol = doc.FamilyCreate.NewFamilyInstance(new XYZ(0, 0, 3.44), familySymbolLoaded, StructuralType.NonStructural);
                    }

                    if (viewType.Equals(ViewType.ThreeD))
                    {
                        int newVisibilityValue;
                        // Same rule as for RPCs: the value is built with true when the host keeps
                        // planes, a custom region or 3D symbols, and with false otherwise.
                        if (isPlane || envFamilyGeometriesForCombineCollection.FilledRegionCustom != null || elementIds_3dSymbols.Any())
                        {
                            newVisibilityValue = RevitElementVisibilityUtils.GetVisibilityParameterValue(item, true);
                        }
                        else
                        {
                            newVisibilityValue = RevitElementVisibilityUtils.GetVisibilityParameterValue(item, false);
                        }

                        Parameter parametr = newSymbol.get_Parameter(BuiltInParameter.GEOM_VISIBILITY_PARAM);
                        if (parametr != null)
                        {
                            parametr.Set(newVisibilityValue);
                        }
                    }
                    else if (newSymbol != null)
                    {
                        // A floor plan instance always gets the value built with true.
                        int newVisibilityValue = RevitElementVisibilityUtils.GetVisibilityParameterValue(item, true);
                        Parameter parametr = newSymbol.get_Parameter(BuiltInParameter.GEOM_VISIBILITY_PARAM);
                        if (parametr != null)
                        {
                            parametr.Set(newVisibilityValue);
                        }
                    }

                    t.Commit();
                }

                // Parameter association runs for 3D items only, in its own transaction after the
                // visibility change is committed.
                if (viewType.Equals(ViewType.ThreeD))
                {
                    using (Transaction t = new Transaction(doc))
                    {
                        t.Start(RevitRepository.TransactionNameSpellingCorrecter);

                        Parameter _planting_name_parameter = familySymbolLoaded.get_Parameter(AssociatedTypeParameter);
                        FamilyParameter _symbol_family_name_parameter = doc.FamilyManager.get_Parameter(AssociatedTypeParameter);
                        if (_planting_name_parameter != null && _symbol_family_name_parameter != null)
                        {
                            doc.FamilyManager.AssociateElementParameterToFamilyParameter(_planting_name_parameter, _symbol_family_name_parameter);
                        }

                        t.Commit();
                    }
                }
                else
                {
                    if (viewType.Equals(ViewType.FloorPlan))
                    {
                        // Example: a FloorPlan item with IsSymbolSizeSetted false measures the
                        // newly loaded family with a 2D-mode EnvBoundingBox and passes its
                        // DifferXY to SetHeightInsideFamily. With a set size, this step is
                        // skipped.
                        if (!hasSetSymbolSize)
                        {
                            PlantingFamilyManager.Entities.EnvBoundingBox boundingsForPlanting = new EnvBoundingBox(family, BBMode.Mode2D);
                            double size_for_Height_Symbols = boundingsForPlanting.DifferXY;
                            FamilyPlanSizeBL.SetHeightInsideFamily(doc, family, size_for_Height_Symbols);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses a width, has RevitGeometryBL build a filled-region family from
        /// _filledRegionCustom, and loads it into doc_Family. One instance is placed at Z = 3.28
        /// and recorded as FamilyNameFilledRegion. When ShowCenterMark is true, a center-mark
        /// family is built and placed at the origin the same way but is not recorded.
        /// </summary>
        private static void CreateCustomFilledRegion(
            Document doc_Family,
            EnvFilledRegionCustom _filledRegionCustom,
            FamilySymbol familySymbol,
            bool hasSetSymbolSize,
            double symbolSize,
            List<EnvAddedGraphics> addedGraphicsFamilies)
        {
            // Stays 0 when a named family is looked up but not found in the document.
            double dist_width = 0;
            Document doc = doc_Family;

            // Width source, in order of precedence: a newly added 2D family measured in 2D mode,
            // then the existing nested families in Existing2DSymbols measured together, then a
            // newly added 3D family measured in 3D mode, and finally the fixed 3.28.
            if (addedGraphicsFamilies.Any(x => !string.IsNullOrEmpty(x.FamilyName2D)))
            {
                // Looks up the family named by the first recorded FamilyName2D. The inner
                // FirstOrDefault finds an entry here because the Any check above already did.
                Element element = new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Family)).Where(x => x.Name == addedGraphicsFamilies.FirstOrDefault(y => !string.IsNullOrEmpty(y.FamilyName2D)).FamilyName2D).FirstOrDefault();
                Autodesk.Revit.DB.Family two_dim_Family = element as Autodesk.Revit.DB.Family;
                if (two_dim_Family != null)
                {
                    PlantingFamilyManager.Entities.EnvBoundingBox boundingsForPlanting = new EnvBoundingBox(two_dim_Family, BBMode.Mode2D);
                    dist_width = boundingsForPlanting.DifferXY;
                }
            }
            else
            {
                if (addedGraphicsFamilies.Any(x => x.Existing2DSymbols != null))
                {
                    EnvAddedGraphics existingSymbols = addedGraphicsFamilies.FirstOrDefault(x => x.Existing2DSymbols != null);
                    if (existingSymbols != null)
                    {
                        // Every nested family whose name is in the first Existing2DSymbols list is
                        // measured as one EnvBoundingBox.
                        List<Autodesk.Revit.DB.Family> existing_Families = new FilteredElementCollector(doc)
                            .OfClass(typeof(Autodesk.Revit.DB.Family))
                            .Cast<Autodesk.Revit.DB.Family>()
                            .Where(x => existingSymbols.Existing2DSymbols.Contains(x.Name))
                            .ToList();
                        if (existing_Families.Any())
                        {
                            new clOldConnector(doc);
                            PlantingFamilyManager.Entities.EnvBoundingBox boundingsForPlanting = new EnvBoundingBox(existing_Families);
                            dist_width = boundingsForPlanting.DifferXY;
                        }
                    }
                }
                else if (addedGraphicsFamilies.Any(x => !string.IsNullOrEmpty(x.FamilyName3D)))
                {
                    Element element_two = new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Family)).Where(x => x.Name == addedGraphicsFamilies.
                        FirstOrDefault(y => !string.IsNullOrEmpty(y.FamilyName3D)).FamilyName3D).FirstOrDefault();
                    Autodesk.Revit.DB.Family three_dim_Family = element_two as Autodesk.Revit.DB.Family;
                    if (three_dim_Family != null)
                    {
                        PlantingFamilyManager.Entities.EnvBoundingBox boundingsForPlanting = new EnvBoundingBox(three_dim_Family, BBMode.Mode3D);
                        dist_width = boundingsForPlanting.DifferXY;
                    }
                }
                else
                {
                    // Fallback width when no added or existing family can be measured.
                    dist_width = 3.28;
                }
            }

            // A null or empty path means no region family was produced. The center-mark step below
            // may still run.
            string path = RevitGeometryBL.CreateCustomFilledRegion(doc, _filledRegionCustom, familySymbol, dist_width, hasSetSymbolSize);
            if (!string.IsNullOrEmpty(path))
            {
                // Before loading, deletes a family whose name equals the returned path string. A
                // failed delete is ignored.
                using (Transaction t_del = new Transaction(doc))
                {
                    t_del.Start(RevitRepository.TransactionNameSpellingCorrecter);
                    var collector_2 = new FilteredElementCollector(doc);
                    var elem_2 = collector_2.OfClass(typeof(Autodesk.Revit.DB.Family)).Where(x => x.Name == path).FirstOrDefault();
                    if (elem_2 != null)
                    {
                        try { doc.Delete(elem_2.Id); }
                        catch { }
                    }
                    t_del.Commit();
                }
                bool result = false;
                Autodesk.Revit.DB.Family family = null;
                using (Transaction t = new Transaction(doc))
                {
                    t.Start(RevitRepository.TransactionNameSpellingCorrecter);

                    result = doc.LoadFamily(path, new FamilyLoadOptions(), out family);
                    if (result == true)
                    {
                        addedGraphicsFamilies.Add(new EnvAddedGraphics()
                        {
                            FamilyNameFilledRegion = family.Name
                        });

                        FamilySymbol fam_symbol = doc.GetElement(family.GetFamilySymbolIds().First()) as FamilySymbol;
                        fam_symbol.Activate();
                        // The region instance is raised to Z = 3.28 and gets the visibility value
                        // built with true from ForCombineData.
                        FamilyInstance newSymbol = doc.FamilyCreate.NewFamilyInstance(new XYZ(0, 0, 3.28), fam_symbol, StructuralType.NonStructural);

                        int restoredVisibilityValue = RevitElementVisibilityUtils.GetVisibilityParameterValue(_filledRegionCustom.ForCombineData, true);
                        Parameter parametr = newSymbol.get_Parameter(BuiltInParameter.GEOM_VISIBILITY_PARAM);
                        if (parametr != null)
                        {
                            parametr.Set(restoredVisibilityValue);
                        }
                    }
                    t.Commit();
                }
                if (result)
                {
                    // When no 3D family was added and existing nested symbols are present,
                    // SetHeightInsideFilledRegion is given the new region family and the first
                    // matching existing family.
                    if (!addedGraphicsFamilies.Any(x => !string.IsNullOrEmpty(x.FamilyName3D)) && addedGraphicsFamilies.Any(x => x.Existing2DSymbols != null))
                    {
                        EnvAddedGraphics existingSymbols = addedGraphicsFamilies.FirstOrDefault(x => x.Existing2DSymbols != null);
                        if (existingSymbols != null)
                        {
                            Autodesk.Revit.DB.Family existingSymbolFamily = new FilteredElementCollector(doc)
                                .OfClass(typeof(Autodesk.Revit.DB.Family))
                                .Cast<Autodesk.Revit.DB.Family>()
                                .Where(x => existingSymbols.Existing2DSymbols.Contains(x.Name))
                                .FirstOrDefault();
                            if (existingSymbolFamily != null)
                            {
                                FamilyPlanSizeBL.SetHeightInsideFilledRegion(doc, family, existingSymbolFamily);
                            }
                        }
                    }
                }
            }

            // Runs whether or not a region family was produced.
            if (_filledRegionCustom.ShowCenterMark == true)
            {
                string pathCenterMark = RevitGeometryBL.CreateCenterMarkFilledRegion(doc, _filledRegionCustom, familySymbol);
                if (!string.IsNullOrEmpty(pathCenterMark))
                {
                    using (Transaction t_del = new Transaction(doc))
                    {
                        t_del.Start(RevitRepository.TransactionNameSpellingCorrecter);
                        var collector_2 = new FilteredElementCollector(doc);
                        var elem_2 = collector_2.OfClass(typeof(Autodesk.Revit.DB.Family)).Where(x => x.Name == pathCenterMark).FirstOrDefault();
                        if (elem_2 != null)
                        {
                            try { doc.Delete(elem_2.Id); }
                            catch { }
                        }
                        t_del.Commit();
                    }

                    using (Transaction t = new Transaction(doc))
                    {
                        t.Start(RevitRepository.TransactionNameSpellingCorrecter);
                        Autodesk.Revit.DB.Family family_linermark = null;
                        // Loaded and placed at the origin like the region family, but it is not
                        // added to addedGraphicsFamilies.
                        bool result = doc.LoadFamily(pathCenterMark, new FamilyLoadOptions(), out family_linermark);
                        if (result == true)
                        {
                            FamilySymbol fam_symbol = doc.GetElement(family_linermark.GetFamilySymbolIds().First()) as FamilySymbol;
                            fam_symbol.Activate();
                            FamilyInstance newSymbol = doc.FamilyCreate.NewFamilyInstance(XYZ.Zero, fam_symbol, StructuralType.NonStructural);

                            int restoredVisibilityValue = RevitElementVisibilityUtils.GetVisibilityParameterValue(_filledRegionCustom.ForCombineData, true);
                            Parameter parametr = newSymbol.get_Parameter(BuiltInParameter.GEOM_VISIBILITY_PARAM);
                            if (parametr != null)
                            {
                                parametr.Set(restoredVisibilityValue);
                            }
                        }
                        t.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// The flag ends as set by the last object that changes it. A GeometryInstance replaces it
        /// with the result for its symbol geometry. A Solid with nonzero volume or surface area
        /// sets it, while a zero Solid leaves it as it was. Any other object, such as a curve, sets
        /// it. Example: a curve followed by an instance holding only an empty solid yields false,
        /// and the reverse order yields true.
        /// </summary>
        private static bool CheckGeometryValue(GeometryElement geomE)
        {
            bool _append = false;
            foreach (GeometryObject geomObj in geomE)
            {
                GeometryInstance _instance = geomObj as GeometryInstance;
                if (_instance != null)
                {
                    _append = CheckGeometryValue(_instance.SymbolGeometry);
                }
                else
                {
                    Solid s = geomObj as Solid;
                    if (s != null)
                    {
                        if (s.Volume != 0 || s.SurfaceArea != 0)
                        {
                            _append = true;
                        }
                    }
                    else
                    {
                        _append = true;
                    }
                }
            }
            return _append;
        }

        /// <summary>
        /// Places one instance of symbolId at placementPoint on the lowest-elevation level in doc
        /// and returns its id. Returns null when the id is not a FamilySymbol or the document has
        /// no level. It activates the symbol if needed but opens no transaction, so the caller must
        /// have one open.
        /// </summary>
        public static ElementId CreateLevelBasedFamily(Document doc, ElementId symbolId, XYZ placementPoint)
        {
            var symbol = doc.GetElement(symbolId) as FamilySymbol;
            if (symbol == null)
                return null;
            if (!symbol.IsActive)
                symbol.Activate();

            Level level = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().OrderBy(x => x.Elevation).FirstOrDefault();
            if (level == null)
                return null;

            FamilyInstance createdFamilyInstance = doc.Create.NewFamilyInstance(placementPoint, symbol, level, StructuralType.NonStructural);
            return createdFamilyInstance.Id;
        }

        /// <summary>
        /// Returns (999, 999, 0) when no element's bounding box meets the probe box around it, and
        /// (-999, -999, 0) otherwise; the second point is not checked. Example: the probe box spans
        /// (899, 899, -100) to (1099, 1099, 100).
        /// </summary>
        public static XYZ GetFarPoint(Document doc)
        {
            XYZ point = new XYZ(999, 999, 0);
            Outline outline = new Outline(point.Add(new XYZ(-100, -100, -100)), point.Add(new XYZ(100, 100, 100)));
            var items = new FilteredElementCollector(doc)
                .WherePasses(new BoundingBoxIntersectsFilter(outline))
                .ToElements();
            if (items.Count > 0)
            {
                return new XYZ(-999, -999, 0);
            }
            else
            {
                return point;
            }
        }

        /// <summary>
        /// Accepted only when NamingUtils accepts the name, it is not empty, and no family in doc
        /// has exactly that name. familyNameTheSame is true only for the name clash, so a caller
        /// can tell a duplicate from an invalid name.
        /// </summary>
        public static bool IsValidFamilyName(Document doc, string newFamilyName, out bool familyNameTheSame)
        {
            familyNameTheSame = false;
            if (NamingUtils.IsValidName(newFamilyName) && !String.IsNullOrEmpty(newFamilyName))
            {
                FilteredElementCollector elemCollector = new FilteredElementCollector(doc);
                if (elemCollector.OfClass(typeof(Autodesk.Revit.DB.Family)).Cast<Autodesk.Revit.DB.Family>().Any(x => x.Name == newFamilyName))
                {
                    familyNameTheSame = true;
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rejects empty names and names NamingUtils refuses, with typeNameTheSame left false.
        /// Otherwise only the source type's own name is compared: an exact match returns false with
        /// typeNameTheSame true. Anything else returns true, including a missing source type. Names
        /// of the family's other types are not checked.
        /// </summary>
        public static bool IsValidTypeName(Document doc, ElementId sourceTypeId, string newTypeName, out bool typeNameTheSame)
        {
            typeNameTheSame = false;
            if (String.IsNullOrEmpty(newTypeName))
                return false;
            if (!NamingUtils.IsValidName(newTypeName))
                return false;
            FamilySymbol sourceType = doc.GetElement(sourceTypeId) as FamilySymbol;
            if (sourceType != null)
            {
                if (sourceType.Name.Equals(newTypeName))
                {
                    typeNameTheSame = true;
                    return false;
                }
                return true;
            }
            return true;
        }
        /// <summary>
        /// Does nothing when RecoveryStorage is already set, or when the selection, its document or
        /// its id is missing. A selection that already has a preview therefore gets no second copy.
        /// </summary>
        public static void CreateTemporaryPreviewCopyOfSelectedFamily(EnvPlantingFamilySymbol selectedFamilySymbol)
        {
            if (selectedFamilySymbol == null)
                return;
            if (selectedFamilySymbol.Doc == null)
                return;
            if (selectedFamilySymbol.RecoveryStorage != null)
                return;
            if (selectedFamilySymbol.Id == null)
                return;
            Document doc = selectedFamilySymbol.Doc;
            FamilySymbol symbol = doc.GetElement(selectedFamilySymbol.Id) as FamilySymbol;
            if (symbol != null)
            {
                // Opens the project's family for editing, which requires doc to have no open
                // transaction at this point.
                Document famDoc = doc.EditFamily(symbol.Family);
                string tempPath = System.IO.Path.GetTempPath();
                SaveAsOptions options = new SaveAsOptions();
                options.OverwriteExistingFile = true;
                options.MaximumBackups = 1;
                // GetTempPath ends with a separator, so the file lands in the temp folder under a
                // name of the form _{Id}_{hash}.rfa. Here hash is the hash code of the symbol
                // name.
                string newFamilyPath = string.Format(@"{0}_{1}_{2}.rfa", tempPath, selectedFamilySymbol.Id, selectedFamilySymbol.Name.GetHashCode());
                famDoc.SaveAs(newFamilyPath, options);
                famDoc.Close();

                // The copy is loaded back into doc only if the save produced the file.
                if (System.IO.File.Exists(newFamilyPath))
                {
                    using (Transaction t = new Transaction(doc))
                    {
                        t.Start(RevitRepository.TransactionNameSpellingCorrecter);
                        Family family = null;
                        var result = doc.LoadFamily(newFamilyPath, new FamilyLoadOptions(), out family);
                        if (result)
                        {
                            // Prefers the type named like the selected symbol and otherwise takes
                            // the first type. It is activated and stored with the file path as the
                            // new RecoveryStorage, which the other preview methods read. If no
                            // type is found, RecoveryStorage stays null.
                            FamilySymbol symbolNativ = family.GetFamilySymbolIds().Select(id => doc.GetElement(id)).Cast<FamilySymbol>().FirstOrDefault(s => s.Name == selectedFamilySymbol.Name);
                            if (symbolNativ != null)
                            {
                                if (!symbolNativ.IsActive)
                                    symbolNativ.Activate();
                                selectedFamilySymbol.RecoveryStorage = new EnvRecoveryStorage(symbolNativ.Id, newFamilyPath);
                            }
                            else
                            {
                                symbolNativ = family.GetFamilySymbolIds().Select(id => doc.GetElement(id)).Cast<FamilySymbol>().FirstOrDefault();
                                if (symbolNativ != null)
                                {
                                    if (!symbolNativ.IsActive)
                                        symbolNativ.Activate();
                                    selectedFamilySymbol.RecoveryStorage = new EnvRecoveryStorage(symbolNativ.Id, newFamilyPath);
                                }
                            }
                        }
                        t.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the whole family that owns symbolIdForPreview, not just that type. A failed
        /// delete is ignored and the transaction still commits; a missing symbol does nothing.
        /// </summary>
        public static void UnloadFamilyFromDocument(Document doc, ElementId symbolIdForPreview)
        {
            FamilySymbol symbol = doc.GetElement(symbolIdForPreview) as FamilySymbol;
            if (symbol != null)
            {
                using (Transaction t = new Transaction(doc))
                {
                    t.Start(RevitRepository.TransactionNameSpellingCorrecter);
                    try { doc.Delete(symbol.Family.Id); }
                    catch { }
                    t.Commit();
                }
            }
        }

        /// <summary>
        /// Gives the preview family and type the selected family's and type's names.
        /// RecoveryStorage must be set, since it is used without a check.
        /// </summary>
        public static void RenameTempFamily(Document doc, EnvPlantingFamilySymbol selectedFamilySymbol)
        {
            FamilySymbol tempsymbol = doc.GetElement(selectedFamilySymbol.RecoveryStorage.SymbolIdForPreview) as FamilySymbol;
            if (tempsymbol != null)
            {
                using (Transaction t = new Transaction(doc))
                {
                    t.Start(RevitRepository.TransactionNameSpellingCorrecter);
                    tempsymbol.Family.Name = selectedFamilySymbol.PlantingFamily.Name;
                    tempsymbol.Name = selectedFamilySymbol.Name;
                    t.Commit();
                }
            }
        }

        /// <summary>
        /// Writes the preview family's current state over RecoveryStorage.PathForFamilyInTemp,
        /// overwriting the file and keeping one backup at most. Needs RecoveryStorage set and no
        /// open transaction in doc.
        /// </summary>
        public static void SavePreviewFamilyToTemp(Document doc, EnvPlantingFamilySymbol selectedFamilySymbol)
        {
            FamilySymbol tempsymbolPrewiedFamily = doc.GetElement(selectedFamilySymbol.RecoveryStorage.SymbolIdForPreview) as FamilySymbol;
            if (tempsymbolPrewiedFamily != null)
            {
                Document famDoc = doc.EditFamily(tempsymbolPrewiedFamily.Family);

                SaveAsOptions options = new SaveAsOptions();
                options.OverwriteExistingFile = true;
                options.MaximumBackups = 1;
                string newFamilyPath = selectedFamilySymbol.RecoveryStorage.PathForFamilyInTemp;
                famDoc.SaveAs(newFamilyPath, options);

                famDoc.Close();
            }
        }

        /// <summary>
        /// Loads the family saved at the temp path and replaces RecoveryStorage with the loaded
        /// type's id and the same path. It prefers the type named like the selection, otherwise the
        /// first type. If the family loads with no types, RecoveryStorage becomes null. If the file
        /// is missing or the load fails, it stays unchanged.
        /// </summary>
        public static void ReloadPreviewFamily(Document doc, EnvPlantingFamilySymbol selectedFamilySymbol)
        {
            string path = selectedFamilySymbol.RecoveryStorage.PathForFamilyInTemp;
            if (System.IO.File.Exists(path))
            {
                using (Transaction t = new Transaction(doc))
                {
                    t.Start(RevitRepository.TransactionNameSpellingCorrecter);
                    Family family = null;
                    var result = doc.LoadFamily(path, new FamilyLoadOptions(), out family);
                    if (result)
                    {
                        FamilySymbol symbolNativ = family.GetFamilySymbolIds().Select(id => doc.GetElement(id)).Cast<FamilySymbol>().FirstOrDefault(s => s.Name == selectedFamilySymbol.Name);
                        if (symbolNativ != null)
                        {
                            if (!symbolNativ.IsActive)
                                symbolNativ.Activate();
                            selectedFamilySymbol.RecoveryStorage = new EnvRecoveryStorage(symbolNativ.Id, path);
                        }
                        else
                        {
                            symbolNativ = family.GetFamilySymbolIds().Select(id => doc.GetElement(id)).Cast<FamilySymbol>().FirstOrDefault();
                            if (symbolNativ != null)
                            {
                                if (!symbolNativ.IsActive)
                                    symbolNativ.Activate();
                                selectedFamilySymbol.RecoveryStorage = new EnvRecoveryStorage(symbolNativ.Id, path);
                            }
                            else
                            {
                                selectedFamilySymbol.RecoveryStorage = null;
                            }
                        }
                    }
                    t.Commit();
                }
            }
        }
        /// <summary>
        /// Reuses cached images when the RPC image folder holds exactly as many images as there are
        /// geometries. Any other count clears the folder and regenerates every image through
        /// RPCLoaderManager. Only the counts are compared, not the file names.
        /// </summary>
        public static void GetPreviewsForAllRPCs(Document doc, List<EnvRPCGeometry> rpcGeometries, ModifyGraphRepresentationView _modifyGraphRepresentationView)
        {
            if (FileSystemBL.GetCountOfImagesFromRPCImagesFolder() == rpcGeometries.Count)
            {
                RequestImageViewRPCManyTimes(doc, rpcGeometries);
            }
            else
            {
                ReloadAllRPCImages(doc, rpcGeometries, _modifyGraphRepresentationView);
            }
        }

        /// <summary>
        /// Gives each geometry the image FileSystemBL finds under its NewExtensionFullName.
        /// </summary>
        private static void RequestImageViewRPCManyTimes(Document doc, List<EnvRPCGeometry> rpcGeometries)
        {
            foreach (EnvRPCGeometry rpcGeometry in rpcGeometries)
            {
                rpcGeometry.GeometryImage = FileSystemBL.GetImageFromRPCWithCurrentName(rpcGeometry.NewExtensionFullName);
            }
        }

        /// <summary>
        /// The folder is emptied before RPCLoaderManager is created, so DoWork starts with no
        /// images present.
        /// </summary>
        private static void ReloadAllRPCImages(Document doc, List<EnvRPCGeometry> rpcGeometries, ModifyGraphRepresentationView _modifyGraphRepresentationView)
        {
            FileSystemBL.DeleteAllImagesFromDirectory();
            RPCLoaderManager manager = new RPCLoaderManager(doc, rpcGeometries, _modifyGraphRepresentationView);
            manager.DoWork();
        }

        /// <summary>
        /// Saves the preview family into a PlaningManager folder under the temp directory, named
        /// after the real symbol's family. It then deletes the preview family from doc and loads
        /// the saved file with FamilyLoadWithoutParameters. Nothing happens when RecoveryStorage is
        /// null or either symbol is missing.
        /// </summary>
        public static void ReplaceFamilyGeometryFromPreview(Document doc, EnvPlantingFamilySymbol selectedFamilySymbol)
        {
            string newFamilyPath;
            if (selectedFamilySymbol.RecoveryStorage != null)
            {
                FamilySymbol tempsymbolPrewiedFamily = doc.GetElement(selectedFamilySymbol.RecoveryStorage.SymbolIdForPreview) as FamilySymbol;
                FamilySymbol realsymbol = doc.GetElement(selectedFamilySymbol.Id) as FamilySymbol;

                if (tempsymbolPrewiedFamily != null && realsymbol != null)
                {
                    Document famDoc = doc.EditFamily(tempsymbolPrewiedFamily.Family);

                    string tempPath = System.IO.Path.GetTempPath();
                    string directory = System.IO.Path.Combine(tempPath, "PlaningManager");
                    if (!System.IO.Directory.Exists(directory))
                    {
                        System.IO.Directory.CreateDirectory(directory);
                    }

                    SaveAsOptions options = new SaveAsOptions();
                    options.OverwriteExistingFile = true;
                    options.MaximumBackups = 1;
                    // Example: for a real family named Oak the file is
                    // {temp}\PlaningManager\Oak.rfa, overwritten if it already exists.
                    newFamilyPath = directory + @"\" + realsymbol.FamilyName + @".rfa";
                    famDoc.SaveAs(newFamilyPath, options);
                    famDoc.Close();

                    // The preview family is removed before the load below, whatever the load's
                    // outcome. The load's return value is not examined.
                    using (Transaction t = new Transaction(doc))
                    {
                        t.Start(RevitRepository.TransactionNameSpellingCorrecter);
                        //JustDelete
                        try { doc.Delete(tempsymbolPrewiedFamily.Family.Id); }
                        catch { }
                        t.Commit();
                    }
                    if (System.IO.File.Exists(newFamilyPath))
                    {
                        using (Transaction t = new Transaction(doc))
                        {
                            t.Start(RevitRepository.TransactionNameSpellingCorrecter);
                            Family isReloadedFamily = null;
                            doc.LoadFamily(newFamilyPath, new FamilyLoadWithoutParameters(), out isReloadedFamily);
                            t.Commit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes only the selected type when its family has other types, and the whole family
        /// when it is the last one, so no family is left with zero types. A missing symbol does
        /// nothing.
        /// </summary>
        public static void DeleteSymbolOrFamily(Document doc, EnvPlantingFamilySymbol selectedFamilySymbol)
        {
            FamilySymbol symbol = doc.GetElement(selectedFamilySymbol.Id) as FamilySymbol;
            if (symbol != null)
            {
                using (Transaction t = new Transaction(doc))
                {
                    t.Start(RevitRepository.TransactionNameSpellingCorrecter);
                    if (symbol.Family.GetFamilySymbolIds().Count > 1)
                    {
                        doc.Delete(symbol.Id);
                    }
                    else
                    {
                        doc.Delete(symbol.Family.Id);
                    }
                    t.Commit();
                }
            }
        }

        /// <summary>
        /// Acts when addedGraphicsFamilies names a 3D family. In every nested family of that name
        /// inside symbolId's family, it deletes planting elements that have geometry in the Ref.
        /// Level view, counting hidden objects. Changed nested families are reloaded into the host,
        /// and the host into doc with a view refresh. Unchanged documents are closed unsaved.
        /// </summary>
        public static void Delete3DGeometryFrom2DFamilyIfExists(Document doc, ElementId symbolId, List<EnvAddedGraphics> addedGraphicsFamilies)
        {
            Document docHelpToEditFamily;

            var hasAdded3DGraphics = addedGraphicsFamilies.Any(x => !string.IsNullOrEmpty(x.FamilyName3D));
            if (hasAdded3DGraphics)
            {
                // Only the first recorded FamilyName3D is handled, even if several 3D families
                // were added.
                var fromList = addedGraphicsFamilies.FirstOrDefault(x => !string.IsNullOrEmpty(x.FamilyName3D));
                if (fromList != null)
                {                    
                    FamilySymbol familySymbol_Old = doc.GetElement(symbolId) as FamilySymbol;
                    if (familySymbol_Old != null)
                    {
                        bool isNeededToHide = false;
                        docHelpToEditFamily = doc.EditFamily(familySymbol_Old.Family);

                        List<Family> three_dim_Families = new FilteredElementCollector(docHelpToEditFamily)
                            .OfClass(typeof(Autodesk.Revit.DB.Family))
                            .Cast<Autodesk.Revit.DB.Family>()
                            .Where(x => fromList.FamilyName3D == x.Name).ToList();

                        if (three_dim_Families.Any() == true)
                        {
                            foreach (Autodesk.Revit.DB.Family three_dim_Family in three_dim_Families)
                            {
                                bool isNeededToShow = false;
                                // Opened from the host family document, so the reload below goes
                                // into docHelpToEditFamily, not doc.
                                Document doc_fam = docHelpToEditFamily.EditFamily(three_dim_Family);
                                List<ElementId> elementIds_3d_modeVisible = GetElementIds_PlaneAnd2DModel_InFamily(doc_fam, true);
                                bool hasVisiblePlanes = elementIds_3d_modeVisible.Any();
                                if (hasVisiblePlanes)
                                {
                                    isNeededToShow = true;
                                    // Records that at least one nested family changed, which
                                    // decides whether the host is loaded back into doc.
                                    isNeededToHide = true;
                                    using (Transaction t = new Transaction(doc_fam))
                                    {
                                        t.Start(RevitRepository.TransactionNameSpellingCorrecter);
                                        try
                                        {
                                            doc_fam.Delete(elementIds_3d_modeVisible);
                                        }
                                        catch { }
                                        t.Commit();
                                    }
                                }
                                if (isNeededToShow)
                                {
                                    try
                                    {
                                        // The nested document is closed only when its reload
                                        // succeeds; an exception skips the Close.
                                        doc_fam.LoadFamily(docHelpToEditFamily, new FamilyLoadOptions());
                                        doc_fam.Close(false);
                                    }
                                    catch { }
                                }
                                else
                                {
                                    doc_fam.Close(false);
                                }
                            }
                        }
                        if (isNeededToHide)
                        {
                            Family rpc_family = null;
                            try
                            {
                                // The refresh depends on this load returning a family. A failed
                                // load or close is swallowed.
                                rpc_family = docHelpToEditFamily.LoadFamily(doc, new FamilyLoadOptions());

                                docHelpToEditFamily.Close(false);
                            }
                            catch { }
                            
                            if (rpc_family != null)
                            {
                                var uidoc = new UIDocument(doc);
                                uidoc.RefreshActiveView();
                            }
                        }
                        else
                        {
                            docHelpToEditFamily.Close(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each nested family instance among elementIds_3dSymbols, opens its family and deletes
        /// planting elements with geometry in its Ref. Level view, hidden objects included. It
        /// informs the user with a localized TaskDialog and loads the result back into doc_Family.
        /// A family used by several instances is opened once per instance.
        /// </summary>
        private static void RemovePlanesFromNestedSymbols(Document doc_Family, List<ElementId> elementIds_3dSymbols)
        {
            Document doc_Nested;
            FamilyInstance familyInstance;
            Element elem;
            bool isChanged;
            List<ElementId> elementIds_Planes;

            foreach (ElementId elementId in elementIds_3dSymbols)
            {
                elem = doc_Family.GetElement(elementId);

                familyInstance = elem as FamilyInstance;
                if (familyInstance != null)
                {
                    if (familyInstance.Symbol != null)
                    {
                        if (familyInstance.Symbol.Family != null)
                        {
                            isChanged = false;
                            doc_Nested = doc_Family.EditFamily(familyInstance.Symbol.Family);
                            // Passing true includes objects hidden in the view, so hidden planes
                            // inside the nested family are found too.
                            elementIds_Planes = GetElementIds_PlaneAnd2DModel_InFamily(doc_Nested, true);
                            if (elementIds_Planes.Any())
                            {
                                isChanged = true;
                                // One dialog is shown for each visited instance whose family still
                                // has such elements, before they are deleted.
                                TaskDialog.Show(LocalizationHelper.Localize("NestedSymbolPlanesTitle"), LocalizationHelper.Localize("NestedSymbolPlanesMessage"));
                                using (Transaction t = new Transaction(doc_Nested))
                                {
                                    t.Start(RevitRepository.TransactionNameSpellingCorrecter);
                                    try
                                    {
                                        doc_Nested.Delete(elementIds_Planes);
                                    }
                                    catch (Exception) { }
                                    t.Commit();
                                }
                            }
                            if (isChanged)
                            {
                                try
                                {
                                    // Loads the change into the host family being edited, while
                                    // UpdateFamilyGeometry's transaction group is open. A failure
                                    // here skips the Close.
                                    doc_Nested.LoadFamily(doc_Family, new FamilyLoadOptions());
                                    doc_Nested.Close(false);
                                }
                                catch (Exception) { }
                            }
                            else
                            {
                                doc_Nested.Close(false);
                            }
                        }
                    }
                }
            }
        }
    }
}
