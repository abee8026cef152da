/*
 * Turns the selected topography surfaces, floors or toposolids into filled regions in the active
 * plan view, as a Revit external command. Execute checks the Revit version, the view type and the
 * selection, then calls CreateFilledRegion for each selected id inside one transaction group.
 * CreateFilledRegion picks a placement method by element kind. Each placement method gets boundary
 * loops, simplifies them with LinesConverter, and finds or creates a FilledRegionType through a
 * chain of lookups. It then creates regions in the given views, using the raw loops if the
 * simplified ones fail. Links between the source element, the regions, the region type and the
 * material are written through the storage helpers, and GetCanConvertValue resets the static flag
 * before each floor or toposolid is placed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using RentaVex;
using CheckMulti;
using CreateFilledRegionFromSurface_2019;
using CreateFilledRegionFromSurface_2018;
using FilledRegionMy.Common;
using FilledRegionMy.Entities;
using FilledRegionMy.MessagesNS.MessagePosterNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Element = Autodesk.Revit.DB.Element;
using Color = Autodesk.Revit.DB.Color;
using Application = Autodesk.Revit.ApplicationServices.Application;
using File = System.IO.File;
using View = Autodesk.Revit.DB.View;

namespace CreateFilledRegionFromSurface_2019.Command
{
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction for the command, so every model
    /// change below starts its own Transaction. The availability interface enables the command only
    /// when the active graphical view is a floor plan.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class CreateFilledRegionFromSurface_2019Command : IExternalCommand, IExternalCommandAvailability
    {
        public CreateFilledRegionFromSurface_2019Command()
        {
        }

        /// <summary>
        /// Shared static state: GetCanConvertValue sets it to true at the start of each call and to
        /// false when a curve element stores the current host's id, so it always reflects the most
        /// recently placed floor or toposolid.
        /// </summary>
        public static bool IsCanConvertModelCurvesToDetailCurves = true;

        /// <summary>
        /// A null application, no active document or view, or any exception all give false, so the
        /// command stays disabled instead of throwing during availability checks.
        /// </summary>
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            try
            {
                var uiDoc = applicationData?.ActiveUIDocument;
                var activeView = uiDoc?.ActiveGraphicalView;

                if (activeView == null) return false;

                return activeView.ViewType == ViewType.FloorPlan;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Elements that are not a TopographySurface, Floor or Toposolid get a dialog and an early
        /// return, and nothing is changed. This happens before FixViewMultiplicity, so its
        /// transaction runs only for supported elements.
        /// </summary>
        public static void CreateFilledRegion(Document document, List<ElementId> viewIds,
            ElementId elementId)
        {
            var element = document.GetElement(elementId);
            bool isSomethingToBePlaced = element is TopographySurface ||
                                         element is Floor ||
                                         element is Toposolid;
            if (!isSomethingToBePlaced)
            {
                TaskDialog.Show(Localizer.Translate("FilledRegion4Revit"),
                    Localizer.Translate("Please select objects created from Floor, TopographySurface"));
                return;
            }

            // This commits its own transaction before the failure handler is attached, so any
            // failures it raises are handled by Revit's normal processing.
            FixViewMultiplicity(document);

            // The handler is attached to the application-wide failure event only while this
            // element is placed. The finally block detaches it, so transactions outside this call
            // are not affected.
            document.Application.FailuresProcessing += FailuresProcessingHandler;

            try
            {
                if (element is TopographySurface topographySurface)
                {
                    // A site sub-region is replaced by its host topography surface, so the
                    // boundary, material and type id all come from the host.
                    var element1 = topographySurface.IsSiteSubRegion
                        ? topographySurface.AsSiteSubRegion().TopographySurface
                        : topographySurface;
                    PlaceFilledRegionByTopography(document, viewIds, element1);
                }
                else if (element is Floor floor)
                {
                    PlaceFilledRegionByFloor(document, viewIds, floor);
                }
                else if (element is Toposolid toposolid)
                {
                    PlaceFilledRegionByToposolid(document, viewIds, toposolid);
                }
            }
            finally
            {
                // The validity checks let the handler be detached without touching a document or
                // application object that is no longer valid.
                if (document?.IsValidObject == true && document.Application?.IsValidObject == true)
                {
                    document.Application.FailuresProcessing -= FailuresProcessingHandler;
                }
            }
        }

        /// <summary>
        /// Deletes every warning, then resolves each remaining failure message and asks Revit to
        /// proceed with the commit, so failures do not open a dialog and do not stop the
        /// transaction. The cast assumes the event args are FailuresProcessingEventArgs; other args
        /// would make failuresArgs null.
        /// </summary>
        public static void FailuresProcessingHandler(object sender, EventArgs args)
        {
            FailuresAccessor fa;


            var failuresArgs = args as FailuresProcessingEventArgs;
            fa = failuresArgs.GetFailuresAccessor();
            fa.DeleteAllWarnings();

            // The messages are read after DeleteAllWarnings has run, and ToList takes a snapshot
            // so that deleting inside the loop does not change the sequence being enumerated.
            List<FailureMessageAccessor> fmas = fa.GetFailureMessages().ToList();

            foreach (var fma in fmas)
            {
                fa.ResolveFailure(fma);
                failuresArgs.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
                // The severity check runs after ResolveFailure, so a warning that is still listed
                // is both resolved and deleted.
                if (fma.GetSeverity() == FailureSeverity.Warning)
                    fa.DeleteWarning(fma);
            }
        }

        /// <summary>
        /// Builds loops from the boundary edges of the topography mesh. It keeps only
        /// counterclockwise loops and places one region per view in a single transaction. Any view
        /// whose creation fails rolls back every region from this call.
        /// </summary>
        private static void PlaceFilledRegionByTopography(Document document, List<ElementId> viewIds, Element element)
        {
            var mainCurveLoops = GetTopographyCurves(element as TopographySurface);

            var curveLoops = new List<CurveLoop>();

            foreach (var curves in mainCurveLoops)
            {
                // Each loop's curves go through RevitFloor.Flat and are appended in order.
                // CurveLoop.Append expects each curve to start where the previous one ended, so a
                // gap here throws out of the method before any transaction starts.
                var curves1 = RevitFloor.Flat(document, curves.ToList())
                    .ToList();
                var curveLoop = new CurveLoop();
                foreach (var curve in curves1)
                {
                    curveLoop.Append(curve);
                }

                curveLoops.Add(curveLoop);
            }

            // Loops that are clockwise about +Z are dropped, so only counterclockwise loops reach
            // the simplifier and the fallback.
            curveLoops = curveLoops.Where(e => e.IsCounterclockwise(XYZ.BasisZ)).ToList();

            // The simplified loops are tried first. The unsimplified curveLoops are kept as the
            // fallback for FilledRegion.Create.
            var convertedCurveLoops = LinesConverter(curveLoops);

            // The start point of every curve in the kept loops is collected here, before the
            // transaction, and later stored on the topography element as its border points.
            var curvePoints = curveLoops.SelectMany(e => e.Select(p => p.GetEndPoint(0))).ToList();

            var material = GetMaterial(element as TopographySurface);

            // The type lookup and the type update below can start their own transactions. They
            // must run before the placement transaction starts, because a second Transaction
            // cannot start while one is already open.
            var filledRegionType = GetFilledRegionType(document, material.Name, material,
                ParentType.Topo, element.GetTypeId());

            SetParamsToModificationFilledRegionType(filledRegionType);

            using (var transaction = new Transaction(document))
            {
                transaction.Start("Create FilledRegion");

                foreach (var id in viewIds)
                {
                    FilledRegion filledRegion = null;

                    try
                    {
                        filledRegion =
                            Autodesk.Revit.DB.FilledRegion.Create(document, filledRegionType.Id, id, convertedCurveLoops);
                    }
                    catch (Exception)
                    {
                        // Second attempt with the raw loops. If it also throws, RollBack discards
                        // the regions already made for earlier views in this call and skips the
                        // material and border-point storage.
                        try
                        {
                            filledRegion =
                                Autodesk.Revit.DB.FilledRegion.Create(document, filledRegionType.Id, id, curveLoops);
                        }
                        catch
                        {
                            transaction.RollBack();
                            return;
                        }
                    }


                    FilledRegionExtensions.ApplyLineStyle(filledRegion);
                    // The hosted-element record is written in both directions, so the region can
                    // find its topography and the topography can find its region.
                    IdentityStorage.RecordHostedElement(filledRegion, element);
                    IdentityStorage.RecordHostedElement(element, filledRegion);
                    ParametersSetter.SetParamsToFilledRegion(filledRegion, element, 1);
                    SetParamsToModificationFilledRegion(filledRegion);
                }

                // The material id is written both on the source element and on the material
                // itself.
                MaterialStorage.SetMaterialId(element, material.Id);
                MaterialStorage.SetMaterialId(material, material.Id);


                BorderPointsStorage.SetBorderPoints(element, curvePoints);

                transaction.Commit();
            }
        }

        /// <summary>
        /// Reads floor boundary loops from a temporarily changed model state. It then creates a
        /// region per view, trying the simplified loops and then the raw loops, and writes type,
        /// name and material links in a final transaction.
        /// </summary>
        private static void PlaceFilledRegionByFloor(Document document, List<ElementId> viewIds,
            Element element)
        {
            // Resets and recomputes the static conversion flag for this floor before anything else
            // happens.
            GetCanConvertValue((HostObject)element);

            var curveLoops = new List<CurveLoop>();

            try
            {
                // If the STRUCTURAL_SECTION_SHAPE value is 2, this transaction sets it to 1,
                // regenerates and reads the boundary loops, then rolls back so the model is left
                // unchanged. Only the loops survive. An exception anywhere here, including a
                // missing parameter, leaves curveLoops empty.
                using (var transaction = new Transaction(document))
                {
                    transaction.Start("31415");
                    var param = element.get_Parameter(BuiltInParameter.STRUCTURAL_SECTION_SHAPE);

                    var b = param.AsInteger().Equals(2);
                    if (b)
                    {
                        param.Set(1);
                    }


                    document.Regenerate();
                    curveLoops = new FloorGeometryReader().GetBoundaryLoops(element);

                    transaction.RollBack();
                }
            }
            catch
            {
                /*ignore*/
            }

            // An empty loop list, from a failed read or from a floor with no boundary, ends the
            // method with no regions and no stored links.
            if (!curveLoops.Any()) return;

            // The region's material is the first material returned for the floor's type. A type
            // with no materials ends the method before any type lookup or creation.
            var materialList = GetLayer.MaterialList(document,
                document.GetElement(element.GetTypeId()) as FloorType);

            if (!materialList.Any()) return;
            var material = document.GetElement(materialList.First().Id) as Material;

            var filledRegionType = GetFilledRegionType(document,
                element.Name, material,
                ParentType.Floor, element.GetTypeId());

            SetParamsToModificationFilledRegionType(filledRegionType);

            var outCurveLoops = LinesConverter(curveLoops);


            // One Transaction object is reused. Start is called only when no transaction is open
            // (IsModifiable is false), and each Commit ends it so it can be started again. If some
            // outer transaction already made the document modifiable, this object is never started
            // and the HasStarted checks skip its commits.
            using (var transaction = new Transaction(document))
            {
                foreach (var id in viewIds)
                {
                    FilledRegion filledRegion = null;
                    var i = 0;
                    // Up to two attempts per view. For example, if the simplified loops throw, the
                    // empty transaction still commits, outCurveLoops becomes the raw loops and i
                    // becomes 1. If that also fails, i becomes 2 and the loop ends with
                    // filledRegion still null.
                    while (i < 2)
                    {
                        if (!document.IsModifiable)
                        {
                            transaction.Start("Create FilledRegion");
                        }

                        try
                        {
                            filledRegion =
                                Autodesk.Revit.DB.FilledRegion.Create(document, filledRegionType.Id, id,
                                    outCurveLoops);
                        }
                        catch (Exception)
                        {
                            /* ignore */
                        }

                        if (transaction.HasStarted())
                        {
                            transaction.Commit();
                        }


                        // Success is judged by a live, valid region, not only by the absence of an
                        // exception.
                        if (filledRegion?.IsValidObject != true)
                        {
                            outCurveLoops = curveLoops;
                            i++;
                        }
                        else
                        {
                            break;
                        }
                    }

                    // A view where both attempts failed is skipped, and the other views still get
                    // their regions. The topography path instead rolls back everything on such a
                    // failure.
                    if (filledRegion?.IsValidObject != true) continue;

                    // Line style, the two-way host records and parameters for this region are
                    // written in their own transaction, after the creation has been committed.
                    if (!document.IsModifiable)
                    {
                        transaction.Start("31415 FilledRegion");
                    }

                    FilledRegionExtensions.ApplyLineStyle(filledRegion);
                    IdentityStorage.RecordHostedElement(filledRegion, element);
                    IdentityStorage.RecordHostedElement(element, filledRegion);
                    ParametersSetter.SetParamsToFilledRegion(filledRegion, element, 1);
                    SetParamsToModificationFilledRegion(filledRegion);
                    if (transaction.HasStarted())
                    {
                        transaction.Commit();
                    }
                }

                // The final transaction runs even when no view got a region, so the material,
                // stored type id and type-name links are always written once a material was found.
                if (!document.IsModifiable)
                {
                    transaction.Start("Create FilledRegion");
                }

                MaterialStorage.SetMaterialId(element, material.Id);
                MaterialStorage.SetMaterialId(material, material.Id);
                // Both the floor and its type store the floor type id.
                // GetFilledRegionTypeFromElementExtensionStorageReference matches that same id on
                // a FilledRegionType, so later floors of this type reuse the type created for it.
                SchemaStore.SetStoredElementId(element, element.GetTypeId());
                SchemaStore.SetStoredElementId(
                    document.GetElement(element.GetTypeId()), element.GetTypeId());

                // The floor type records its own current name, and the filled region type records
                // the floor's element name.
                TypeNameStorage.SetTypeName(document.GetElement(element.GetTypeId()),
                    document.GetElement(element.GetTypeId()).Name);
                TypeNameStorage.SetTypeName(filledRegionType, element.Name);
                if (transaction.HasStarted())
                {
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Same flow as the floor path, with three differences: boundaries come from
        /// LoopGeometryBuilder, materials come from the ToposolidType, and type ids go through
        /// ToposolidTypeIdSchema instead of SchemaStore.
        /// </summary>
        private static void PlaceFilledRegionByToposolid(Document document, List<ElementId> viewIds,
            Element element)
        {
            GetCanConvertValue((HostObject)element);

            var curveLoops = new List<CurveLoop>();

            try
            {
                // As for floors, the parameter change and regeneration exist only so the boundary
                // can be read. The rollback undoes them, and any exception leaves curveLoops
                // empty.
                using (var transaction = new Transaction(document))
                {
                    transaction.Start("31415");
                    var param = element.get_Parameter(BuiltInParameter.STRUCTURAL_SECTION_SHAPE);

                    var b = param.AsInteger().Equals(2);
                    if (b)
                    {
                        param.Set(1);
                    }

                    document.Regenerate();
                    curveLoops = new LoopGeometryBuilder().GetBoundary(element);

                    transaction.RollBack();
                }
            }
            catch
            {
                /*ignore*/
            }

            // No boundary loops means no regions and no stored links for this toposolid.
            if (!curveLoops.Any()) return;

            var materialList = GetLayer.MaterialList(document,
                document.GetElement(element.GetTypeId()) as ToposolidType);

            if (!materialList.Any()) return;
            var material = document.GetElement(materialList.First().Id) as Material;

            var filledRegionType = GetFilledRegionType(document,
                element.Name, material,
                ParentType.Toposolid, element.GetTypeId());

            SetParamsToModificationFilledRegionType(filledRegionType);

            var outCurveLoops = LinesConverter(curveLoops);


            using (var transaction = new Transaction(document))
            {
                foreach (var id in viewIds)
                {
                    FilledRegion filledRegion = null;
                    var i = 0;
                    // Up to two attempts per view, first with the simplified loops and then with
                    // the raw loops. Each attempt commits its own transaction, even one that
                    // created nothing.
                    while (i < 2)
                    {
                        if (!document.IsModifiable)
                        {
                            transaction.Start("Create FilledRegion");
                        }

                        try
                        {
                            filledRegion =
                                Autodesk.Revit.DB.FilledRegion.Create(document, filledRegionType.Id, id,
                                    outCurveLoops);
                        }
                        catch (Exception)
                        {
                            /* ignore */
                        }

                        if (transaction.HasStarted())
                        {
                            transaction.Commit();
                        }


                        if (filledRegion?.IsValidObject != true)
                        {
                            outCurveLoops = curveLoops;
                            i++;
                        }
                        else
                        {
                            break;
                        }
                    }

                    // A view that failed both attempts is skipped without affecting the other
                    // views.
                    if (filledRegion?.IsValidObject != true) continue;

                    if (!document.IsModifiable)
                    {
                        transaction.Start("31415 FilledRegion");
                    }

                    FilledRegionExtensions.ApplyLineStyle(filledRegion);
                    IdentityStorage.RecordHostedElement(filledRegion, element);
                    IdentityStorage.RecordHostedElement(element, filledRegion);
                    ParametersSetter.SetParamsToFilledRegion(filledRegion, element, 1);
                    SetParamsToModificationFilledRegion(filledRegion);
                    if (transaction.HasStarted())
                    {
                        transaction.Commit();
                    }
                }

                // Final links are written even when no view succeeded, provided a material was
                // found.
                if (!document.IsModifiable)
                {
                    transaction.Start("Create FilledRegion");
                }

                MaterialStorage.SetMaterialId(element, material.Id);
                MaterialStorage.SetMaterialId(material, material.Id);
                // The toposolid and its type both store the type id, which the Toposolid branch of
                // the type lookup compares against each FilledRegionType.
                ToposolidTypeIdSchema.SetStoredTypeId(element, element.GetTypeId());
                ToposolidTypeIdSchema.SetStoredTypeId(
                    document.GetElement(element.GetTypeId()), element.GetTypeId());

                TypeNameStorage.SetTypeName(document.GetElement(element.GetTypeId()),
                    document.GetElement(element.GetTypeId()).Name);
                TypeNameStorage.SetTypeName(filledRegionType, element.Name);
                if (transaction.HasStarted())
                {
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Rebuilds each loop from its tessellated points. Points that repeat an earlier X,Y pair
        /// are dropped, with the first one kept and Z ignored. The final end point is appended and
        /// RentaVex builds a new loop from the list. For example, a square of four lines
        /// tessellates to 8 points, grouping leaves the 4 corners in order of first appearance, and
        /// appending the end point gives 5 points with the first corner repeated.
        /// </summary>
        private static List<CurveLoop> LinesConverter(List<CurveLoop> curveLoops)
        {
            var newCurveLoops = new List<CurveLoop>();

            foreach (var curveLoop in curveLoops)
            {
                var xyZs = curveLoop.SelectMany(e => e.Tessellate()).ToList();

                // GroupBy yields groups in order of first appearance, so keeping each group's
                // first point preserves the walking order of the boundary.
                xyZs = xyZs
                    .GroupBy(e => new Pair<double, double>(e.X, e.Y))
                    .Select(e => e.First())
                    .ToList();
                xyZs.Add(curveLoop.Last().GetEndPoint(1));
                // A new converter is built for every loop with the same two fixed arguments, so
                // each loop is processed with identical settings.
                var rentaVexConverter = new RentaVex.RentaVex(0.0032808398950131233, 12);

                var newCurveLoop =
                    rentaVexConverter.ToCurveLoop(xyZs, false);
                newCurveLoops.Add(newCurveLoop);
            }

            // A loop is kept only if at least one of its curves is longer than 0.0001 internal
            // units. A loop whose curves are all near zero length is dropped.
            newCurveLoops = newCurveLoops.Where(e => e.Any(p => p.ApproximateLength > 0.0001)).ToList();


            if (newCurveLoops.Any())
            {
                // Loops recognised as arcs are removed and rebuilt as two half circles, 0 to π and
                // π to 2π, in the XY directions. The rebuild uses the center and radius of the
                // loop's first curve, so the result is a full circle at that center's height.
                var arcsCurveLoops = newCurveLoops.Where(p => p.IsArcCurveLoop()).ToList();
                if (arcsCurveLoops.Any())
                {
                    foreach (var loop in arcsCurveLoops)
                    {
                        newCurveLoops.Remove(loop);
                    }

                    foreach (var curveLoop in arcsCurveLoops)
                    {
                        // If the first curve is not an Arc, or the arc creation throws, the
                        // exception is swallowed. Because the loop was already removed, it is
                        // simply dropped.
                        try
                        {
                            var arc = curveLoop.First() as Arc;


                            var arc1 = Arc.Create(arc.Center, arc.Radius, 0, Math.PI, XYZ.BasisX,
                                XYZ.BasisY);
                            var arc2 = Arc.Create(arc.Center, arc.Radius, Math.PI, 2 * Math.PI, XYZ.BasisX,
                                XYZ.BasisY);
                            var curveLoop1 = new CurveLoop();
                            curveLoop1.Append(arc1);
                            curveLoop1.Append(arc2);
                            // Only a closed two-arc loop is added back.
                            if (!curveLoop1.IsOpen())
                            {
                                newCurveLoops.Add(curveLoop1);
                            }
                        }
                        catch (Exception)
                        {
                            /*ignore*/
                        }
                    }
                }
            }

            return newCurveLoops;
        }

        /// <summary>
        /// Collects the three edges of every mesh triangle in parallel and keeps the edges that
        /// occur once under TriangleEdge equality, which is how boundary edges are told apart from
        /// edges shared by two triangles. It then chains those edges into loops. First throws if
        /// the geometry has no Mesh.
        /// </summary>
        private static List<CurveLoop> GetTopographyCurves(TopographySurface topographySurface)
        {
            var triangleEdges = new List<TriangleEdge>();
            var mesh =
                topographySurface.get_Geometry(new Options()).First(e => e is Mesh) as Mesh;
            // List<T> does not support concurrent writes, so each triangle's three edges are added
            // under a lock. As a result, the order of edges in the list varies between runs.
            Parallel.For(0, mesh.NumTriangles, f =>
            {
                var triangle = mesh.get_Triangle(f);

                var point0 = triangle.get_Vertex(0);
                var point1 = triangle.get_Vertex(1);
                var point2 = triangle.get_Vertex(2);
                var line1 = new TriangleEdge(point0, point1, triangle.get_Index(0), triangle.get_Index(1), new MeshTriangleCustom(triangle, f));
                var line2 = new TriangleEdge(point1, point2, triangle.get_Index(1), triangle.get_Index(2), new MeshTriangleCustom(triangle, f));
                var line3 = new TriangleEdge(point2, point0, triangle.get_Index(2), triangle.get_Index(0), new MeshTriangleCustom(triangle, f));

                lock (triangleEdges)
                {
                    triangleEdges.Add(line1);
                    triangleEdges.Add(line2);
                    triangleEdges.Add(line3);
                }
            });

            // Edges are grouped by TriangleEdge's own equality. A group of one means no other
            // triangle contributed an equal edge.
            var triangleGroupByEdges = triangleEdges
                .GroupBy(tr => tr).AsParallel()
                .Where(gr => gr.Count() == 1).Select(gr => gr.First()).ToList();

            var curves = GetCurvesForFlattenSurface(topographySurface.Document,
                triangleGroupByEdges);

            return curves;
        }

        /// <summary>
        /// Boundary edges are chained into batches. The next edge chosen is the first whose PointA
        /// coincides with the current PointB. Each batch then becomes
        /// a closed loop.
        /// </summary>
        private static List<CurveLoop> GetCurvesForFlattenSurface(Document document,
            List<TriangleEdge> edges)
        {
            var curveLoops = new List<CurveLoop>();
            // No boundary edges gives an empty result.
            if (edges.Count.Equals(0)) return curveLoops;


            var batches = new List<List<TriangleEdge>>();
            var innerBatch = new List<TriangleEdge>();
            var currentEdge = edges.FirstOrDefault();
            innerBatch.Add(currentEdge);

            // Each step removes the current edge and follows the first remaining edge that starts
            // where it ends. For edges A→B, B→C, C→A, D→E, the first batch is [A→B, B→C, C→A]. No
            // edge then starts at A, so that batch closes and D→E starts a new one. Nothing starts
            // at E, so [D→E] closes and the empty list ends the loop.
            while (true)
            {
                edges.Remove(currentEdge);
                var lastOrDefaultEdge = edges.FirstOrDefault(line =>
                    line.PointA.IsAlmostEqualTo(currentEdge.PointB));

                if (lastOrDefaultEdge != null)
                {
                    currentEdge = lastOrDefaultEdge;
                }
                else
                {
                    batches.Add(innerBatch);
                    if (edges.Count.Equals(0)) break;
                    currentEdge = edges.First();
                    innerBatch = new List<TriangleEdge>();
                }

                innerBatch.Add(currentEdge);
            }


            foreach (var list in batches)
            {
                // Both endpoints of every edge are added, so neighbouring edges repeat their
                // shared point. For a triangle batch this gives A,B,B,C,C,A.
                var cPoints = new List<XYZ>();
                foreach (var line2D in list)
                {
                    cPoints.Add(line2D.PointA);
                    cPoints.Add(line2D.PointB);
                }

                PointConversions.IsClockWise(cPoints, document);
                var curveLoop1 = new CurveLoop();
                // Each point is joined to the next, wrapping to the first. Line.CreateBound throws
                // on zero-length segments, so for A,B,B,C,C,A the pairs B-B, C-C and the wrap A-A
                // are skipped, leaving the three real sides.
                for (var i = 0; i < cPoints.Count; i++)
                {
                    var punktNummerEins = i.Equals(cPoints.Count - 1) ? 0 : i + 1;

                    try
                    {
                        var line = Line.CreateBound(cPoints[i], cPoints[punktNummerEins]);
                        curveLoop1.Append(line);
                    }
                    catch
                    {
                    }
                }

                // A batch with fewer than three lines cannot enclose an area and is discarded.
                if (curveLoop1.Count() > 2)
                    curveLoops.Add(curveLoop1);
            }

            // A loop survives only if every curve, rounded to four decimals, is longer than 0.01
            // and the loop is counterclockwise about +Z.
            curveLoops = curveLoops.Where(curves => curves.Select(p => Math.Round(p.ApproximateLength, 4))
                    .ToList().All(p => p > 0.01))
                .Where(e => e.IsCounterclockwise(XYZ.BasisZ)).ToList();
            return curveLoops;
        }

        /// <summary>
        /// Runs ParametersSetter.CopyParametersToValidParameters in its own committed transaction.
        /// CreateFilledRegion calls it once for each supported selected element.
        /// </summary>
        private static void FixViewMultiplicity(Document document)
        {
            using (var transaction = new Transaction(document))
            {
                transaction.Start("Suggestion to delete OST multiplicity inner loop");
                ParametersSetter.CopyParametersToValidParameters(document);
                transaction.Commit();
            }
        }

        private static void SetParamsToModificationFilledRegion(FilledRegion filledRegion)
        {
            ParametersSetter.RemoveInvalidBindings(filledRegion);
        }

        /// <summary>
        /// A stored value of 0 means the type is left as it is. When the parameter is missing, the
        /// value is null, which is not 0, so the update still proceeds. The type is refreshed only
        /// when MaterialStorage resolves to an existing Material.
        /// </summary>
        private static void SetParamsToModificationFilledRegionType(FilledRegionType filledRegionType)
        {
            var document = filledRegionType.Document;
            var paramUpdatePatternNameValue = filledRegionType.LookupParameter(Data.ParamUpdatePatternName)
                ?.AsInteger();
            if (paramUpdatePatternNameValue == 0)
            {
                return;
            }

            var currentMaterial =
                document.GetElement(MaterialStorage.GetMaterialId(filledRegionType)) as
                    Material;
            if (currentMaterial == null) return;
            using (var transaction = new Transaction(document))
            {
                transaction.Start("Applying material properties to filledRegionType");
                ApplyMaterialSettings(document, filledRegionType, currentMaterial);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Foreground and background pattern ids both go through GetBackgroundPatternId, so an
        /// invalid material pattern becomes the first drafting fill pattern, or InvalidElementId if
        /// the document has none.
        /// </summary>
        private static void ApplyMaterialSettings(Document document, FilledRegionType filledRegionType,
            Material material)
        {
            filledRegionType.BackgroundPatternId =
                GetBackgroundPatternId(document, material.SurfaceBackgroundPatternId);
            filledRegionType.BackgroundPatternColor = material.SurfaceBackgroundPatternColor;
            filledRegionType.ForegroundPatternId =
                GetBackgroundPatternId(document, material.SurfaceForegroundPatternId);
            filledRegionType.ForegroundPatternColor = material.SurfaceForegroundPatternColor;
        }

        /// <summary>
        /// Tries, in order, the surface's own material, the Topography category material, the first
        /// material in the project, and finally a newly created material. Each step runs only when
        /// the previous one returns null.
        /// </summary>
        private static Material GetMaterial(TopographySurface topographySurface)
        {
            var material = GetMaterialFromTopography(topographySurface) ??
                           GetMaterialFromProjectCategories(topographySurface.Document) ??
                           GetMaterialFromProject(topographySurface.Document) ??
                           CreateMaterial(topographySurface.Document);
            return material;
        }

        private static Material GetMaterialFromTopography(TopographySurface topographySurface)
        {
            var currentMaterial = topographySurface.Document.GetElement(topographySurface.MaterialId) as Material;
            return currentMaterial;
        }

        private static Material GetMaterialFromProjectCategories(Document document)
        {
            var currentMaterial = document.Settings.Categories
                .get_Item(BuiltInCategory.OST_Topography).Material;
            return currentMaterial;
        }


        private static Material GetMaterialFromProject(Document document)
        {
            var currentMaterial = new FilteredElementCollector(document)
                .OfClass(typeof(Material))
                .Cast<Material>()
                .FirstOrDefault();
            return currentMaterial;
        }

        /// <summary>
        /// Creates the default-named material in its own transaction. Both surface patterns use the
        /// first drafting fill pattern, or any fill pattern if no drafting one exists, in white.
        /// The material then records its own id in MaterialStorage.
        /// </summary>
        private static Material CreateMaterial(Document document)
        {
            Material material;

            using (var transaction = new Transaction(document))
            {
                transaction.Start("Material creation");
                var materialId = Material.Create(document, Data.DefaultMaterialName);
                material = document.GetElement(materialId) as Material;

                var filledRegionDefaultType = new FilteredElementCollector(document)
                    .OfClass(typeof(FillPatternElement))
                    .Cast<FillPatternElement>()
                    .FirstOrDefault(p => p.GetFillPattern().Target == FillPatternTarget.Drafting) ??
                                              new FilteredElementCollector(document)
                                                  .OfClass(typeof(FillPatternElement))
                                                  .Cast<FillPatternElement>()
                                                  .FirstOrDefault();

                material.SurfaceBackgroundPatternId = filledRegionDefaultType.Id;
                material.SurfaceBackgroundPatternColor = new Color(255, 255, 255);
                material.SurfaceForegroundPatternId = filledRegionDefaultType.Id;
                material.SurfaceForegroundPatternColor = new Color(255, 255, 255);
                MaterialStorage.SetMaterialId(material, materialId);
                transaction.Commit();
            }

            return material;
        }

        /// <summary>
        /// Lookup chain, first non-null wins: a type whose stored id matches the element's type id,
        /// then a type with the same name and foreground pattern, then a type with the same name
        /// only, and otherwise a newly duplicated type.
        /// </summary>
        private static FilledRegionType GetFilledRegionType(Document document, string name, Material material,
            ParentType placedOnType, ElementId elementId)
        {
            var filledRegionType =
                GetFilledRegionTypeFromElementExtensionStorageReference(document, elementId, placedOnType,
                    material) ??
                GetFilledRegionTypeByNameAndMaterial(document, name, material) ??
                GetFilledRegionTypeFromTypeNameEqualsElementName(document, name) ??
                DuplicateCurrentFilledRegionTypeAndSetAppropriateMaterial(document, name, material,
                    placedOnType, elementId);

            return filledRegionType;
        }

        /// <summary>
        /// Types flagged by DocumentGuard are skipped. The Floor and Topo branches use the same
        /// SchemaStore predicate, while Toposolid reads ToposolidTypeIdSchema. A candidate must
        /// have no foreground pattern or the material's foreground pattern.
        /// </summary>
        private static FilledRegionType GetFilledRegionTypeFromElementExtensionStorageReference(
            Document document, ElementId elementId, ParentType parentType, Material material)
        {
            FilledRegionType filledRegionType = null;

            if (parentType.Equals(ParentType.Floor))
                filledRegionType = new FilteredElementCollector(document)
                    .OfClass(typeof(FilledRegionType))
                    .Cast<FilledRegionType>()
                    .FirstOrDefault(m => DocumentGuard
                                             .IsFlagSet(m) == false
                                         && SchemaStore.GetStoredElementId(m) == elementId
                                         && (m.ForegroundPatternId == ElementId.InvalidElementId ||
                                             m.ForegroundPatternId == material.SurfaceForegroundPatternId));
            else if (parentType.Equals(ParentType.Topo))
                filledRegionType = new FilteredElementCollector(document)
                    .OfClass(typeof(FilledRegionType))
                    .Cast<FilledRegionType>()
                    .FirstOrDefault(m => DocumentGuard
                                             .IsFlagSet(m) == false
                                         && SchemaStore.GetStoredElementId(m) == elementId
                                         && (m.ForegroundPatternId == ElementId.InvalidElementId ||
                                             m.ForegroundPatternId == material.SurfaceForegroundPatternId));
            else if (parentType.Equals(ParentType.Toposolid))
                filledRegionType = new FilteredElementCollector(document)
                    .OfClass(typeof(FilledRegionType))
                    .Cast<FilledRegionType>()
                    .FirstOrDefault(m => DocumentGuard
                                             .IsFlagSet(m) == false
                                         && ToposolidTypeIdSchema.GetStoredTypeId(m) == elementId
                                         && (m.ForegroundPatternId == ElementId.InvalidElementId ||
                                             m.ForegroundPatternId == material.SurfaceForegroundPatternId));

            return filledRegionType;
        }

        private static FilledRegionType? GetFilledRegionTypeByNameAndMaterial(Document document, string name,
            Material material)
        {
            var filledRegionType = new FilteredElementCollector(document)
                .OfClass(typeof(FilledRegionType))
                .Cast<FilledRegionType>()
                .FirstOrDefault(m => DocumentGuard
                                         .IsFlagSet(m) == false &&
                                     m.Name.Equals(name) && m.ForegroundPatternId ==
                                     material.SurfaceForegroundPatternId);
            return filledRegionType;
        }

        /// <summary>
        /// Matches on name alone, ignoring the material. A hit sets Data.IsAlertMessageNeeded,
        /// which Execute reads after the transaction group to show the alert once.
        /// </summary>
        private static FilledRegionType? GetFilledRegionTypeFromTypeNameEqualsElementName(Document document,
            string name)
        {
            var filledRegionType = new FilteredElementCollector(document)
                .OfClass(typeof(FilledRegionType))
                .Cast<FilledRegionType>()
                .FirstOrDefault(m => m.Name.Equals(name));
            if (filledRegionType != null) Data.IsAlertMessageNeeded = true;
            return filledRegionType;
        }

        /// <summary>
        /// Duplicates the first FilledRegionType in the document under the given name. The earlier
        /// name-only lookup returned null, so no FilledRegionType with that name exists yet. Where
        /// a material surface pattern is invalid, its colour falls back to material.Color. Stored
        /// type ids are written only for Floor and Toposolid parents.
        /// </summary>
        private static FilledRegionType DuplicateCurrentFilledRegionTypeAndSetAppropriateMaterial(
            Document document, string name,
            Material material, ParentType placedOnType, ElementId elementId)
        {
            FilledRegionType filledRegionType;
            using (var transaction = new Transaction(document))
            {
                transaction.Start("FilledRegionType creation");
                var filledRegionDefaultType = new FilteredElementCollector(document)
                    .OfClass(typeof(FilledRegionType))
                    .Cast<FilledRegionType>().FirstOrDefault();

                filledRegionType = filledRegionDefaultType.Duplicate(name) as FilledRegionType;

                filledRegionType.IsMasking = false;
                filledRegionType.BackgroundPatternId =
                    GetBackgroundPatternId(document, material.SurfaceBackgroundPatternId);
                filledRegionType.BackgroundPatternColor =
                    material.SurfaceBackgroundPatternId.Equals(ElementId.InvalidElementId) ? material.Color : material.SurfaceBackgroundPatternColor;
                filledRegionType.ForegroundPatternId =
                    GetBackgroundPatternId(document, material.SurfaceForegroundPatternId);
                filledRegionType.ForegroundPatternColor =
                    material.SurfaceForegroundPatternId.Equals(ElementId.InvalidElementId) ? material.Color : material.SurfaceForegroundPatternColor;

                MaterialStorage.SetMaterialId(filledRegionType, material.Id);

                // Topography types get Data.DefaultAreaName as the type-name parameter, while
                // other parents use the requested name.
                var typeName = placedOnType.Equals(ParentType.Topo) ? Data.DefaultAreaName : name;
                ParametersSetter.SetParamsToFilledRegionType(filledRegionType, material.Name, typeName);
                ParametersSetter.SetTypeModifiable(filledRegionType, 1);
                ParentTypeStorage
                    .SetParentType(filledRegionType, placedOnType);

                if (placedOnType.Equals(ParentType.Floor))
                    SchemaStore.SetStoredElementId(filledRegionType, elementId);
                if (placedOnType.Equals(ParentType.Toposolid))
                    ToposolidTypeIdSchema.SetStoredTypeId(filledRegionType, elementId);

                transaction.Commit();
            }

            return filledRegionType;
        }

        /// <summary>
        /// A valid id yields the id only if it refers to a FillPatternElement, and null otherwise.
        /// An invalid id is replaced by the first drafting fill pattern, or by InvalidElementId if
        /// there is none.
        /// </summary>
        private static ElementId GetBackgroundPatternId(Document document, ElementId elementId)
        {
            ElementId patternId;
            if (elementId != ElementId.InvalidElementId)
                patternId = (document.GetElement(elementId) as FillPatternElement)?.Id;
            else
            {
                var drawingfillPatternElement = new FilteredElementCollector(document)
                    .OfClass(typeof(FillPatternElement))
                    .Cast<FillPatternElement>().FirstOrDefault(m => m.GetFillPattern().Target ==
                                                                    FillPatternTarget.Drafting);
                if (drawingfillPatternElement != null)
                {
                    patternId = drawingfillPatternElement.Id;
                }
                else
                {
                    patternId = ElementId.InvalidElementId;
                }
            }

            return patternId;
        }


        /// <summary>
        /// Every path returns Result.Succeeded. Errors are reported through dialogs or the error
        /// logger instead of the result code.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message,
            ElementSet elements)
        {
            new clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location);

            // Resets the synchronisation flag and subscribes the SyncState handlers before any
            // document work is done.
            SyncState.IsSynchronizing = false;

            commandData.Application.Application.DocumentSynchronizingWithCentral += SyncState.OnDocumentSynchronizing;
            commandData.Application.Application.DocumentSynchronizedWithCentral += SyncState.OnDocumentSynchronized;

            Localizer.Initialize();


            var UIapp = commandData.Application;
            Autodesk.Revit.ApplicationServices.Application app = UIapp.Application;
            var doc = UIapp.ActiveUIDocument.Document;
            // Clears the static GetJoin loop cache and resets the static flags, so values from an
            // earlier run do not carry over.
            GetJoin.curveLoops.Clear();

            ParametersSetter.AreDoubleParametersWereFound = false;
            var viewForPlace = doc.ActiveView;
            var viewIds = new List<ElementId>();
            // Only the active view is targeted, so each element gets at most one region per run.
            viewIds.Add(doc.ActiveView.Id);

            Data.IsAlertMessageNeeded = false;
            // VersionNumber is parsed as an integer. For example, "2018" gives 2018 < 2019, which
            // shows the dialog and stops.
            if (int.Parse(app.VersionNumber) < 2019)
            {
                TaskDialog.Show(Localizer.Translate("FilledRegion4Revit"),
                    Localizer.Translate("Revit 2019 or later is required"));
                return Result.Succeeded;
            }

            // Only floor, ceiling and engineering plans pass. Any other view type shows the dialog
            // and stops before the selection is read.
            if (viewForPlace.ViewType != ViewType.FloorPlan && viewForPlace.ViewType != ViewType.CeilingPlan &&
                viewForPlace.ViewType != ViewType.EngineeringPlan)
            {
                TaskDialog.Show(Localizer.Translate("FilledRegion4Revit"),
                    Localizer.Translate("Active view type must be plan or 3D view"));
                return Result.Succeeded;
            }

            try
            {
                var selection = UIapp.ActiveUIDocument.Selection;
                var selectionIds = selection.GetElementIds();
                if (selectionIds.Count < 1)
                {
                    TaskDialog.Show(Localizer.Translate("FilledRegion4Revit"),
                        Localizer.Translate("Please select one or more valid elements"));
                    return Result.Succeeded;
                }

                // The group collects every transaction from all the selected elements. Assimilate
                // merges them into one undo step, and RollBack undoes all of them, depending on
                // the result of MessagePoster.Post.
                using (var group = new TransactionGroup(doc))
                {
                    group.Start(Localizer.Translate("FilledRegion4Revit"));

                    foreach (var elementId in selectionIds)

                        CreateFilledRegion(doc, viewIds, elementId);

                    var ok = MessagePoster.Post(doc);

                    if (ok)
                    {
                        group.Assimilate();
                    }
                    else
                    {
                        group.RollBack();
                    }
                }

                // The alert is shown after the group has closed, and only if the name-only type
                // lookup matched during this run.
                if (Data.IsAlertMessageNeeded)
                {
                    Data.ShowTypeWithDifferentMaterialExistAllertMessage();
                }
            }
            catch (Exception e)
            {
                // Any exception from the selection or placement is logged together with the Revit
                // version and build, and the command still returns Succeeded.
                var description =
                    $"Not supported version of revit.\r\n{app.VersionNumber}.{app.VersionBuild}\r\nSee debug report.";
                ErrorLogger.LogError(Localizer.Translate("FilledRegion4Revit"), $"{description}", e.ToString(), true);
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Sets the flag to true, then looks up two extensible-storage schemas, skipping any that
        /// are not registered. It scans curve elements carrying each schema, and the first one
        /// whose DetailLine_ElementId equals the host's id sets the flag to false and returns.
        /// Failures while reading a single curve are ignored, and an outer failure leaves the flag
        /// true.
        /// </summary>
        public static void GetCanConvertValue(HostObject hostObject)
        {
            IsCanConvertModelCurvesToDetailCurves = true;
            try
            {
                var list = new List<Schema>()
                {
                    Schema.Lookup(new Guid("ffa2c13d-5878-4a00-874b-7d4863c21c40")),
                    Schema.Lookup(new Guid("00f667ef-0c6b-4d8f-9020-8f22ad6e466e"))
                }.Where(x => x != null).ToList();

                if (!list.Any()) return;

                foreach (var schema in list)
                {
                    var extensibleStorageFilter = new ExtensibleStorageFilter(schema.GUID);
                    var modelCurves = new FilteredElementCollector(hostObject.Document)
                        .OfClass(typeof(CurveElement))
                        .WherePasses(extensibleStorageFilter)
                        .Cast<CurveElement>().ToList();

                    if (!modelCurves.Any()) continue;

                    foreach (var modelCurve in modelCurves)
                    {
                        try
                        {
                            var entity =
                                modelCurve.GetEntity(schema);
                            var value =
                                entity.Get<ElementId>("DetailLine_ElementId");
                            if (value.Equals(hostObject.Id))
                            {
                                IsCanConvertModelCurvesToDetailCurves = false;
                                return;
                            }
                        }
                        catch (Exception)
                        {
                            /*ignore*/
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
