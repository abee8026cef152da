/*
 * Builds filled-region outlines around Revit planting elements and keeps each region linked to its
 * plants and assemblies through the storage helpers. CreateShadows is the main path. It gathers
 * elements, expanding assemblies into their members, and measures an oriented rectangle around
 * each one. Each rectangle becomes an ellipse or circle, and PolygonsUtils merges the overlapping
 * shapes into outline polygons. The points are then filtered, and FilledRegion elements are
 * created, merged into one or replaced. The Set… and Update… methods are called afterwards on the
 * returned region-and-elements pairs, each in one transaction, to write plant lists, hole flags,
 * assembly links and the Comments parameter. Shared choices such as views, region type and hole
 * display are read from GlobalSettings.ViewDataModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TreeAreaOutline.Common;
using TreeAreaOutline.Entities;
using TreeAreaOutline.Entities.GeometryObjects;
using TreeAreaOutline.Settings;
using TreeAreaOutline.StorageUtils;
using Parameter = Autodesk.Revit.DB.Parameter;
using TreeAreaOutline;
using TreeAreaOutline.GeomUtils;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using AssemblyContentParameterSettings.Common;
using Document = Autodesk.Revit.DB.Document;
using AssemblyContentParameterSettings;
using System.Runtime;
using Autodesk.Revit.UI.Selection;

namespace TreeAreaOutline.MainBL
{
    using System.Collections.ObjectModel;
    using AssemblyContentParameterSettings.MainBL;
    using EnvDimensionManager;

    /// <summary>
    /// Static holder with no fields of its own; anything that must last between calls is kept in
    /// GlobalSettings or written into element storage.
    /// </summary>
    public static class Main
    {
        /// <summary>
        /// Returns one pair per created filled region: the region and the plants (with their
        /// assembly ids) it was built from, or an empty list when there are no usable elements. The
        /// steps run in this order: collect elements, build oriented rectangles, turn them into
        /// ellipses, group crossing shapes, union them into outlines, optionally fill holes, filter
        /// the points, and finally create or recreate the regions. The caller passes the returned
        /// pairs to the storage and comment methods below.
        /// </summary>
        public static List<(FilledRegion region,
                List<(Element elemet, ElementId assemblyId)> elements)>
            CreateShadows(UIApplication uiapp, Element regionToEdit)
        {
            var doc = uiapp.ActiveUIDocument.Document;
            var showHoles = false;
            var resultList =
                new List<(FilledRegion region,
                    List<(Element elemet, ElementId assemblyId)> elements)>();
            // Used as a percentage, not a length. CreateEllipsetForMembers turns 15 into the
            // factor (100 + 15) / 100 = 1.15 for the ellipse radii.
            var maxLeafSideSize = 15.0;
            showHoles = true;
            // Passed both to FilterOutPoints and as the tolerance argument of the spline
            // curve-loop builders, so the two stages use the same value.
            var maximumNearestPointsCountLimit = 4;
            // Second argument to PointsUtils.FilterOutPoints.
            var pointTolerance = 2;
            var resultRectangles = new List<((Element element, ElementId
                    assemblyId) element, EnvRectangle envRectangle)>();
            var allElements = new List<(Element element, ElementId assemblyId)>();
            // A null regionToEdit means a fresh outline from the user's picked pool. Otherwise the
            // outline of an existing region is rebuilt from the plant ids stored on that region.
            var doAutoFill = regionToEdit == null;
            if (doAutoFill)
            {
                // Assemblies in the pick are replaced by their members, each tagged with the
                // assembly's id. Loose elements get InvalidElementId, so later steps can tell the
                // two apart.
                allElements = GetAllElementsAsMembersOfAssemblies(doc,
                    GlobalSettings.ViewDataModel.PoolOfPickedElements
                        .Select(it => it.Element)
                        .ToList());
                // On the auto-fill path the settings flag is read directly, with no fallback to
                // stored data.
                showHoles =
                    GlobalSettings.ViewDataModel.IsShowHolesIsNeeded.Value;
            }
            else
            {
                // Stored ids whose elements no longer exist in the document are dropped before
                // assemblies are expanded.
                allElements = GetAllElementsAsMembersOfAssemblies(doc,
                    FilledRegionStorage.GetPlantsFromFilledRegion(doc,
                            regionToEdit)
                        .Where(it => doc.GetElement(it) != null)
                        .Select(it => doc.GetElement(it))
                        .ToList());
                // An explicit choice in the settings wins. Without one, the flag saved on the
                // region when it was created is reused, so an edit keeps the original hole mode.
                if (GlobalSettings.ViewDataModel.IsShowHolesIsNeeded.HasValue)
                {
                    showHoles =
                        GlobalSettings.ViewDataModel.IsShowHolesIsNeeded.Value;
                }
                else
                {
                    showHoles =
                        FilledRegionStorage.GetWithHolesFlagFromFilledRegion(
                            doc,
                            regionToEdit);
                }
            }

            // With no elements the method skips everything below and returns the empty list.
            var allElementsHasAtLeastOneElement = allElements.Any();
            if (allElementsHasAtLeastOneElement)
            {
                var generalOffset = 0.0;
                // Besides the rectangles, this yields generalOffset, the largest trunk diameter
                // among the elements. It is used below as the Z coordinate of the ellipse curves
                // and is passed to the union step.
                resultRectangles =
                    GetIndividualRectangles(uiapp.ActiveUIDocument, allElements,
                        out generalOffset);
                var resultRectangleArray =
                    resultRectangles.Any();
                var resultListPoints =
                    new List<(
                        List<(Element element, ElementId assemblyId)>
                        element, List<List<XYZ>> resultPointsList)>();
                // Rectangles are only produced for elements whose oriented extents exceed the
                // short curve tolerance on both axes. If none pass, no region is created.
                if (resultRectangleArray)
                {
                    // One closed curve per element: an enlarged ellipse for elongated rectangles,
                    // a circle for nearly square ones.
                    var resulEllipsetArray =
                        CreateEllipsetForMembers(resultRectangles,
                            generalOffset,
                            maxLeafSideSize);

                    // Shapes that cross each other are grouped, and each group is unioned into
                    // outline polygons. The result pairs the elements of a group with its list of
                    // point loops.
                    var groupCrossingGeometries =
                        PolygonsUtils.GroupCrossingGeometry(doc,
                            resulEllipsetArray);
                    resultListPoints =
                        PolygonsUtils.GetUnionOutlineGeometry(
                            groupCrossingGeometries, generalOffset, showHoles);
                    // Without holes, inner polygons are filled in, so each outline keeps only its
                    // outer boundary.
                    if (!showHoles)
                    {
                        var filled = PolygonsUtils.FillInnerPolygons(resultListPoints);
                        resultListPoints = filled.ToList();
                    }

                    // Called for its effect on resultListPoints; nothing is assigned from it. It
                    // runs before the point filter, which reads the same list.
                    PointsUtils.FilterOutResultWithShortCurveTolerance(doc,
                        resultListPoints);
                    var listOfListPoints =
                        PointsUtils.FilterOutPoints(resultListPoints,
                            pointTolerance, maximumNearestPointsCountLimit);
                    // The three creation modes below all return the same pair shape, so the caller
                    // does not need to know which one ran.
                    var resultFilledRegions =
                        new List<(FilledRegion region,
                            List<(Element elemet, ElementId assemblyId)>
                                elements)>();

                    if (regionToEdit == null)
                    {
                        // One region holds the loops of every group. Otherwise each group gets its
                        // own region, in each selected view or in the active view when none is
                        // selected.
                        if (GlobalSettings.IsOneFilledRegionForAllGroups)
                        {
                            resultFilledRegions = CreateMultiply(doc,
                                listOfListPoints,
                                maximumNearestPointsCountLimit,
                                GlobalSettings.ViewDataModel.SelectedViews,
                                GlobalSettings.ViewDataModel
                                    .SelectedFilledRegionType.Id);
                        }
                        else
                        {
                            resultFilledRegions = CreateFilledRegions(doc,
                                listOfListPoints,
                                maximumNearestPointsCountLimit,
                                GlobalSettings.ViewDataModel.SelectedViews,
                                GlobalSettings.ViewDataModel
                                    .SelectedFilledRegionType.Id);
                        }
                    }
                    else
                    {
                        // When editing, the old region is replaced by a new one in its own view.
                        // showHoles is passed so the new region's stored flag matches the mode
                        // used here.
                        resultFilledRegions = RecreateFilledRegion(doc,
                            regionToEdit,
                            listOfListPoints,
                            maximumNearestPointsCountLimit,
                            GlobalSettings.ViewDataModel
                                .SelectedFilledRegionType.Id,
                            showHoles);
                    }

                    resultList = resultFilledRegions.ToList();
                }
            }

            return resultList;
        }

        /// <summary>
        /// Replaces the whole current selection with the given region only. tempRegion must not be
        /// null, since its Id is read.
        /// </summary>
        public static void SelectTempRegionForPostCommand(UIApplication uiapp,
            Element tempRegion)
        {
            var uidoc = uiapp.ActiveUIDocument;
            uidoc.Selection.SetElementIds(
                new List<ElementId> { tempRegion.Id });
        }

        /// <summary>
        /// Creates a throwaway filled region of the given type in the active view and returns it,
        /// or null. Null is returned when typeId is null or InvalidElementId, or when SplineUtils
        /// yields no loop.
        /// </summary>
        public static Element CreateTempRegionForEditType(Document doc,
            ElementId typeId)
        {
            Element tempRegionForEditType = null;
            // The document's short curve tolerance is passed to the loop builder.
            var shortCurveTolerance = doc.Application.ShortCurveTolerance;
            if (typeId != null)
            {
                if (typeId != ElementId.InvalidElementId)
                {
                    using (var t = new Transaction(doc))
                    {
                        t.Start("Temporary FR");
                        var curveLoop =
                            SplineUtils.CreateTempCurveLoop(doc,
                                shortCurveTolerance);
                        if (curveLoop != null)
                        {
                            tempRegionForEditType = FilledRegion.Create(doc,
                                typeId,
                                doc.ActiveView.Id,
                                new List<CurveLoop> { curveLoop });
                        }

                        // The transaction is committed whether or not a region was created. When
                        // no loop was produced the method still returns null.
                        t.Commit();
                    }
                }
            }

            return tempRegionForEditType;
        }

        /// <summary>
        /// Writes the hole-display flag onto every region in the list, in a single transaction. The
        /// flag defaults to true when the settings hold no explicit choice.
        /// </summary>
        public static void SetFilledRegionsStorageWithHolesFlag(
            UIApplication uiapp,
            List<(FilledRegion region, List<(Element elemet, ElementId
                    assemblyId)> elements)>
                resultListOfElements)
        {
            var doc = uiapp.ActiveUIDocument.Document;

            // Default when the nullable setting has no value. CreateShadows falls back to the
            // region's stored flag in that situation, but this method does not.
            var isShowHolesIsNeeded = true;
            if (GlobalSettings.ViewDataModel.IsShowHolesIsNeeded.HasValue)
            {
                isShowHolesIsNeeded =
                    GlobalSettings.ViewDataModel.IsShowHolesIsNeeded.Value;
            }

            using (Transaction t = new Transaction(doc))
            {
                t.Start(LanguageManager.Instance.Languages[56]);
                foreach (var valueTuple in resultListOfElements)
                {
                    FilledRegionStorage.StorageWithHolesFlag(doc,
                        valueTuple.region, isShowHolesIsNeeded, true);
                }

                t.Commit();
            }
        }

        /// <summary>
        /// Links each created region to an assembly and fills its Comments parameter. There are
        /// three cases. With a newly created assembly, every region is linked to it. Without one, a
        /// region whose plants form exactly one existing assembly is linked to that assembly in
        /// both directions. Otherwise only the comment is handled. All writes share one
        /// transaction.
        /// </summary>
        public static void SetFilledRegionsStorageWithAssemblyAndSetParameter(
            UIApplication uiapp, AssemblyInstance createdAssembly,
            List<(FilledRegion region, List<(Element elemet, ElementId
                    assemblyId)> elements)>
                resultListOfElements, EnvCommentType selectedCommentType,
            string customCommentText)
        {
            var doc = uiapp.ActiveUIDocument.Document;

            using (Transaction t = new Transaction(doc))
            {
                t.Start(LanguageManager.Instance.Languages[56]);
                foreach (var valueTuple in resultListOfElements)
                {
                    var filledRegion = valueTuple.region;
                    // A fresh assembly was made from the plants, so the region just records its id
                    // and the comment choice.
                    if (createdAssembly != null)
                    {
                        FilledRegionStorage.StorageAssemblyToFilledRegion(doc,
                            filledRegion, createdAssembly.Id,
                            selectedCommentType.ToStringName(),
                            customCommentText, true);
                        // The comment is written after the storage call, so an Empty comment type
                        // can find the stored choice on the region.
                        SetCommentParameter(doc, filledRegion, createdAssembly,
                            selectedCommentType, customCommentText);
                    }
                    else
                    {
                        AssemblyInstance asmblInstance = null;
                        // Only the plant elements are checked; the assembly ids carried in the
                        // tuples are not used for this test.
                        var elementFromActiveView =
                            valueTuple.elements.Select(it => it.elemet)
                                .ToList();
                        if (CheckIfPlantsInOneAssembly(doc,
                            elementFromActiveView,
                            out asmblInstance))
                        {
                            // The link is written both ways: the assembly stores the region id,
                            // and the region stores the assembly id.
                            PlantingRegionAssembly.StorageAssemblyFromRegion(
                                doc,
                                asmblInstance,
                                new List<ElementId> { filledRegion.Id }, true);
                            FilledRegionStorage.StorageAssemblyToFilledRegion(
                                doc,
                                filledRegion, asmblInstance.Id,
                                selectedCommentType.ToStringName(),
                                customCommentText, true);
                            SetCommentParameter(doc, filledRegion,
                                asmblInstance, selectedCommentType,
                                customCommentText);
                        }
                        else
                        {
                            // With no assembly, only Empty and CustomText are applied.
                            // AssemblyName and AssemblyContentParameter read values from the
                            // assembly, which is null here.
                            var checkCommentTypeVariants =
                                selectedCommentType.CommentTypeName ==
                                CommentTypeName.Empty ||
                                selectedCommentType.CommentTypeName ==
                                CommentTypeName.CustomText;
                            if (checkCommentTypeVariants)
                            {
                                FilledRegionStorage
                                    .StorageCommentTypeToFilledRegion(doc,
                                        filledRegion,
                                        selectedCommentType.ToStringName(),
                                        customCommentText, true);
                                SetCommentParameter(doc, filledRegion,
                                    createdAssembly, selectedCommentType,
                                    customCommentText);
                            }
                        }
                    }
                }

                t.Commit();
            }
        }

        /// <summary>
        /// Returns true only when the list is non-empty and every plant reports the same valid
        /// assembly id, and that assembly has exactly as many members as the list has plants. For
        /// example, three plants all in assembly A with three members gives true, and asmblInstance
        /// is A. If A had four members, or one plant had no assembly, the result is false. Members
        /// are compared by count, not matched one by one. asmblInstance may be set even when the
        /// result is false.
        /// </summary>
        public static bool CheckIfPlantsInOneAssembly(Document doc,
            List<Element> plnts, out AssemblyInstance asmblInstance)
        {
            bool isAssembly = true;
            asmblInstance = null;
            if (plnts.Any())
            {
                // The first plant's assembly fixes the candidate whose member count is compared.
                if (plnts.First().AssemblyInstanceId != null)
                {
                    var assemblyId = plnts.First().AssemblyInstanceId;
                    if (assemblyId != null &&
                        !assemblyId.Equals(ElementId.InvalidElementId))
                    {
                        var asmbly = doc.GetElement(assemblyId) as
                            AssemblyInstance;
                        if (asmbly != null)
                        {
                            var members = asmbly.GetMemberIds()
                                .Select(it => doc.GetElement(it)).ToList();
                            // Member count against plant count: a list that holds only part of an
                            // assembly fails here.
                            var elementsCountEquals = members.Count() ==
                                plnts.Count();
                            if (elementsCountEquals)
                            {
                                foreach (var plnt in plnts)
                                {
                                    var id = plnt.AssemblyInstanceId;
                                    if (plnt.AssemblyInstanceId == null)
                                    {
                                        isAssembly = false;
                                        break;
                                    }

                                    if (id.Equals(ElementId.InvalidElementId) ||
                                        id == null)
                                    {
                                        isAssembly = false;
                                        break;
                                    }

                                    // The first plant in the loop sets asmblInstance and skips the
                                    // comparison. Each later plant must report the same id.
                                    if (asmblInstance == null)
                                    {
                                        var instance =
                                            doc.GetElement(id) as
                                                AssemblyInstance;
                                        if (instance != null)
                                        {
                                            asmblInstance = instance;
                                            continue;
                                        }
                                        else
                                        {
                                            isAssembly = false;
                                            break;
                                        }
                                    }

                                    if (asmblInstance.Id != id)
                                    {
                                        isAssembly = false;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                isAssembly = false;
                            }
                        }
                        else
                        {
                            isAssembly = false;
                        }
                    }
                    else
                    {
                        isAssembly = false;
                    }
                }
                else
                {
                    isAssembly = false;
                }
            }
            else
            {
                isAssembly = false;
            }


            return isAssembly;
        }

        /// <summary>
        /// Writes the instance Comments parameter of the region from the chosen comment type. When
        /// the type is Empty, the choice already saved on the region is applied again instead.
        /// Nothing is written when the chosen source yields no value.
        /// </summary>
        private static void SetCommentParameter(Document doc,
            FilledRegion filledRegion, AssemblyInstance createdAssembly,
            EnvCommentType selectedCommentType, string commentText)
        {
            var curByn =
                filledRegion.get_Parameter(BuiltInParameter
                    .ALL_MODEL_INSTANCE_COMMENTS);
            // GUID of the shared assembly-content parameter, which is read from the assembly.
            var assmblParameterGUID =
                AssemblyContentParameterSettings.Common.ParameterUtils
                    .GetAsmblContParameterGUID();
            // Empty means "keep what was chosen before". The stored type name and its custom text
            // are read back from the region's storage.
            if (selectedCommentType.CommentTypeName ==
                CommentTypeName.Empty)
            {
                var selectedCommentTypeName = string.Empty;
                var typeArg =
                    FilledRegionStorage.GetCommentTypeFromFilledRegion(
                        doc, filledRegion, out selectedCommentTypeName);
                // An empty stored type means nothing was saved, so the parameter is left
                // unchanged.
                if (typeArg != string.Empty)
                {
                    if (typeArg == "None")
                    {
                        curByn.Set(string.Empty);
                    }
                    else if (typeArg == "AssemblyName" && createdAssembly != null)
                    {
                        curByn.Set(createdAssembly.Name);
                    }
                    else if (typeArg == "Assembly.Content.")
                    {
                        if (createdAssembly
                                .get_Parameter(assmblParameterGUID) != null)
                        {
                            if (createdAssembly.get_Parameter(
                                        assmblParameterGUID)
                                    .HasValue)
                            {
                                if (createdAssembly
                                        .get_Parameter(
                                            assmblParameterGUID)
                                        .AsString() !=
                                    null)
                                {
                                    if (createdAssembly
                                            .get_Parameter(
                                                assmblParameterGUID)
                                            .AsString() !=
                                        string.Empty)
                                    {
                                        var value = createdAssembly
                                            .get_Parameter(
                                                assmblParameterGUID)
                                            .AsString();
                                        curByn.Set(value);
                                    }
                                }
                            }
                        }
                    }
                    else if (typeArg == "CustomText")
                    {
                        // For stored CustomText, the out value from storage is the text that gets
                        // written, if it is not empty.
                        if (selectedCommentTypeName != string.Empty)
                        {
                            curByn.Set(selectedCommentTypeName);
                        }
                    }
                }
            }
            else
            {
                // An explicit choice is applied directly. Empty never reaches this switch, because
                // it is handled above.
                switch (selectedCommentType.CommentTypeName)
                {
                    case CommentTypeName.None:
                        curByn.Set(string.Empty);
                        break;
                    case CommentTypeName.AssemblyName:
                        // Reads the assembly's name, so this case needs a non-null assembly.
                        curByn.Set(createdAssembly.Name);
                        break;
                    // Same checks as the stored-type branch: only a non-empty string value is
                    // copied.
                    case CommentTypeName.AssemblyContentParameter:
                        if (createdAssembly.get_Parameter(
                                    assmblParameterGUID) !=
                                null)
                        {
                            if (createdAssembly.get_Parameter(
                                        assmblParameterGUID)
                                    .HasValue)
                            {
                                if (createdAssembly.get_Parameter(
                                            assmblParameterGUID)
                                        .AsString() !=
                                    null)
                                {
                                    if (createdAssembly.get_Parameter(
                                                assmblParameterGUID)
                                            .AsString() !=
                                        string.Empty)
                                    {
                                        var value = createdAssembly
                                            .get_Parameter(
                                                assmblParameterGUID)
                                            .AsString();
                                        curByn.Set(value);
                                    }
                                }
                            }
                        }

                        break;
                    case CommentTypeName.CustomText:
                        // The text passed in is written as is, including an empty string.
                        curByn.Set(commentText);
                        break;
                }
            }
        }

        /// <summary>
        /// Re-applies assembly links and comments to regions that were edited rather than created.
        /// The assembly id is read from each region's storage. If that assembly still exists, its
        /// storage is updated with the region's id and the comment is set from it. Otherwise only
        /// Empty or CustomText comment types take effect.
        /// </summary>
        public static void UpdateRegionsStorageWithAssemblyAndSetParameter(
            UIApplication uiapp,
            List<(FilledRegion region, List<(Element elemet, ElementId
                    assemblyId)> elements)>
                resultListOfElements, EnvCommentType selectedCommentType,
            string customCommentText)
        {
            var doc = uiapp.ActiveUIDocument.Document;

            using (Transaction t = new Transaction(doc))
            {
                t.Start(LanguageManager.Instance.Languages[56]);
                foreach (var valueTuple in resultListOfElements)
                {
                    var filledRegion = valueTuple.region;
                    // A stored id whose element has been deleted resolves to null here, which
                    // sends the region to the no-assembly branch.
                    var asmblInstId =
                        FilledRegionStorage.GetAssemblyFromFilledRegion(doc,
                            filledRegion);
                    var asmblInst = doc.GetElement(asmblInstId) as
                        AssemblyInstance;
                    if (asmblInst != null)
                    {
                        // Empty leaves the stored comment choice untouched, so SetCommentParameter
                        // re-applies the earlier choice.
                        if (selectedCommentType.CommentTypeName !=
                            CommentTypeName.Empty)
                        {
                            FilledRegionStorage
                                .StorageCommentTypeToFilledRegion(doc,
                                    filledRegion,
                                    selectedCommentType.ToStringName(),
                                    customCommentText, true);
                        }

                        // Keeps the assembly's record of this region current. This matters because
                        // recreation gives the region a new id.
                        PlantingRegionAssembly.UpdateStorageAssemblyFromRegion(
                            doc,
                            asmblInst,
                            filledRegion.Id, true);

                        SetCommentParameter(doc, filledRegion, asmblInst,
                            selectedCommentType,
                            customCommentText);
                    }
                    else
                    {
                        var checkCommentTypeVariants =
                            selectedCommentType.CommentTypeName ==
                            CommentTypeName.Empty ||
                            selectedCommentType.CommentTypeName ==
                            CommentTypeName.CustomText;
                        if (checkCommentTypeVariants)
                        {
                            if (selectedCommentType.CommentTypeName !=
                                CommentTypeName.Empty)
                            {
                                FilledRegionStorage
                                    .StorageCommentTypeToFilledRegion(doc,
                                        filledRegion,
                                        selectedCommentType.ToStringName(),
                                        customCommentText, true);
                            }

                            // Null is passed because there is no assembly. With a stored
                            // AssemblyName choice, the Empty path then writes nothing.
                            SetCommentParameter(doc, filledRegion, null,
                                selectedCommentType,
                                customCommentText);
                        }
                    }
                }

                t.Commit();
            }
        }

        /// <summary>
        /// Collects the plant ids stored on each given element, in order. Ids shared between
        /// regions appear once per region, and ids of deleted elements are not removed.
        /// </summary>
        public static List<ElementId> GetAllPlantingsFromFilledRegionStorage(
            UIApplication uiapp,
            List<Element> elements)
        {
            var doc = uiapp.ActiveUIDocument.Document;
            var result = new List<ElementId>();
            foreach (var element in elements)
            {
                result.AddRange(
                    FilledRegionStorage.GetPlantsFromFilledRegion(doc,
                        element));
            }

            return result;
        }

        /// <summary>
        /// Stores on each region the ids of the plants it was built from. Complete assemblies are
        /// stored as the assembly id instead of their member ids.
        /// </summary>
        public static void SetFilledRegionsStorageWithPlants(UIApplication uiapp,
            List<(FilledRegion region, List<(Element
                    elemet, ElementId assemblyId)> elements)>
                resultListOfElements)
        {
            var doc = uiapp.ActiveUIDocument.Document;

            using (Transaction t = new Transaction(doc))
            {
                t.Start(LanguageManager.Instance.Languages[56]);

                foreach (var valueTuple in resultListOfElements)
                {
                    var getAllPlantingsFromFilledRegionStorage =
                        GetListElementsAsMembersOfAssemblies(uiapp,
                            valueTuple.elements);
                    FilledRegionStorage.StoragePlantsToFilledRegion(doc,
                        valueTuple.region,
                        getAllPlantingsFromFilledRegionStorage, true);
                }

                t.Commit();
            }
        }

        /// <summary>
        /// Turns element tuples into ids. Every assembly whose members are all present is collapsed
        /// to the assembly's own id. For example, elements a, b, c with a and b tagged as assembly
        /// X whose members are exactly a and b give [c, X]. If X also had a member d that is not in
        /// the list, the result stays [a, b, c].
        /// </summary>
        private static List<ElementId> GetListElementsAsMembersOfAssemblies(
            UIApplication uiapp,
            List<(Element element, ElementId assemblyId)> elementIds)
        {
            var doc = uiapp.ActiveUIDocument.Document;
            var resultElementIds = elementIds.Select(it => it.element.Id)
                .ToList();
            // Only real assembly tags count. Loose elements carry InvalidElementId and are
            // skipped, and each assembly is handled once.
            var assemblyIds = elementIds
                .Where(it => it.assemblyId != null &&
                             it.assemblyId != ElementId.InvalidElementId)
                .Select(it => it.assemblyId)
                .Distinct(new ElementIdComparer())
                .ToList();
            foreach (var asmblId in assemblyIds)
            {
                var asmbl = doc.GetElement(asmblId) as AssemblyInstance;
                var memberIds = asmbl.GetMemberIds();
                // An assembly that is only partly in the list stays expanded, so the stored list
                // never claims plants that were not used.
                var checkAllIdsInList =
                    memberIds.All(it => resultElementIds.Contains(it));
                if (checkAllIdsInList)
                {
                    // Except also removes duplicate ids. The assembly id is appended after the
                    // remaining element ids.
                    resultElementIds = resultElementIds.Except(memberIds, new ElementIdComparer()).ToList();
                    resultElementIds.Add(asmblId);
                }
            }

            return resultElementIds;
        }

        /// <summary>
        /// Groups the given element ids into a new assembly named by the Planting category, and
        /// records the ids of all result regions on it. Default assembly-content settings are then
        /// ensured and the content parameter is filled. With no ids, nothing is done and null is
        /// returned.
        /// </summary>
        public static AssemblyInstance CreateAssemblyFromElements(
            UIApplication uiapp, List<ElementId> elementsForWork,
            List<(FilledRegion region, List<(Element elemet, ElementId
                    assemblyId)> elements)>
                resultListOfElements)
        {
            AssemblyInstance createdAssembly = null;
            var doc = uiapp.ActiveUIDocument.Document;

            if (elementsForWork.Any())
            {
                using (Transaction t = new Transaction(doc))
                {
                    t.Start(LanguageManager.Instance.Languages[54]);
                    createdAssembly = AssemblyInstance.Create(doc,
                        elementsForWork,
                        new ElementId(BuiltInCategory.OST_Planting));
                    // Every region from this run is registered on the new assembly in the same
                    // transaction that creates it.
                    PlantingRegionAssembly.StorageAssemblyFromRegion(
                        doc,
                        createdAssembly,
                        resultListOfElements.Select(it => it.region.Id)
                            .ToList(), true);
                    t.Commit();
                }

                // These calls run after the commit, on the committed assembly, outside this
                // method's transaction.
                if (createdAssembly != null)
                {
                    AssemblyContentParameterSettings.MainBL.Main
                        .SilentCreatingDefaultSettings(doc);
                    AssemblyContentParameterSettings.Common.ParameterUtils
                        .SetParameterValue(doc,
                            createdAssembly.Id, false);
                }
            }

            return createdAssembly;
        }

        /// <summary>
        /// Returns the given regions plus any other filled region in the document whose stored
        /// plants match one of theirs. The flag reports whether any such extra region was found.
        /// Regions are compared through their existing plant elements with AreListsEqualById. Each
        /// given region appears once even if it is listed twice.
        /// </summary>
        public static List<Element> GetAllFilledRegionsWithTheSamePlantings(
            Document doc, List<Element> regionsToEdit,
            out bool atLeastOneRegionWithTheSamePlantingsIsExists)
        {
            var result = new List<Element>();
            atLeastOneRegionWithTheSamePlantingsIsExists = false;
            foreach (var region in regionsToEdit)
            {
                var checkContainsElement =
                    CommonExtensions.EnvContainsRevitElement(result, region);
                if (!checkContainsElement)
                {
                    result.Add(region);
                }

                var plantingIds =
                    FilledRegionStorage.GetPlantsFromFilledRegion(
                        doc, region);
                var startPlantings =
                    plantingIds.Where(it => doc.GetElement(it) != null)
                        .Select(it => doc.GetElement(it)).ToList();
                var startPlantsCheck = startPlantings.Any();
                // A region whose stored plants are all deleted, or that has none, adds only
                // itself.
                if (startPlantsCheck)
                {
                    // Every filled region in the document is scanned once for each given region
                    // that has plants.
                    var filledRegions =
                        new FilteredElementCollector(doc)
                            .OfClass(typeof(FilledRegion))
                            .ToList();
                    var hasFilledRegions = filledRegions.Any();
                    if (hasFilledRegions)
                    {
                        foreach (var filledRegionToSearch in filledRegions)
                        {
                            // Regions already being edited, or already collected, are not tested
                            // again.
                            var checkregionsToEdit =
                                !CommonExtensions
                                    .EnvContainsRevitElement(regionsToEdit,
                                        filledRegionToSearch);
                            if (checkregionsToEdit)
                            {
                                var checkResult =
                                    !CommonExtensions
                                        .EnvContainsRevitElement(
                                            result,
                                            filledRegionToSearch);
                                if (checkResult)
                                {
                                    var plantingIdsToCheck =
                                        FilledRegionStorage
                                            .GetPlantsFromFilledRegion(
                                                doc,
                                                filledRegionToSearch);
                                    var plantingsToCheck =
                                        plantingIdsToCheck.Where(it =>
                                                doc.GetElement(it) != null)
                                            .Select(it => doc.GetElement(it))
                                            .ToList();
                                    var plantingsToCheckCheck =
                                        plantingsToCheck.Any();
                                    // Candidates whose stored plants no longer exist are ignored,
                                    // so two regions with no plants are never treated as matching.
                                    if (plantingsToCheckCheck)
                                    {
                                        var check =
                                            CommonExtensions
                                                .AreListsEqualById(
                                                    startPlantings,
                                                    plantingsToCheck);
                                        if (check)
                                        {
                                            result.Add(
                                                filledRegionToSearch);
                                            atLeastOneRegionWithTheSamePlantingsIsExists =
                                                true;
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
        /// Builds one oriented rectangle per element, skipping elements whose extents are too
        /// small. In the same pass it sets generalOffset to the largest trunk diameter of all given
        /// elements. Each element must have a point location.
        /// </summary>
        private static List<((Element element, ElementId assemblyId) element, EnvRectangle envRectangle)>
            GetIndividualRectangles(UIDocument uidoc,
                List<(Element element, ElementId assemblyId)> elementTypes,
                out double generalOffset)
        {
            var doc = uidoc.Document;
            var result = new List<((Element element, ElementId
                    assemblyId) element, EnvRectangle envRectangle)>();
            generalOffset = 0.0;
            foreach (var val in elementTypes)
            {
                // The location point is read only to seed these values; the out parameters of
                // GetMinMaxValues overwrite them.
                var point = (val.element.Location as LocationPoint)?.Point;
                var minX = point.X;
                var maxX = point.X;
                var minY = point.Y;
                var maxY = point.Y;
                // First pass, axis-aligned: the extents of the element's view geometry in model X
                // and Y.
                GetMinMaxValues(doc, val.element, null, out minX, out maxX,
                    out minY, out maxY);
                var vectorSum = new XYZ(minX, minY, 0);
                var vectorSum2 = new XYZ(maxX, maxY, 0);
                var subtraction = vectorSum2 - vectorSum;
                // The diagonal of the axis-aligned box has non-negative components, so alfa lies
                // between 0 and π/2. For example, extents from (0,0) to (4,2) give alfa =
                // atan(2/4) ≈ 0.464 rad.
                var alfa = subtraction.AngleTo(XYZ.BasisX);

                // Second pass in a frame turned by -alfa, so the box is measured along the
                // diagonal's direction.
                var transForm = Transform.CreateRotation(XYZ.BasisZ, -alfa);

                GetMinMaxValues(doc, val.element, transForm, out minX,
                    out maxX, out minY, out maxY);
                var deltaX = maxX - minX;
                var deltaY = maxY - minY;
                var tolearance =
                    uidoc.Application.Application.ShortCurveTolerance;
                // Both sides must exceed the short curve tolerance, or the element is left out;
                // later curves that are too short could not be built.
                var checkShortCurveToleranceResult = deltaX > tolearance &&
                    deltaY > tolearance;
                if (checkShortCurveToleranceResult)
                {
                    var envRectangle = new EnvRectangle();
                    // Corners run counter-clockwise from the minimum corner. Vertices 0 and 2 are
                    // opposite corners, and 1 and 3 give the edge directions used for the ellipse
                    // axes.
                    var temporaryPoints = new List<(double X, double Y)>
                    {
                        (minX, minY),
                        (minX + deltaX, minY),
                        (minX + deltaX, minY + deltaY),
                        (minX, minY + deltaY)
                    };
                    var points = temporaryPoints.Select(it => new XYZ(it.X, it.Y, 0)).ToList();
                    envRectangle.RadiusX =
                        PointsUtils.GetRadiusX(points[0], points[2]);
                    envRectangle.RadiusY =
                        PointsUtils.GetRadiusY(points[0], points[2]);
                    envRectangle.DeltaRadiuses =
                        Math.Abs(envRectangle.RadiusY - envRectangle.RadiusX);
                    // Rotating by +alfa puts the corners back into model coordinates. The center
                    // is taken after that, so it is in model coordinates too.
                    Transform revTransform = Transform.CreateRotation(
                        XYZ.BasisZ, alfa);
                    points = points.Select(revTransform.OfPoint).ToList();
                    envRectangle.Vertices = points;
                    envRectangle.Center =
                        PointsUtils.GetCenter(envRectangle.Vertices[0],
                            envRectangle.Vertices[2]);
                    envRectangle.CalculateTolerance();
                    result.Add((val, envRectangle));
                }
            }

            var anyElements = elementTypes.Any();
            if (anyElements)
            {
                // The maximum is taken over all input elements, including those skipped above.
                generalOffset = elementTypes
                    .Select(it => ParameterUtils.GetTrunkDiameterValue(doc, it.element))
                    .Max();
            }

            return result;
        }

        /// <summary>
        /// Finds the X and Y extents of an element's geometry, as seen in the active view, after
        /// the optional transform is applied. The extents are seeded with the element's location
        /// point. They are widened by tessellated points from curves and solids inside geometry
        /// instances. Geometry that is not inside a GeometryInstance is not read. Z is ignored.
        /// </summary>
        private static void GetMinMaxValues(Document doc, Element element,
            Transform transform, out double minX, out double maxX,
            out double minY, out double maxY)
        {
            var point = (element.Location as LocationPoint)?.Point;
            if (transform != null)
            {
                // The seed point goes through the same transform as the geometry, so all values
                // share one frame.
                point = transform.OfPoint(point);
            }

            minX = point.X;
            maxX = point.X;
            minY = point.Y;
            maxY = point.Y;
            var currentPoints = new List<XYZ>();
            var geometryOption = new Options();
            // Using the active view means only geometry shown in that view counts, and hidden
            // objects are left out.
            geometryOption.View = doc.ActiveView;
            geometryOption.IncludeNonVisibleObjects = false;
            var geometryElement = element.get_Geometry(geometryOption);
            foreach (var obj in geometryElement)
            {
                var instance = obj as GeometryInstance;
                if (instance != null)
                {
                    // Instance geometry is already placed in model coordinates, so the transform
                    // here is the only extra rotation.
                    var instanceGeometry = instance.GetInstanceGeometry();
                    foreach (var inst in instanceGeometry)
                    {
                        var curve = inst as Curve;
                        if (curve != null)
                        {
                            currentPoints =
                                curve.Tessellate().ToList();
                            if (transform != null)
                            {
                                currentPoints = currentPoints.Select(it =>
                                    transform.OfPoint(it)).ToList();
                            }

                            foreach (var pnt in currentPoints)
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

                        // For solids, the edges are tessellated rather than the faces, which is
                        // enough to bound the outline.
                        var solidCurve = inst as Solid;
                        if (solidCurve != null)
                        {
                            var edges = solidCurve.Edges.Cast<Edge>().ToList();
                            var anyEdges = edges.Any();
                            if (anyEdges)
                            {
                                foreach (var edge in edges)
                                {
                                    var curveEdge = edge.AsCurve();
                                    currentPoints =
                                        curveEdge.Tessellate().ToList();
                                    if (transform != null)
                                    {
                                        currentPoints = currentPoints.Select(
                                            it => transform.OfPoint(it)).ToList();
                                    }

                                    foreach (var pnt in currentPoints)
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
                                var faceArray =
                                    solidCurve.Faces.Cast<Face>().ToList();
                                foreach (var face in faceArray)
                                {
                                    var edgeArrArray = face.EdgeLoops;
                                    foreach (EdgeArray edgeArray in edgeArrArray)
                                    {
                                        foreach (Edge edgeItem in edgeArray)
                                        {
                                            var curveEdge =
                                                edgeItem.AsCurve();
                                            currentPoints =
                                                curveEdge.Tessellate()
                                                    .ToList();
                                            if (transform != null)
                                            {
                                                currentPoints = currentPoints
                                                    .Select(it =>
                                                        transform.OfPoint(it))
                                                    .ToList();
                                            }

                                            foreach (var pnt in currentPoints)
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
        /// Creates one filled region per point group, in each given view or in the active view when
        /// the list is empty. A loop that fails to build is dropped. A group whose region creation
        /// throws is skipped, and the others still go ahead in the same transaction. Nothing is
        /// created when typeId is null or InvalidElementId.
        /// </summary>
        private static
            List<(FilledRegion region, List<(Element elemet, ElementId assemblyId)> elements)>
            CreateFilledRegions(Document doc,
                List<(List<(Element element, ElementId assemblyId)> elements,
                    List<List<XYZ>> nearestPointsList)> listofListPoints,
                int tolerance, List<ElementId> viewIds, ElementId typeId)
        {
            var result =
                new List<(FilledRegion region,
                    List<(Element elemet, ElementId assemblyId)> elements)>();
            using (Transaction t = new Transaction(doc))
            {
                t.Start(LanguageManager.Instance.Languages[93]);
                foreach (var valueTuple in listofListPoints)
                {
                    try
                    {
                        var curveLoopsList = new List<CurveLoop>();
                        foreach (var pointList in valueTuple.nearestPointsList)
                        {
                            try
                            {
                                // The spline loop builder may return null or throw. Either way the
                                // loop is left out, and the region is built from the loops that
                                // remain.
                                var curveLoop = SplineUtils
                                    .GetCurveLoopForPolygonWithSplines(
                                        doc, pointList, tolerance);
                                if (curveLoop != null)
                                {
                                    curveLoopsList.Add(curveLoop);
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
                                if (viewIds.Any())
                                {
                                    foreach (var viewId in viewIds)
                                    {
                                        FilledRegion res = null;
                                        res =
                                            FilledRegion.Create(doc,
                                                typeId, viewId,
                                                curveLoopsList);
                                        // With several views, each view gets its own region, and
                                        // each region is paired with the same element list.
                                        result.Add((res, valueTuple.elements));
                                    }
                                }
                                else
                                {
                                    FilledRegion res = null;
                                    res = FilledRegion.Create(doc,
                                        typeId, doc.ActiveView.Id,
                                        curveLoopsList);
                                    result.Add((res,
                                        valueTuple.elements));
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                t.Commit();
            }

            return result;
        }

        /// <summary>
        /// Builds a single filled region from the loops of all groups, one per selected view or in
        /// the active view. Each region is paired with the combined, de-duplicated list of
        /// elements.
        /// </summary>
        private static List<(FilledRegion region,
                List<(Element elemet, ElementId assemblyId)> elements)>
            CreateMultiply(
                Document doc,
                List<(List<(Element element, ElementId assemblyId)>
                        elements,
                    List<List<XYZ>> nearestPointsList)> listofListPoints,
                int tolerance, List<ElementId> viewIds, ElementId typeId)
        {
            var result =
                new List<(FilledRegion region,
                    List<(Element elemet, ElementId assemblyId)> elements)>();
            using (Transaction t = new Transaction(doc))
            {
                t.Start(LanguageManager.Instance.Languages[93]);
                var curveLoopsList = new List<CurveLoop>();
                var allElements = new
                    List<(Element element, ElementId assemblyId)>();
                foreach (var valueTuple in listofListPoints)
                {
                    foreach (var pointList in valueTuple.nearestPointsList)
                    {
                        try
                        {
                            var curveLoop =
                                SplineUtils
                                    .GetCurveLoopForPolygonWithSplines(
                                        doc, pointList, tolerance);
                            if (curveLoop != null)
                            {
                                curveLoopsList.Add(curveLoop);
                            }

                            // Elements are added once per successful loop, so a group with several
                            // loops is added several times. This is why the list is de-duplicated
                            // below.
                            allElements.AddRange(valueTuple.elements);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                // Duplicates are removed by UniqueId, keeping the first occurrence.
                allElements = allElements
                    .GroupBy(it => it.element.UniqueId)
                    .Select(it => it.FirstOrDefault()).ToList();
                if (typeId != null)
                {
                    if (typeId != ElementId.InvalidElementId)
                    {
                        if (viewIds.Any())
                        {
                            foreach (var viewId in viewIds)
                            {
                                FilledRegion res = null;
                                res = FilledRegion.Create(doc, typeId, viewId,
                                    curveLoopsList);
                                // Every returned pair refers to the same element list object.
                                result.Add((res, allElements));
                            }
                        }
                        else
                        {
                            FilledRegion res = null;
                            res = FilledRegion.Create(doc, typeId,
                                doc.ActiveView.Id, curveLoopsList);
                            result.Add((res, allElements));
                        }
                    }
                }

                t.Commit();
            }

            return result;
        }

        /// <summary>
        /// Replaces an edited region with a new one built from the new loops, in the original
        /// region's view. Plant storage and dimensions carry over to the new region, and the hole
        /// flag is stored on it. The original is then deleted. When no loop could be built, or
        /// editRegion or typeId is null, the original stays and an empty list is returned.
        /// </summary>
        private static List<(FilledRegion region,
                List<(Element elemet, ElementId assemblyId)> elements)>
            RecreateFilledRegion(
                Document doc, Element editRegion,
                List<(List<(Element element, ElementId assemblyId)>
                        elements,
                    List<List<XYZ>> nearestPointsList)> listofListPoints,
                int tolerance, ElementId typeId, bool showHoles)
        {
            var listResult =
                new List<(FilledRegion region,
                    List<(Element elemet, ElementId assemblyId)> elements)>();
            using (Transaction t = new Transaction(doc))
            {
                t.Start(LanguageManager.Instance.Languages[93]);
                var curveLoopsList = new List<CurveLoop>();
                var allElements = new
                    List<(Element element, ElementId assemblyId)>();
                foreach (var valueTuple in listofListPoints)
                {
                    foreach (var pointList in valueTuple.nearestPointsList)
                    {
                        try
                        {
                            var curveLoop =
                                SplineUtils
                                    .GetCurveLoopForPolygonWithSplines(
                                        doc, pointList, tolerance);
                            if (curveLoop != null)
                            {
                                curveLoopsList.Add(curveLoop);
                            }

                            // As in CreateMultiply, elements repeat once per loop. This list is
                            // not de-duplicated.
                            allElements.AddRange(valueTuple.elements);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                if (typeId != null)
                {
                    if (editRegion != null)
                    {
                        if (curveLoopsList.Any())
                        {
                            var originalReg = editRegion as FilledRegion;
                            // InvalidElementId keeps the type of the region being replaced.
                            if (typeId == ElementId.InvalidElementId)
                            {
                                typeId = originalReg.GetTypeId();
                            }
                            // The dimension data has to be read while the original region and its
                            // id still exist, before the delete below.
                            var store = DimensionManager.GetAllDimensionsDataFromElements(doc, originalReg.Id);
                            FilledRegion res = null;
                            // The owner view of the original is used, not the active view or the
                            // selected views.
                            res = FilledRegion.Create(doc, typeId,
                                originalReg.OwnerViewId, curveLoopsList);
                            listResult.Add((res, allElements));
                            // Plant storage is copied before the original is deleted.
                            FilledRegionStorage.CopyStoragePlants(doc,
                                originalReg, res);
                            FilledRegionStorage.StorageWithHolesFlag(doc, res,
                                showHoles, true);

                            doc.Delete(originalReg.Id);
                            // Regeneration comes before dimensions are rebuilt, so the new
                            // region's geometry is current when they are attached to it.
                            doc.Regenerate();

                            DimensionManager.CreateAllDimensionsIfPossibleOrReturnIds(doc, res,
                                store, false, 0.0);
                        }
                    }
                }

                t.Commit();
            }

            return listResult;
        }

        /// <summary>
        /// Turns each rectangle into one closed curve at height zDelta. The curve is an ellipse
        /// along the rectangle's edges when its two radii differ by more than the rectangle's
        /// tolerance, and otherwise a circle.
        /// </summary>
        private static List<((Element element, ElementId assemblyId) element, Curve curve2)>
            CreateEllipsetForMembers(
                List<((Element element, ElementId assemblyId) element, EnvRectangle envRectangle)>
                    elements, double zDelta, double increaseDiameter)
        {
            var curvelList =
                new List
                <((Element element, ElementId assemblyId) element, Curve
                    curve2)>();
            foreach (var val in elements)
            {
                var center = val.envRectangle.Center;
                var radiusX = val.envRectangle.RadiusX;
                var radiusY = val.envRectangle.RadiusY;
                var deltaRadiuses = val.envRectangle.DeltaRadiuses;
                var tolerance = val.envRectangle.Tolerance;
                Curve curve;
                // For example, radii 2 and 3 give DeltaRadiuses 1. If that exceeds the tolerance,
                // an ellipse is built.
                if (deltaRadiuses > tolerance)
                {
                    // Enlarges the radii by a percentage. With increaseDiameter 15 the factor is
                    // 1.15, so radii 2 and 3 become 2.3 and 3.45. This enlargement is applied only
                    // in the ellipse branch.
                    var coefIncreaseDiameter = (100 + increaseDiameter) / 100;
                    radiusX = radiusX * coefIncreaseDiameter;
                    radiusY = radiusY * coefIncreaseDiameter;
                    var points = val.envRectangle.Vertices
                        .Select(it => it).ToList();
                    // The edges from corner 0 to corner 1 and from corner 0 to corner 3 are
                    // perpendicular, so they serve as the ellipse's local X and Y axes.
                    var xVector = (points[1] - points[0]).Normalize();
                    var yVector = (points[3] - points[0]).Normalize();
                    curve = Ellipse.CreateCurve(
                        new XYZ(center.X, center.Y, zDelta), radiusX, radiusY,
                        xVector, yVector, 0, 2 * Math.PI);
                }
                else
                {
                    // The circle uses the larger of the two radii.
                    var radius = radiusX;
                    if (radiusY > radiusX)
                    {
                        radius = radiusY;
                    }

                    curve = Arc.Create(new XYZ(center.X, center.Y, zDelta),
                        radius, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
                }

                curvelList.Add((val.element, curve));
            }

            return curvelList;
        }

        /// <summary>
        /// Lists plan views that are not templates and not internal, as UI entities. The first one
        /// whose type name is one of the listed strings is marked selected, and its SortRatio is
        /// set to 0. If none matches, nothing is preselected.
        /// </summary>
        public static List<EnvRevitView> GetAllViewPlansFromDocument(
            Document activeDoc)
        {
            var result = new List<EnvRevitView>();
            var viewPlans =
                new FilteredElementCollector(activeDoc).OfClass(
                        typeof(ViewPlan)).Cast<ViewPlan>()
                    .Where(it => !it.IsTemplate).ToList();
            var anyViewPlan = viewPlans.Any();
            if (anyViewPlan)
            {
                result = viewPlans
                    .Where(it => it.ViewType != ViewType.Internal)
                    .Select(CommonExtensions.ToRevitViewEntity)
                    .ToList();
                // The Any check only guards the lookup below; FirstOrDefault alone would give null
                // for no match.
                var anyposibleView =
                    result.Where(it =>
                            it.ViewType == "Structural Plan" ||
                            it.ViewType == "Floor Plan" ||
                            it.ViewType == "3D View")
                        .Any();
                if (anyposibleView)
                {
                    var pv =
                        result.Where(it =>
                                it.ViewType == "Structural Plan" ||
                                it.ViewType == "Floor Plan" ||
                                it.ViewType == "3D View")
                            .FirstOrDefault();
                    if (pv != null)
                    {
                        pv.SortRatio = 0;
                        pv.IsSelected = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Wraps every filled region type in the document as a UI entity. With none, an empty
        /// collection is returned.
        /// </summary>
        public static ObservableCollection<EnvRevitType>
            GetAllFilledRegionTypesFromDocument(Document activeDoc)
        {
            var filledRegionTypeList =
                new List<EnvRevitType>();
            var allFilledRegionTypes =
                new FilteredElementCollector(activeDoc).OfClass(
                        typeof(FilledRegionType))
                    .Cast<FilledRegionType>().ToList();
            var filledRegionArray =
                allFilledRegionTypes.Any();
            if (filledRegionArray)
            {
                filledRegionTypeList = allFilledRegionTypes
                    .Where(it => it is FilledRegionType)
                    .Select(CommonExtensions.ToRevitTypeEntity).ToList();
            }

            var resultCollection =
                new ObservableCollection<EnvRevitType>(
                    filledRegionTypeList);
            return resultCollection;
        }


        /// <summary>
        /// Flattens a selection, replacing each assembly with its member elements. Other elements
        /// are kept as they are, and duplicates are not removed.
        /// </summary>
        public static List<Element> GetAllElementsWithMembersOfAssemblies(
            Document doc, List<Element> selectedElements)
        {
            var result = new List<Element>();
            foreach (var elem in selectedElements)
            {
                var assm = elem as AssemblyInstance;
                if (assm != null)
                {
                    var meberIds = assm.GetMemberIds();
                    var elements = meberIds.Select(it => doc.GetElement(it))
                        .ToList();
                    result.AddRange(elements);
                }
                else
                {
                    result.Add(elem);
                }
            }

            return result;
        }

        /// <summary>
        /// Same flattening as above, but each element carries the id of the assembly it came from.
        /// Directly selected elements carry InvalidElementId, even if they belong to an assembly.
        /// GetListElementsAsMembersOfAssemblies later uses this tag to collapse complete
        /// assemblies.
        /// </summary>
        public static List<(Element element, ElementId assemblyId)>
            GetAllElementsAsMembersOfAssemblies(
                Document doc, List<Element> selectedElements)
        {
            var result = new List<(Element element, ElementId assemblyId)>();
            foreach (var elem in selectedElements)
            {
                var assm = elem as AssemblyInstance;
                if (assm != null)
                {
                    var meberIds = assm.GetMemberIds();
                    var elements = meberIds.Select(it => doc.GetElement(it))
                        .ToList();
                    result.AddRange(elements.Select(it => (it, assm.Id)));
                }
                else
                {
                    result.Add((elem, ElementId.InvalidElementId));
                }
            }

            return result;
        }
    }
}
