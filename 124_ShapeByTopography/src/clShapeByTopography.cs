/*
 * Reshapes the selected floors, footprint roofs and toposolids so that they follow a topography,
 * using points and split lines added through each element's slab shape editor. ShapeFloor reads
 * its settings from the registry when run interactively, or from its arguments when another
 * application calls it. Inside one transaction group, a main transaction collects each element's
 * edges, opening curves and topography lines, lifts the points onto the surface and stores them in
 * a clElmnt record. After that transaction commits, the stored points and split lines are added
 * element by element, openings are recreated, railings are rehosted, and the shape updater, joins
 * and dimensions are restored before the group is assimilated. The commandResult field is shared
 * state that the loops check, and once it becomes Cancelled the method returns early.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using GetOverlappingTopographyTriangles;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using RTree;
using Dimension = Autodesk.Revit.DB.Dimension;
using prjShapeProgress;
using telreDex;
using telreDex.PoinsWorks;
using ShapeByTopography.Common.MultilangManagerNS;
using Key = ShapeByTopography.Common.MultilangManagerNS.MultiLangKey;
using ShapeByTopography.Entitites.PointsSorterNS;
using ShapeByTopography.Entitites.StructuralLayerLiftMessageNS;
using Application = System.Windows.Forms.Application;
using View = Autodesk.Revit.DB.View;

#endregion

namespace ShapeByTopography
{
    public partial class clShapeByTopography : IExternalCommand, IExternalCommandAvailability
    {
        // Result UI метод
        public Result ShapeFloor(UIApplication UIApp, bool isOtherApplicationExecute,
            List<ElementId> ChangingFloorIds, List<Mesh> LoMesh, double AdditionalHeight, ElementId WorkViewId,
            bool isProjectToSide = false, bool isIncludePoints = true, bool isAddThicknessFloor = false,
            bool IsReset = true, List<List<Curve>> LoLoBoundary = null, double? AccuracyValue = null,
            double pNormalToleranceGrad = 0.0, double pPercentOfAccuracy = 0.0, List<XYZ> BoundaryXYZ = null,
            List<ElementId> JoinGeometryElementIds = null, 
            // 2024-05-07
            IList<Reference> hostReferences = null,
            // 2024-05-07
            bool isAlignToStructuralLayer = true,
            AlignFaceItem.AlignFaceType alignFaceType = AlignFaceItem.AlignFaceType.FinishFaceTop
            )

            
        {
            // Initialise runs before anything else. commandResult is reset to Succeeded because
            // nearly every loop below returns as soon as it reads Cancelled, and a value left over
            // from an earlier run would end this run at once.
            Initialise(UIApp);
            commandResult = Result.Succeeded;
            Result result = Result.Succeeded;
            // The work view is needed later for bounding boxes, for hiding elements and for
            // topography queries. Without a valid id the method fails before it opens any
            // transaction.
            if (WorkViewId == ElementId.InvalidElementId)
            {
                return Result.Failed;
            }

            // The default is an empty list, so ElementJoiner.JoinElements at the end always
            // receives a list and never null.
            if (JoinGeometryElementIds is null) JoinGeometryElementIds = new List<ElementId>();
            // SaveDimensions is paired with RestoreDimensions near the end of the successful path.
            // It gets the ids as they were passed in.
            SaveDimensions(ChangingFloorIds);
            // A percent in the range [0, 1] scales both maximums, and 0 keeps the AccuracyValue
            // and pNormalToleranceGrad that were passed in. For example, 0.25 with a maximum of 10
            // gives an AccuracyValue of 2.5. A non-zero value outside the range throws. NaN fails
            // the range test and is not equal to 0, so it also throws.
            if (0.0 <= pPercentOfAccuracy & pPercentOfAccuracy <= 1.0)
            {
                if (pPercentOfAccuracy != 0.0)
                {
                    // Both scaled values are rounded to two decimals, so a percent of 0.333 with a
                    // maximum of 10 yields 3.33.
                    AccuracyValue = Math.Round(_maxAccuracy * pPercentOfAccuracy, 2);
                    pNormalToleranceGrad = Math.Round(_maxNormalToleranceGrad * pPercentOfAccuracy, 2);
                }
            }
            else if (pPercentOfAccuracy != 0.0)
            {
                throw new Exception(("Значение pPercentOfAccuracy, равное " + pPercentOfAccuracy) +
                                    @" находится вне интервала от 0 до 1.");
            }

            Document doc = UIApp.ActiveUIDocument.Document;
            View view = (View) doc.GetElement(WorkViewId);
            // Interactive runs show the settings dialog first. Any result other than OK cancels
            // before the document is changed.
            if (!isOtherApplicationExecute)
            {
                using (var settingsForm = new frmFloorSettings(doc))
                {
                    if (settingsForm.ShowDialog() != DialogResult.OK)
                    {
                        return Result.Cancelled;
                    }
                }
            }

            // In interactive runs the registry values replace the AdditionalHeight and
            // isProjectToSide arguments. The height defaults to 1.0 converted from internal length
            // units, and project-to-side is true unless the stored value differs from 1.0.
            if (!isOtherApplicationExecute)
            {
                var oldConnector = new clOldConnector(doc);
                AdditionalHeight =
                    GetValueFromReestr(@"ADDITIONAL_HEIGHT_PARAMETER", folderPath,
                        oldConnector.ConvertFromInternalUnits(doc, 1.0, InternalUnitType.Length));
                isProjectToSide = GetValueFromReestr(@"IS_PROJECT_TO_SIDE", folderPath, 1.0) == 1.0
                    ? true
                    : false;
            }

            // The calculation method defaults to 3 and is rounded to an int. It is written back
            // right away, so the registry key exists on later runs even if it was absent before.
            int _PointInTriangleCalculationType =
                (int) Math.Round(GetValueFromReestr(@"POINT_INCLUSION_IN_TRIANGULAR_PRISM_CALCULATION_METHOD",
                    folderPath, 3.0));
            clReestrParam.saveValueToReestr(@"POINT_INCLUSION_IN_TRIANGULAR_PRISM_CALCULATION_METHOD", folderPath,
                _PointInTriangleCalculationType.ToString());
            int floorCount = 0;
            var lo_mCounterpart = new List<clElmnt>();
            // Interactive runs ignore the passed ids and work on the current selection instead.
            if (!isOtherApplicationExecute)
            {
                ChangingFloorIds = (List<ElementId>) UIApp.ActiveUIDocument.Selection.GetElementIds();
            }

            // Both guards return Succeeded rather than Failed. No transaction has started yet, so
            // nothing needs to be rolled back.
            if (!IsFloorOrRoofOrToposolidSelected(doc, ChangingFloorIds))
            {
                return Result.Succeeded;
            }

            if (IsFloorOrRoofOrToposolidPinned(doc, ChangingFloorIds))
            {
                return Result.Succeeded;
            }

            // 2020.09.14
            // Определяем крайние правые геопter'ы 
            try
            {
                // The plane is built from the maximum corner and the minimum corner of the first
                // mesh's vertices, plus the maximum corner moved by -1 in X. The plane itself is
                // never used: the call only checks whether these three points can define one. A
                // mesh whose vertices all coincide, for example, gives lXYZ equal to rXYZ, and the
                // call throws.
                XYZ rXYZ = new XYZ(LoMesh[0].Vertices.Max((XYZ a) => a.X),
                    LoMesh[0].Vertices.Max((XYZ a) => a.Y), LoMesh[0].Vertices.Max((XYZ a) => a.Z));
                XYZ lXYZ = new XYZ(LoMesh[0].Vertices.Min((XYZ a) => a.X),
                    LoMesh[0].Vertices.Min((XYZ a) => a.Y), LoMesh[0].Vertices.Min((XYZ a) => a.Z));
                XYZ rpXYZ = new XYZ(rXYZ.X - 1, rXYZ.Y, rXYZ.Z);
                Autodesk.Revit.DB.Plane.CreateByThreePoints(lXYZ, rXYZ, rpXYZ);
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                Exception e = exception;
                int num = e.HResult;
                // Only an exception with this exact HResult shows the input-point message and
                // cancels. Any other exception, such as one raised by a null or empty LoMesh, is
                // cleared and the run goes on.
                if (num == -2146233088)
                {
                    Interaction.MsgBox(MultiLangManager.GetValue(Key.MsgTheInputPoint), MsgBoxStyle.Critical,
                        MultiLangManager.GetValue(Key.MsgCaptionAttentionText));
                    ProjectData.ClearProjectError();
                    return Result.Cancelled;
                }

                ProjectData.ClearProjectError();
            }

            // Every transaction that follows runs inside this group. On success Assimilate merges
            // them into one undo entry, and the early exits roll the whole group back.
            var tr = new TransactionGroup(doc, MultiLangManager.GetValue(Key.TransactGrShapeFloorText));
            tr.Start();
            var lo_floors = ChangingFloorIds;
            // lo_beforeDim----это для измерений, чтобы они не пропадали во время выполнения команды РП
            var lo_dimensions_all = new FilteredElementCollector(doc)
                .WhereElementIsNotElementType()
                .Where((Element a) => a.GetType() == typeof(Dimension)).Cast<Dimension>().ToList();
            // Each collector matches the exact runtime type. Plain Dimension therefore excludes
            // SpotDimension and AngularDimension instances, which is why they are gathered in
            // their own lists.
            var lo_spotdimensions_all = new FilteredElementCollector(doc)
                .WhereElementIsNotElementType()
                .Where((Element a) => a.GetType() == typeof(SpotDimension)).Cast<SpotDimension>().ToList();
            var lo_angulardimensions_all = new FilteredElementCollector(doc)
                .WhereElementIsNotElementType()
                .Where((Element a) => a.GetType() == typeof(AngularDimension)).Cast<AngularDimension>().ToList();
            var lo_el_dim = new List<Element>();

            // The hosted ids are added to the targets so that their dimensions are found too.
            // lo_lo_rail_down is passed to ResetRailingHosts before the edits, and lo_rail_down
            // after them.
            var lo_lo_rail_down = GeometryHelpers.FilterHostedIds(doc, ChangingFloorIds);
            var lo_AllTarget = ChangingFloorIds.Union(lo_lo_rail_down).ToList();

            var lo_rail_down = GeometryHelpers.GetRailItems(doc, lo_lo_rail_down);

            // For each target of the listed types, every dimension whose references include that
            // element is added. A dimension that references two targets is added twice, and a
            // target with no dimensions adds nothing.
            foreach (var id in lo_AllTarget)
            {
                // lo_el_dim_one - измерения данного элемента
                var _el = doc.GetElement(id);
                if (_el.GetType() == typeof(Floor) |
                    _el.GetType() == typeof(FootPrintRoof) |
                    _el.GetType() == typeof(TopographySurface) |
                    _el.GetType() == typeof(Railing) | filtersFactory.IsToposolid(_el))
                {
                    var lo_el_dim_one = lo_dimensions_all.Where((Dimension a) => a.References.Cast<Reference>().Any((Reference b) => b.ElementId == id));
                    if (lo_el_dim_one.Any())
                    {
                        lo_el_dim.AddRange(lo_el_dim_one.ToList().Cast<Element>().ToList());
                    }

                    var lo_el_dim_one_spot = lo_spotdimensions_all.Where((SpotDimension a) => a.References.Cast<Reference>().Any((Reference b) => b.ElementId == id));
                    if (lo_el_dim_one_spot.Any())
                    {
                        lo_el_dim.AddRange(lo_el_dim_one_spot.ToList().Cast<Element>().ToList());
                    }

                    var lo_el_dim_one_Angular = lo_angulardimensions_all.Where((AngularDimension a) => a.References.Cast<Reference>().Any((Reference b) => b.ElementId == id));
                    if (lo_el_dim_one_Angular.Any())
                    {
                        lo_el_dim.AddRange(lo_el_dim_one_Angular.ToList().Cast<Element>().ToList());
                    }
                }
            }

            var lo_el_dim_ids = lo_el_dim.Select(a => a.Id).ToList();

            // When dimensions were found, this transaction starts and commits with no edits in
            // between. If it fails, it is rolled back and the error is cleared.
            if (lo_el_dim_ids.Count > 0)
            {
                Transaction transaction1 = new Transaction(doc, "ПРИВЯЗКА К ФАЗАМ: ШАГ 1");
                try
                {
                    transaction1.Start();
                    transaction1.Commit();
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    transaction1.RollBack();
                    ProjectData.ClearProjectError();
                }
            }
            // =============================

            if (!isOtherApplicationExecute)
            {
                // Interactive runs make the work view the active view before the view-based
                // operations that follow.
                UIApp.ActiveUIDocument.ActiveView = view;
            }

            // The updater is switched off in its own committed transaction. A failure to disable
            // it, for example when it is not registered, is swallowed and the run continues.
            Transaction transaction2 = new Transaction(doc, "Отключаем ShapeUpdater");
            transaction2.Start();
            // This updater is disabled before any shape edit and re-enabled near the end of the
            // run, so it does not fire while points and split lines are being added. The early
            // exits re-enable it through EnableShapeUpdater.
            UpdaterId id2 = new UpdaterId(UIApp.ActiveAddInId, new Guid("f100b3d8-65f3-4b64-9a4f-9d2ef611222c"));
            // Errors from EnableUpdater are swallowed here, so re-enabling can never replace the
            // result an early exit is about to return.
            void EnableShapeUpdater()
            {
                try
                {
                    UpdaterRegistry.EnableUpdater(id2);
                }
                catch (Exception exUpd)
                {
                    ProjectData.SetProjectError(exUpd);
                    ProjectData.ClearProjectError();
                }
            }
            try
            {
                UpdaterRegistry.DisableUpdater(id2);
            }
            catch (Exception ex2)
            {
                ProjectData.SetProjectError(ex2);
                ProjectData.ClearProjectError();
            }

            transaction2.Commit();
            // This main transaction uses WarningSwallower as its failures preprocessor. It stays
            // open through the whole per-element loop and is committed only after the loop ends.
            Transaction transaction = new Transaction(doc);
            var failureHandlingOptions = transaction.GetFailureHandlingOptions();
            failureHandlingOptions.SetFailuresPreprocessor((IFailuresPreprocessor) new WarningSwallower());
            transaction.SetFailureHandlingOptions(failureHandlingOptions);
            transaction.Start(@"СБТ - Неотключенные от консоли перила");

            // 2021-10-22 Отключение перил от консоли
            {
                // Railings are detached from their hosts before any shape edits. They are
                // reattached later inside the split-line transaction.
                GeometryHelpers.ResetRailingHosts(doc, lo_lo_rail_down);
            }

            // Any id that is itself one of the collected dimensions is removed, so the loops below
            // only see model elements.
            lo_floors = lo_floors.Where(p => !lo_el_dim_ids.Contains(p)).ToList();

            // Each curve in every footprint roof profile has DefinesSlope cleared before the shape
            // is edited. Regenerate then applies the change before the selection is checked again.
            for (int i = lo_floors.Count - 1; i >= 0; i--)
            {
                if (commandResult == Result.Cancelled)
                {
                    return Result.Cancelled;
                }

                if (doc.GetElement(lo_floors[i]).GetType() == typeof(FootPrintRoof))
                {
                    var footPrintRoof = (FootPrintRoof) doc.GetElement(lo_floors[i]);
                    foreach (ModelCurveArray profile in footPrintRoof.GetProfiles())
                    {
                        foreach (ModelCurve mCurve in profile)
                        {
                            footPrintRoof.set_DefinesSlope(mCurve, false);
                        }
                    }
                }
            }

            doc.Regenerate();
            // If no suitable element is left after the filtering, the main transaction and the
            // group are rolled back and the updater is re-enabled. The method then returns
            // Succeeded.
            if (!IsFloorOrRoofOrToposolidSelected(doc, lo_floors))
            {
                transaction.RollBack();
                tr.RollBack();
                EnableShapeUpdater();
                result = Result.Succeeded;
            }
            else
            {
                var lo_lo_ElementId = new List<ElementId>();
                // With IS_TOPO_HIDE_PARAMETER equal to 1, unselected toposurfaces are hidden in
                // the view. The returned ids are unhidden again after the element loop.
                var IsTopoHide = GetValueFromReestr("IS_TOPO_HIDE_PARAMETER", folderPath, 0.0) == 1.0 ? true : false;
                if (IsTopoHide)
                {
                    lo_lo_ElementId = HideUnselectedToposurfaces(doc, lo_floors, view);
                }

                // st holds the toposurfaces hidden by phase. It is unhidden after the loop if its
                // Count is non-zero.
                var lo_phId = clPhases.GetAllTopographyHideIdInPhases(doc);
                var st = clPhases.HideToposurfacesByPhase(doc, lo_phId);
                var lo_point = new List<XYZ>();
                if (!isOtherApplicationExecute)
                {
                    // Interactive runs take their points from the topography in the view. When
                    // none are found, a message is shown, both the transaction and the group are
                    // rolled back, and the run is cancelled.
                    lo_point = GetVerticesTopo(doc, view);
                    if (lo_point.Count == 0)
                    {
                        MessageBox.Show(MultiLangManager.GetValue(Key.MsgNoTopographyText),
                            MultiLangManager.GetValue(Key.MsgCaptionMessageText));
                        transaction.RollBack();
                        tr.RollBack();
                        EnableShapeUpdater();
                        return Result.Cancelled;
                    }
                }
                else
                {
                    checked
                    {
                        // j is the last index, so i walks from 0 to Count - 1. Every vertex of
                        // each non-null mesh is appended, and null entries are skipped.
                        for (int j = LoMesh.Count - 1, i = 0; i <= j; i++)
                        {
                            if (!(LoMesh[i] is null))
                            {
                                lo_point.AddRange(LoMesh[i].Vertices);
                            }
                        }
                    }

                    if (lo_point.Count == 0)
                    {
                        MessageBox.Show(MultiLangManager.GetValue(Key.MsgNoPointText),
                            MultiLangManager.GetValue(Key.MsgCaptionMessageText));
                        transaction.RollBack();
                        tr.RollBack();
                        EnableShapeUpdater();
                        return Result.Cancelled;
                    }
                }

                if (!isOtherApplicationExecute)
                {
                    // Interactive runs read IS_POINTS_INCLUDE, which defaults to 0, so topography
                    // points are left out unless the setting equals 1. When they are excluded,
                    // only the boundary, crease and split-line points shape the element.
                    isIncludePoints = GetValueFromReestr("IS_POINTS_INCLUDE", folderPath, 0.0) == 1.0
                        ? true
                        : false;
                }

                if (!isIncludePoints)
                {
                    lo_point = new List<XYZ>();
                }

                bool flag = true;
                // The progress form calls this delegate when the user cancels. It rolls back the
                // transaction and the group, re-enables the updater and returns the modal result
                // as an int.
                mFunctions.delegFunction func = delegate(Transaction a, TransactionGroup f)
                {
                    var modalResult = RollbackTransaction(a, f);
                    EnableShapeUpdater();
                    return (int) modalResult;
                };
                var frmProgress = new frmProgress(func, transaction, tr);
                frmProgress.Location = WindowLocationProviderNS.WindowLocationProvider.GetLocationPoint(UIApp);
                // 2018-01-11 Надо знать, нужно ли показывать Frm в зависимости от настройки в конфиге.
                if (clReestrParam.GetValue(@"ps", @"IsShowFrm", @"") != 0m.ToString())
                {
                    frmProgress.Show();
                }

                // lo_lc gathers opening information across every element. The openings are
                // recreated on their hosts only after all shape edits are done.
                var lo_lc = new List<ClOpeningInfo>();
                // lo_lo_line keeps an unmodified copy of the topography points. Each element
                // starts from the full set, because lo_point is filtered while an element is
                // processed.
                var lo_lo_line = new List<XYZ>();
                lo_lo_line.AddRange(lo_point);
                List<Line> lo_ls = null;
                // The extents are declared outside the loop. isFirstMaxX is created anew for each
                // element, so its first solid overwrites them and any further solids widen them.
                double minX = 0.0, maxX = 0.0, minY = 0.0, maxY = 0.0;
                foreach (var data in
                         // 2019-10-11 Перебор выделенных потолков
                         lo_floors)
                {
                    // Each element has its own try block. An exception shows a dialog and the loop
                    // moves on to the next element, unless commandResult is already Cancelled.
                    try
                    {
                        if (commandResult == Result.Cancelled)
                        {
                            return Result.Cancelled;
                        }

                        lo_point = new List<XYZ>();
                        lo_point.AddRange(lo_lo_line);
                        var fl = new clElmnt();
                        fl.ElementId = data;
                        // floorCount feeds the "n of total" caption. It counts every id visited,
                        // including ids that are skipped later.
                        floorCount++;
                        frmProgress.prbAddPoints.Value = 0;
                        frmProgress.prbAddSplitLines.Value = 0;
                        frmProgress.prbCalculating.Value = 0;
                        frmProgress.prbRead.Value = 0;
                        frmProgress.prbTopo.Value = 0;
                        frmProgress.Text = MultiLangManager.GetValue(Key.TxtProgressText) + @" " +
                                           Conversions.ToString(floorCount) +
                                           @" " + MultiLangManager.GetValue(Key.TxtFromText) + @" " +
                                           Conversions.ToString(lo_floors.Count) + @".";
                        // DoEvents lets the progress form repaint and handle input between steps.
                        Application.DoEvents();
                        checked
                        {
                            Element _el2 = doc.GetElement(data);
                            if (!Information.IsNothing(_el2))
                            {
                                // Railings and topography surfaces can be in this list, but only
                                // floors, footprint roofs and toposolids are processed. Any other
                                // type adds no record.
                                if (_el2.GetType() == typeof(Floor) |
                                    _el2.GetType() == typeof(FootPrintRoof) |
                                    filtersFactory.IsToposolid(_el2))
                                {
                                    if (commandResult == Result.Cancelled)
                                    {
                                        return Result.Cancelled;
                                    }

                                    // All geometry joined to the element is unjoined before its
                                    // shape changes. ElementJoiner.JoinElements rejoins the
                                    // targets at the end.
                                    ICollection<ElementId> elementIds = JoinGeometryUtils.GetJoinedElements(doc, _el2);
                                    foreach (ElementId id3 in elementIds)
                                    {
                                        JoinGeometryUtils.UnjoinGeometry(doc, _el2, doc.GetElement(id3));
                                    }

                                    var thickness = 0.0;
                                    SlabShapeEditor slabShapeEditor = null;
                                    // This test repeats the outer one, so it holds whenever it is
                                    // reached. Openings are saved and deleted, and an element
                                    // without a slab shape editor is skipped through continue.
                                    if (_el2.GetType() == typeof(Floor) |
                                        _el2.GetType() == typeof(FootPrintRoof) |
                                        filtersFactory.IsToposolid(_el2))
                                    {
                                        // 2023-02-13 Достаём дочерние элементы.
                                        // (Только дочерние элементы засчитываются вроде).
                                        var lo_openings = SaveInfoAboutOpeningsAndDeleteOpenings(doc, _el2.Id);
                                        if (lo_openings.Count > 0)
                                        {
                                            lo_lc.AddRange(lo_openings);
                                        }

                                        slabShapeEditor = GetSlabShapeEditor3(_el2);
                                        if (Information.IsNothing(slabShapeEditor)) continue;
                                        thickness = GetThickness(_el2);
                                    }

                                    var lo_point_reper = new List<XYZ>();
                                    var lo_vert_change = new List<XYZ>();
                                    var loCounterpartRebar = new List<LineSegment>();
                                    var counterpartRebarWork = new List<LineSegment>();
                                    var loDeleteLines = new List<LineSegment>();
                                    var lo_crv_boundary = new List<Curve>();
                                    var lo_point2 = new List<XYZ>();
                                    var isFirstMaxX = false;
                                    var lo_cl_bc = new List<Curve>();
                                    var lo_tr = new List<clTriangle>();
                                    // With IsReset, earlier shape edits are cleared, and
                                    // Regenerate makes the reset visible to the crease reading
                                    // that follows.
                                    if (IsReset)
                                    {
                                        slabShapeEditor.ResetSlabShape();
                                        doc.Regenerate();
                                    }

                                    // For callers from another application, the end points of
                                    // existing creases are collected through a late-bound Tag
                                    // getter. This happens before the unconditional reset below,
                                    // so when IsReset is false they are the element's existing
                                    // creases. A crease that fails to read is ignored.
                                    if (isOtherApplicationExecute)
                                    {
                                        // 2018-12-25
                                        // Поиск ребёр (SlabShapeCrease) и запись их в лист
                                        var slabShapeCreases = slabShapeEditor.SlabShapeCreases;
                                        foreach (SlabShapeCrease item in slabShapeCreases)
                                        {
                                            try
                                            {
                                                if (commandResult == Result.Cancelled)
                                                {
                                                    return Result.Cancelled;
                                                }

                                                lo_point2.Add((XYZ) NewLateBinding.LateGet(
                                                    Enumerable.Cast<object>(item.EndPoints).ElementAtOrDefault(0), null,
                                                    "get_Tag", new object[0], null, null, null));
                                                lo_point2.Add((XYZ) NewLateBinding.LateGet(
                                                    Enumerable.Cast<object>(item.EndPoints).ElementAtOrDefault(1), null,
                                                    "get_Tag", new object[0], null, null, null));
                                            }
                                            catch (Exception exception2)
                                            {
                                                ProjectData.SetProjectError(exception2);
                                                ProjectData.ClearProjectError();
                                            }
                                        }
                                    }

                                    // Inside a subtransaction the shape is reset and the flat
                                    // geometry is read with references. The edges of each solid
                                    // fill lo_vert_change and lo_crv_boundary.
                                    SubTransaction transaction3 = new SubTransaction(doc);
                                    transaction3.Start();
                                    slabShapeEditor.ResetSlabShape();
                                    doc.Regenerate();
                                    var options = new Options();
                                    options.ComputeReferences = true;
                                    var geometryElement = _el2.get_Geometry(options);
                                    foreach (var geometrObj in
                                             // 2021-07-23 Корректировки
                                             geometryElement.ToList())
                                    {
                                        if (commandResult == Result.Cancelled)
                                        {
                                            return Result.Cancelled;
                                        }

                                        if (geometrObj.GetType() == typeof(Solid))
                                        {
                                            var solid = (Solid) geometrObj;
                                            if (!(solid is null))
                                            {
                                                CollectFaceEdgesWithCurves(ref lo_vert_change, solid, ref lo_crv_boundary,
                                                    _PointInTriangleCalculationType, isProjectToSide, true);
                                            }
                                        }
                                    }

                                    // 2023-02-13
                                    for (int k = lo_lc.Count - 1, i = 0; i <= k; i = unchecked(i + 1))
                                    {
                                        // lo_lc builds up over all elements, so only the opening
                                        // curves of this element are added to its boundary.
                                        if (!lo_lc[i].HostId.Equals(_el2.Id)) continue;
                                        // lo_lc holds openings from earlier elements too. Only the
                                        // curves of openings hosted by this element are added, one
                                        // by one, to its boundary.
                                        for (int j = lo_lc[i].BoundaryCurves.Size - 1, l = 0; l <= j;
                                             l = unchecked(l + 1))
                                        {
                                            lo_crv_boundary.Add((Curve) lo_lc[i].BoundaryCurves.Cast<object>()
                                                .ElementAtOrDefault(l));
                                        }
                                    }

                                    transaction3.Commit();

                                    // Splines in the boundary are replaced with arcs before the
                                    // duplicate curves are merged below.
                                    ReplaceSplinesWithArcs(ref lo_crv_boundary);
                                    var lo_point_kept = new List<XYZ>();

                                    // 2019-11-08 (начало) Если в Ревите произошла ошибка, то она исключится.
                                    var lo_CurveLoop = new List<CurveLoop>();
                                    var geometryElements = geometryElement.ToList();
                                    for (int m = geometryElements.Count - 1, n = 0; n <= m; n++)
                                    {
                                        if (commandResult == Result.Cancelled)
                                        {
                                            return Result.Cancelled;
                                        }

                                        var solid2 = (Solid) geometryElements[n];
                                        if (!(solid2 is null))
                                        {
                                            // Identical boundary curves are merged. lo_cl_bc then
                                            // refers to the same list, not a copy, so later
                                            // changes to lo_crv_boundary also show through
                                            // lo_cl_bc and fl.BoundaryFloor.
                                            UnionIdenticalCurve(ref lo_crv_boundary);
                                            lo_cl_bc = lo_crv_boundary;
                                            // The extents come from the edge points plus the
                                            // element's bounding box corners in the view. For
                                            // example, a first solid spanning X from 0 to 10 and a
                                            // second spanning 5 to 20 give minX 0 and maxX 20.
                                            var lo_pntLimit = new List<XYZ>();
                                            lo_pntLimit.AddRange(lo_vert_change);
                                            var bBoxXYZ = _el2.get_BoundingBox(view);
                                            lo_pntLimit.Add(bBoxXYZ.Max);
                                            lo_pntLimit.Add(bBoxXYZ.Min);
                                            if (isFirstMaxX)
                                            {
                                                minX = Math.Min(minX, lo_pntLimit.Min((XYZ a) => a.X));
                                                maxX = Math.Max(maxX, lo_pntLimit.Max((XYZ a) => a.X));
                                                minY = Math.Min(minY, lo_pntLimit.Min((XYZ a) => a.Y));
                                                maxY = Math.Max(maxY, lo_pntLimit.Max((XYZ a) => a.Y));
                                            }
                                            else
                                            {
                                                isFirstMaxX = true;

                                                minX = lo_pntLimit.Min((XYZ a) => a.X);
                                                maxX = lo_pntLimit.Max((XYZ a) => a.X);
                                                minY = lo_pntLimit.Min((XYZ a) => a.Y);
                                                maxY = lo_pntLimit.Max((XYZ a) => a.Y);
                                            }

                                            if (commandResult == Result.Cancelled)
                                            {
                                                return Result.Cancelled;
                                            }

                                            if (!isOtherApplicationExecute)
                                            {
                                                // Interactive runs build topography lines from the
                                                // document within the current extents. This also
                                                // fills lo_tr with the overlapping triangles.
                                                lo_ls = GetTopoLines(doc, minX, maxX, minY, maxY, frmProgress,
                                                    lo_tr, view);
                                            }
                                            else
                                            {
                                                var triangles = new List<GetOverlappingTopographyTriangles.clTriangle>();
                                                try
                                                {
                                                    // Callers from another application get lines,
                                                    // triangles, reper points and curve loops from the
                                                    // meshes. The reper points are then deduplicated
                                                    // with a tolerance of 5 / 304.8, about 0.0164. Any
                                                    // exception is rethrown to the per-element handler.
                                                    lo_ls = TopoLines.GetTopoLinesFromListOfMesh(doc, data, frmProgress,
                                                        LoMesh, ref triangles, ref lo_point_reper, ref lo_CurveLoop,
                                                        transaction);
                                                    if (commandResult == Result.Cancelled)
                                                    {
                                                        return Result.Cancelled;
                                                    }

                                                    lo_point_reper = new RtreeXYZComparer()
                                                        .InitialiseAndDistinct(lo_point_reper, 5.0 / 304.8,
                                                            true).ToList();
                                                }
                                                catch (Exception ex32)
                                                {
                                                    ProjectData.SetProjectError(ex32);
                                                    throw;
                                                }

                                                // The triangles read from the meshes are copied into
                                                // lo_tr, which the later filtering, lifting and
                                                // pruning steps use.
                                                CopyTriangles(lo_tr, triangles);
                                                lo_point2 = lo_point2.Distinct(new XYZComparer()).ToList();
                                                // When the shape was not reset, each crease point is
                                                // dropped below the lowest mesh vertex and probed
                                                // against an R-tree of the triangles. A point for
                                                // which the probe sets flag3 is removed; otherwise
                                                // it is also recorded in lo_point_kept, which is
                                                // appended after lifting.
                                                if (!IsReset)
                                                {
                                                    // num3 is the lowest Z over all mesh vertices minus
                                                    // 100. For example, vertices with Z down to 12 put
                                                    // the probe at -88, below every mesh.
                                                    var num3 = LoMesh
                                                        .Min((Mesh a) =>
                                                            (from q in a.Vertices.ToList()
                                                                select q.Z).Min()) -
                                                        100.0;
                                                    for (int i = lo_point2.Count - 1; i >= 0; i--)
                                                    {
                                                        var flag3 = false;
                                                        var xyz = lo_point2[i];
                                                        xyz = GeometryHelpers.SetZ(xyz, num3);
                                                        // 2019-11-14
                                                        var tree2 = new RtreeManager()
                                                            .CreateFlatRTreeFromTriangles(lo_tr, 0.001);

                                                        GetPointOnTopoSurface(doc, xyz, 1, ref flag3, true, tree2,
                                                            view); // 2019-11-14
                                                        if (flag3)
                                                        {
                                                            lo_point2.RemoveAt(i);
                                                        }
                                                        else
                                                        {
                                                            lo_point_kept.Add(lo_point2[i]);
                                                        }
                                                    }
                                                }
                                            }

                                            // The calculating bar runs through seven steps,
                                            // advanced at fixed points further on.
                                            frmProgress.prbCalculating.Minimum = 0;
                                            frmProgress.prbCalculating.Maximum = 7;
                                            frmProgress.prbCalculating.Value = 0;
                                            var dictionary = new Dictionary<XYZ, XYZ>();
                                            // Reper points too close to edge points are removed.
                                            // The dictionary filled here is passed on to
                                            // MergeSegments.
                                            PointsDeleter.DeleteNearbyReperPoints(lo_point_reper, lo_vert_change,
                                                ref dictionary);
                                            if (commandResult == Result.Cancelled)
                                            {
                                                return Result.Cancelled;
                                            }

                                            frmProgress.prbCalculating.Value++;
                                            Application.DoEvents();
                                            // Both line sets are first kept only where they lie
                                            // inside the topography. The end points of the first
                                            // set join the edge points, and those of the second
                                            // set join the reper points.
                                            var tuple = new BorderBySplitLineFixer().DefineSplitLinesToInsert(doc,
                                                    _el2.Id, LoMesh);
                                            var lo_linesAdsorption = FilterLinesInsideTopography(tuple.Item1, doc, lo_ls, lo_tr, view);
                                            var lo_roundLines =
                                                FilterLinesInsideTopography(tuple.Item2, doc, lo_ls, lo_tr, view);
                                            loCounterpartRebar =
                                                lo_linesAdsorption.Select((a) =>
                                                        new LineSegment(a.GetEndPoint(0), a.GetEndPoint(1)))
                                                    .ToList();
                                            counterpartRebarWork = lo_roundLines.Select((a) =>
                                                    new LineSegment(a.GetEndPoint(0), a.GetEndPoint(1))).ToList();

                                            foreach (var sl in loCounterpartRebar)
                                            {
                                                lo_vert_change.Add(sl.Start);
                                                lo_vert_change.Add(sl.xyEnd);
                                            }

                                            foreach (var sl in counterpartRebarWork)
                                            {
                                                lo_point_reper.Add(sl.Start);
                                                lo_point_reper.Add(sl.xyEnd);
                                            }

                                            loDeleteLines = new List<LineSegment>();
                                            // MergeSegments works on the topography lines and
                                            // reper points and fills loDeleteLines, which is
                                            // stored on the record as vertSLDel.
                                            MergeSegments(doc, lo_ls, lo_point_reper, ref loDeleteLines, dictionary);

                                            frmProgress.prbCalculating.Value++;
                                            Application.DoEvents();
                                            frmProgress.prbCalculating.Value++;
                                            Application.DoEvents();
                                        }
                                    }

                                    // 2019-11-08 (конец) Если в Ревите произошла ошибка, то она исключится.            
                                    OutsidePerimeterPointsDeleter.Run(lo_point, lo_cl_bc, maxX);
                                    // The topography points that survive the perimeter filter are
                                    // deduplicated within 1e-05.
                                    lo_point = new RtreeXYZComparer().InitialiseAndDistinct(lo_point, 1e-05, true).ToList();

                                    // 2020-12-28
                                    if (pNormalToleranceGrad != 0.0)
                                    {
                                        // A non-zero normal tolerance prunes points covered by the
                                        // triangles and curve loops. At 0 all remaining points are
                                        // kept.
                                        TopographyAligner.PruneCoveredPoints(ref lo_point, lo_tr, lo_CurveLoop, pNormalToleranceGrad);
                                    }

                                    // lo_point2 now holds the crease points followed by the
                                    // topography points. The boundary points are put in front of
                                    // them below.
                                    lo_point2.AddRange(lo_point);
                                    frmProgress.prbCalculating.Value++;
                                    Application.DoEvents();
                                    // Boundary lines passed in by the caller add their end points
                                    // to the edge points. A failure here is cleared and ignored.
                                    if (isOtherApplicationExecute && !Information.IsNothing(LoLoBoundary))
                                    {
                                        try
                                        {
                                            var lo_cl = new List<LineSegment>();
                                            lo_cl = GetSLBoundary(lo_cl_bc, LoLoBoundary);
                                            for (int k = lo_cl.Count - 1, i = 0; i <= k; i = unchecked(i + 1))
                                            {
                                                lo_vert_change.Add(lo_cl[i].Start);
                                                lo_vert_change.Add(lo_cl[i].xyEnd);
                                            }
                                        }
                                        catch (Exception ex33)
                                        {
                                            ProjectData.SetProjectError(ex33);
                                            ProjectData.ClearProjectError();
                                        }
                                    }

                                    var lo_boundary = GeometryHelpers.CollectSplitPoints(
                                        lo_crv_boundary,
                                        lo_vert_change,
                                        lo_point_reper);
                                    // With an AccuracyValue the tolerance is 0.0032 times that
                                    // value, so 5 gives 0.016. The boundary points are recomputed
                                    // on the topography, crossed points are removed, and the rest
                                    // are merged with the current slab shape vertices and
                                    // deduplicated within 1e-05.
                                    if (AccuracyValue.HasValue)
                                    {
                                        double? num7 = 0.0032 * AccuracyValue.GetValueOrDefault();
                                        var lo_boundaryXYZ = GetSlabShapeVertices(_el2);
                                        lo_boundary = GeometryHelpers.ComputeTopoPoints(
                                            doc,
                                            lo_crv_boundary,
                                            lo_boundary,
                                            lo_tr,
                                            view,
                                            num7.Value);
                                        RemoveCrossedPoints(lo_boundary, lo_tr, num7);
                                        lo_boundaryXYZ.AddRange(lo_boundary);
                                        lo_boundary = new RtreeXYZComparer().InitialiseAndDistinct(lo_boundaryXYZ, 1e-05, false).ToList();
                                    }

                                    // The boundary points are inserted at the front of lo_point2,
                                    // so they come before the crease and topography points that
                                    // Lifting receives.
                                    lo_point2.InsertRange(0, lo_boundary);
                                    frmProgress.prbCalculating.Value += 2;
                                    Application.DoEvents();
                                    var list11 = new List<ElementId>();
                                    list11.Add(data);
                                    // The element is hidden while Lifting runs and is unhidden
                                    // right after it.
                                    view.HideElements(list11);
                                    if (commandResult == Result.Cancelled)
                                    {
                                        return Result.Cancelled;
                                    }

                                    var lo_nperim = new List<int>();
                                    // Lifting adjusts lo_point2 in place and fills lo_nperim with
                                    // the indices that the point loop below skips.
                                    Lifting(doc, ref lo_point2, lo_ls, ref lo_nperim, isOtherApplicationExecute, lo_tr,
                                        view);

                                    // 2018-12-25
                                    lo_point2.AddRange(lo_point_kept);

                                    // 2022-01-10
                                    var minZ_old = lo_point2.Min(a => a.Z);

                                    view.UnhideElements(list11);
                                    frmProgress.prbCalculating.Value++;
                                    Application.DoEvents();
                                    // The add-points bar counts every entry in lo_point2,
                                    // including the skipped indices, which still advance the bar.
                                    frmProgress.prbAddPoints.Minimum = 0;
                                    frmProgress.prbAddPoints.Maximum = lo_point2.Count;
                                    frmProgress.prbAddPoints.Value = 0;

                                    // 2019-11-22
                                    // Переброс переменной в конечный класс.
                                    fl.slabShapeEditor = slabShapeEditor;
                                    // 2019-11-22 END

                                    var slabBottomElevation = GetLayerOffset(alignFaceType, _el2);
                                    // The final Z is the lifted Z plus AdditionalHeight plus the
                                    // layer offset, plus the thickness when isAddThicknessFloor is
                                    // set. For example, 100 + 0.5 + (-0.1) + 0.2 gives 100.6.
                                    for (int k = lo_point2.Count - 1, i = 0; i <= k; i = unchecked(i + 1))
                                    {
                                        if (commandResult == Result.Cancelled)
                                        {
                                            return Result.Cancelled;
                                        }

                                        // Точки периметра не обрабатываем.
                                        if (lo_nperim.Contains(i))
                                        {
                                            frmProgress.prbAddPoints.Value++;
                                            Application.DoEvents();
                                            continue;
                                        }

                                        // NeedsMessage is called only until isRunning becomes
                                        // true. After that the flag stays set for the rest of the
                                        // call and triggers the message after assimilation.
                                        if (isAlignToStructuralLayer & isRunning is false)
                                        {
                                            isRunning = NeedsMessage(_el2);
                                        }

                                        // 2021-10-21
                                        var point = new XYZ(lo_point2[i].X, lo_point2[i].Y,
                                            lo_point2[i].Z + AdditionalHeight + slabBottomElevation);

                                        // 2021-10-21
                                        if (isAddThicknessFloor)
                                        {
                                            point = CurveExtensions.NewXYZ(point.X, point.Y,
                                                point.Z + thickness);
                                        }

                                        // These points are only stored here. They are added to the
                                        // element after the main transaction commits.
                                        fl.Points.Add(point);
                                        frmProgress.prbAddPoints.Value++;
                                        Application.DoEvents();
                                    }

                                    frmProgress.prbAddPoints.Value = frmProgress.prbAddPoints.Maximum;
                                    Application.DoEvents();
                                    // The record stores the split-line sets, the element and its
                                    // boundary. The later passes work only from lo_mCounterpart.
                                    fl.vertSLReper = loCounterpartRebar;
                                    fl.vertSL2 = counterpartRebarWork;
                                    fl.vertSLDel = loDeleteLines;
                                    fl.Element = _el2;
                                    fl.BoundaryFloor = lo_cl_bc;
                                    fl.MaxX = maxX;

                                    // 2018-12-25
                                    if (commandResult == Result.Cancelled)
                                    {
                                        return Result.Cancelled;
                                    }

                                    // 2019-11-22 Сделал отмену четрез флаг
                                    lo_mCounterpart.Add(fl);
                                }
                            }
                        }
                    }
                    catch (Exception exFloor) when (flag)
                    {
                        // flag stays true, so this filter lets every exception through. The error
                        // is shown with its stack trace, and the loop continues unless the run was
                        // cancelled.
                        ProjectData.SetProjectError(exFloor);
                        new TaskDialog("Include Catch")
                            { MainInstruction = exFloor.Message, MainContent = exFloor.StackTrace }.Show();
                        if (commandResult == Result.Cancelled)
                        {
                            ProjectData.ClearProjectError();
                            return Result.Cancelled;
                        }

                        ProjectData.ClearProjectError();
                    }
                }

                // The toposurfaces hidden for the run are restored only if some were hidden.
                if (IsTopoHide)
                {
                    if (lo_lo_ElementId.Count != 0)
                    {
                        view.UnhideElements(lo_lo_ElementId);
                    }

                    doc.Regenerate();
                }

                // st is late-bound. Its Count is read dynamically, and it is cast to a collection
                // of ids only when that count is non-zero.
                if (!Information.IsNothing(st) &&
                    Operators.ConditionalCompareObjectNotEqual(
                        NewLateBinding.LateGet(st,
                            null,
                            "Count",
                            new object[0],
                            null, null, null),
                        0,
                        false))
                {
                    view.UnhideElements((ICollection<ElementId>) st);
                }

                doc.Regenerate();
                // When this commits, the shapes are reset and the openings removed, but no points
                // have been added yet. Those come in the passes below, still inside the group.
                transaction.Commit();

                // 2018-12-25
                try
                {
                    frmProgress.prbAddPoints.Value = 0;
                    frmProgress.prbAddSplitLines.Value = 0;
                    Application.DoEvents();
                    // For each record the points are sorted, and then the first, third and second
                    // groups are concatenated in that order. They are added with the editor, in a
                    // single batch when the version checker allows it.
                    for (int k = lo_mCounterpart.Count - 1, i = 0; i <= k; i = checked(i + 1))
                    {
                        frmProgress.Text = MultiLangManager.GetValue(Key.TxtAddPointsText) + @" " +
                                           Conversions.ToString(i + 1) +
                                           @" " + MultiLangManager.GetValue(Key.TxtFromText) + @" " +
                                           Conversions.ToString(lo_mCounterpart.Count) + @".";
                        frmProgress.prbAddPoints.Minimum = 0;
                        if (lo_mCounterpart[i].Points.Count > 0)
                        {
                            // The bar maximum is Count - 1 for a non-empty list and 0 for an empty
                            // one.
                            frmProgress.prbAddPoints.Maximum = lo_mCounterpart[i].Points.Count - 1;
                        }
                        else
                        {
                            frmProgress.prbAddPoints.Maximum = 0;
                        }

                        var pointsSorted = new PointsSorter().Sort(UIApp, lo_mCounterpart[i].ElementId, lo_mCounterpart[i].Points,
                                versionChecker);
                        var pointsWork = pointsSorted
                            .Item1
                            .Concat(pointsSorted.Item3
                            .Concat(pointsSorted.Item2)).ToList();

                        AddPointsWithEditor(lo_mCounterpart[i].Element, pointsWork, versionChecker.IsPluralAddingAvailable, ref commandResult);

                        if (commandResult == Result.Cancelled)
                        {
                            return Result.Cancelled;
                        }

                        frmProgress.prbAddPoints.Value = frmProgress.prbAddPoints.Maximum;
                        Application.DoEvents();
                    }

                    // Both helpers receive the whole record list to set up the split-line bar
                    // before the lines are added.
                    for (int k = lo_mCounterpart.Count - 1, i = 0; i <= k; i = checked(i + 1))
                    {
                        InitProgressBarMaximum(lo_mCounterpart, ref frmProgress);
                        CorrectionPrbAddSplitLines(lo_mCounterpart, ref frmProgress);
                    }

                    for (int k = lo_mCounterpart.Count - 1, i = 0; i <= k; i = checked(i + 1))
                    {
                        frmProgress.Text = MultiLangManager.GetValue(Key.TxtAddSplitLineText) + @" " +
                                           Conversions.ToString(i + 1) +
                                           @" " + MultiLangManager.GetValue(Key.TxtFromText) + @" " +
                                           Conversions.ToString(lo_mCounterpart.Count) + @".";
                        if (commandResult == Result.Cancelled)
                        {
                            return Result.Cancelled;
                        }

                        // Split lines are added only when points are included. The reper lines and
                        // round lines are added together, and the element is looked up through
                        // document.
                        if (isIncludePoints)
                        {
                            var list12 = lo_mCounterpart[i].vertSLReper.Concat(lo_mCounterpart[i].vertSL2)
                                .ToList();
                            new EditorWithSSEFControl().AddSpliLines(document.GetElement(lo_mCounterpart[i].ElementId), list12,
                                ref commandResult, versionChecker.IsSlabShapeEditorDisposable);
                            // The bar only increments while it is below its maximum, so it can
                            // never exceed the range.
                            if (frmProgress.prbAddSplitLines.Value < frmProgress.prbAddSplitLines.Maximum)
                            {
                                frmProgress.prbAddSplitLines.Increment(1);
                                Application.DoEvents();
                            }
                        }


                        if (commandResult == Result.Cancelled)
                        {
                            return Result.Cancelled;
                        }
                    }

                    // A new transaction, again swallowing warnings, recreates each saved opening
                    // on its host from the stored curves and then reattaches the railings.
                    transaction = new Transaction(doc, @"Добавление разделительных линий: ");
                    failureHandlingOptions = transaction.GetFailureHandlingOptions();
                    failureHandlingOptions.SetFailuresPreprocessor((IFailuresPreprocessor) new WarningSwallower());
                    transaction.SetFailureHandlingOptions(failureHandlingOptions);
                    transaction.Start();

                    for (int k = lo_lc.Count - 1, i = 0; i <= k; i = checked(i + 1))
                    {
                        var element3 = doc.GetElement(lo_lc[i].HostId);
                        // 2023-02-13
                        doc.Create.NewOpening(element3, lo_lc[i].BoundaryCurves, true);
                    }

                    // 2021-10-22 Подключение перил к консоли
                    {
                        GeometryHelpers.ResetRailingHosts(doc, lo_rail_down);
                    }

                    doc.Regenerate();
                    transaction.Commit();

                    frmProgress.prbAddSplitLines.Value = frmProgress.prbAddSplitLines.Maximum;
                    // The full split-line bar stays on screen for one second before the next step.
                    Thread.Sleep(1000);
                    Application.DoEvents();

                    // With project-to-side, the curved edge condition parameter is set to 2 on
                    // every record's element where it is writable. Failures go to a swallower
                    // bound to the document, and failures are cleared after a rollback.
                    if (isProjectToSide)
                    {
                        transaction = new Transaction(doc, @"Контур уровня");
                        failureHandlingOptions = transaction.GetFailureHandlingOptions();
                        ErrorSwallowerWarningsDelete swallower = new ErrorSwallowerWarningsDelete();
                        swallower.setDocument(doc);
                        failureHandlingOptions.SetFailuresPreprocessor((IFailuresPreprocessor)swallower);
                        failureHandlingOptions.SetClearAfterRollback(true);
                        transaction.SetFailureHandlingOptions(failureHandlingOptions);
                        transaction.Start();
                        checked
                        {
                            for (int k = lo_mCounterpart.Count - 1, i = 0; i <= k; i = unchecked(i + 1))
                            {
                                var ParameterId =
                                    lo_mCounterpart[i].Element.get_Parameter(BuiltInParameter.HOST_SSE_CURVED_EDGE_CONDITION_PARAM);
                                if (ParameterId.IsReadOnly is false)
                                {
                                    lo_mCounterpart[i].Element.get_Parameter(BuiltInParameter.HOST_SSE_CURVED_EDGE_CONDITION_PARAM)
                                        .Set(2);
                                }

                                if (commandResult == Result.Cancelled)
                                {
                                    return Result.Cancelled;
                                }
                            }
                        }

                        transaction.Commit();
                    }

                    try
                    {
                        // The updater is re-enabled only after all points, split lines and
                        // openings are in place. Errors from enabling it are cleared.
                        UpdaterRegistry.EnableUpdater(id2);
                    }
                    catch (Exception ex34)
                    {
                        ProjectData.SetProjectError(ex34);
                        ProjectData.ClearProjectError();
                    }

                    // 2019-11-22 Реализрование тяг
                    transaction = new Transaction(doc, @"sdfsdf");
                    transaction.Start();

                    // The first remaining floor, roof or toposolid is moved up by 2 and back down
                    // by 2 in a single transaction, so its net position does not change.
                    var pt = lo_floors.Where((ElementId p) =>
                        doc.GetElement(p).GetType() == typeof(Floor) |
                        doc.GetElement(p).GetType() == typeof(FootPrintRoof) |
                        filtersFactory.IsToposolid(doc.GetElement(p)));
                    if (pt.Any())
                    {
                        if (commandResult == Result.Cancelled)
                        {
                            return Result.Cancelled;
                        }

                        ElementTransformUtils.MoveElement(doc, pt.First(), new XYZ(0.0, 0.0, 2.0));
                        ElementTransformUtils.MoveElement(doc, pt.First(), new XYZ(0.0, 0.0, -2.0));
                    }

                    transaction.Commit();

                    // 2021.08.05
                    ElementJoiner.JoinElements(doc, ChangingFloorIds, JoinGeometryElementIds);

                    // The dimensions saved at the start are restored for the same id list after
                    // the geometry changes.
                    RestoreDimensions(ChangingFloorIds);
                    tr.IsFailureHandlingForcedModal = false;

                    // The structural layer message is posted only when alignment was requested and
                    // at least one element needed it.
                    if (isAlignToStructuralLayer & isRunning)
                    {
                        new StructuralLayerLiftMessage().Post(UIApp.ActiveUIDocument.Document);
                    }

                    // Assimilate merges every transaction in the group into one undo entry, and
                    // then the progress form closes.
                    tr.Assimilate();
                    frmProgress.Close();
                }
                catch (Exception ex35) when (flag)
                {
                    // On failure in the later passes, whichever transaction and group are still
                    // started are rolled back, the updater is re-enabled and the form closed. The
                    // method returns Failed.
                    ProjectData.SetProjectError(ex35);
                    new TaskDialog("Include Catch")
                        { MainInstruction = ex35.Message, MainContent = ex35.StackTrace }.Show();
                    if (transaction.GetStatus() == TransactionStatus.Started) transaction.RollBack();
                    if (tr.GetStatus() == TransactionStatus.Started) tr.RollBack();
                    EnableShapeUpdater();
                    frmProgress.Close();
                    ProjectData.ClearProjectError();
                    return Result.Failed;
                }

                // This point is reached only after the assimilation block completes without an
                // exception.
                result = Result.Succeeded;
            }

            return result;
        }
    }
}
