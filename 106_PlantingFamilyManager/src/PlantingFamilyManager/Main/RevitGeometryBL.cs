/*
 * Copies the drawable content of a planting family into neutral Env objects and later rebuilds
 * that content in another family document. GettingGeometryFromFamily makes the chosen family type
 * current inside a transaction group. It then walks either the 3D view or the plan branch,
 * appending converted curves, filled regions, forms, RPC data and combinations to one shared
 * EnvPlantingGeometry. It recurses into nested family instances and composes their transforms, and
 * finally rolls the group back. SettingGeometryToNewFamily replays that list in a target family
 * inside one transaction. For the plan branch it then builds, saves and loads a separate family
 * per filled region. CreateCustomFilledRegion and CreateCenterMarkFilledRegion build small
 * standalone marker families and return the saved file path.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Visual;
using Microsoft.Win32;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Entities.EnvFamilyElements;
using PlantingFamilyManager.Entities.EnvGeometry;
using PlantingFamilyManager.Entities.EnvParameters;
using PlantingFamilyManager.FailureHandling;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Color = Autodesk.Revit.DB.Color;

namespace PlantingFamilyManager.Main
{
    /// <summary>
    /// Stateless helper class: every method takes the documents and Env containers it works on as
    /// arguments, and results are written into the EnvPlantingGeometry passed in or returned as
    /// lists or paths.
    /// </summary>
    public static class RevitGeometryBL
    {
        /// <summary>
        /// Fills envPlantingGeometry with the content of
        /// familyGraphicSelectorViewModel.FamilyDocument as seen with the selected type, view type
        /// and detail level. The caller owns envPlantingGeometry; this method only appends to its
        /// Geometries (and, through the 3D branch, to FamilyMaterialParameters), so calling it
        /// twice without clearing duplicates the content.
        /// </summary>
        public static void GettingGeometryFromFamily(
            FamilyGraphicSelectorViewModel familyGraphicSelectorViewModel, 
            EnvPlantingGeometry envPlantingGeometry)
        {
            // The group wraps the type switch below so that the final RollBack returns the source
            // family to the type it had before; the extracted Env objects are plain data and
            // survive the rollback.
            TransactionGroup transactionGroup = new TransactionGroup(familyGraphicSelectorViewModel.FamilyDocument);
            try
            {
                transactionGroup.Start("Получение геометрии семейства растительности в 3D");

                // The family type is matched by exact name; First throws InvalidOperationException
                // when no type of the family document carries the selected name, and the group is
                // then only disposed in the finally block.
                FamilyType familySymbol = familyGraphicSelectorViewModel.FamilyDocument.FamilyManager.Types.
                    Cast<FamilyType>().
                    Where(f => f.Name.Equals(familyGraphicSelectorViewModel.SelectedFamilyType.Name)).First();
                // Setting FamilyManager.CurrentType changes the document, so it needs its own
                // transaction; all later reads of geometry and parameters then reflect the
                // dimensions of this type.
                using (Transaction transaction = new Transaction(familyGraphicSelectorViewModel.FamilyDocument))
                {
                    transaction.Start("Выбор текущего типоразмера");
                    familyGraphicSelectorViewModel.FamilyDocument.FamilyManager.CurrentType = familySymbol;
                    transaction.Commit();
                }

                // Only ThreeD and FloorPlan lead to extraction; for any other view type the method
                // starts and rolls back the group and leaves envPlantingGeometry untouched.
                ViewType viewType = familyGraphicSelectorViewModel.SelectedViewType;
                switch (viewType)
                {
                    case ViewType.ThreeD:
                        // The top-level call passes a null symbol and a null transform, which
                        // tells the walker to read FamilyDocument itself and to keep coordinates
                        // as they are; nested levels supply both.
                        GetGeometryFromFamilyIn3DView(
                            familyGraphicSelectorViewModel.FamilyDocument,
                            familyGraphicSelectorViewModel.SelectedViewType,
                            familyGraphicSelectorViewModel.SelectedDetailLevel.SystemName,
                            envPlantingGeometry,
                            null,
                            null);
                        break;
                    case ViewType.FloorPlan:
                        // The FloorPlan choice is served by the walker that gathers curves and
                        // filled regions; it looks up its view by the text of the enum, so it
                        // reads a view literally named "FloorPlan".
                        GetGeometryFromFamilyInElevationView(
                            familyGraphicSelectorViewModel.FamilyDocument,
                            familyGraphicSelectorViewModel.SelectedViewType,
                            familyGraphicSelectorViewModel.SelectedDetailLevel.SystemName,
                            envPlantingGeometry,
                            null,
                            null);
                        break;
                    default:
                        break;
                }

                // RollBack undoes the committed type-switch transaction of this document; nested
                // family documents opened during the walk are separate documents and are not part
                // of this group.
                transactionGroup.RollBack();
            }
            finally
            {
                if (transactionGroup != null) transactionGroup.Dispose();
            }
        }

        /// <summary>
        /// Walks one family document for 2D content. With a null familySymbol it reads
        /// familyDocument directly; otherwise it opens the symbol's family with EditFamily, makes
        /// the same-named type current, reads that copy and closes it unsaved at the end. Model
        /// curves, symbolic curves and filled regions visible in the view are converted with
        /// totalInstanceTransform and appended to envPlantingGeometry, then each visible nested
        /// FamilyInstance is processed by a recursive call.
        /// </summary>
        private static void GetGeometryFromFamilyInElevationView(
            Autodesk.Revit.DB.Document familyDocument,
            ViewType viewType, 
            ViewDetailLevel viewDetailLevel,
            EnvPlantingGeometry envPlantingGeometry,
            FamilySymbol familySymbol, 
            Transform totalInstanceTransform)
        {
            Autodesk.Revit.DB.Document currentDocument = familyDocument;

            if (familySymbol != null)
            {
                // EditFamily returns a separate, in-memory family document; everything below reads
                // this copy, and its type change is never saved because the copy is closed with
                // Close(false).
                currentDocument = familyDocument.EditFamily(familySymbol.Family);
                FamilyType currentType = currentDocument.FamilyManager.Types.
                    Cast<FamilyType>().
                    Where(f => f.Name.Equals(familySymbol.Name)).FirstOrDefault();
                // When no type of the nested family has the symbol's name, the nested document
                // keeps whatever type was current when it was opened and no transaction is
                // started.
                if (currentType != null) 
                { 
                    using (Transaction transaction = new Transaction(currentDocument))
                    {
                        transaction.Start("Выбор текущего типоразмера");
                        currentDocument.FamilyManager.CurrentType = currentType;
                        transaction.Commit();
                    }
                    
                }
            }
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(currentDocument);
            // The view is chosen by name equal to the enum text, for example ViewType.FloorPlan
            // gives "FloorPlan"; First throws when the document has no view with that name.
            View elevationView = filteredElementCollector.
                   OfClass(typeof(View)).
                   Cast<View>().
                   Where(x => x.Name.Equals(viewType.ToString())).First();
            if (elevationView != null)
            {
                // A collector built with a view id returns only the elements visible in that view,
                // so elements hidden in this view by category or visibility settings are not
                // extracted.
                FilteredElementCollector currentCollector = new FilteredElementCollector(
                    currentDocument,
                    elevationView.Id);
                List<ModelCurve> modelCurves = currentCollector.
                    Where(element => element is ModelCurve).
                    Cast<ModelCurve>().ToList();
                if (CollectionHelper.CheckIfListIsValid(modelCurves))
                {
                    List<EnvGeometryObject> curveCollection = GetProcessedModelCurves(
                        modelCurves,
                        totalInstanceTransform,
                        viewDetailLevel);
                    envPlantingGeometry.Geometries.AddRange(curveCollection);
                }

                // Symbolic curves go through their own overload, which produces EnvSymbolicCurve
                // objects so that CreateFamilyInElevationView recreates them as symbolic rather
                // than model curves.
                List<SymbolicCurve> symbCurves = currentCollector.
                    Where(element => element is SymbolicCurve).
                    Cast<SymbolicCurve>().ToList();
                if (CollectionHelper.CheckIfListIsValid(symbCurves))
                {
                    List<EnvGeometryObject> symbolicCurves = GetProcessedModelCurves(
                        symbCurves,
                        totalInstanceTransform,
                        viewDetailLevel);
                    envPlantingGeometry.Geometries.AddRange(symbolicCurves);
                }

                // Filled regions are kept as boundary loops plus type data;
                // SettingGeometryToNewFamily does not draw them into the target family but builds
                // a separate family for each one.
                List<FilledRegion> filledRegions = currentCollector.
                   Where(element => element is FilledRegion).
                   Cast<FilledRegion>().ToList();
                if (CollectionHelper.CheckIfListIsValid(filledRegions))
                {
                    List<EnvGeometryObject> filledReg = GetProcessedModelCurves(
                        filledRegions,
                        totalInstanceTransform,
                        viewDetailLevel);
                    envPlantingGeometry.Geometries.AddRange(filledReg);
                }

                // OfClass is applied to the same collector that the previous queries enumerated,
                // narrowing it to FamilyInstance elements for the recursion below.
                List<FamilyInstance> familyInstances = currentCollector.
                    OfClass(typeof(FamilyInstance)).
                    Cast<FamilyInstance>().ToList();
                foreach (FamilyInstance familyInstance in familyInstances)
                {
                    // An instance that is hidden at the chosen detail level is skipped together
                    // with everything nested inside it.
                    if (!ParametersBL.CheckIfCurrentInstanceIsVisibleOnCurrentDetail(familyInstance, viewDetailLevel))
                    {
                        continue;
                    }

                    // The recursion goes as deep as the families are nested. Each level passes
                    // its own instance's total transform combined with the parent transform, so a
                    // grandchild's geometry is placed relative to the top family.
                    GetGeometryFromFamilyInElevationView(
                        currentDocument,
                        viewType,
                        viewDetailLevel,
                        envPlantingGeometry,
                        familyInstance.Symbol,
                        totalInstanceTransform != null ? totalInstanceTransform.Multiply(familyInstance.GetTotalTransform()) : familyInstance.GetTotalTransform());
                }

            }

            // Only documents opened by EditFamily at this level are closed, unsaved; the top-level
            // document passed in with a null symbol stays open for the caller.
            if (familySymbol != null) { currentDocument.Close(false); }
        }

        /// <summary>
        /// Walks one family document for 3D content, with the same open, type-switch and close
        /// rules as the plan walker. From the view named after the view type it collects model
        /// curves, every extrusion, revolution, swept blend, sweep, blend and free form as
        /// raw-geometry direct shapes, the first RPC element, and all geometry combinations as
        /// parametric data. It then recurses into visible nested instances with the composed
        /// transform.
        /// </summary>
        private static void GetGeometryFromFamilyIn3DView(
            Autodesk.Revit.DB.Document familyDocument,
            ViewType viewType,
            ViewDetailLevel viewDetailLevel,
            EnvPlantingGeometry envPlantingGeometry, 
            FamilySymbol familySymbol, 
            Transform totalInstanceTransform)
        {
            Autodesk.Revit.DB.Document currentDocument = familyDocument;

            if (familySymbol != null)
            {
                currentDocument = familyDocument.EditFamily(familySymbol.Family);
                FamilyType currentType = currentDocument.FamilyManager.Types.
                    Cast<FamilyType>().
                    Where(f => f.Name.Equals(familySymbol.Name)).FirstOrDefault();
                if (currentType != null)
                {
                    using (Transaction transaction = new Transaction(currentDocument))
                    {
                        transaction.Start("Выбор текущего типоразмера");
                        currentDocument.FamilyManager.CurrentType = currentType;
                        transaction.Commit();
                    }

                }
            }

            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(currentDocument);
            // As in the plan walker, the view is found by the enum text, here "ThreeD", and First
            // throws when no view has that name.
            View _3dView = filteredElementCollector.
                   OfClass(typeof(View)).
                   Cast<View>().
                   Where(x => x.Name.Equals(viewType.ToString())).First();
            if (_3dView != null)
            {
                FilteredElementCollector currentCollector = new FilteredElementCollector(
                    currentDocument,
                    _3dView.Id);
                List<ModelCurve> modelCurves = currentCollector.
                    Where(element => element is ModelCurve).
                    Cast<ModelCurve>().ToList();
                if (CollectionHelper.CheckIfListIsValid(modelCurves))
                {
                    List<EnvGeometryObject> curveCollection = GetProcessedModelCurves(
                        modelCurves,
                        totalInstanceTransform,
                        viewDetailLevel);
                    envPlantingGeometry.Geometries.AddRange(curveCollection);
                }

                // Every form in the view is collected here whether or not it belongs to a
                // combination, and each is converted by the three-argument GetProcessedForms into
                // an EnvDirectShape holding its solids, meshes and curves.
                List<Element> forms = currentCollector.
                    Where(element => 
                            element is Extrusion ||
                            element is Revolution || 
                            element is SweptBlend || 
                            element is Sweep || 
                            element is Blend ||
                            element is FreeFormElement).ToList();
                if (CollectionHelper.CheckIfListIsValid(forms))
                {
                    List<EnvGeometryObject> revitForms = GetProcessedForms(
                        _3dView,
                        forms,
                        totalInstanceTransform);
                    envPlantingGeometry.Geometries.AddRange(revitForms);
                }

                // This matches the category display name "RPC Family" as text, so a localized
                // category name will not match. Only the first such element is taken, and
                // elements without a category are skipped.
                Element rpcFamily = currentCollector.
                    Where(element =>
                            element.Category != null &&
                            element.Category.Name.Equals("RPC Family")).
                    FirstOrDefault();
                if (rpcFamily != null)
                {
                    // Only the two RPC string parameters are stored; no geometry is taken from the
                    // RPC element.
                    EnvGeometryObject envRPCFamily = GetRPCFamily(rpcFamily);
                    envPlantingGeometry.Geometries.Add(envRPCFamily);
                }

                // Only GeomCombination elements are gathered; the six-argument GetProcessedForms
                // expands each into its members, converting them to parametric Env forms.
                List<CombinableElement> combElements = currentCollector.
                    Where(element => 
                            element is GeomCombination).
                    Cast<CombinableElement>().ToList();
                if (CollectionHelper.CheckIfListIsValid(combElements))
                {
                    // isForCombine is false here, so a material and any associated family
                    // parameter are looked up for each combination, and the parameter is added to
                    // the shared FamilyMaterialParameters collection.
                    List<EnvGeometryObject> combinations = GetProcessedForms(
                        _3dView,
                        combElements,
                        totalInstanceTransform,
                        viewDetailLevel,
                        envPlantingGeometry.FamilyMaterialParameters,
                        false);
                    envPlantingGeometry.Geometries.AddRange(combinations);
                }

                List<FamilyInstance> familyInstances = currentCollector.
                    OfClass(typeof(FamilyInstance)).
                    Cast<FamilyInstance>().ToList();
                foreach (FamilyInstance familyInstance in familyInstances)
                {
                    if (!ParametersBL.CheckIfCurrentInstanceIsVisibleOnCurrentDetail(familyInstance, viewDetailLevel))
                    {
                        continue;
                    }

                    // The recursion uses the instance symbol's family and combines the parent
                    // transform with the instance's total transform, exactly as in the plan
                    // walker.
                    GetGeometryFromFamilyIn3DView(
                        currentDocument,
                        viewType,
                        viewDetailLevel,
                        envPlantingGeometry,
                        familyInstance.Symbol,
                        totalInstanceTransform != null ? totalInstanceTransform.Multiply(familyInstance.GetTotalTransform()) : familyInstance.GetTotalTransform());
                }

            }

            if (familySymbol != null) { currentDocument.Close(false); }   
        }

        /// <summary>
        /// Stores the RPC tile path and tile settings strings; CreateFamilyIn3DView writes them
        /// back to the same built-in parameters of the target family when its owner family exposes
        /// the exposure parameter.
        /// </summary>
        private static EnvGeometryObject GetRPCFamily(Element rpcFamily)
        {
            EnvRPCFamily envRPCFamily = new EnvRPCFamily();
            envRPCFamily.RpcPath = rpcFamily.get_Parameter(BuiltInParameter.RPC_RPC_TILE_PATH).AsString();
            envRPCFamily.RpcSettings = rpcFamily.get_Parameter(BuiltInParameter.RPC_TILE_SETTINGS).AsString();
            return envRPCFamily;
        }

        /// <summary>
        /// Converts each element into an EnvDirectShape that carries its category id, when it has
        /// one, and copies of the geometry Revit reports for the given view. Solids without faces
        /// or edges and meshes without vertices are dropped, curves are always kept, and any other
        /// geometry object, such as a GeometryInstance, is ignored. An element whose geometry
        /// yields nothing still produces an empty EnvDirectShape.
        /// </summary>
        private static List<EnvGeometryObject> GetProcessedForms(
            View _3dView, 
            List<Element> forms, 
            Transform koeff)
        {
            List<EnvGeometryObject> convertedGeometry = new List<EnvGeometryObject>();
            foreach (Element currentForm in forms)
            {
                EnvDirectShape envDirectShape = new EnvDirectShape();

                Category category = currentForm.Category;
                if (category != null)
                {
                    envDirectShape.CategoryId = category.Id;
                }

                // Passing the 3D view in Options makes Revit return the geometry as that view
                // shows it, including the view's detail level.
                GeometryElement geom = currentForm.get_Geometry(new Options() { View = _3dView });
                foreach (GeometryObject geomObj in geom)
                {
                    if (geomObj is Solid solid)
                    {
                        if (!solid.Faces.IsEmpty && !solid.Edges.IsEmpty)
                        {
                            // SolidUtils.Clone makes a copy that does not depend on the source
                            // element, which matters because nested source documents are closed
                            // right after extraction.
                            EnvSolid envSolid = new EnvSolid()
                            {
                                Solid = SolidUtils.Clone(solid)
                            };
                            envDirectShape.GeometryPrimitives.Add(envSolid);
                        }              
                    }
                    else if (geomObj is Mesh mesh)
                    {
                        if (mesh.Vertices.Any())
                        {
                            EnvMesh envMesh = new EnvMesh()
                            {
                                Mesh = mesh.get_Transformed(Transform.Identity)
                            };
                            envDirectShape.GeometryPrimitives.Add(envMesh);
                        }
                    }
                    else if (geomObj is Curve curve)
                    {
                        EnvCurve envCurve = new EnvCurve()
                        {
                            Curve = curve.Clone(),
                        };
                        envDirectShape.GeometryPrimitives.Add(envCurve);
                    }
                }

                // The primitives keep the coordinates of the document they were read from; the
                // accumulated transform only goes into CalculateAngle, and CreateFamilyIn3DView
                // applies the resulting MoveVector, Axis and Angle by moving and then rotating the
                // new DirectShape when Axis is set.
                envDirectShape.CalculateAngle(koeff);
                convertedGeometry.Add(envDirectShape);
            }
            return convertedGeometry;
        }

        /// <summary>
        /// Turns model curves into EnvModelCurve objects carrying the transformed sketch plane,
        /// transformed curve and line style data. Curves not shown at the requested Coarse, Medium
        /// or Fine level are skipped; any other ViewDetailLevel value, such as Undefined, matches
        /// none of the cases, so every curve passes.
        /// </summary>
        private static List<EnvGeometryObject> GetProcessedModelCurves(
            List<ModelCurve> modelCurves,
            Transform koeff,
            ViewDetailLevel detailLvl)
        {
            List<EnvGeometryObject> newEnvCurves = new List<EnvGeometryObject>();

            foreach (ModelCurve modelCurve in modelCurves)
            {
                // Example: with detailLvl Medium, a curve whose visibility has IsShownInMedium
                // false hits continue and is left out, while the same curve is kept for Fine if
                // IsShownInFine is true.
                switch (detailLvl)
                {
                    case ViewDetailLevel.Coarse:
                        if (!modelCurve.GetVisibility().IsShownInCoarse) continue;
                        break;
                    case ViewDetailLevel.Medium:
                        if (!modelCurve.GetVisibility().IsShownInMedium) continue;
                        break;
                    case ViewDetailLevel.Fine:
                        if (!modelCurve.GetVisibility().IsShownInFine) continue;
                        break;
                }

                EnvModelCurve newEnvModelCurve = new EnvModelCurve();
                // The plane and the curve are both moved with the same koeff, so a curve stays on
                // its sketch plane after being placed relative to the top family.
                newEnvModelCurve.EnvPlane = TransformBL.TransformPlane(modelCurve.SketchPlane.GetPlane(), koeff);
                newEnvModelCurve.EnvCurve = TransformBL.TransformCurve(modelCurve.GeometryCurve, koeff);
                newEnvModelCurve.LineStyle = CommonRevitBL.GetLineStyleForCurve(modelCurve.LineStyle as GraphicsStyle);

                newEnvCurves.Add(newEnvModelCurve);
            }

            return newEnvCurves;
        }

        /// <summary>
        /// Same filtering and transformation as the model curve overload, but it yields
        /// EnvSymbolicCurve objects, which the plan rebuild recreates with NewSymbolicCurve.
        /// </summary>
        private static List<EnvGeometryObject> GetProcessedModelCurves(
            List<SymbolicCurve> symbolicCurves, 
            Transform koeff, 
            ViewDetailLevel detailLvl)
        {
            
            List<EnvGeometryObject> newEnvCurves = new List<EnvGeometryObject>();

            foreach (SymbolicCurve modelCurve in symbolicCurves)
            {
                switch (detailLvl)
                {
                    case ViewDetailLevel.Coarse:
                        if (!modelCurve.GetVisibility().IsShownInCoarse) continue;
                        break;
                    case ViewDetailLevel.Medium:
                        if (!modelCurve.GetVisibility().IsShownInMedium) continue;
                        break;
                    case ViewDetailLevel.Fine:
                        if (!modelCurve.GetVisibility().IsShownInFine) continue;
                        break;
                }

                EnvSymbolicCurve newEnvModelCurve = new EnvSymbolicCurve();
                newEnvModelCurve.EnvPlane = TransformBL.TransformPlane(modelCurve.SketchPlane.GetPlane(), koeff);
                newEnvModelCurve.EnvCurve = TransformBL.TransformCurve(modelCurve.GeometryCurve, koeff);
                newEnvModelCurve.LineStyle = CommonRevitBL.GetLineStyleForCurve(modelCurve.LineStyle as GraphicsStyle);

                newEnvCurves.Add(newEnvModelCurve);
            }

            return newEnvCurves;
        }

        /// <summary>
        /// Converts filled regions into EnvFilledRegion objects with their boundary loops moved by
        /// koeff, a snapshot of their region type, and their location point, or XYZ.Zero when the
        /// region's Location is not a LocationPoint. No detail-level filter is applied to regions.
        /// </summary>
        private static List<EnvGeometryObject> GetProcessedModelCurves(
            List<FilledRegion> filledRegions,
            Transform koeff,
            ViewDetailLevel detailLvl)
        {
            List<EnvGeometryObject> envFilledRegions = new List<EnvGeometryObject>();

            foreach (FilledRegion filledRegion in filledRegions)
            {
                XYZ locationPoint = XYZ.Zero;
                if (filledRegion.Location is LocationPoint location)
                {
                    locationPoint = location.Point;
                }    

                // EnvFilledRegionType takes the type data read later in
                // CreateFilledRegionsFamilyAndLoad: masking flags, colours, line weight, fill
                // patterns and their names.
                EnvFilledRegion newFilledRegion = new EnvFilledRegion()
                {
                    CurveLoops = TransformBL.TransformCurve(filledRegion.GetBoundaries().ToList(), koeff),
                    RegionType = new EnvFilledRegionType(filledRegion),
                    LocationPoint = locationPoint,
                };

                // CalculateMoveVector sets the MoveVector that CreateFilledRegionsFamilyAndLoad
                // uses to shift the loaded region family instance away from the origin.
                newFilledRegion.CalculateMoveVector(koeff);
                envFilledRegions.Add(newFilledRegion);

            }
            return envFilledRegions;
        }

        /// <summary>
        /// Converts forms and combinations into parametric Env objects. Members of any combination
        /// in the list are removed first, so they are converted only through their combination.
        /// GenericForms hidden at the detail level are skipped. Each remaining form maps to the
        /// matching Env type, while combinations recurse with isForCombine true. Material and
        /// material-parameter lookup happens only when isForCombine is false, so members inside a
        /// combination never get a material of their own.
        /// </summary>
        private static List<EnvGeometryObject> GetProcessedForms(
            View _3dView, 
            List<CombinableElement> forms, 
            Transform koeff,
            ViewDetailLevel viewDetailLevel,
            EnvFamilyAssociatedMaterialParameterCollection familyParameters,
            bool isForCombine)
        {
            
            List<EnvGeometryObject> convertedGeometry = new List<EnvGeometryObject>();
            // Member ids are compared as strings. Example: for the list [C1 with members E1 and
            // E2, E1, E3], the member set is {E1, E2} and the filtered list becomes [C1, E3].
            IEnumerable<string> combineMemberParameters = forms.
                Where(f => f is GeomCombination).
                Select(c => c).
                Cast<GeomCombination>().
                Select(c => c.AllMembers.Cast<CombinableElement>()).
                SelectMany(m => m).
                Select(c => c.Id.ToString());
            forms = forms.Where(f => !combineMemberParameters.Contains(f.Id.ToString())).ToList();
            foreach (CombinableElement form in forms)
            {
                EnvGeometryObject envconvertedGeom = null;
                EnvMaterial envMaterial = null;
                EnvFamilyAssociatedMaterialParameter matParameter = null;
                if (form is Autodesk.Revit.DB.GenericForm genericForm)
                {
                    // A form hidden at the chosen level is skipped entirely, so it gets neither
                    // geometry nor a material entry.
                    switch (viewDetailLevel)
                    {
                        case ViewDetailLevel.Coarse:
                            if (!genericForm.GetVisibility().IsShownInCoarse) continue;
                            break;
                        case ViewDetailLevel.Medium:
                            if (!genericForm.GetVisibility().IsShownInMedium) continue;
                            break;
                        case ViewDetailLevel.Fine:
                            if (!genericForm.GetVisibility().IsShownInFine) continue;
                            break;
                    }

                    if (genericForm is Extrusion extrusion)
                    {
                        EnvExtrusion ext = new EnvExtrusion();
                        Plane extrusionPlane = extrusion.Sketch.SketchPlane.GetPlane();
                        // Example: StartOffset 2 and EndOffset 5 shift the plane and profile by
                        // twice the unit normal and give a depth of 3, so the rebuilt extrusion
                        // spans 2 to 5 from the original plane.
                        Transform offsetTransform = Transform.CreateTranslation(
                            extrusionPlane.Normal * Math.Min(extrusion.StartOffset, extrusion.EndOffset));
                        // koeff.Multiply(offsetTransform) applies the offset in the form's own
                        // coordinates first and the accumulated instance transform after it.
                        if (koeff != null) offsetTransform = koeff.Multiply(offsetTransform);
                        ext.EnvPlane = TransformBL.TransformPlane(extrusionPlane, offsetTransform);
                        // The plane and profile are moved to the lower offset, so the depth stays
                        // positive. For example, offsets 0 and −3 give a depth of 3 from −3 to 0.
                        ext.Offset = Math.Abs(extrusion.EndOffset - extrusion.StartOffset);
                        ext.Profile = TransformBL.TransformCurve(extrusion.Sketch.Profile, offsetTransform);
                        ext.IsSolid = extrusion.IsSolid;
                        envconvertedGeom = ext;
                    }
                    else if (genericForm is Revolution revolution)
                    {
                        EnvRevolution envRevolution = new EnvRevolution();
                        envRevolution.IsSolid = revolution.IsSolid;
                        // Plane, axis and profile all use the same koeff; start and end angles are
                        // copied unchanged because they are measured around the transformed axis.
                        envRevolution.EnvPlane = TransformBL.TransformPlane(revolution.Sketch.SketchPlane.GetPlane(), koeff);
                        // as Line yields null when the transformed axis is not a Line, and that
                        // null is then stored as the axis.
                        envRevolution.Axis = TransformBL.TransformCurve(revolution.Axis.GeometryCurve, koeff) as Line;
                        envRevolution.Profile = TransformBL.TransformCurve(revolution.Sketch.Profile, koeff);
                        envRevolution.StartAngle = revolution.StartAngle;
                        envRevolution.EndAngle = revolution.EndAngle;
                        envconvertedGeom = envRevolution;
                    }
                    else if (genericForm is SweptBlend sweptBlend)
                    {
                        EnvSweptBlend envSweptBlend = new EnvSweptBlend();
                        envSweptBlend.IsSolid = sweptBlend.IsSolid;
                        envSweptBlend.PathPlane = TransformBL.TransformPlane(sweptBlend.PathSketch.SketchPlane.GetPlane(), koeff);
                        // NewSweptBlend later takes one Curve as its path, so only the first curve
                        // of the first loop of the path sketch is kept.
                        envSweptBlend.Path = TransformBL.TransformCurve(sweptBlend.PathSketch.Profile[0][0], koeff);
                        envSweptBlend.BottomPlane = TransformBL.TransformPlane(sweptBlend.BottomSketch.SketchPlane.GetPlane(), koeff);
                        envSweptBlend.TopPlane = TransformBL.TransformPlane(sweptBlend.TopSketch.SketchPlane.GetPlane(), koeff);
                        // The profiles are placed relative to the already transformed path, which
                        // is why Path is set before them: the bottom profile uses the path's start
                        // point and the top profile its end point.
                        envSweptBlend.BottomProfile = TransformBL.TransformToXYOrigin(
                            sweptBlend.BottomProfile, 
                            envSweptBlend.Path.GetEndPoint(0),
                            sweptBlend.BottomSketch.SketchPlane.GetPlane(),
                            koeff);
                        envSweptBlend.TopProfile = TransformBL.TransformToXYOrigin(
                            sweptBlend.TopProfile,
                            envSweptBlend.Path.GetEndPoint(1),
                            sweptBlend.TopSketch.SketchPlane.GetPlane(),
                            koeff);
                        envconvertedGeom = envSweptBlend;
                    }
                    else if (genericForm is Sweep sweep)
                    {
                        EnvSweep envSweep = new EnvSweep();
                        envSweep.IsSolid = sweep.IsSolid;
                        CurveArray path = null;
                        // The path comes from the path sketch when one exists, otherwise from the
                        // first loop of the 3D path, whose curves then give the path plane.
                        if (sweep.PathSketch != null) { path = sweep.PathSketch.Profile[0]; }
                        else path = sweep.Path3d.AllCurveLoops[0];
                        envSweep.SweepPath = TransformBL.TransformCurve(path, koeff);
                        Plane pathPlane = sweep.PathSketch != null
                            ? sweep.PathSketch.SketchPlane.GetPlane()
                            : CurveLoop.Create(path.Cast<Curve>().ToList()).GetPlane();
                        envSweep.PathPlane = TransformBL.TransformPlane(pathPlane, koeff);
                        envSweep.ProfilePlane = TransformBL.TransformPlane(sweep.ProfileSketch.SketchPlane.GetPlane(), koeff);
                        // The profile is referenced to the start point of the first transformed
                        // path curve, matching the NewSweep call in CreateFamilyIn3DView, which
                        // places the profile at path curve 0 with ProfilePlaneLocation.Start.
                        envSweep.Profile = TransformBL.TransformToXYOrigin(
                            sweep.ProfileSketch.Profile,
                            envSweep.SweepPath[0].GetEndPoint(0),
                            sweep.ProfileSketch.SketchPlane.GetPlane(),
                            koeff);
                        envconvertedGeom = envSweep;
                    }
                    else if (genericForm is Blend blend)
                    {
                        EnvBlend envBlend = new EnvBlend();
                        envBlend.IsSolid = blend.IsSolid;
                        envBlend.BlendPlane = TransformBL.TransformPlane(blend.BottomSketch.SketchPlane.GetPlane(), koeff);
                        // Both elevations are read from the blend's built-in parameters as doubles
                        // in Revit internal units and are used to place the two profiles at their
                        // heights.
                        envBlend.StartElevation = blend.get_Parameter(BuiltInParameter.FORM_BASE_ELEVATION).AsDouble();
                        envBlend.EndElevation = blend.get_Parameter(BuiltInParameter.FORM_SECOND_END_BASE_ELEVATION).AsDouble();
                        // Only the first loop of each profile is converted; further loops of the
                        // bottom or top profile are left out.
                        envBlend.BaseProfile = TransformBL.GetXYProfile(blend.BottomProfile[0], envBlend.StartElevation, koeff);
                        envBlend.TopProfile = TransformBL.GetXYProfile(blend.TopProfile[0], envBlend.EndElevation, koeff);
                        envconvertedGeom = envBlend;
                    }
                    else if (genericForm is FreeFormElement freeform)
                    {
                        EnvFreeForm freeFormConv = new EnvFreeForm();
                        freeFormConv.IsSolid = freeform.IsSolid;
                        // Only the first Solid in the free form's geometry is kept, because the
                        // loop stops at break; meshes and further solids are not stored.
                        GeometryElement revitFormFreeForm = freeform.get_Geometry(new Options() { View = _3dView });
                        foreach (GeometryObject geomObj in revitFormFreeForm)
                        {
                            if (geomObj is Solid solid)
                            {
                                EnvSolid envSolid = new EnvSolid()
                                {
                                    Solid = SolidUtils.Clone(solid)
                                };
                                freeFormConv.GeometryPrimitive = envSolid;
                                break;
                            }
                        }
                        // As with direct shapes, the solid keeps its source coordinates and the
                        // transform only drives CalculateAngle, whose result is applied by moving
                        // and then rotating the new FreeFormElement.
                        freeFormConv.CalculateAngle(koeff);
                        envconvertedGeom = freeFormConv;
                    }
                }
                else if (form is GeomCombination geomCombination)
                {
                    // The nested call converts every member of the combination with isForCombine
                    // true; CreateFamilyIn3DView later rebuilds the stored list and combines the
                    // rebuilt elements again.
                    EnvGeomCombination envGeomCombination = new EnvGeomCombination();
                    IEnumerable<CombinableElement> combinations = geomCombination.AllMembers.Cast<CombinableElement>();
                    List<EnvGeometryObject> convertedGeomCombination = GetProcessedForms(
                        _3dView,
                        combinations.ToList(),
                        koeff,
                        viewDetailLevel,
                        familyParameters,
                        true);
                    envGeomCombination.GeometryCombinationList.AddRange(convertedGeomCombination);
                    envconvertedGeom = envGeomCombination;
                }
                
                if (!isForCombine)
                {
                    // The material is resolved in the document that owns the 3D view, which is the
                    // document being walked at this level, nested or top-level.
                    ParametersBL.GetMaterialForCurrentElement(
                        _3dView.Document,
                        form,
                        out envMaterial,
                        out matParameter);
                    if (envMaterial != null)
                    {
                        envconvertedGeom.EnvMaterial = envMaterial;
                    }
                    if (matParameter != null)
                    {
                        // AddDistinctElement is handed the found parameter, and its return value
                        // is what the converted object keeps, so converted objects refer to
                        // entries held by the shared collection.
                        envconvertedGeom.EnvGlobalAssotiatedParameter = familyParameters.AddDistinctElement(matParameter);
                    }
                }
                convertedGeometry.Add(envconvertedGeom);
            }
            return convertedGeometry;
        }

        /// <summary>
        /// Rebuilds envPlantingGeometry in familyDocument inside one transaction, with
        /// DeleteWarnings.DeleteLineAxisWarning attached to the application's FailuresProcessing
        /// event for the whole run. ThreeD rebuilds forms, curves, RPC data and direct shapes,
        /// while FloorPlan rebuilds curves in an elevation view. Any other view type commits an
        /// empty transaction. For FloorPlan the filled regions are handled after the commit.
        /// </summary>
        public static void SettingGeometryToNewFamily(
            Autodesk.Revit.DB.Document familyDocument,
            EnvPlantingGeometry envPlantingGeometry,
            ViewType selectedViewType)
        {
            using (Transaction transaction = new Transaction(familyDocument))
            {
                transaction.Start("Загрузка геометрии растительности");

                // The handler is attached to the Application, so it sees failures from every
                // document during this run, including the region families built and loaded below,
                // until it is detached at the end.
                familyDocument.Application.FailuresProcessing += DeleteWarnings.DeleteLineAxisWarning;
                ViewType viewType = selectedViewType;
                switch (viewType)
                {
                    case ViewType.ThreeD:
                        // isFirstStep true makes the top-level elements receive materials; the
                        // same list and planting object are passed so line styles and material
                        // parameters are taken from it.
                        CreateFamilyIn3DView(familyDocument, envPlantingGeometry.Geometries, envPlantingGeometry, true);
                        break;
                    case ViewType.FloorPlan:
                        CreateFamilyInElevationView(familyDocument, envPlantingGeometry);
                        break;
                    default:
                        break;
                }

                // The main transaction must be committed before the filled-region step, because
                // that step opens its own transactions in familyDocument and a document allows
                // only one open transaction at a time.
                transaction.Commit();

                if (selectedViewType == ViewType.FloorPlan)
                {
                    IEnumerable<EnvFilledRegion> envFilledRegions = envPlantingGeometry.Geometries.
                        Where(f => f is EnvFilledRegion).
                        Cast<EnvFilledRegion>();
                    if (envFilledRegions.Any())
                    {
                        CreateFilledRegionsFamilyAndLoad(familyDocument, envFilledRegions, envPlantingGeometry.Name);
                    }
                }

                familyDocument.Application.FailuresProcessing -= DeleteWarnings.DeleteLineAxisWarning;
            }
        }

        /// <summary>
        /// For each region, in order, this creates a new family from
        /// ApplicationSettings.FilledRegionTemplate and finds its view through
        /// CommonRevitBL.IsSpecificView. It draws the region with a matching or newly configured
        /// type, then saves the family through FileSystemBL.SaveFilledRegion with templateName and
        /// the region's index. A second pass loads every saved file into familyDocument, places one
        /// instance at the origin and moves it by the region's MoveVector.
        /// </summary>
        private static void CreateFilledRegionsFamilyAndLoad(
            Autodesk.Revit.DB.Document familyDocument, 
            IEnumerable<EnvFilledRegion> envFilledRegions,
            string templateName)
        {
            List<(string, XYZ)> regionFamilyPathCollection = new List<(string, XYZ)>();
            for (int i = 0; i < envFilledRegions.Count(); i++)
            {
                EnvFilledRegion currentFilledRegion = envFilledRegions.ElementAt(i);
                // Each region gets its own new family document; its view is found by
                // CommonRevitBL.IsSpecificView, and First throws when no view qualifies.
                Autodesk.Revit.DB.Document regionFamilyDocument = familyDocument.Application.NewFamilyDocument(ApplicationSettings.FilledRegionTemplate);
                FilteredElementCollector filteredElementCollector = new FilteredElementCollector(regionFamilyDocument);
                View regionFamilyView = filteredElementCollector.
                    OfClass(typeof(View)).
                    Cast<View>().
                    Where(x => CommonRevitBL.IsSpecificView(x)).First();
                using (Transaction transaction = new Transaction(regionFamilyDocument))
                {
                    transaction.Start("Создание семейства элемента штриховки");
                    // When WithoutTypeMasking is true nothing is drawn, yet the empty family is
                    // still saved and loaded in the second pass.
                    if (!currentFilledRegion.RegionType.WithoutTypeMasking)
                    {
                        regionFamilyDocument.Regenerate();
                        filteredElementCollector = new FilteredElementCollector(regionFamilyDocument);
                        IEnumerable<FilledRegionType> revitFilledRegionTypes = filteredElementCollector.
                            OfClass(typeof(FilledRegionType)).
                            Cast<FilledRegionType>();
                        if (revitFilledRegionTypes.Any())
                        {
                            // An existing type is reused as soon as its IsMasking equals the
                            // region's flag, without copying colours, weight or patterns; for
                            // example a non-masking region in a template that already has a
                            // non-masking type is drawn with that type unchanged.
                            FilledRegionType revitFilledRegionType = revitFilledRegionTypes.
                                Where(r => r.IsMasking == currentFilledRegion.RegionType.IsMasking).
                                FirstOrDefault();
                            if (revitFilledRegionType is null)
                            {
                                FilledRegionType firstFilledRegionType = revitFilledRegionTypes.First() as FilledRegionType;
                                // Only when no type matches is the first type duplicated under the
                                // region type's name and given the stored colours, line weight,
                                // masking flag and patterns.
                                revitFilledRegionType = firstFilledRegionType.Duplicate(currentFilledRegion.RegionType.Name) as FilledRegionType;

                                revitFilledRegionType.BackgroundPatternColor = currentFilledRegion.RegionType.BackgroundPatternColor;
                                revitFilledRegionType.ForegroundPatternColor = currentFilledRegion.RegionType.ForegroundPatternColor;
                                revitFilledRegionType.LineWeight = currentFilledRegion.RegionType.LineWeight;
                                revitFilledRegionType.IsMasking = currentFilledRegion.RegionType.IsMasking;

                                if (currentFilledRegion.RegionType.BackgroundFillPattern != null)
                                {
                                    filteredElementCollector = new FilteredElementCollector(regionFamilyDocument);
                                    // A fill pattern element is reused when its FillPattern equals
                                    // the stored one; otherwise a new element is created and named
                                    // with the stored pattern name.
                                    FillPatternElement currentBackPattern = filteredElementCollector.
                                        OfClass(typeof(FillPatternElement)).
                                        Cast<FillPatternElement>().
                                        Where(x => x.GetFillPattern().Equals(currentFilledRegion.RegionType.BackgroundFillPattern)).
                                        FirstOrDefault();
                                    if (currentBackPattern == null)
                                    {
                                        currentBackPattern = FillPatternElement.Create(
                                            regionFamilyDocument,
                                            currentFilledRegion.RegionType.BackgroundFillPattern);
                                        currentBackPattern.Name = currentFilledRegion.RegionType.BackgroundFillPatternName;
                                    }
                                    revitFilledRegionType.BackgroundPatternId = currentBackPattern.Id;
                                }
                                if (currentFilledRegion.RegionType.ForegroundFillPattern != null)
                                {
                                    regionFamilyDocument.Regenerate();
                                    filteredElementCollector = new FilteredElementCollector(regionFamilyDocument);
                                    FillPatternElement currentForPattern = filteredElementCollector.
                                        OfClass(typeof(FillPatternElement)).
                                        Cast<FillPatternElement>().
                                        Where(x => x.GetFillPattern().Equals(currentFilledRegion.RegionType.ForegroundFillPattern)).
                                        FirstOrDefault();
                                    if (currentForPattern == null)
                                    {
                                        currentForPattern = FillPatternElement.Create(
                                            regionFamilyDocument,
                                            currentFilledRegion.RegionType.ForegroundFillPattern);
                                        currentForPattern.Name = currentFilledRegion.RegionType.ForegroundFillPatternName;
                                    }
                                    revitFilledRegionType.ForegroundPatternId = currentForPattern.Id;
                                }
                            }
                        
                            // The region is drawn in the template view found above, using the
                            // loops already moved by the instance transform during extraction.
                            FilledRegion revitFilledRegion = FilledRegion.Create(
                                regionFamilyDocument,
                                revitFilledRegionType.Id,
                                regionFamilyView.Id,
                                currentFilledRegion.CurveLoops);

                        }
                    }

                    transaction.Commit();
                }

                // The saved path is paired with the region's MoveVector so the second pass can
                // place each loaded family where its region was.
                regionFamilyPathCollection.Add(
                    (FileSystemBL.SaveFilledRegion(regionFamilyDocument, templateName, i), 
                    currentFilledRegion.MoveVector));
            }

            foreach (var regionFamilyPath in regionFamilyPathCollection)
            {
                Family regFamily = null;
                FilteredElementCollector filteredElementCollector = new FilteredElementCollector(familyDocument);
                View destView = filteredElementCollector.
                     OfClass(typeof(View)).
                     Cast<View>().
                     Where(x => x.ViewType == ViewType.Elevation).First();
                using (Transaction transaction = new Transaction(familyDocument))
                {       
                    transaction.Start("Загрузка семейства элемента штриховки");
                    // When LoadFamily returns false no instance is placed for that path, but the
                    // transaction is still committed.
                    if (familyDocument.LoadFamily(regionFamilyPath.Item1, out regFamily))
                    {
                        var placement = regFamily.FamilyPlacementType;

                        // The first symbol of the loaded family is activated before use, as
                        // NewFamilyInstance needs an active symbol; the instance is created at the
                        // origin and only afterwards moved.
                        FamilySymbol regionFamilySymbol = familyDocument.GetElement(regFamily.GetFamilySymbolIds().First()) as FamilySymbol;
                        regionFamilySymbol.Activate();
                        FamilyInstance revitFamilySymbol = familyDocument.FamilyCreate.
                            NewFamilyInstance(XYZ.Zero, regionFamilySymbol, StructuralType.NonStructural);
                        familyDocument.Regenerate();
                        // XYZ is a reference type, so a region without a computed MoveVector stays
                        // at the origin.
                        if (regionFamilyPath.Item2 != null)
                        {
                            ElementTransformUtils.MoveElement(familyDocument, revitFamilySymbol.Id, regionFamilyPath.Item2);
                        }
                    }
                    transaction.Commit();
                }
                
            }
        }

        /// <summary>
        /// Builds a marker family and returns the path FileSystemBL.SaveFilledRegionCustom gives
        /// for it. A new region-template family receives a circle of diameter symbolSize as a
        /// filled region, using a duplicated type coloured with RevitColor and the line style
        /// matched by name. That family is loaded into a new document from
        /// ApplicationSettings.FamilyTemplate and placed at the origin. The instance gets the
        /// visibility value, and GENERIC_SIZE is set only when isSymbolSizeSetted is false.
        /// familyDocument only supplies the Application.
        /// </summary>
        public static string CreateCustomFilledRegion(
            Autodesk.Revit.DB.Document familyDocument,
            EnvFilledRegionCustom filledRegionCustom,
            FamilySymbol currentSelectedSymbol,
            double symbolSize,
            bool isSymbolSizeSetted)
        {
            Autodesk.Revit.DB.Document customRegFamDoc = familyDocument.Application.NewFamilyDocument(ApplicationSettings.FilledRegionTemplate);
            Autodesk.Revit.DB.Document regionFamPath;
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(customRegFamDoc);
            View regionFamilyView = filteredElementCollector.
                OfClass(typeof(View)).
                Cast<View>().
                Where(x => CommonRevitBL.IsSpecificView(x)).First();
            using (Transaction transaction = new Transaction(customRegFamDoc))
            {
                transaction.Start("Создание семейства элемента штриховки");
                customRegFamDoc.Regenerate();
                filteredElementCollector = new FilteredElementCollector(customRegFamDoc);
                IEnumerable<FilledRegionType> revitFilledRegionTypes = filteredElementCollector.
                    OfClass(typeof(FilledRegionType)).
                    Cast<FilledRegionType>();
                if (revitFilledRegionTypes.Any())
                {
                    FilledRegionType firstFilledRegionType = revitFilledRegionTypes.First() as FilledRegionType;
                    // The first filled region type of the template is duplicated under a fixed
                    // name; foreground and background both get RevitColor, so the fill shows as
                    // one colour.
                    FilledRegionType revitFilledRegionType = firstFilledRegionType.Duplicate("Выделение") as FilledRegionType;
                    revitFilledRegionType.BackgroundPatternColor = filledRegionCustom.RevitColor;
                    revitFilledRegionType.ForegroundPatternColor = filledRegionCustom.RevitColor;

                    filteredElementCollector = new FilteredElementCollector(customRegFamDoc);
                    GraphicsStyle currentLineStyle = filteredElementCollector.
                        OfClass(typeof(GraphicsStyle)).
                        Cast<GraphicsStyle>().
                        Where(x => x.Name.Equals(filledRegionCustom.RevitLinestyle.Name)).
                        FirstOrDefault();

                    List<CurveLoop> currentList = new List<CurveLoop>();
                    // Example: symbolSize 2 gives a radius of 1, and the two half arcs from angle
                    // 0 to π and from π to 2π around the origin in the XY plane join into one
                    // closed loop of diameter 2.
                    double semiRadius = symbolSize / 2;
                    Arc a = Arc.Create(XYZ.Zero, semiRadius, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);
                    Arc b = Arc.Create(XYZ.Zero, semiRadius, Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
                    CurveLoop curveLoop = CurveLoop.Create(new List<Curve>() { a, b });
                    currentList.Add(curveLoop);

                    FilledRegion revitFilledRegion = FilledRegion.Create(
                        customRegFamDoc,
                        revitFilledRegionType.Id,
                        regionFamilyView.Id,
                        currentList);
                    // The line style is matched by the exact name of RevitLinestyle; when no
                    // GraphicsStyle of that name exists, the region keeps the template's border
                    // style.
                    if (currentLineStyle != null)
                    {
                        customRegFamDoc.Regenerate();
                        revitFilledRegion.SetLineStyleId(currentLineStyle.Id);
                    }
                    
                }

                transaction.Commit();
            }
            regionFamPath = familyDocument.Application.NewFamilyDocument(ApplicationSettings.FamilyTemplate);
            filteredElementCollector = new FilteredElementCollector(regionFamPath);
            View destView = filteredElementCollector.
                 OfClass(typeof(View)).
                 Cast<View>().
                 Where(x => x.ViewType == ViewType.ThreeD).First();

            // LoadFamily with a document argument loads the region family into regionFamPath, the
            // new family document; the region family document is then closed without saving.
            Family regFam = customRegFamDoc.LoadFamily(regionFamPath);
            customRegFamDoc.Close(false);
            if (regFam != null)
            {
                using (Transaction transaction = new Transaction(regionFamPath))
                {
                    transaction.Start("Рисование семейства выделения");
                    FamilySymbol regionFamilySymbol = regionFamPath.GetElement(regFam.GetFamilySymbolIds().First()) as FamilySymbol;
                    regionFamilySymbol.Activate();

                    FamilyInstance revitFamilySymbol = regionFamPath.FamilyCreate.
                        NewFamilyInstance(XYZ.Zero, regionFamilySymbol, StructuralType.NonStructural);
                    // The visibility value is derived from ForCombineData and written to the
                    // instance's GEOM_VISIBILITY_PARAM only when that parameter exists.
                    int visibility = RevitElementVisibilityUtils.GetVisibilityParameterValue(filledRegionCustom.ForCombineData, true);
                    Parameter visibilityParameter = revitFamilySymbol.get_Parameter(BuiltInParameter.GEOM_VISIBILITY_PARAM);
                    if (visibilityParameter != null)
                    {
                        visibilityParameter.Set(visibility);
                    }
                    if (!isSymbolSizeSetted)
                    {
                        // GENERIC_SIZE is written in Revit internal units from symbolSize; when
                        // isSymbolSizeSetted is true the template's value is left as is.
                        FamilyParameter sizeParameter = regionFamPath.FamilyManager.get_Parameter(BuiltInParameter.GENERIC_SIZE);
                        if (sizeParameter != null)
                        {
                            regionFamPath.FamilyManager.Set(sizeParameter, symbolSize);
                        }
                    }

                    transaction.Commit();
                }
            }
            // The family is saved whether or not loading succeeded, so a failed load still yields
            // a path to a family without a placed instance.
            string path = FileSystemBL.SaveFilledRegionCustom(regionFamPath, false);
            return path;
        }

        /// <summary>
        /// Builds a single region-template family holding a black center mark of size
        /// CenterMarkSizeInPlan, and returns the path from FileSystemBL.SaveFilledRegionCustom. The
        /// shape flags are tested in the order dot, box, plus, crossed, and the first true one
        /// wins. A filled dot or box becomes a filled region. An unfilled dot or box, a plus or a
        /// cross becomes model curves on the view's sketch plane. When no flag is set nothing is
        /// drawn, and the family is still saved.
        /// </summary>
        public static string CreateCenterMarkFilledRegion(
            Autodesk.Revit.DB.Document familyDocument,
            EnvFilledRegionCustom filledRegionCustom,
            FamilySymbol currentSelectedSymbol)
        {
            Autodesk.Revit.DB.Document regionFamPath = familyDocument.Application.NewFamilyDocument(ApplicationSettings.FilledRegionTemplate);
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(regionFamPath);
            View regionFamilyView = filteredElementCollector.
                OfClass(typeof(View)).
                Cast<View>().
                Where(x => CommonRevitBL.IsSpecificView(x)).First();

            using (Transaction transaction = new Transaction(regionFamPath))
            {
                transaction.Start("Создание семейства элемента штриховки");
                regionFamPath.Regenerate();
                filteredElementCollector = new FilteredElementCollector(regionFamPath);
                IEnumerable<FilledRegionType> revitFilledRegionTypes = filteredElementCollector.
                    OfClass(typeof(FilledRegionType)).
                    Cast<FilledRegionType>();
                if (revitFilledRegionTypes.Any())
                {
                    FilledRegionType firstFilledRegionType = revitFilledRegionTypes.First() as FilledRegionType;
                    FilledRegionType revitFilledRegionType = firstFilledRegionType.Duplicate("Выделение") as FilledRegionType;
                    // Both pattern colours are set to black, so filled marks always draw solid
                    // black regardless of the chosen line style.
                    revitFilledRegionType.BackgroundPatternColor = new Color(0, 0, 0);
                    revitFilledRegionType.ForegroundPatternColor = new Color(0, 0, 0);
                    filteredElementCollector = new FilteredElementCollector(regionFamPath);
                    GraphicsStyle currentLineStyle = filteredElementCollector.
                        OfClass(typeof(GraphicsStyle)).
                        Cast<GraphicsStyle>().
                        Where(x => x.Name.Equals(filledRegionCustom.CenterMarkLinestyle.Name)).
                        FirstOrDefault();

                    List<Curve> curveList = null;
                    List<CurveLoop> currentList = null;
                    // semiRadius is half the mark size; for a size of 0.5 it is 0.25, giving a dot
                    // of radius 0.25 or a box from −0.25 to 0.25 on both axes.
                    double semiRadius = filledRegionCustom.CenterMarkSizeInPlan / 2;
                    if (filledRegionCustom.SelectedCenterMark.IsDot)
                    {
                        Arc arcToDown = Arc.Create(XYZ.Zero, semiRadius, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);
                        Arc arcToUp = Arc.Create(XYZ.Zero, semiRadius, Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
                        if (filledRegionCustom.CenterMarkFilled)
                        {
                            currentList = new List<CurveLoop>();
                            CurveLoop curveLoop = CurveLoop.Create(new List<Curve>() { arcToDown, arcToUp });
                            currentList.Add(curveLoop);
                        }
                        else
                        {
                            curveList = new List<Curve>() { arcToDown, arcToUp };
                        }
                    }
                    else if (filledRegionCustom.SelectedCenterMark.IsBox)
                    {
                        XYZ point1 = new XYZ(-semiRadius, semiRadius, 0);
                        XYZ point2 = new XYZ(semiRadius, semiRadius, 0);
                        XYZ point3 = new XYZ(-semiRadius, -semiRadius, 0);
                        XYZ point4 = new XYZ(semiRadius, -semiRadius, 0);

                        // The four sides run top-left, top-right, bottom-right, bottom-left and
                        // back, so each line starts where the previous ends, which
                        // CurveLoop.Create needs for a filled box.
                        Line line12 = Line.CreateBound(point1, point2);
                        Line line24 = Line.CreateBound(point2, point4);
                        Line line43 = Line.CreateBound(point4, point3);
                        Line line31 = Line.CreateBound(point3, point1);
                        if (filledRegionCustom.CenterMarkFilled)
                        {
                            currentList = new List<CurveLoop>();
                            CurveLoop curveLoop = CurveLoop.Create(
                                new List<Curve>()
                                {
                                        line12, line24, line43, line31,
                                });
                            currentList.Add(curveLoop);
                        }
                        else
                        {
                            curveList = new List<Curve>() { line12, line24, line43, line31 };
                        }
                    }
                    else if (filledRegionCustom.SelectedCenterMark.IsPlus)
                    {
                        // The plus mark is a vertical and a horizontal segment through the origin,
                        // each of length twice semiRadius.
                        XYZ t = new XYZ(0, semiRadius, 0);
                        XYZ b = new XYZ(0, -semiRadius, 0);
                        XYZ l = new XYZ(-semiRadius, 0, 0);
                        XYZ r = new XYZ(semiRadius, 0, 0);

                        Line lineTB = Line.CreateBound(t, b);
                        Line lineLR = Line.CreateBound(l, r);
                        curveList = new List<Curve>() { lineTB, lineLR };
                    }
                    else if (filledRegionCustom.SelectedCenterMark.IsCrossed)
                    {
                        curveList = new List<Curve>();
                        XYZ point1 = new XYZ(-semiRadius, semiRadius, 0);
                        XYZ point2 = new XYZ(semiRadius, semiRadius, 0);
                        XYZ point3 = new XYZ(-semiRadius, -semiRadius, 0);
                        XYZ point4 = new XYZ(semiRadius, -semiRadius, 0);

                        // The crossed mark uses the two diagonals of the same square: top-left to
                        // bottom-right and bottom-left to top-right.
                        Line line14 = Line.CreateBound(point1, point4);
                        Line line23 = Line.CreateBound(point3, point2);
                        curveList = new List<Curve>() { line14, line23 };
                    }

                    // Each shape branch sets at most one of the two lists, so either a filled
                    // region or loose model curves are created, never both.
                    if (currentList != null || curveList != null)
                    {
                        if (currentList != null)
                        {
                            FilledRegion revitFilledRegion = FilledRegion.Create(
                               regionFamPath,
                               revitFilledRegionType.Id,
                               regionFamilyView.Id,
                               currentList);
                            if (currentLineStyle != null)
                            {
                                regionFamPath.Regenerate();
                                revitFilledRegion.SetLineStyleId(currentLineStyle.Id);
                            }
                        }
                        else
                        {
                            curveList.ForEach(curve =>
                            {
                                // Open marks are drawn as model curves on the sketch plane of the
                                // region view; the line style is applied to each curve only when a
                                // style with the CenterMarkLinestyle name was found.
                                ModelCurve modelCurve = regionFamPath.FamilyCreate.NewModelCurve(curve, regionFamilyView.SketchPlane);
                                if (currentLineStyle != null)
                                {
                                    modelCurve.LineStyle = currentLineStyle;
                                }
                            });
                        }

                    }
                }

                transaction.Commit();
            }
            string path = FileSystemBL.SaveFilledRegionCustom(regionFamPath, true);
            return path;
        }

        /// <summary>
        /// Rebuilds the 2D content in the first Elevation view of familyDocument, where First
        /// throws when there is none. Model and symbolic curves are recreated on new sketch planes
        /// with their line styles, skipping curves that are too short in plan. The new model curves
        /// are then converted to symbolic curves in that view and deleted. Filled regions are not
        /// handled here, and the elevation view becomes the document's preview view.
        /// </summary>
        private static void CreateFamilyInElevationView(
            Autodesk.Revit.DB.Document familyDocument, 
            EnvPlantingGeometry envPlantingGeometry)
        {
            View elevationView = new FilteredElementCollector(familyDocument).
                OfClass(typeof(View)).
                Cast<View>().
                Where(x => x.ViewType == ViewType.Elevation).First();
            ModelCurveArray modelCurveArray = new ModelCurveArray();
            foreach (EnvGeometryObject geometry in envPlantingGeometry.Geometries)
            {
                if (geometry is EnvModelCurve envModelCurve)
                {
                    // The length test runs before any sketch plane is created, so a rejected curve
                    // leaves no plane or element behind.
                    bool check = CheckIfCurveIsNotShort(familyDocument, envModelCurve.EnvCurve);
                    if (!check)
                    {
                        continue;
                    }
                    SketchPlane revitPlane = SketchPlane.Create(familyDocument, envModelCurve.EnvPlane);
                    ModelCurve revitModelCurve = familyDocument.FamilyCreate.NewModelCurve(envModelCurve.EnvCurve, revitPlane);
                    GraphicsStyle graphicsStyle = CommonRevitBL.GetOrCreateLineStyle(
                        familyDocument, 
                        envPlantingGeometry, 
                        envModelCurve.LineStyle);
                    if (graphicsStyle != null)
                    {
                        revitModelCurve.LineStyle = graphicsStyle;
                    }                  
                    // Only model curves go into the array, because only they are converted to
                    // symbolic curves afterwards; symbolic curves are created directly.
                    modelCurveArray.Append(revitModelCurve);
                }
                else if (geometry is EnvSymbolicCurve envSymbolCurve)
                {
                    bool check = CheckIfCurveIsNotShort(familyDocument, envSymbolCurve.EnvCurve);
                    if (!check)
                    {
                        continue;
                    }
                    SketchPlane revitPlane = SketchPlane.Create(familyDocument, envSymbolCurve.EnvPlane);
                    SymbolicCurve symbolicCurve = familyDocument.FamilyCreate.NewSymbolicCurve(envSymbolCurve.EnvCurve, revitPlane);
                    GraphicsStyle graphicsStyle = CommonRevitBL.GetOrCreateLineStyle(
                        familyDocument, 
                        envPlantingGeometry, 
                        envSymbolCurve.LineStyle);
                    if (graphicsStyle != null)
                    {
                        symbolicCurve.LineStyle = graphicsStyle;
                    }

                }
            }

            DocumentPreviewSettings previewSettings = familyDocument.GetDocumentPreviewSettings();
            // The preview is switched to the elevation view even when no curve was created.
            previewSettings.PreviewViewId = elevationView.Id;
            if (modelCurveArray.Size > 0)
            {
                familyDocument.Regenerate();
                try
                {
                    // Conversion and deletion can each fail on their own. Their exceptions are
                    // swallowed, so the original model curves may stay in the family. If conversion
                    // fails, the model curves are kept and not deleted.
                    familyDocument.ConvertModelToSymbolicCurves(elevationView, modelCurveArray);
                }
                catch (Exception) { return; }

                try
                {
                    familyDocument.Delete(modelCurveArray.Cast<ModelCurve>().Select(x => x.Id).ToArray());
                }
                catch (Exception) { }
                
            }
        }

        /// <summary>
        /// Unbound curves always pass. For bound curves, the distance between their end points
        /// projected onto the XY plane must exceed 1.2 times the application's ShortCurveTolerance.
        /// Example with a tolerance of 0.01: a line from (0, 0, 0) to (0.005, 0.01, 5) has an XY
        /// distance of about 0.0112, below 0.012, so it is rejected although its 3D length is about
        /// 5. A bound curve whose ends meet or lie on one vertical line also fails.
        /// </summary>
        private static bool CheckIfCurveIsNotShort(Autodesk.Revit.DB.Document familyDocument, Curve curve)
        {
            if (curve.IsBound)
            {
                XYZ point0 = curve.GetEndPoint(0);
                XYZ point1 = curve.GetEndPoint(1);
                XYZ point0Z = new XYZ(point0.X, point0.Y, 0);
                XYZ point1Z = new XYZ(point1.X, point1.Y, 0);
                return point0Z.DistanceTo(point1Z) > (familyDocument.Application.ShortCurveTolerance * 1.2);
            }
            return true;
        }

        /// <summary>
        /// Creates Revit elements for each Env object and returns the created extrusions,
        /// revolutions, swept blends, sweeps, blends, free forms and combinations in an array.
        /// Model curves, RPC data and direct shapes are created but not returned. Combinations
        /// recurse with a null planting and isFirstStep false, and the returned members are
        /// combined. Materials are painted only on the first level and only on returned elements,
        /// so direct shapes and model curves get no material here.
        /// </summary>
        private static CombinableElementArray CreateFamilyIn3DView(
            Autodesk.Revit.DB.Document familyDocument, 
            List<EnvGeometryObject> envPlantingGeometryCollection,
            EnvPlantingGeometry planting,
            bool isFirstStep)
        {
            Autodesk.Revit.DB.CombinableElementArray array = new Autodesk.Revit.DB.CombinableElementArray();
            foreach (EnvGeometryObject geometry in envPlantingGeometryCollection)
            {
                CombinableElement combinableElement = null;

                if (geometry is EnvExtrusion envExtrusion)
                {
                    SketchPlane revitPlane = SketchPlane.Create(familyDocument, envExtrusion.EnvPlane);
                    // The plane was already moved to the lower offset during extraction, so the
                    // extrusion runs from that plane to Offset along its normal.
                    combinableElement = familyDocument.FamilyCreate.NewExtrusion(
                        envExtrusion.IsSolid,
                        envExtrusion.Profile,
                        revitPlane,
                        envExtrusion.Offset);
                    array.Append(combinableElement);
                }
                else if (geometry is EnvRevolution envRevolution)
                {
                    SketchPlane revitPlane = SketchPlane.Create(familyDocument, envRevolution.EnvPlane);
                    combinableElement = familyDocument.FamilyCreate.
                        NewRevolution(envRevolution.IsSolid, envRevolution.Profile, revitPlane, envRevolution.Axis, envRevolution.StartAngle, envRevolution.EndAngle);
                    array.Append(combinableElement);
                }
                else if (geometry is EnvSweptBlend envSweptBlend)
                {
                    SketchPlane revitPlane = SketchPlane.Create(familyDocument, envSweptBlend.PathPlane);

                    // Both swept blend profiles were moved relative to the path ends during
                    // extraction and are wrapped as curve-loop profiles here.
                    SweepProfile bottomProfileConverted = familyDocument.Application.Create.NewCurveLoopsProfile(
                        envSweptBlend.BottomProfile);
                    SweepProfile topProfileConverted = familyDocument.Application.Create.NewCurveLoopsProfile(
                        envSweptBlend.TopProfile);
                    combinableElement = familyDocument.FamilyCreate.NewSweptBlend(
                        envSweptBlend.IsSolid,
                        envSweptBlend.Path,
                        revitPlane,
                        bottomProfileConverted,
                        topProfileConverted);

                    array.Append(combinableElement);

                }
                else if (geometry is EnvSweep envSweep)
                {
                    SketchPlane revitPlane = SketchPlane.Create(familyDocument, envSweep.PathPlane);
                    SweepProfile profile = familyDocument.Application.
                        Create.
                        NewCurveLoopsProfile(envSweep.Profile);

                    // Profile index 0 with ProfilePlaneLocation.Start matches extraction, which
                    // placed the profile at the start of the first path curve.
                    combinableElement = familyDocument.FamilyCreate.NewSweep(
                        envSweep.IsSolid,
                        envSweep.SweepPath,
                        revitPlane,
                        profile,
                        0,
                        ProfilePlaneLocation.Start);

                    array.Append(combinableElement);

                }
                else if (geometry is EnvBlend envBlend)
                {
                    SketchPlane revitPlane = SketchPlane.Create(familyDocument, envBlend.BlendPlane);

                    // NewBlend takes the top profile before the base profile, which is the order
                    // used here.
                    combinableElement = familyDocument.FamilyCreate.NewBlend(
                        envBlend.IsSolid,
                        envBlend.TopProfile,
                        envBlend.BaseProfile,
                        revitPlane);
                    array.Append(combinableElement);
                }
                else if (geometry is EnvFreeForm envFreeForm)
                {
                    if (envFreeForm.GeometryPrimitive is EnvSolid envSolid)
                    {
                        combinableElement = FreeFormElement.Create(familyDocument, envSolid.Solid);
                        // Move comes before rotate, so the rotation about Axis acts on the solid
                        // after it has been shifted by MoveVector.
                        if (envFreeForm.Axis != null)
                        {
                            ElementTransformUtils.MoveElement(familyDocument, combinableElement.Id, envFreeForm.MoveVector);
                            ElementTransformUtils.RotateElement(familyDocument, combinableElement.Id, envFreeForm.Axis, envFreeForm.Angle);
                        }
                        array.Append(combinableElement);

                    }
                }
                else if (geometry is EnvModelCurve modelCurve)
                {
                    SketchPlane revitPlane = SketchPlane.Create(familyDocument, modelCurve.EnvPlane);
                    ModelCurve revitModelCurve = familyDocument.FamilyCreate.NewModelCurve(modelCurve.EnvCurve, revitPlane);
                    GraphicsStyle graphicsStyle = CommonRevitBL.GetOrCreateLineStyle(
                        familyDocument,
                        planting,
                        modelCurve.LineStyle);
                    if (graphicsStyle != null)
                    {
                        revitModelCurve.LineStyle = graphicsStyle;
                    }
                }
                else if (geometry is EnvRPCFamily rpcFamily)
                {
                    Family currentFamily = familyDocument.OwnerFamily;
                    if (currentFamily != null)
                    {
                        // The value 4 is written only when the owner family exposes this
                        // parameter, and the RPC path and settings are written only in that case.
                        var isAvailable = currentFamily.get_Parameter(BuiltInParameter.FAMILY_NORTH_SOUTH_EXPOSURE);
                        if (isAvailable != null) 
                        { isAvailable.Set(4);

                            FamilyParameter rpcPathParameter = familyDocument.FamilyManager.get_Parameter(BuiltInParameter.RPC_RPC_TILE_PATH);
                            if (rpcPathParameter != null)
                            {
                                familyDocument.FamilyManager.Set(rpcPathParameter, rpcFamily.RpcPath);
                            }
                            FamilyParameter rpcSettinsParameter = familyDocument.FamilyManager.get_Parameter(BuiltInParameter.RPC_TILE_SETTINGS);
                            if (rpcSettinsParameter != null)
                            {
                                familyDocument.FamilyManager.Set(rpcSettinsParameter, rpcFamily.RpcSettings);
                            }
                        }
                    }
                }
                else if (geometry is EnvDirectShape envDirectShape)
                {
                    // A direct shape without a stored category falls back to the Generic Models
                    // category.
                    ElementId categoryId = envDirectShape.CategoryId ?? new ElementId(BuiltInCategory.OST_GenericModel);
                    DirectShape directShape = DirectShape.CreateElement(familyDocument, categoryId);
                    foreach (EnvGeometryPrimitive geometryPrimitive in envDirectShape.GeometryPrimitives)
                    {
                        // Each stored primitive is converted back to a Revit geometry object and
                        // appended as its own shape to the same DirectShape.
                        directShape.AppendShape(new Autodesk.Revit.DB.GeometryObject[] { geometryPrimitive.GetRevitGeometryObject() });
                    }
                    if (envDirectShape.Axis != null)
                    {
                        ElementTransformUtils.MoveElement(familyDocument, directShape.Id, envDirectShape.MoveVector);
                        ElementTransformUtils.RotateElement(familyDocument, directShape.Id, envDirectShape.Axis, envDirectShape.Angle);
                    }
                }
                else if (geometry is EnvGeomCombination geomComb)
                {
                    CombinableElementArray convertedGeometry = CreateFamilyIn3DView(
                        familyDocument, 
                        geomComb.GeometryCombinationList,
                        null,
                        false);
                    // Only combinations with at least two rebuilt members are combined; with
                    // fewer, the rebuilt elements stay in the family uncombined and are not added
                    // to the returned array.
                    if (convertedGeometry.Size > 1)
                    {
                        combinableElement = familyDocument.CombineElements(convertedGeometry);
                        array.Append(combinableElement);
                    }
                }

                if (isFirstStep)
                {
                    if (combinableElement != null)
                    {
                        // Only first-level elements are painted, each with the Env object it came
                        // from; members of a combination are painted only through the combined
                        // element.
                        ParametersBL.PaintElementWithMaterial(planting, combinableElement, geometry);
                    }
                }
            }

            return array;
        }
    }
}
