/*
 * Turns planting elements of the active Revit document into filled-region shadows, and keeps the
 * links between those regions, their plants and assemblies in element storage. CreateShadows is
 * the core path. It gathers plants as (element, assembly id) pairs and measures each plant's
 * footprint as a rotated rectangle. It then turns every rectangle into a closed circle or ellipse,
 * lets PolygonsUtils merge crossing outlines, and either creates new filled regions or replaces a
 * region being edited. GlobalSettings.ViewDataModel is the shared state that supplies picked
 * elements, the holes choice, target views and the region type. The Set…, Update… and
 * CreateAssembly… methods take a region list shaped like CreateShadows' result and each opens its
 * own transaction, so none of them may run while another transaction is open on the document.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TreeAreaOutline.Common;
using TreeAreaOutline.Entities;
using TreeAreaOutline.Entities.GeometryObjects;
using TreeAreaOutline.GeomUtils;
using TreeAreaOutline.Settings;

namespace TreeAreaOutline.MainBL
{
    public static class Main
    {
        /// <summary>
        /// Returns one (region, plants) pair per created filled region; each plant comes with the
        /// id of the assembly it was picked through, or InvalidElementId. With regionToEdit null,
        /// plants come from the picked pool and new regions are made. Otherwise plants are read
        /// from the region's storage and that region is replaced. The list is empty when no plant
        /// resolves, or when no plant yields a rectangle larger than the short curve tolerance.
        /// </summary>
        public static List<(FilledRegion, List<(Element, ElementId)>)> CreateShadows(UIApplication uiapp, Element regionToEdit)
        {
            var doc = uiapp.ActiveUIDocument.Document;
            // Percent enlargement for elliptical shadows: ProcessingListOfPoints multiplies both
            // radii by (100 + 15) / 100 = 1.15, so radii of 2 and 3 become 2.3 and 3.45. Circular
            // shadows are not enlarged.
            var shadowTolerance = 15.0;

            // Default only; both branches below overwrite it before use.
            bool isShowHoles = true;
            var listShadows = new List<(FilledRegion, List<(Element, ElementId)>)>();
            // Passed unchanged to PointsUtils.FilterOutPoints and to every curve-loop builder, so
            // both stages work with the same value.
            var shadowGeometryAccuracy = 4;
            var lengthAccuracy = 2;

            // Pairs each plant with its rotated footprint; plants whose footprint is too small
            // never appear here.
            var rectangles = new List<((Element, ElementId) element, EnvRectangle rect)>();
            var listOfElements = new List<(Element, ElementId)>();

            if (regionToEdit == null)
            {
                // Picked assemblies are expanded into their members, each tagged with the assembly
                // id; other picks get InvalidElementId.
                listOfElements = GetAllElementsAsMembersOfAssemblies(doc,
                    GlobalSettings.ViewDataModel.PoolOfPickedElements.Select(x => x.DocElement).ToList());
                isShowHoles = GlobalSettings.ViewDataModel.IsShowHolesIsNeeded.Value;
            }
            else
            {
                // Stored ids that are null or invalid are dropped before lookup; an id of a
                // deleted plant resolves to null in doc.GetElement and is dropped after lookup.
                var plantIds = StorageUtils.FilledRegionStorage.GetPlantsFromFilledRegion(doc, regionToEdit)
                    .Where(x => x != null && x != ElementId.InvalidElementId);

                // Stored ids go through the same expansion, so a stored assembly id turns back
                // into its member plants.
                listOfElements = GetAllElementsAsMembersOfAssemblies(doc,
                    plantIds.Select(doc.GetElement)
                    .Where(x => x != null)
                    .ToList());

                // In edit mode a choice made in the dialog wins; when the dialog left it unset,
                // the flag saved on the region earlier is reused.
                if (GlobalSettings.ViewDataModel.IsShowHolesIsNeeded != null)
                {
                    isShowHoles = GlobalSettings.ViewDataModel.IsShowHolesIsNeeded.Value;
                }
                else
                {
                    isShowHoles = StorageUtils.FilledRegionStorage.GetWithHolesFlagFromFilledRegion(doc, regionToEdit);
                }
            }

            // Without plants nothing is measured or created, and the empty list is returned.
            if (CollectionChecks.HasItems(listOfElements))
            {
                // maxTolerance is the largest LIGHT_STREAM_DIAMETER among all gathered plants,
                // including any dropped for a small footprint. It becomes the Z of every shadow
                // curve and is also handed to the union step.
                rectangles = ProcessingRectangles(uiapp.ActiveUIDocument, listOfElements, out var maxTolerance);

                if (CollectionChecks.HasItems(rectangles))
                {
                    // One closed curve per plant, still paired with that plant, so later groups
                    // know which plants they cover.
                    var listOfPoints = ProcessingListOfPoints(rectangles, maxTolerance, shadowTolerance);


                    // Groups the plant curves whose outlines cross, keeping the plant pairs with
                    // each group.
                    var resultListOfElements = PolygonsUtils.GroupCrossingGeometry(
                        doc,
                        listOfPoints);

                    // The holes flag goes to the union step as well as to the test below, so both
                    // stages follow the same choice.
                    var listOfPolygons = PolygonsUtils.GetUnionOutlineGeometry(resultListOfElements, maxTolerance, isShowHoles);

                    if (!isShowHoles)
                    {
                        // With holes hidden, inner polygons are filled, and the result replaces
                        // listOfPolygons for the later filters.
                        var resListPolWithInnerPol = PolygonsUtils.FillInnerPolygons(listOfPolygons);

                        listOfPolygons = resListPolWithInnerPol.ToList();
                    }


                    // The call's result is not assigned; the next step reads listOfPolygons
                    // directly after it.
                    PointsUtils.FilterOutResultWithShortCurveTolerance(doc, listOfPolygons);


                    // Each item pairs a group of plants with the point loops of its outline; these
                    // are the boundaries every region builder below turns into curve loops.
                    var listForWork = PointsUtils.FilterOutPoints(listOfPolygons, lengthAccuracy, shadowGeometryAccuracy);

                    if (regionToEdit == null)
                    {
                        // Chooses between one region per view holding every group's loops and one
                        // region per group per view.
                        if (GlobalSettings.IsOneFilledRegionForAllGroups)
                        {
                            listShadows = CreateOneFilledRegion(
                                doc,
                                listForWork,
                                shadowGeometryAccuracy,
                                GlobalSettings.ViewDataModel.SelectedViews,
                                GlobalSettings.ViewDataModel.SelectedFilledRegionType.Id);
                        }
                        else
                        {
                            listShadows = CreateFilledRegion(
                                doc,
                                listForWork,
                                shadowGeometryAccuracy,
                                GlobalSettings.ViewDataModel.SelectedViews,
                                GlobalSettings.ViewDataModel.SelectedFilledRegionType.Id);
                        }
                    }
                    else
                    {
                        // Edit mode ignores the selected views: the replacement goes into the old
                        // region's owner view, and an invalid type id keeps the old region's type.
                        listShadows = CreateFilledRegion
                            (
                                doc,
                                regionToEdit,
                                listForWork,
                                shadowGeometryAccuracy,
                                GlobalSettings.ViewDataModel.SelectedFilledRegionType.Id,
                                isShowHoles
                            );
                    }
                }
            }

            return listShadows;
        }

        /// <summary>
        /// Replaces the whole current selection with the single region; anything selected before is
        /// deselected.
        /// </summary>
        public static void SelectTempRegionForPostCommand(UIApplication uiapp, Element tempRegion)
        {
            var uidoc = uiapp.ActiveUIDocument;

            uidoc.Selection.SetElementIds(new List<ElementId>() { tempRegion.Id });
        }

        /// <summary>
        /// Creates a small filled region of the given type in the active view from SplineUtils'
        /// temporary curve loop and returns it. Returns null when the type id is null or invalid or
        /// no loop is produced. The transaction is committed even when no region was made.
        /// </summary>
        public static Element CreateTempRegionForEditType(Document doc, ElementId typeId)
        {
            Element result = null;
            // The document's short curve tolerance is passed to the loop builder.
            double tol = doc.Application.ShortCurveTolerance;

            if (typeId != null)
            {
                if (typeId != ElementId.InvalidElementId)
                {
                    using (var tr = new Transaction(doc))
                    {
                        tr.Start("TempRegion");

                        var curveLoop = SplineUtils.CreateTempCurveLoop(doc, tol);

                        if (curveLoop != null)
                        {
                            result = FilledRegion.Create(doc, typeId, doc.ActiveView.Id, new List<CurveLoop>() { curveLoop });
                        }

                        tr.Commit();
                    }
                }
            }

            return result;

        }

        /// <summary>
        /// Writes one holes flag to every region in the list within a single transaction. The flag
        /// is the dialog's value, or true when the dialog left it unset.
        /// </summary>
        public static void SetFilledRegionsStorageWithHolesFlag(UIApplication uiapp, List<(FilledRegion, List<(Element, ElementId)>)> resultListOfElements)
        {
            var doc = uiapp.ActiveUIDocument.Document;

            var isShowHoles = true;

            if (GlobalSettings.ViewDataModel.IsShowHolesIsNeeded != null)
            {
                isShowHoles = GlobalSettings.ViewDataModel.IsShowHolesIsNeeded.Value;
            }

            using (var tr = new Transaction(doc))

            {
                tr.Start("Environment add shadow");

                foreach (var item in resultListOfElements)
                {
                    StorageUtils.FilledRegionStorage.StorageWithHolesFlag
                        (doc, item.Item1, isShowHoles, true);
                }

                tr.Commit();
            }
        }

        /// <summary>
        /// Links each region to an assembly and sets its Comments parameter, trying three cases in
        /// order. A given createdAssembly is used for every region. Otherwise, when the region's
        /// plants are exactly one existing assembly's members, the assembly and the region store
        /// each other. Otherwise only the Empty and CustomText comment types are stored and
        /// applied, with no assembly; regions with any other type are left untouched.
        /// </summary>
        public static void SetFilledRegionsStorageWithAssemblyAndSetParameter(UIApplication uiapp, AssemblyInstance createdAssembly, List<(FilledRegion, List<(Element, ElementId)>)> resultListOfElements, EnvCommentType selectedCommentType, String customCommentText)
        {
            var doc = uiapp.ActiveUIDocument.Document;

            using (var tr = new Transaction(doc))
            {
                tr.Start("Environment add shadow");

                foreach (var item in resultListOfElements)
                {
                    var filRegion = item.Item1;

                    // Once a created assembly exists, every region takes this branch, so the later
                    // cases run only when createdAssembly is null.
                    if (createdAssembly != null)
                    {
                        _ = StorageUtils.FilledRegionStorage.StorageAssemblyToFilledRegion
                            (doc, filRegion, createdAssembly.Id, selectedCommentType.ToStringName(), customCommentText);

                        SetCommentParameterToRegion(doc, filRegion, createdAssembly, selectedCommentType, customCommentText);

                        continue;
                    }

                    AssemblyInstance asmblInstance = null;

                    // Only the plant elements are checked here; the assembly ids they were picked
                    // through are not consulted.
                    var listOfEle = item.Item2.Select(x => x.Item1).ToList();

                    if (CheckIfPlantsInOneAssembly(doc, listOfEle, out asmblInstance))
                    {
                        // Both sides get the link: the assembly stores the region id here, and the
                        // region stores the assembly id below.
                        _ = StorageUtils.PlantingRegionAssembly.StorageAssemblyFromRegion(doc, asmblInstance,
                            new List<ElementId>() { filRegion.Id });

                        _ = StorageUtils.FilledRegionStorage.StorageAssemblyToFilledRegion
                            (doc, filRegion, asmblInstance.Id, selectedCommentType.ToStringName(), customCommentText);

                        SetCommentParameterToRegion(doc, filRegion, asmblInstance, selectedCommentType, customCommentText);

                        continue;
                    }

                    if (selectedCommentType.CommentTypeName == CommentTypeName.Empty ||
                        selectedCommentType.CommentTypeName == CommentTypeName.CustomText)
                    {
                        _ = StorageUtils.FilledRegionStorage.StorageCommentTypeToFilledRegion
                            (doc, filRegion, selectedCommentType.ToStringName(), customCommentText);

                        // createdAssembly is always null at this point because the non-null case
                        // continued above, so comment types that need an assembly never reach this
                        // call.
                        SetCommentParameterToRegion(doc, filRegion, createdAssembly, selectedCommentType, customCommentText);
                    }
                }

                tr.Commit();
            }
        }

        /// <summary>
        /// Returns true only when all of these hold: the list is non-empty, and the first plant's
        /// assembly id is valid and resolves to an AssemblyInstance. That assembly's member count
        /// must equal the plant count, and every plant must carry a valid assembly id equal to the
        /// one found first. Example: three plants whose assembly has three members give true; two
        /// of them give false by count. Membership is judged through AssemblyInstanceId and the
        /// count, not by matching member ids.
        /// </summary>
        public static bool CheckIfPlantsInOneAssembly(Document doc, List<Element> plnts, out AssemblyInstance asmblInstance)
        {
            bool result = true;

            // On false the out value is not reliable: it may already hold the assembly found at
            // the first plant before a later plant failed.
            asmblInstance = null;

            if (CollectionChecks.HasItems(plnts))
            {
                if (plnts.First().AssemblyInstanceId != null)
                {
                    var assemblyId = plnts.First().AssemblyInstanceId;

                    if (assemblyId != null &&
                        !assemblyId.Equals(ElementId.InvalidElementId))
                    {
                        var first = doc.GetElement(assemblyId) as AssemblyInstance;

                        if (first != null)
                        {
                            var secondlist = (from ElementId id in first.GetMemberIds()
                                              select doc.GetElement(id))
                                              .ToList();
                            // A differing count means the plants cover only part of the assembly,
                            // or more than it, so the result is false before any plant is
                            // inspected.
                            if (secondlist.Count() == plnts.Count())
                            {
                                foreach (var item in plnts)
                                {
                                    var itemAsm = item.AssemblyInstanceId;

                                    if (item.AssemblyInstanceId == null)
                                    {
                                        result = false;
                                        break;
                                    }

                                    if (itemAsm.Equals(ElementId.InvalidElementId) ||
                                        itemAsm == null)
                                    {
                                        result = false;
                                        break;
                                    }


                                    // The first plant only records its assembly; continue skips
                                    // the comparison, which every later plant must pass.
                                    if (asmblInstance == null)
                                    {
                                        var f = doc.GetElement(itemAsm) as AssemblyInstance;

                                        if (f != null)
                                        {
                                            asmblInstance = f;
                                            continue;
                                        }
                                        else
                                        {
                                            result = false;
                                            break;
                                        }
                                    }

                                    if (asmblInstance.Id != itemAsm)
                                    {
                                        result = false;
                                        break;
                                    }


                                }
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }

            return result;
        }


        /// <summary>
        /// Writes the region's instance Comments parameter. For the Empty type, the comment type
        /// stored on the region earlier is read back and reapplied; for any other type, the
        /// selected type is applied directly. AssemblyName and AssemblyContentParameter read from
        /// asmblInstance. The content value is written only when the shared parameter exists, has a
        /// value and is a non-empty string; otherwise the comment keeps its old value.
        /// </summary>
        private static void SetCommentParameterToRegion(
            Document doc,
            FilledRegion filRegion,
            AssemblyInstance asmblInstance,
            EnvCommentType selectedCommentType,
            string customCommentText)
        {
            var commentPar = filRegion.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

            // GUID of the shared parameter whose text becomes the comment under
            // AssemblyContentParameter.
            var asmblContGuid = AssemblyContentParameterSettings.Common.ParameterUtils.GetAsmblContParameterGUID();
            var strCommTypeNameFromStorage = string.Empty;
            if (selectedCommentType.CommentTypeName == CommentTypeName.Empty)
            {
                var asmblComText = string.Empty;

                // asmblComText receives the custom text saved with the type name and is used only
                // when the stored name is CustomText.
                strCommTypeNameFromStorage = StorageUtils.FilledRegionStorage
                            .GetCommentTypeFromFilledRegion(doc, filRegion, out asmblComText);

                // An empty stored name means nothing was saved, so the comment is left as it is.
                if (strCommTypeNameFromStorage != string.Empty)
                {
                    if (strCommTypeNameFromStorage == "None")
                    {
                        commentPar.Set(string.Empty);
                    }
                    else if (strCommTypeNameFromStorage == "AssemblyName" && asmblInstance != null)
                    {
                        // Reached only when an assembly is given; with a null assembly a stored
                        // AssemblyName leaves the comment unchanged.
                        commentPar.Set(asmblInstance.Name);
                    }
                    else if (strCommTypeNameFromStorage == "AssemblyContentParameter")
                    {
                        if (asmblInstance.get_Parameter(asmblContGuid) != null)
                        {
                            if (asmblInstance.get_Parameter(asmblContGuid).HasValue)
                            {
                                if (asmblInstance.get_Parameter(asmblContGuid).AsString() != null)
                                {
                                    if (asmblInstance.get_Parameter(asmblContGuid).AsString() != string.Empty)
                                    {
                                        var par = asmblInstance.get_Parameter(asmblContGuid).AsString();
                                        commentPar.Set(par);
                                    }
                                }
                            }
                        }
                    }
                    else if (strCommTypeNameFromStorage == "CustomText")
                    {
                        // An empty stored text leaves the existing comment in place rather than
                        // clearing it.
                        if (asmblComText != string.Empty)
                        {
                            commentPar.Set(asmblComText);
                        }
                    }
                }
                // Returning here keeps the Empty type out of the switch below.
                return;
            }

            switch (selectedCommentType.CommentTypeName)
            {
                case CommentTypeName.None:
                    commentPar.Set(string.Empty);
                    break;
                // In every call in this class that can select AssemblyName or
                // AssemblyContentParameter, a non-null assembly is passed; null is passed only
                // with Empty or CustomText.
                case CommentTypeName.AssemblyName:
                    commentPar.Set(asmblInstance.Name);
                    break;
                case CommentTypeName.AssemblyContentParameter:
                    var first = asmblInstance;
                    if (first.get_Parameter(asmblContGuid) != null)
                    {
                        if (first.get_Parameter(asmblContGuid).HasValue)
                        {
                            if (first.get_Parameter(asmblContGuid).AsString() != null)
                            {
                                if (first.get_Parameter(asmblContGuid).AsString() != string.Empty)
                                {
                                    var par = first.get_Parameter(asmblContGuid).AsString();
                                    commentPar.Set(par);
                                }
                            }
                        }
                    }
                    break;
                case CommentTypeName.CustomText:
                    // Custom text is written as given, including an empty string.
                    commentPar.Set(customCommentText);
                    break;
            }
        }

        /// <summary>
        /// Refreshes storage and comments for regions that replaced edited ones. The assembly is
        /// looked up from the id stored on each region, not from its plants. When it resolves, the
        /// selected comment type is stored unless it is Empty, the assembly's stored region link is
        /// updated and the comment is set. Without an assembly only Empty and CustomText are
        /// handled, and Empty reuses whatever type the region already stores.
        /// </summary>
        public static void UpdateRegionsStorageWithAssemblyAndSetParameter
            (UIApplication uiapp, List<(FilledRegion, List<(Element, ElementId)>)> resultListOfElements,
            EnvCommentType selectedCommentType, String customCommentText)
        {
            var doc = uiapp.ActiveUIDocument.Document;

            using (var tr = new Transaction(doc))
            {
                tr.Start("Environment add shadow");

                foreach (var item in resultListOfElements)
                {
                    var filRegion = item.Item1;

                    ElementId asmblyElementId = StorageUtils.FilledRegionStorage.GetAssemblyFromFilledRegion(doc, filRegion);

                    var asmblInstance = doc.GetElement(asmblyElementId) as AssemblyInstance;

                    if (asmblInstance != null)
                    {
                        // Empty means keep the region's stored type, so nothing is overwritten and
                        // SetCommentParameterToRegion reads that stored type back.
                        if (selectedCommentType.CommentTypeName != CommentTypeName.Empty)
                        {
                            _ = StorageUtils.FilledRegionStorage.StorageCommentTypeToFilledRegion
                            (doc, filRegion, selectedCommentType.ToStringName(), customCommentText);
                        }

                        // Takes the new region's id, so the assembly's stored link follows the
                        // region that replaced the edited one.
                        _ = StorageUtils.PlantingRegionAssembly.UpdateStorageAssemblyFromRegion(doc, asmblInstance,
                            filRegion.Id);

                        SetCommentParameterToRegion(doc, filRegion, asmblInstance, selectedCommentType, customCommentText);

                        continue;
                    }

                    if (selectedCommentType.CommentTypeName == CommentTypeName.Empty ||
                        selectedCommentType.CommentTypeName == CommentTypeName.CustomText)
                    {
                        if (selectedCommentType.CommentTypeName != CommentTypeName.Empty)
                        {
                            _ = StorageUtils.FilledRegionStorage.StorageCommentTypeToFilledRegion
                            (doc, filRegion, selectedCommentType.ToStringName(), customCommentText);
                        }


                        SetCommentParameterToRegion(doc, filRegion, null, selectedCommentType, customCommentText);
                    }
                }

                tr.Commit();
            }


        }

        /// <summary>
        /// Concatenates, in order, the plant ids stored on each given element. Duplicates and
        /// invalid ids are kept, so callers needing unique or valid ids must filter them.
        /// </summary>
        public static List<ElementId> GetAllPlantingsFromFilledRegionStorage(UIApplication uiapp, List<Element> elements)
        {


            var doc = uiapp.ActiveUIDocument.Document;


            List<ElementId> result = new List<ElementId>();

            foreach (var item in elements)
            {
                result.AddRange(StorageUtils.FilledRegionStorage.GetPlantsFromFilledRegion(doc, item));
            }

            return result;
        }

        /// <summary>
        /// Stores on each region the ids of its plants; an assembly fully covered by those plants
        /// is written as the assembly id instead of its members.
        /// </summary>
        public static void SetFilledRegionsStorageWithPlants(UIApplication uiapp, List<(FilledRegion, List<(Element, ElementId)>)> resultListOfElements)
        {
            var doc = uiapp.ActiveUIDocument.Document;

            using (var tr = new Transaction(doc))
            {
                tr.Start("Environment add shadow");

                foreach (var item in resultListOfElements)
                {
                    var plantIds = GetPlantsIdFromPairElementId(uiapp, item.Item2);

                    _ = StorageUtils.FilledRegionStorage.StoragePlantsToFilledRegion
                        (doc, item.Item1, plantIds, true);


                }

                tr.Commit();
            }
        }

        /// <summary>
        /// Folds plant ids back into assembly ids. Starting from every plant id, each distinct
        /// assembly id a plant was picked through is checked. If all that assembly's members are in
        /// the current list, they are removed and the assembly id is added. Example: plants A, B,
        /// C, where A and B came from assembly S with members A and B, give C, S. If S also had a
        /// member D not in the list, A, B, C stay as they are.
        /// </summary>
        private static List<ElementId> GetPlantsIdFromPairElementId(UIApplication uiapp, List<(Element, ElementId)> list)
        {
            var doc = uiapp.ActiveUIDocument.Document;

            var plantIds = list.Select(x => x.Item1.Id).ToList();

            // Plants picked directly carry InvalidElementId and are excluded, so only real
            // assemblies are checked.
            var distPlantIds = list.Where(x => x.Item2 != ElementId.InvalidElementId &&
                x.Item2 != null).Select(x => x.Item2).Distinct(new ElementIdComparer()).ToList();


            foreach (var item in distPlantIds)
            {
                var asmbl = doc.GetElement(item) as AssemblyInstance;

                var asmblElementIds = asmbl.GetMemberIds();

                if (asmblElementIds.All(x => plantIds.Contains(x)))
                {
                    // Except also drops repeated ids, so the list is distinct after the first
                    // replacement.
                    plantIds = plantIds.Except(asmblElementIds, new ElementIdComparer()).ToList();
                    plantIds.Add(item);
                }
          
            }
            return plantIds;
        }


        /// <summary>
        /// Makes one assembly of the given element ids, with the Planting category as its naming
        /// category, and stores on it the ids of all regions in the list, inside one transaction.
        /// After commit, AssemblyContentParameterSettings prepares its default settings and the
        /// assembly's parameter value. Returns null for an empty list.
        /// </summary>
        public static AssemblyInstance CreateAssemblyFromElements(UIApplication uiapp,
            List<ElementId> elementsForWork, List<(FilledRegion, List<(Element, ElementId)>)> resultListOfElements)
        {
            AssemblyInstance createdAssembly = null;

            var doc = uiapp.ActiveUIDocument.Document;

            if (CollectionChecks.HasItems(elementsForWork))
            {
                using (var tr = new Transaction(doc))
                {
                    tr.Start("FillRegion create assembly");

                    createdAssembly = AssemblyInstance.Create(doc, elementsForWork, new ElementId(BuiltInCategory.OST_Planting));

                    _ = StorageUtils.PlantingRegionAssembly.StorageAssemblyFromRegion(doc, createdAssembly,
                        resultListOfElements.Select(x => x.Item1.Id).ToList());

                    tr.Commit();
                }

                // These calls run after the transaction has been committed and disposed.
                if (createdAssembly != null)
                {
                    AssemblyContentParameterSettings.MainBL.Main.SilentCreatingDefaultSettings(doc);

                    AssemblyContentParameterSettings.Common.ParameterUtils.SetParameterValue(doc, createdAssembly.Id, false);

                }
            }

            return createdAssembly;
        }


        /// <summary>
        /// Returns the regions to edit plus every other filled region in the document whose stored
        /// plants match one of them under CommonExtensions.AreListsEqualById. Each region appears
        /// once. The out flag becomes true when at least one such extra region is found. A region
        /// whose stored ids are all null or invalid is kept but not matched against others.
        /// </summary>
        public static List<Element> GetAllFilledRegionsWithTheSamePlantings(
            Document doc, List<Element> regionsToEdit,
            out bool atLeastOneRegionWithTheSamePlantingsIsExists)
        {
            var result = new List<Element>();

            atLeastOneRegionWithTheSamePlantingsIsExists = false;

            foreach (var item in regionsToEdit)
            {
                if (!result.EnvContainsRevitElement(item))
                    result.Add(item);

                var elemPlantIds = StorageUtils.FilledRegionStorage.GetPlantsFromFilledRegion(doc, item);

                elemPlantIds = elemPlantIds.Where(x => x != null && x != ElementId.InvalidElementId).ToList();

                var elemPlanints = elemPlantIds.Select(x => doc.GetElement(x)).ToList();

                if (CollectionChecks.HasItems(elemPlanints))
                {
                    // The document's filled regions are collected again for every region to edit
                    // that has plants.
                    var allFilledRegions = new FilteredElementCollector(doc).OfClass(typeof(FilledRegion))
                        .ToList();

                    if (CollectionChecks.HasItems(allFilledRegions))
                    {
                        foreach (var elem in allFilledRegions)
                        {
                            // Regions already being edited, or already added, are skipped before
                            // their storage is read.
                            if (!regionsToEdit.EnvContainsRevitElement(elem))
                            {
                                if (!result.EnvContainsRevitElement(elem))
                                {
                                    var plantIds = StorageUtils.FilledRegionStorage.GetPlantsFromFilledRegion(doc, elem);

                                    plantIds = plantIds.Where(x => x != null && x != ElementId.InvalidElementId).ToList();

                                    var plants = plantIds.Select(x => doc.GetElement(x)).ToList();

                                    if (CollectionChecks.HasItems(plants))
                                    {
                                        var isListsEqual = CommonExtensions.AreListsEqualById(elemPlanints, plants);

                                        if (isListsEqual)
                                        {
                                            result.Add(elem);
                                            atLeastOneRegionWithTheSamePlantingsIsExists = true;
                                        }
                                    }

                                }
                            }
                        }
                    }

                }
            }

            return result;
        }

        /// <summary>
        /// Builds an oriented footprint for each plant. The plan box gives a diagonal whose angle
        /// to the X axis sets a rotation. The box is measured again in that rotated frame, and the
        /// four corners are built there and rotated back. Plants whose rotated width or length does
        /// not exceed the short curve tolerance are dropped. Each plant must have a LocationPoint,
        /// as the cast requires.
        /// </summary>
        private static List<((Element, ElementId) element, EnvRectangle rect)> ProcessingRectangles(UIDocument uidoc, List<(Element, ElementId)> listOfElements, out double tolerance)
        {
            var doc = uidoc.Document;
            var rectangles = new List<((Element, ElementId), EnvRectangle)>();

            tolerance = 0;

            foreach (var item in listOfElements)
            {
                var pointStart = ((LocationPoint)(item.Item1.Location)).Point;

                var minX = pointStart.X;
                var maxX = pointStart.X;

                var minY = pointStart.Y;
                var maxY = pointStart.Y;

                // First pass, with no transform: the plain plan box.
                GetBBoxRotated(doc, item.Item1, null, out minX, out maxX, out minY, out maxY);

                var startInFeetRotation = new XYZ(minX, minY, 0);
                var endInFeetRotation = new XYZ(maxX, maxY, 0);

                var diff = endInFeetRotation - startInFeetRotation;

                // The diagonal runs from the minimum to the maximum corner, so both components are
                // non-negative and the angle lies between 0 and π/2. Example: a 4 by 4 box gives
                // the diagonal (4, 4, 0) and an angle of π/4, so points are turned by −45° before
                // the second measurement.
                var angle = diff.AngleTo(XYZ.BasisX);

                var tr = Transform.CreateRotation(XYZ.BasisZ, (-angle));

                // Second pass: location and geometry are turned by −angle, so minX through maxY
                // describe the box in the rotated frame.
                GetBBoxRotated(doc, item.Item1, tr, out minX, out maxX, out minY, out maxY);

                var width = maxX - minX;
                var length = maxY - minY;

                if (width > uidoc.Application.Application.ShortCurveTolerance &&
                    length > uidoc.Application.Application.ShortCurveTolerance)
                {
                    // Corners go counter-clockwise from the minimum: indices 0 and 2 are diagonal
                    // opposites used for the radii and the center, and edges 0→1 and 0→3 later
                    // give the ellipse axes.
                    var lstWork = new List<(double x, double y)>()
                            {
                                (minX, minY),

                                ((minX + width), minY),
                                ((minX + width), (minY + length)),
                                (minX, (minY + length))
                            };

                    var upgrListForWork = lstWork.Select(x => new XYZ(x.x, x.y, 0)).ToList();

                    var envRectangle = new EnvRectangle
                    {
                        RadiusX = PointsUtils.GetRadiusX(upgrListForWork[0], upgrListForWork[2]),
                        RadiusY = PointsUtils.GetRadiusY(upgrListForWork[0], upgrListForWork[2]),
                    };

                    // ProcessingListOfPoints compares this difference with the rectangle's
                    // tolerance to choose between an ellipse and a circle.
                    envRectangle.DeltaRadiuses = Math.Abs(
                        envRectangle.RadiusY - envRectangle.RadiusX);

                    // Rotating by +angle undoes the −angle of the second pass, returning the
                    // corners to model coordinates.
                    var revestTr = Transform.CreateRotation(XYZ.BasisZ, angle);

                    upgrListForWork = upgrListForWork.Select(revestTr.OfPoint).ToList();

                    envRectangle.Vertices = upgrListForWork;

                    envRectangle.Center = PointsUtils.GetCenter(envRectangle.Vertices[0], envRectangle.Vertices[2]);

                    // Called only after the radii, vertices and center are assigned.
                    envRectangle.CalculateTolerance();

                    rectangles.Add((item, envRectangle));
                }
            }

            // Guarded because Max throws on an empty sequence; the maximum is taken over all input
            // plants, not just kept rectangles.
            if (CollectionChecks.HasItems(listOfElements))
            {
                tolerance = listOfElements.Select(x =>
                    x.Item1.get_Parameter(BuiltInParameter.LIGHT_STREAM_DIAMETER).AsDouble()).Max();
            }

            return rectangles;
        }

        /// <summary>
        /// Finds the plan extent of an element, optionally in a rotated frame. The box starts at
        /// the element's location point, transformed by t when given. Every tessellated point of
        /// curves and solid edges in the element's instance geometry, as seen in the active view,
        /// then widens it. Only GeometryInstance items are looked into, a solid without edges falls
        /// back to its face edge loops, and Z is ignored.
        /// </summary>
        private static void GetBBoxRotated(Document doc,
            Element element,
            Transform t,
            out double minX,
            out double maxX,
            out double minY,
            out double maxY)
        {
            var pointStart = ((LocationPoint)(element.Location)).Point;

            if (t != null)
            {
                pointStart = t.OfPoint(pointStart);
            }

            minX = pointStart.X;
            minY = pointStart.Y;

            maxX = pointStart.X;
            maxY = pointStart.Y;

            // Geometry is taken as the active view shows it, without objects hidden there.
            var options = new Autodesk.Revit.DB.Options
            {
                View = doc.ActiveView,
                IncludeNonVisibleObjects = false
            };

            foreach (var item in element.get_Geometry(options))
            {
                if (item is GeometryInstance instance)
                {
                    var instanceGeometry = instance.GetInstanceGeometry();

                    foreach (var geometryObject in instanceGeometry)
                    {
                        if (geometryObject is Curve curve)
                        {

                            // Tessellated points stand in for the curve, so arcs are measured by
                            // their sample points.
                            var tess = curve.Tessellate().ToList();

                            // The point transform matches the one applied to the start point,
                            // keeping the whole box in one frame.
                            if (t != null)
                            {
                                tess = tess.Select(t.OfPoint).ToList();
                            }

                            foreach (var pnt in tess)

                            {
                                if (pnt.X < minX)
                                {
                                    minX = pnt.X;
                                }

                                if (pnt.X > maxX)
                                {
                                    maxX = pnt.X;
                                }

                                if (pnt.Y < minY)
                                {
                                    minY = pnt.Y;
                                }

                                if (pnt.Y > maxY)
                                {
                                    maxY = pnt.Y;
                                }
                            }
                        }

                        // Both tests run on each object, but Curve and Solid are separate classes,
                        // so at most one matches.
                        if (geometryObject is Solid solid)
                        {
                            var edges = solid.Edges.Cast<Edge>().ToList();

                            if (CollectionChecks.HasItems(edges))
                            {

                                foreach (var edg in edges)
                                {
                                    var c = edg.AsCurve();

                                    var tess = c.Tessellate().ToList();

                                    if (t != null)
                                    {
                                        tess = tess.Select(t.OfPoint).ToList();
                                    }

                                    foreach (var pnt in tess)

                                    {
                                        if (pnt.X < minX)
                                        {
                                            minX = pnt.X;
                                        }

                                        if (pnt.X > maxX)
                                        {
                                            maxX = pnt.X;
                                        }

                                        if (pnt.Y < minY)
                                        {
                                            minY = pnt.Y;
                                        }

                                        if (pnt.Y > maxY)
                                        {
                                            maxY = pnt.Y;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Fallback for solids whose Edges collection is empty.
                                var faces = solid.Faces.Cast<Face>().ToList();

                                foreach (var face in faces)
                                {
                                    var edgArrArr = face.EdgeLoops;

                                    foreach (EdgeArray edgAr in edgArrArr)
                                    {
                                        foreach (Edge edg in edgAr)
                                        {
                                            var c = edg.AsCurve();

                                            var tess = c.Tessellate().ToList();

                                            if (t != null)
                                            {
                                                tess = tess.Select(t.OfPoint).ToList();
                                            }

                                            foreach (var pnt in tess)

                                            {
                                                if (pnt.X < minX)
                                                {
                                                    minX = pnt.X;
                                                }

                                                if (pnt.X > maxX)
                                                {
                                                    maxX = pnt.X;
                                                }

                                                if (pnt.Y < minY)
                                                {
                                                    minY = pnt.Y;
                                                }

                                                if (pnt.Y > maxY)
                                                {
                                                    maxY = pnt.Y;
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
        /// Creates regions for new shadows: one region per group and per selected view, or one per
        /// group in the active view when no view is selected. A loop that fails to build is
        /// skipped. Any other exception drops the rest of that group, while regions already created
        /// for it stay. No region is made when typeId is null or invalid, and the transaction is
        /// committed in every case.
        /// </summary>
        private static List<(FilledRegion, List<(Element, ElementId)>)>
            CreateFilledRegion(Document doc, List<(List<(Element, ElementId)>,
                List<List<XYZ>>)> boundaries,
            int shadowAccuracy,
            List<ElementId> viewIds,
            ElementId typeId)
        {
            var result = new List<(FilledRegion, List<(Element, ElementId)>)>();

            using (var tr = new Transaction(doc))
            {
                tr.Start("Environmen shadow");

                foreach (var bound in boundaries)
                {
                    var curveLoops = new List<CurveLoop>();

                    try
                    {
                        foreach (var lstXYZ in bound.Item2)
                        {
                            try
                            {
                                // Loops are built from the group's points, and a null loop is left
                                // out.
                                var curveLoop = SplineUtils.GetCurveLoopForPolygonWithSplines(doc, lstXYZ, shadowAccuracy);

                                if (curveLoop != null)
                                {
                                    curveLoops.Add(curveLoop);
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }

                        if (typeId != null)
                        {
                            if (typeId != ElementId.InvalidElementId)
                            {
                                if (CollectionChecks.HasItems(viewIds))
                                {
                                    foreach (var id in viewIds)
                                    {
                                        FilledRegion filledRegion = null;

                                        // Each view gets its own region with the same loops,
                                        // paired with the same plant list.
                                        filledRegion = FilledRegion.Create(doc, typeId, id, curveLoops);

                                        result.Add((filledRegion, bound.Item1));
                                    }
                                }
                                else
                                {
                                    FilledRegion filledRegion = null;

                                    filledRegion = FilledRegion.Create(doc, typeId, doc.ActiveView.Id, curveLoops);

                                    result.Add((filledRegion, bound.Item1));
                                }

                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

                tr.Commit();
            }


            return result;
        }

        /// <summary>
        /// Puts every group's loops into a single region per selected view, or one region in the
        /// active view when none is selected. Each region is paired with the plants of all groups.
        /// Outlines of separate groups therefore share one filled region.
        /// </summary>
        private static List<(FilledRegion, List<(Element, ElementId)>)>
            CreateOneFilledRegion(Document doc, List<(List<(Element, ElementId)>,

                List<List<XYZ>>)> boundaries,
                int shadowAccuracy,
                List<ElementId> viewIds,
                ElementId typeId)
        {
            var result = new List<(FilledRegion, List<(Element, ElementId)>)>();

            using (var tr = new Transaction(doc))
            {
                tr.Start("Environmen shadow");

                var curveLoops = new List<CurveLoop>();
                var lstElemId = new List<(Element, ElementId)>();

                foreach (var bound in boundaries)
                {
                    foreach (var lstXYZ in bound.Item2)
                    {
                        try
                        {
                            var curveLoop = SplineUtils.GetCurveLoopForPolygonWithSplines(doc, lstXYZ, shadowAccuracy);

                            if (curveLoop != null)
                            {
                                curveLoops.Add(curveLoop);
                            }

                            // Plants are added once per loop whose build did not throw, so a group
                            // with two loops adds its plants twice; the grouping below removes the
                            // repeats.
                            lstElemId.AddRange(bound.Item1);

                        }
                        catch (Exception)
                        {

                        }
                    }
                }

                // Deduplication is by plant id text, so each plant keeps a single pair.
                lstElemId = lstElemId.GroupBy(x => x.Item1.Id.ToString()).Select(x => x.First()).ToList();

                if (typeId != null)
                {
                    if (typeId != ElementId.InvalidElementId)
                    {
                        if (CollectionChecks.HasItems(viewIds))
                        {
                            foreach (var id in viewIds)
                            {
                                FilledRegion filledRegion = null;

                                filledRegion = FilledRegion.Create(doc, typeId, id, curveLoops);

                                result.Add((filledRegion, lstElemId));
                            }
                        }
                        else
                        {
                            FilledRegion filledRegion = null;

                            filledRegion = FilledRegion.Create(doc, typeId, doc.ActiveView.Id, curveLoops);

                            result.Add((filledRegion, lstElemId));
                        }
                    }
                }

                tr.Commit();
            }

            return result;
        }

        /// <summary>
        /// Replaces an edited region: all groups' loops go into one new region in the old region's
        /// owner view, using the old type when typeId is invalid. Dimension data is read from the
        /// old region first. Stored plants are copied and the holes flag is set on the new region,
        /// then the old one is deleted and dimensions are recreated on the new one. Nothing changes
        /// when the region is null or no loop was built.
        /// </summary>
        private static List<(FilledRegion, List<(Element, ElementId)>)>
            CreateFilledRegion(Document doc,
            Element fRegion,
            List<(List<(Element, ElementId)>, List<List<XYZ>>)> boundaries,
            int shadowAccuracy,
            ElementId typeId,
            bool showHoles)
        {
            var result = new List<(FilledRegion, List<(Element, ElementId)>)>();

            using (var tr = new Transaction(doc))
            {
                tr.Start("Environmen shadow");

                var curveLoops = new List<CurveLoop>();
                var lstElemId = new List<(Element, ElementId)>();

                foreach (var bound in boundaries)
                {
                    foreach (var lstXYZ in bound.Item2)
                    {
                        try
                        {
                            var curveLoop = SplineUtils.GetCurveLoopForPolygonWithSplines(doc, lstXYZ, shadowAccuracy);

                            if (curveLoop != null)
                            {
                                curveLoops.Add(curveLoop);
                            }

                            // Plants are collected per built loop, as in CreateOneFilledRegion,
                            // but no repeats are removed here.
                            lstElemId.AddRange(bound.Item1);

                        }
                        catch (Exception)
                        {

                        }
                    }
                }

                if (typeId != null)
                {
                    if (fRegion != null)
                    {
                        if (CollectionChecks.HasItems(curveLoops))
                        {
                            var region = fRegion as FilledRegion;

                            if (typeId == ElementId.InvalidElementId)
                            {
                                // An invalid type id means no type was chosen, so the replacement
                                // keeps the old region's type.
                                typeId = region.GetTypeId();
                            }

                            // Must be read before the old region is deleted, since those
                            // dimensions are what gets rebuilt.
                            var dimensioWorkData = EnvDimensionManager.DimensionManager.GetAllDimensionsDataFromElements(doc, region.Id);

                            FilledRegion filledRegion = null;
                            // The new region is created before the old one is deleted, so storage
                            // can still be copied from the old region.
                            filledRegion = FilledRegion.Create(doc, typeId, region.OwnerViewId, curveLoops);

                            result.Add((filledRegion, lstElemId));

                            StorageUtils.FilledRegionStorage.CopyStoragePlants(doc, region, filledRegion);

                            StorageUtils.FilledRegionStorage.StorageWithHolesFlag
                            (doc, filledRegion, showHoles, true);

                            doc.Delete(region.Id);

                            // Regenerates after the delete and before dimensions are recreated on
                            // the new region.
                            doc.Regenerate();


                            EnvDimensionManager.DimensionManager.CreateAllDimensionsIfPossibleOrReturnIds(doc,
                                filledRegion, dimensioWorkData, isEnvTree: false
                                );

                        }
                    }
                }


                tr.Commit();
            }

            return result;
        }

        /// <summary>
        /// Turns each footprint into one closed curve at height ftTol. When the radius difference
        /// exceeds the rectangle's tolerance, an ellipse follows the rectangle's axes with both
        /// radii enlarged by shadowsTolerance percent. Otherwise a full circle of the larger
        /// radius, not enlarged, is drawn in the XY plane. Example with tolerance 0.5 and 15
        /// percent: radii 2 and 3 give an ellipse of 2.3 by 3.45; radii 2 and 2.2 give a circle of
        /// radius 2.2.
        /// </summary>
        private static List<((Element, ElementId), Curve)> ProcessingListOfPoints(List<((Element, ElementId), EnvRectangle)> rectangles, double ftTol, double shadowsTolerance)
        {
            var listElements = new List<((Element, ElementId), Curve)>();

            foreach (var item in rectangles)
            {
                var center = item.Item2.Center;

                var radiusX = item.Item2.RadiusX;
                var radiusY = item.Item2.RadiusY;

                var diff = item.Item2.DeltaRadiuses;
                var tol = item.Item2.Tolerance;

                Curve testCurve = null;

                if (diff > tol)
                {
                    var inc = (100 + shadowsTolerance) / 100;

                    radiusX = radiusX * inc;
                    radiusY = radiusY * inc;

                    // Vertices are flattened to Z = 0 so the axes below lie in plan.
                    var upgrListForWork = item.Item2.Vertices.Select(x => new XYZ(x.X, x.Y, 0)).ToList();

                    // Edges 0→1 and 0→3 are perpendicular sides of the rectangle and give the
                    // ellipse its X and Y directions.
                    var xAx = (upgrListForWork[1] - upgrListForWork[0]).Normalize();
                    var yAx = (upgrListForWork[3] - upgrListForWork[0]).Normalize();

                    testCurve = Ellipse.CreateCurve
                        (new XYZ(center.X, center.Y, ftTol),
                        radiusX,
                        radiusY,
                        xAx,
                        yAx,
                        0,
                        2 * Math.PI);
                }
                else
                {
                    var radius = radiusX;

                    if (radiusY > radiusX)
                    {
                        radius = radiusY;
                    }

                    // Axes BasisX and BasisY make the circle horizontal, and 0 to 2π closes it.
                    testCurve = Arc.Create
                        (new XYZ(center.X, center.Y, ftTol),
                        radius,
                        0,
                        2 * Math.PI,
                        XYZ.BasisX,
                        XYZ.BasisY);
                }

                listElements.Add((item.Item1, testCurve));
            }

            return listElements;
        }

        /// <summary>
        /// Lists printable plan views that have a generating level, each with its type name loaded.
        /// The active view, when it is in the list, is marked selected and given SortRatio 0.
        /// </summary>
        public static List<EnvRevitView> GetAllViewPlansFromDocument(Document activeDoc)
        {
            var result = new List<EnvRevitView>();

            var viewPlans = new FilteredElementCollector(activeDoc)
                .OfClass(typeof(ViewPlan))
                .Cast<ViewPlan>()
                .Where(x => x.CanBePrinted == true)
                .ToList();


            if (CollectionChecks.HasItems(viewPlans))
            {
                result = viewPlans
                    .Where(x => x.GenLevel != null)
                    .Select(x => new EnvRevitView(x))
                    .ToList();

                result.ForEach(x => x.GetTypeNameIfExists(activeDoc));

                if (result.Any(x => x.ViewId == activeDoc.ActiveView.Id))
                {
                    var su = result.Where(x => x.ViewId == activeDoc.ActiveView.Id).FirstOrDefault();

                    if (su != null)
                    {
                        su.SortRatio = 0;
                        su.IsSelected = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Lists filled region types whose foreground pattern id is not null, wrapped in an
        /// ObservableCollection; a document without such types gives an empty collection.
        /// </summary>
        public static ObservableCollection<EnvRevitType> GetAllFilledRegionTypesFromDocument(Document activeDoc)
        {
            var result = new List<EnvRevitType>();

            var allFillRegTypes = new FilteredElementCollector(activeDoc)
                .OfClass(typeof(FilledRegionType))
                .Cast<FilledRegionType>()
                .ToList();

            if (CollectionChecks.HasItems(allFillRegTypes))
            {
                result = allFillRegTypes
                    .Where(x => x.ForegroundPatternId != null)
                    .Select(x => new EnvRevitType(x))
                    .ToList();
            }

            var resObsCol = new ObservableCollection<EnvRevitType>(result);

            return resObsCol;
        }

        /// <summary>
        /// Replaces each assembly with its member elements, one level deep, and keeps other
        /// elements as they are; the assembly itself is not included.
        /// </summary>
        public static List<Element> GetAllElementsWithMembersOfAssemblies(Document doc, List<Element> selectedElements)
        {
            var resultElements = new List<Element>();

            foreach (var item in selectedElements)
            {
                if (item is AssemblyInstance assmGroup)
                {
                    var ids = assmGroup.GetMemberIds();

                    var lstElems = ids.Select(x => doc.GetElement(x)).ToList();

                    resultElements.AddRange(lstElems);
                }
                else
                {
                    resultElements.Add(item);
                }
            }

            return resultElements;
        }


        /// <summary>
        /// Same expansion, but each member is paired with the id of the assembly it came from, and
        /// each other element with InvalidElementId. GetPlantsIdFromPairElementId later uses these
        /// ids to fold fully covered assemblies back into one id.
        /// </summary>
        public static List<(Element, ElementId)> GetAllElementsAsMembersOfAssemblies(Document doc, List<Element> selectedElements)
        {
            var resultElements = new List<(Element, ElementId)>();

            foreach (var item in selectedElements)
            {
                if (item is AssemblyInstance assmGroup)
                {
                    var ids = assmGroup.GetMemberIds();

                    var lstElems = ids.Select(x => doc.GetElement(x)).ToList();

                    resultElements.AddRange(lstElems.Select(x => (x, item.Id)));
                }
                else
                {
                    resultElements.Add((item, ElementId.InvalidElementId));
                }
            }

            return resultElements;
        }
    }
}
