/*
 * Rebuilds and inspects Revit toposolids for a topography editing session. LoadingToposolidState
 * and AddPoints follow the same pipeline. They gather and de-duplicate points from a ToposolidMT
 * and shift them when the type has a variable layer. One transaction then creates a replacement
 * toposolid, copies data from the current one and deletes it. Later steps move the new element,
 * translate it back, mark it, set up its shape editor, pin it, store it in TopoContainer and
 * refresh the statistics. TopoContainer.Toposolid is both the element being replaced and the place
 * the result is stored, so it must hold a Toposolid before either method runs. SliceToposolid,
 * GetTopFaces and GetToposolidVertices read geometry without changing the document.
 */
using StateController = ModifyTopography.Common.Entities.StateController;
#region Namespaces

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Entities.ModifyTopographyEntities;
using ModifyTopography.Common.Settings;
using static ModifyTopography.Events.Failures;
using ModifyTopography.Extensions;
using ModifyTopography.Storages;
using ModifyTopography.UI.Tools;
using ModifyTopography.Updaters;
using ModifyTopography.Visual;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.DataCopierNS;
using UltimateTopographyEditTool.StaticClasses.DataCopierProviderNS;
using static ModifyTopography.Storages.Guids;
using Extensions = ModifyTopography.Extensions.Extensions;

#endregion

namespace ModifyTopography.Geometry
{
    /// <summary>
    /// Stateless helpers; every member is static and works through the element passed in or the
    /// shared GlobalSettings and TopoContainer state.
    /// </summary>
    internal class ToposolidFunctions
    {
        #region Public methods

        /// <summary>
        /// Expects a Toposolid; any other element makes the "as" cast yield null and the call then
        /// throws.
        /// </summary>
        public static SlabShapeEditor GetSlabShapeEditor(Element toposolid)
        {
            return (toposolid as Toposolid).GetSlabShapeEditor();
        }

        /// <summary>
        /// Cuts the toposolid with a vertical extrusion of the section line and returns one open
        /// profile per cut piece, ordered along the line. Each profile is the run of curves between
        /// a piece's upward and downward vertical edges. An empty list means no usable intersection
        /// or a failure anywhere in the process.
        /// </summary>
        public static List<CurveLoop> SliceToposolid(Element toposolid, Line sectionLine)
        {
            List<CurveLoop> slicedToposolids = new List<CurveLoop>();

            try
            {
                BoundingBoxXYZ bbox = toposolid.get_BoundingBox(null);
                // The cutter starts one unit below the box and is two units taller than it, so it
                // overshoots both ends: Min.Z 100 and Max.Z 130 give a start of 99 and a height of
                // 32, reaching 131.
                double minZ = bbox.Min.Z - 1;
                double heigh = Math.Abs(bbox.Max.Z - bbox.Min.Z) + 2;

                sectionLine = sectionLine.TranslateToZ(minZ) as Line;

                GeometryElement toposolidGeometry = toposolid.get_Geometry(new Options { ComputeReferences = true, IncludeNonVisibleObjects = true });

                // Only the first solid in the geometry is used, and it is cloned so the boolean
                // operation works on a copy.
                Solid toposolidSolid = toposolidGeometry.Where(x => x is Solid).Cast<Solid>().Select(x => SolidUtils.Clone(x)).FirstOrDefault();

                Solid sectionSolid = GeometryFunctions.ExtrudingGeometryFromCurve(sectionLine, heigh,
                    XYZ.BasisZ);

                if (sectionSolid == null || !sectionSolid.Faces.Cast<Face>().Any())
                    return new List<CurveLoop>();

                Solid withoutNotNecessarySolid = null;

                try
                {
                    // A failing intersection leaves the result null, which the next check turns
                    // into an empty list.
                    withoutNotNecessarySolid = BooleanOperationsUtils.ExecuteBooleanOperation(sectionSolid, toposolidSolid,
        BooleanOperationsType.Intersect);
                }
                catch (Exception)
                {
                }


                if (withoutNotNecessarySolid == null || withoutNotNecessarySolid.Edges.Size.Equals(0))
                    return new List<CurveLoop>();

                List<CurveLoop> curvesLoops = withoutNotNecessarySolid.Faces.Cast<Face>().SelectMany(x => x.GetEdgesAsCurveLoops())
                    .ToList();

                // This horizontal direction, perpendicular to the section line, is the viewing
                // normal for the orientation check, so every loop is wound the same way when seen
                // along it.
                XYZ directionPerpendicular = sectionLine.Direction.CrossProduct(XYZ.BasisZ);


                foreach (CurveLoop cu in curvesLoops)
                    if (!cu.IsCounterclockwise(directionPerpendicular))
                        cu.Flip();


                // Sorting by the projected parameter of each loop's first start point puts the
                // pieces in order from the line's start towards its end.
                curvesLoops = curvesLoops.OrderBy(x => sectionLine.Project(x.First().GetEndPoint(0)).Parameter).ToList();


                foreach (CurveLoop curveLoop in curvesLoops)
                {
                    List<Curve> curves = curveLoop.ToList();


                    // Rounding Direction.Z to three decimals accepts nearly vertical upward lines;
                    // loops without such an edge are skipped.
                    Line lineZ = curves.Where(x => x is Line).Cast<Line>().Where(x => Math.Round(x.Direction.Z, 3).Equals(1))
                        .FirstOrDefault();

                    if (lineZ == null)
                        continue;

                    // The loop is reordered to begin at the upward edge so the walk below starts
                    // directly after it.
                    CurveLoop orderedCurveLoop = curveLoop.ShiftCurveLoopIndices(curves.IndexOf(lineZ));



                    List<Curve> orderedCurves = orderedCurveLoop.ToList();

                    List<Curve> curvesForNewCurveLoop = new List<Curve>();

                    // Starting at index 1 skips the upward edge itself, and the walk stops at the
                    // first downward vertical line, leaving only the curves between the two sides.
                    for (int i = 1; i < orderedCurves.Count; i++)
                    {
                        if (orderedCurves[i] is Line && (orderedCurves[i] as Line).Direction.IsAlmostEqualTo(XYZ.BasisZ.Negate()))
                        {
                            break;
                        }

                        curvesForNewCurveLoop.Add(orderedCurves[i]);
                    }

                    if (!curvesForNewCurveLoop.Any())
                        continue;

                    // Only the first loop built from the collected curves is kept; a null result
                    // skips the piece.
                    CurveLoop currentCurveLoop = CurveFunctions.CreateCurveLoops(curvesForNewCurveLoop).FirstOrDefault();

                    if (currentCurveLoop == null) continue;

                    slicedToposolids.Add(currentCurveLoop);
                }
            }
            catch (Exception)
            {
            }

            // If an exception is raised after some pieces were added, those pieces are still
            // returned.
            return slicedToposolids;
        }

        /// <summary>
        /// Replaces the toposolid held in TopoContainer with one built from the sketch profile,
        /// type, level and points stored in toposolidMT. If creation throws, the transaction is
        /// rolled back and the old element stays in place.
        /// </summary>
        public static void LoadingToposolidState(ToposolidMT toposolidMT)
        {
            Toposolid toposolidElement = TopoContainer.Toposolid as Toposolid;

            List<XYZ> boundaryPointsInitially = toposolidMT.BoundaryPoints;
            List<XYZ> interiorPointsInitially = toposolidMT.InteriorPoints;

            List<XYZ> points = new List<XYZ>();
            points.AddRange(boundaryPointsInitially);
            points.AddRange(interiorPointsInitially);

            // Points that share rounded X and Y collapse to the first one, so a boundary point
            // wins over an interior point at the same spot.
            points = points.GroupBy(x => new
            {
                X = x.X.Round(),
                Y = x.Y.Round()
            }).Select(x => x.First())
                .ToList();


            double levelOffset = toposolidElement.get_Parameter(BuiltInParameter.ELEM_REFERENCE_LEVEL_ELEVATION_PARAM)
                .AsDouble();


            ToposolidType toposolidType =
                GlobalSettings.Document.GetElement(toposolidElement.GetTypeId()) as ToposolidType;

            // A value of -1 means the compound structure has no variable layer, and then the
            // points keep their heights.
            int variableLayerIndex = toposolidType.GetCompoundStructure().VariableLayerIndex;

            double offsetDistance = 0;

            if (!variableLayerIndex.Equals(-1))
            {
                double levelElevation =
                (GlobalSettings.Document.GetElement(toposolidElement.LevelId) as Level).ProjectElevation;

                if (points.Any())
                {
                    double minZ = points.Min(x => x.Z);

                    // With a level elevation of 10 and a lowest point at 4, the offset is 6 plus
                    // the small constant. Every point is raised by that amount, so the lowest one
                    // lands just above the level.
                    offsetDistance = levelElevation - (minZ - 0.0032808398950131233);
                }
            }

            if (!offsetDistance.Equals(0))
                points = points.Select(x => x.Add(XYZ.BasisZ * offsetDistance)).ToList();


            Toposolid newToposolid = null;

            using (Transaction transaction = new Transaction(GlobalSettings.Document))
            {
                // The preprocessor must be attached before Start so it handles failures raised
                // while this transaction runs.
                transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(new ToposolidFailuresPreprocessor());

                transaction.Start("Create new toposolid");

                if (points.Any())
                {
                    try
                    {
                        // Any creation error rolls back everything in this transaction and exits
                        // before the old element is touched.
                        newToposolid = Toposolid.Create(GlobalSettings.Document, toposolidMT.SketchProfile, points,
toposolidMT.ToposolidType.Id, toposolidMT.Level.Id);
                    }
                    catch (Exception)
                    {
                        transaction.RollBack();
                        return;
                    }
                }
                else
                {
                    try
                    {
                        newToposolid = Toposolid.Create(GlobalSettings.Document, toposolidMT.SketchProfile,
toposolidMT.ToposolidType.Id, toposolidMT.Level.Id);
                    }
                    catch (Exception)
                    {
                        transaction.RollBack();
                        return;
                    }

                    newToposolid.get_Parameter(BuiltInParameter.ELEM_REFERENCE_LEVEL_ELEVATION_PARAM).Set(levelOffset);
                }


                try
                {
                    CopySettings copySettings = CopySettings.GetEmptyCopySettings();
                    copySettings.CopyParameters = true;
                    copySettings.ParametersNotToCopy = new List<BuiltInParameter>
    {
        BuiltInParameter.ELEM_REFERENCE_LEVEL_ELEVATION_PARAM,
        BuiltInParameter.TOPO_FLAT_BODY_THICKNESS_MODIFY_BY
    };
                    copySettings.CopyOverrideGraphicSettings = true;
                    copySettings.CopyTopoToolsStorages = true;
                    copySettings.SubstituteDataInStorages = true;
                    copySettings.MoveStorages = true;
                    // The mark storage is not copied because SetMark adds it to the new element
                    // after the transaction.
                    copySettings.StoragesNotToCopy = new List<Guid> { MarkStorageGuid };

                    DataCopierProvider.GetInstance().SubstituteData(new UIDocument(newToposolid.Document).Application,
toposolidElement, newToposolid, copySettings);
                }
                catch (Exception)
                {
                }

                try
                {
                    // Deleting the old element in the same transaction makes creation, data copy
                    // and deletion commit or fail together.
                    GlobalSettings.Document.Delete(new List<ElementId>() { toposolidElement.Id });
                }
                catch (Exception)
                {
                }


                transaction.Commit();
            }

            if (newToposolid?.IsValidObject == true)
            {
                try
                {
                    // The two moves cancel out, so the element ends where it was created; it is
                    // unpinned first and repinned afterwards if it was pinned.
                    using (Transaction transaction = new Transaction(GlobalSettings.Document))
                    {
                        transaction.Start("Fake");
                        bool isPinned = newToposolid.Pinned;
                        newToposolid.Pinned = false;

                        GlobalSettings.Document.Regenerate();
                        ElementTransformUtils.MoveElement(GlobalSettings.Document, newToposolid.Id,
 XYZ.BasisZ * 0.001);
                        ElementTransformUtils.MoveElement(GlobalSettings.Document, newToposolid.Id,
 XYZ.BasisZ.Negate() * 0.001);

                        if (isPinned) newToposolid.Pinned = true;

                        transaction.Commit();
                    }
                }
                catch (Exception)
                {
                }
            }

            if (!offsetDistance.Equals(0))
            {
                using (Transaction transaction = new Transaction(GlobalSettings.Document))
                {
                    transaction.Start("Translate toposolid");
                    bool isPinned = newToposolid.Pinned;
                    newToposolid.Pinned = false;

                    GlobalSettings.Document.Regenerate();

                    // Moving down by the same offset undoes the earlier raise, returning the
                    // lowest point to its original height.
                    ElementTransformUtils.MoveElement(GlobalSettings.Document, newToposolid.Id,
XYZ.BasisZ.Negate() * offsetDistance);

                    if (isPinned) newToposolid.Pinned = true;

                    transaction.Commit();
                }
            }


            // Marking, shape-editor setup and view changes all run on the new element after its
            // geometry is final.
            MarkStorage.SetMark(newToposolid);

            ShapeEditorInitialization(newToposolid);

            using (Transaction transaction = new Transaction(GlobalSettings.Document))
            {
                transaction.Start("Change visual");
                ViewChanger.SetViewsTransparent();

                // The element is pinned here whatever its state was before.
                newToposolid.Pinned = true;

                transaction.Commit();
            }

            // The container must point at the new element before the statistics refresh, which
            // reads from it.
            TopoContainer.Toposolid = newToposolid;

            UpdateToposolidStatistics();
        }

        /// <summary>
        /// Rebuilds the toposolid as LoadingToposolidState does, but takes its data from the active
        /// state and merges newPoints into the interior points before rebuilding.
        /// </summary>
        public static void AddPoints(List<XYZ> newPoints)
        {
            Toposolid toposolidElement = TopoContainer.Toposolid as Toposolid;

            // The active state's element must be a ToposolidMT, or this cast throws.
            ToposolidMT toposolidMT = (ToposolidMT)StateController.ModifyTopographyStatesController.ActiveState.TopoElementMT;

            ElementId toposolidTypeId = toposolidMT.ToposolidType.Id;
            ElementId levelId = toposolidMT.Level.Id;
            List<CurveLoop> sketchProfile = toposolidMT.SketchProfile;
            List<XYZ> boundaryPoints = toposolidMT.BoundaryPoints;
            List<XYZ> interiorPoints = toposolidMT.InteriorPoints;


            List<XYZ> points = new List<XYZ>();

            points.AddRange(boundaryPoints);
            // Existing interior points inside the sculpting flat region are dropped before the new
            // points are appended.
            interiorPoints = interiorPoints.Where(x => !PolygonFunctions.PointInPolygon(x, EditingSettings.SculpturingSettings.SculpturingFlatRegion)).ToList();
            interiorPoints.AddRange(newPoints);

            // Only interior points are filtered. A point is kept when its inside test differs from
            // InvertRegion: with InvertRegion false only points inside the region survive, and
            // with it true only points outside.
            if (EditingSettings.GridSettings.Region != null)
                interiorPoints = interiorPoints.Where(x => !PolygonFunctions.PointInPolygon(x, EditingSettings.GridSettings.Region).Equals(EditingSettings.GridSettings.InvertRegion)).ToList();

            points.AddRange(interiorPoints);

            // Because older interior points come before newPoints, an existing point wins over a
            // new one at the same rounded X and Y.
            points = points.GroupBy(x => new
            {
                X = x.X.Round(),
                Y = x.Y.Round()
            }).Select(x => x.First())
                .ToList();


            double levelOffset = toposolidElement.get_Parameter(BuiltInParameter.ELEM_REFERENCE_LEVEL_ELEVATION_PARAM)
                .AsDouble();

            ToposolidType toposolidType =
                GlobalSettings.Document.GetElement(toposolidElement.GetTypeId()) as ToposolidType;

            int variableLayerIndex = toposolidType.GetCompoundStructure().VariableLayerIndex;

            double offsetDistance = 0;

            if (!variableLayerIndex.Equals(-1))
            {
                double levelElevation =
                (GlobalSettings.Document.GetElement(toposolidElement.LevelId) as Level).ProjectElevation;

                if (points.Any())
                {
                    double minZ = points.Min(x => x.Z);

                    offsetDistance = levelElevation - (minZ - 0.0032808398950131233);
                }
            }

            // The same shift-and-restore scheme as LoadingToposolidState: points are raised here
            // and the element is moved back down after creation.
            if (!offsetDistance.Equals(0))
                points = points.Select(x => x.Add(XYZ.BasisZ * offsetDistance)).ToList();


            Toposolid newToposolid = null;

            using (Transaction transaction = new Transaction(GlobalSettings.Document))
            {
                transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(new ToposolidFailuresPreprocessor());

                transaction.Start("Create new toposolid");

                if (points.Any())
                {
                    try
                    {
                        newToposolid = Toposolid.Create(GlobalSettings.Document, toposolidMT.SketchProfile, points,
                            toposolidMT.ToposolidType.Id, toposolidMT.Level.Id);
                    }
                    catch (Exception)
                    {
                        transaction.RollBack();
                        return;
                    }
                }
                else
                {
                    try
                    {
                        newToposolid = Toposolid.Create(GlobalSettings.Document, toposolidMT.SketchProfile,
                            toposolidMT.ToposolidType.Id, toposolidMT.Level.Id);
                    }
                    catch (Exception)
                    {
                        transaction.RollBack();
                        return;
                    }

                    newToposolid.get_Parameter(BuiltInParameter.ELEM_REFERENCE_LEVEL_ELEVATION_PARAM).Set(levelOffset);
                }


                try
                {
                    CopySettings copySettings = CopySettings.GetEmptyCopySettings();
                    copySettings.CopyParameters = true;
                    copySettings.ParametersNotToCopy = new List<BuiltInParameter>
                {
                    BuiltInParameter.ELEM_REFERENCE_LEVEL_ELEVATION_PARAM,
                    BuiltInParameter.TOPO_FLAT_BODY_THICKNESS_MODIFY_BY
                };
                    copySettings.CopyOverrideGraphicSettings = true;
                    copySettings.CopyTopoToolsStorages = true;
                    copySettings.SubstituteDataInStorages = true;
                    copySettings.MoveStorages = true;
                    copySettings.StoragesNotToCopy = new List<Guid> { MarkStorageGuid };

                    DataCopierProvider.GetInstance().SubstituteData(new UIDocument(newToposolid.Document).Application,
                        toposolidElement, newToposolid, copySettings);
                }
                catch (Exception)
                {
                }

                try
                {
                    GlobalSettings.Document.Delete(new List<ElementId>() { toposolidElement.Id });
                }
                catch (Exception)
                {
                }


                transaction.Commit();
            }


            if (newToposolid?.IsValidObject == true)
            {
                try
                {
                    using (Transaction transaction = new Transaction(GlobalSettings.Document))
                    {
                        transaction.Start("Fake");
                        bool isPinned = newToposolid.Pinned;
                        newToposolid.Pinned = false;

                        GlobalSettings.Document.Regenerate();
                        ElementTransformUtils.MoveElement(GlobalSettings.Document, newToposolid.Id,
                            XYZ.BasisZ * 0.001);
                        ElementTransformUtils.MoveElement(GlobalSettings.Document, newToposolid.Id,
                            XYZ.BasisZ.Negate() * 0.001);

                        if (isPinned) newToposolid.Pinned = true;

                        transaction.Commit();
                    }
                }
                catch (Exception)
                {
                }
            }


            if (!offsetDistance.Equals(0))
            {
                using (Transaction transaction = new Transaction(GlobalSettings.Document))
                {
                    transaction.Start("Translate toposolid");
                    bool isPinned = newToposolid.Pinned;
                    newToposolid.Pinned = false;

                    GlobalSettings.Document.Regenerate();

                    ElementTransformUtils.MoveElement(GlobalSettings.Document, newToposolid.Id,
                        XYZ.BasisZ.Negate() * offsetDistance);

                    if (isPinned) newToposolid.Pinned = true;

                    transaction.Commit();
                }
            }

            // Runs the same finishing order as LoadingToposolidState: mark, set up the shape
            // editor, pin, update the container, then refresh the statistics.
            MarkStorage.SetMark(newToposolid);

            ShapeEditorInitialization(newToposolid);

            using (Transaction transaction = new Transaction(GlobalSettings.Document))
            {
                transaction.Start("Set transparent");
                ViewChanger.SetViewsTransparent();

                newToposolid.Pinned = true;

                transaction.Commit();
            }

            TopoContainer.Toposolid = newToposolid;

            UpdateToposolidStatistics();
        }

        /// <summary>
        /// Writes two counts to the primary window: the initial state's point count and the current
        /// vertex count of the shape editor. The counts are written only when the command is valid
        /// and the container element is still alive.
        /// </summary>
        public static void UpdateToposolidStatistics()
        {
            if (!PluginSettings.ModifyTopographyCommandIsValid)
                return;

            if (TopoContainer.Toposolid?.IsValidObject == true)
            {
                try
                {
                    PluginSettings.PrimaryWindow.originalAmountPointsTextBox.Text =
    StateController.ModifyTopographyStatesController.InitialState.TopoElementMT.Points.Count.ToString();
                    // This count includes every vertex type, not just edge and interior ones.
                    PluginSettings.PrimaryWindow.pointsAfterModificationTextBox.Text =
((Toposolid)TopoContainer.Toposolid).GetSlabShapeEditor().SlabShapeVertices.Cast<SlabShapeVertex>()
.Count().ToString();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Enables the shape editor when the toposolid has no edge or interior vertices and closes
        /// PickObjectManager in that case. The group is assimilated, so the work appears as a
        /// single undo step.
        /// </summary>
        public static void ShapeEditorInitialization(Element toposolidElement)
        {
            Toposolid toposolid = (Toposolid)toposolidElement;


            using (TransactionGroup transactionGroup = new TransactionGroup(toposolid.Document))
            {
                transactionGroup.Start("Initialization");
                ThirdPartyStorage thirdPartySchema = new ThirdPartyStorage(toposolid.Document, true);


                using (Transaction transaction = new Transaction(toposolid.Document))
                {
                    transaction.Start("Init shape editor");

                    // Corner and invalid vertices are ignored when deciding whether the editor
                    // already has shape points.
                    List<SlabShapeVertex> vertices = toposolid.GetSlabShapeEditor().SlabShapeVertices.Cast<SlabShapeVertex>()
                        .Where(x =>
                        x.VertexType.Equals(SlabShapeVertexType.Edge) || x.VertexType.Equals(SlabShapeVertexType.Interior))
                    .ToList();

                    if (!vertices.Any())
                    {
                        toposolid.GetSlabShapeEditor().Enable();
                        PickObjectManager.Close();
                    }

                    transaction.Commit();
                }

                transactionGroup.Assimilate();


            }
        }

        /// <summary>
        /// Expects an element that is a HostObject; the references come from the host's top faces.
        /// </summary>
        public static List<Reference> GetTopFaces(Element toposolid) => HostObjectUtils.GetTopFaces(toposolid as HostObject).ToList();

        /// <summary>
        /// Returns vertex positions with Invalid-type vertices first, followed by Edge and Interior
        /// ones. Corner vertices are not included.
        /// </summary>
        public static List<XYZ> GetToposolidVertices(Element toposolid)
        {
            List<SlabShapeVertex> vertices = (toposolid as Toposolid).GetSlabShapeEditor().SlabShapeVertices
    .Cast<SlabShapeVertex>().ToList();
            List<XYZ> addedPoints = vertices.Where(x => x.VertexType.Equals(SlabShapeVertexType.Invalid)).Select(x => x.Position).ToList();
            List<XYZ> currentPoints = vertices.Where(x => x.VertexType.Equals(SlabShapeVertexType.Edge) || x.VertexType.Equals(SlabShapeVertexType.Interior)).Select(x => x.Position).ToList();

            List<XYZ> points = new List<XYZ>();
            points.AddRange(addedPoints);
            points.AddRange(currentPoints);

            return points;
        }
        #endregion
    }
}
