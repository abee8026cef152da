/*
 * Turns selected topography surfaces and floors into Revit filled regions drawn in the active plan
 * view. Execute checks the Revit version, the view type and the selection, then calls
 * CreateFilledRegion for each selected element inside one transaction group, which is kept or
 * rolled back depending on MessagePoster.Post. Each element's outline is read, either from the
 * topography mesh or from the floor's bottom face, simplified through RentaVex, and used to create
 * a FilledRegion whose type is found or built from the surface material. Links between region,
 * host, material and type are written through storage helpers, and a failures handler suppresses
 * warnings while the regions are made.
 */
#region Namespaces

using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FilledRegionMy.Common;
using FilledRegionMy.Entities;
using FilledRegionMy.MessagesNS.MessagePosterNS;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI.Selection;
using RentaVex;
using System.Reflection;
using System.Threading.Tasks;
using XYZ = Autodesk.Revit.DB.XYZ;
using CheckMulti;
#endregion

namespace CreateFilledRegionFromSurface_2019.Command
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]

    public partial class CreateFilledRegionFromSurface_2019Command : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// Set back to true and then possibly cleared by GetCanConvertValue for each floor; being
        /// static, it is shared across calls and reflects only the floor processed most recently.
        /// </summary>
        public static bool IsCanConvertModelCurvesToDetailCurves = true;

        /// <summary>
        /// Controls whether Revit enables the command: it is enabled only when the active graphical
        /// view is a floor plan, and any exception while reading the view disables it instead of
        /// propagating.
        /// </summary>
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            try
            {
                // The null-conditional chain turns a missing application or UI document into a
                // null view, and so into a false result.
                UIDocument uiDoc = applicationData?.ActiveUIDocument;

                View view = uiDoc?.ActiveGraphicalView;

                if (null == view)
                {
                    return false;
                }
                return view.ViewType == ViewType.FloorPlan;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Checks that the element is a topography surface or a floor, then dispatches to the
        /// matching builder; any other element only gets an error dialog, and nothing is created
        /// for it.
        /// </summary>
        public static void CreateFilledRegion(Document document, List<ElementId> viewIds, ElementId elementId)
        {
            Element element = document.GetElement(elementId);

            bool IsSurface = element is TopographySurface || element is Floor;

            if (!IsSurface)
            {
                TaskDialog.Show(Localizer.Translate("Error"), Localizer.Translate("Была выбранна вертикальная деталь, Выберите другую, пожалуйста"));
            }
            else
            {
                // Parameters are copied in a separate committed transaction, before the failures
                // handler is attached and before any geometry work starts.
                trans(document);
                // While subscribed, the handler runs whenever Revit processes failures for a
                // transaction, including those opened by the builders and their helpers, so their
                // warnings are dropped instead of shown.
                document.Application.FailuresProcessing += FailuresProcessingHandler;
                try
                {
                    if (element is TopographySurface topoSurface)
                    {
                        // A site subregion is replaced by its host surface, so the region follows
                        // the outline and material of the whole surface rather than the subregion.
                        CreateFromTopographySurface(document, viewIds, topoSurface.IsSiteSubRegion ? topoSurface.AsSiteSubRegion().TopographySurface : topoSurface);
                    }
                    else if (element is Floor floor)
                    {
                        CreateFromFloor(document, viewIds, floor);
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    // Unsubscribing in finally keeps the handler from outliving the call even when
                    // a builder throws; the validity checks avoid touching a closed document or
                    // application.
                    if (document?.IsValidObject == true && document.Application?.IsValidObject == true)
                    {
                        document.Application.FailuresProcessing -= FailuresProcessingHandler;
                    }
                }
            }
        }
        /// <summary>
        /// Deletes all warnings first, then resolves each remaining failure and asks Revit to
        /// proceed with the commit, so failures that have a default resolution do not stop the
        /// transaction.
        /// </summary>
        public static void FailuresProcessingHandler(object sender, EventArgs args)
        {
            var eventArgs = args as FailuresProcessingEventArgs;

            FailuresAccessor failuresAccessor = eventArgs.GetFailuresAccessor();

            failuresAccessor.DeleteAllWarnings();

            // The messages are copied into a list before the loop, so the deletions inside it do
            // not disturb the enumeration.
            List<FailureMessageAccessor> failures = failuresAccessor.GetFailureMessages().ToList();

            foreach (FailureMessageAccessor failure in failures)
            {
                failuresAccessor.ResolveFailure(failure);

                eventArgs.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);

                if (failure.GetSeverity() == FailureSeverity.Warning)
                    failuresAccessor.DeleteWarning(failure);
            }
        }
        /// <summary>
        /// Builds filled regions from a topography surface: boundary loops come from the mesh, each
        /// is flattened by RevitFloor.Flat, and the result is simplified again before creation. All
        /// views share one transaction, so a failure in any view undoes every view.
        /// </summary>
        private static void CreateFromTopographySurface(Document doc, List<ElementId> viewIds, Element element)
        {
            var curveLoops = SecondaryCurveLoops(element as TopographySurface);
            var revitFloorProfiles = new List<CurveLoop>();
            foreach (var profile in curveLoops)
            {
                var edges = RevitFloor.Flat(doc, profile.ToList()).ToList();
                var loop = new CurveLoop();
                foreach (var line in edges)
                    loop.Append(line);
                revitFloorProfiles.Add(loop);
            }

            // Loops with one curve or none cannot enclose an area, so they are dropped here.
            revitFloorProfiles = revitFloorProfiles.Where(a => a.Count() > 1).ToList();

            var secondaryProfiles = SecondaryCurveLoops(revitFloorProfiles);

            // Border points are the start points of every flattened curve, in loop order; a square
            // loop of four lines gives its four corners. They are stored on the surface after the
            // regions are created.
            List<XYZ> borderPoints = revitFloorProfiles.SelectMany(a => a.Select(curve => curve.GetEndPoint(0))).ToList();

            // The material decides the type: for a topography surface the type name is the
            // material name, not the surface name.
            var material = GetMaterialToDefineFilledRegionType(element as TopographySurface);
            var filledRegionType = TryGetFilledRegionType(doc, material.Name, material, ParentType.Topo, element.GetTypeId());
            // An existing type is brought back in step with its stored material before use; a
            // newly created type already matches it.
            trans(filledRegionType);
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Create filled region from surface.");
                foreach (var viewId in viewIds)
                {
                    FilledRegion filledRegion = null;
                    try
                    {
                        // The simplified loops are tried first; if Revit rejects them, the
                        // flattened loops are used instead.
                        filledRegion = FilledRegion.Create(doc, filledRegionType.Id, viewId, secondaryProfiles);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            filledRegion = FilledRegion.Create(doc, filledRegionType.Id, viewId, revitFloorProfiles);
                        }
                        catch
                        {
                            // When both attempts fail, the whole transaction is rolled back, which
                            // also discards regions already made for earlier views, and the
                            // storage writes after the loop are skipped.
                            transaction.RollBack();
                            return;
                        }
                    }
                    FilledRegionExtensions.ApplyLineStyle(filledRegion);
                    // Links are written in both directions, region to surface and surface to
                    // region, so either element can find the other.
                    IdentityStorage.RecordHostedElement(filledRegion, element);
                    IdentityStorage.RecordHostedElement(element, filledRegion);
                    ParametersSetter.SetParamsToFilledRegion(filledRegion, element, 1);
                    // This runs inside the transaction started above.
                    trans(filledRegion);
                }
                // The material also stores its own id, so both the surface and the material point
                // at the same material id.
                MaterialStorage.SetMaterialId(element, material.Id);
                MaterialStorage.SetMaterialId(material, material.Id);
                BorderPointsStorage.SetBorderPoints(element, borderPoints);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Builds filled regions from a floor. Outline loops are read from the bottom face inside a
        /// throwaway transaction; creation then retries each view once with unsimplified loops, and
        /// each step opens its own transaction only when none is already open.
        /// </summary>
        private static void CreateFromFloor(Document doc, List<ElementId> viewIds, Element element)
        {

            // Updates the static conversion flag for this floor before its geometry is read.
            GetCanConvertValue((HostObject)element);
            List<CurveLoop> curveLoops = new List<CurveLoop>();
            try
            {
                Transaction transaction = new Transaction(doc);
                try
                {
                    transaction.Start("eee");
                    // The floor parameter is read as an integer; when it equals 2, it is set to 1
                    // and the model is regenerated, so the bottom face is read in that state.
                    var construction = element.get_Parameter(BuiltInParameter.STRUCTURAL_FLOOR_CORE_THICKNESS);
                    var zeroH = construction.AsInteger().Equals(2);
                    if (zeroH==true)    construction.Set(1);
                    doc.Regenerate();
                   curveLoops = new FloorGeometryReader().GetBottomElevation(element);
                    // Rolling back undoes the parameter change; only the loops read from the
                    // regenerated geometry are kept.
                    transaction.RollBack();
                }
                finally
                {
                    transaction.Dispose();
                }
            }
            catch
            {
            }
            // Any failure above is swallowed and leaves the list empty, so the floor is then
            // skipped without a message.
            if (curveLoops.Any())
            {
                // Only the first material in the floor type's layer list is used; a floor type
                // with no materials creates nothing.
                var floorMaterials = GetLayer.MaterialList(doc, doc.GetElement(element.GetTypeId()) as Autodesk.Revit.DB.FloorType);

                if (floorMaterials.Any())
                {
                    var material = doc.GetElement(floorMaterials.First().Id) as Material;
                    // For floors, the type is matched by the floor's name and linked to the floor
                    // type id, unlike topography, where the material name is used.
                    var filledRegionType = TryGetFilledRegionType(doc, element.Name, material, ParentType.Floor, element.GetTypeId());
                    trans(filledRegionType);
                    var secondaryProfiles = SecondaryCurveLoops(curveLoops);

                    Transaction transaction = new Transaction(doc);

                    foreach (var viewId in viewIds)
                    {
                        FilledRegion filledRegion = null;

                        // Up to two attempts per view: the first with the simplified loops, the
                        // second with the raw bottom loops if the first produced no valid region.
                        for (int index = 0; index < 2; index++)
                        {
                            // A transaction is started only when the document is not already
                            // modifiable, so the code also works inside an outer open transaction.
                            if (!doc.IsModifiable)
                                transaction.Start("Create filled region from surface.");

                            try
                            {
                                // A rejected profile is swallowed here; the validity check below
                                // decides whether to retry.
                                filledRegion = FilledRegion.Create(doc, filledRegionType.Id, viewId, secondaryProfiles);
                            }
                            catch (Exception)
                            {
                            }
                            if (transaction.HasStarted())
                                transaction.Commit();
                            // The reassignment persists, so later views also start with the raw
                            // loops once any view has needed them.
                            if (filledRegion?.IsValidObject != true)
                                secondaryProfiles = curveLoops;
                            else
                                break;
                        }

                        // A view where neither attempt succeeded is skipped while the remaining
                        // views continue, unlike the topography path, which stops entirely.
                        if (filledRegion?.IsValidObject != true) continue;

                        if (!doc.IsModifiable)
                            transaction.Start("Create filled region from floor.");
                        FilledRegionExtensions.ApplyLineStyle(filledRegion);
                        IdentityStorage.RecordHostedElement(filledRegion, element);
                        IdentityStorage.RecordHostedElement(element, filledRegion);
                        ParametersSetter.SetParamsToFilledRegion(filledRegion, element, 1);
                        trans(filledRegion);
                        if (transaction.HasStarted())
                            transaction.Commit();
                    }

                    // The storage writes after the loop run even if no view received a region.
                    if (!doc.IsModifiable)
                        transaction.Start("Create filled region from surface.");

                    MaterialStorage.SetMaterialId(element, material.Id);
                    MaterialStorage.SetMaterialId(material, material.Id);
                    // The floor type id is stored on the floor and on its type, matching the id a
                    // floor-based filled region type stores when created and is later compared
                    // against.
                    SchemaStore.SetStoredElementId(element, element.GetTypeId());
                    SchemaStore.SetStoredElementId(doc.GetElement(element.GetTypeId()), element.GetTypeId());
                    TypeNameStorage.SetTypeName(doc.GetElement(element.GetTypeId()), doc.GetElement(element.GetTypeId()).Name);
                    // The filled region type records the floor's name, the same name used to look
                    // the type up next time.
                    TypeNameStorage.SetTypeName(filledRegionType, element.Name);

                    if (transaction.HasStarted())
                        transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Simplifies each loop: its curves are tessellated to points, duplicates in plan are
        /// removed, and RentaVex rebuilds a loop. Open results are replaced by a full circle when
        /// their first curve is an arc; otherwise they are dropped.
        /// </summary>
        private static List<CurveLoop> SecondaryCurveLoops(List<CurveLoop> curveLoops)
        {
            var result = new List<CurveLoop>();
            foreach (var curveLoop in curveLoops)
            {
                var yxzs = curveLoop.SelectMany(a => a.Tessellate()).ToList();
                // Points are grouped by X and Y only, so points stacked at different heights count
                // once with the first kept, and an end point shared by two tessellated curves is
                // also kept once.
                yxzs = yxzs.GroupBy(a => new Pair<double, double>(a.X, a.Y)).Select(a => a.First()).ToList();
                // The end point of the last curve is appended so the point list returns to its
                // start and RentaVex can close the loop.
                yxzs.Add(curveLoop.Last().GetEndPoint(1));

                // 1 / 304.8 is one millimetre in Revit internal feet (304.8 mm per foot), used
                // here as the tolerance for RentaVex.
                var rentaVex = new RentaVex.RentaVex(1 / 304.8, 12);
                var loop = rentaVex.ToCurveLoop(yxzs, false);

                result.Add(loop);
            }

            // Loops of fewer than two curves are removed before open loops are handled.
            result = result.Where(a => a.Count() > 1).ToList();
            if (result.Any())
            {
                // Open loops are taken out of the result, and each gets one chance to be rebuilt
                // as a closed circle.
                var ci = result.Where(found => found.IsOpen() == true).ToList();
                if (ci.Any())
                {
                    foreach (var found in ci)
                        result.Remove(found);
                    foreach (var curveLoop in ci)
                    {
                        try
                        {
                            // The first curve supplies the centre and radius; if it is not an arc,
                            // the cast yields null, the next line throws, and the catch drops that
                            // loop.
                            var circle = curveLoop.First() as Autodesk.Revit.DB.Arc;
                            // Two half arcs in the XY directions form the circle: for centre
                            // (0,0,0) and radius 5, the first runs from (5,0,0) to (-5,0,0) and
                            // the second back again, so the loop closes.
                            var arc1 = Arc.Create(circle.Center, circle.Radius, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);
                            var arc2 = Arc.Create(circle.Center, circle.Radius, Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
                            var loop = new CurveLoop();

                            loop.Append(arc1);
                            loop.Append(arc2);
                            if (loop.IsOpen() == false)
                            {
                                result.Add(loop);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the outline of a topography surface from its mesh: every triangle edge is
        /// collected, and only edges that occur once are kept, since an edge shared by two
        /// neighbouring triangles appears twice and lies inside the surface.
        /// </summary>
        private static List<CurveLoop> SecondaryCurveLoops(TopographySurface topoSurface)
        {
            var pts = new List<TriangleEdge>();
            // Only the first mesh in the geometry is read; First throws if the surface has none.
            var mesh = topoSurface.get_Geometry(new Options()).First(a => a is Mesh) as Mesh;
            // Triangles are read in parallel; the lock around the shared list serialises the
            // AddRange calls, and the order of the collected edges can differ between runs.
            Parallel.For(0, mesh.NumTriangles, index =>
                        {
                            var triang = mesh.get_Triangle(index);
                            var p1 = triang.get_Vertex(0);
                            var p2 = triang.get_Vertex(1);
                            var p3 = triang.get_Vertex(2);

                            // Every edge with distinct end points is taken from each triangle:
                            // p1-p2, p2-p3 and p1-p3.
                            var edges = new List<TriangleEdge>();
                            // Zero-length edges are skipped, so a degenerate triangle adds fewer
                            // than three edges.
                            if (p1.DistanceTo(p2) != 0 && p1 != p2)
                                edges.Add(new TriangleEdge
                                {
                                    P1 = p1,
                                    P2 = p2
                                });
                            if (p2 != p3 && p2.DistanceTo(p3) != 0)
                                edges.Add(new TriangleEdge
                                {
                                    P1 = p2,
                                    P2 = p3
                                });
                            if (p1 != p3 && p1.DistanceTo(p3) != 0)
                                edges.Add(new TriangleEdge
                                {
                                    P1 = p1,
                                    P2 = p3
                                });
                            lock (pts)
                            {
                                pts.AddRange(edges);
                            }
                        });
            // Grouping uses TriangleEdge equality: for two triangles sharing one edge, that edge
            // forms a group of two and is dropped, while their four outer edges remain.
            var uniqueEdges = pts.AsParallel().GroupBy(a => a).Where(a => a.Count() == 1).Select(a => a.First()).ToList();
            // The boundary edges are passed, with the document, to the overload that assembles
            // them into loops.
            var surfaceLoops = SecondaryCurveLoops(topoSurface.Document, uniqueEdges);
            return surfaceLoops;
        }
        /// <summary>
        /// Takes the first material found, in this order: the surface's own material, the
        /// topography category material, a material whose surface asset name starts with
        /// Data.snLRK, and finally a newly created one.
        /// </summary>
        private static Material GetMaterialToDefineFilledRegionType(TopographySurface topoSurface)
        {
            var material = MaterialFromParameter(topoSurface) ??
                            MaterialFromRevitSettings(topoSurface.Document) ??
                            MaterialsFromRevitSettings(topoSurface.Document) ??
                            CreateMaterial(topoSurface.Document);
            return material;
        }
        private static Material MaterialFromParameter(TopographySurface topoSurface)
        {
            // An invalid or non-material id yields null, which lets the chain fall through to the
            // next source.
            var material = topoSurface.Document.GetElement(topoSurface.MaterialId) as Material;
            return material;
        }
        private static Material MaterialFromRevitSettings(Document doc)
        {
            Autodesk.Revit.DB.Category cat =
                doc.Settings.Categories.get_Item(BuiltInCategory.OST_Topography);
            // The category material is null when none is set, which moves the search on to the
            // next source.
            Material material = cat.Material;
            return material;
        }
        private static Material MaterialsFromRevitSettings(Document doc)
        {
            // A material without that asset name is skipped.
            var material = new FilteredElementCollector(doc).OfClass(typeof(Material)).Cast<Material>().FirstOrDefault(a => a.get_Parameter(BuiltInParameter.MATERIAL_ASSET_SURFACE_NAME)?.AsString()?.StartsWith(FilledRegionMy.Common.Data.snLRK) == true);
            return material;

        }
        /// <summary>
        /// Creates a material with the default name in its own transaction, giving it the fill
        /// pattern with that exact name, or the first fill pattern when the name is absent, in
        /// white for both foreground and background.
        /// </summary>
        private static Material CreateMaterial(Document doc)
        {
            Material material;
            Transaction t = new Transaction(doc);
            try
            {
                t.Start("Create Material");
                var materialId = Autodesk.Revit.DB.Material.Create(doc, FilledRegionMy.Common.Data.DefaultMaterialName);
                material = doc.GetElement(materialId) as Material;

                var fillPatternElement = new FilteredElementCollector(doc)
                   .OfClass(typeof(FillPatternElement))
                   .Cast<FillPatternElement>().FirstOrDefault(a => a.Name.Equals("<Сплошная заливка>"))
                   ?? new FilteredElementCollector(doc)
                   .OfClass(typeof(FillPatternElement))
                   .Cast<FillPatternElement>().FirstOrDefault();
                material.SurfaceBackgroundPatternId = fillPatternElement.Id;
                material.SurfaceBackgroundPatternColor = new Color(255, 255, 255);
                material.SurfaceForegroundPatternId = fillPatternElement.Id;
                material.SurfaceForegroundPatternColor = new Color(255, 255, 255);
                // The new material stores its own id, as the topography path also does after
                // creating regions.
                MaterialStorage.SetMaterialId(material, materialId);
                t.Commit();
            }
            finally
            {
                // Disposing in finally rolls the transaction back if anything before Commit threw.
                t.Dispose();
            }
            return material;
        }
        /// <summary>
        /// Tries four sources in order and returns the first non-null one: a type linked by stored
        /// data, a type whose name contains the given name and whose colour matches, a type whose
        /// name merely contains it, and finally a new duplicate.
        /// </summary>
        private static FilledRegionType TryGetFilledRegionType(Document doc, string name,
                                                               Material material, ParentType parent, ElementId surfaceElementId)
        {
            var filledRegionType = TryGetFilledRegionTypeFromParameter(doc, surfaceElementId, parent, material) ??
                                    TryGetFilledRegionTypeByNameAndColor(doc, name, material) ??
                                    TryGetFilledRegionTypeByName(doc, name) ??
                                    CreateFilledRegionTypeWithTransaction(doc, name, material, parent, surfaceElementId);
            return filledRegionType;
        }
        private static FilledRegionType TryGetFilledRegionTypeFromParameter(Document doc, ElementId surfaceElementId,
                                                  ParentType parent, Material material)
        {
            FilledRegionType filledRegionType = null;

            // Floor types must also carry the stored id passed in, the floor type id, so floor
            // types sharing a material still get separate filled region types; topography and
            // toposolid types match on material alone.
            if (parent.Equals(ParentType.Floor))
            {
                filledRegionType = new FilteredElementCollector(doc)
                        .OfClass(typeof(FilledRegionType))
                        .Cast<FilledRegionType>().FirstOrDefault(f => f.IsFloor(material) &&
                                SchemaStore.GetStoredElementId(f) == surfaceElementId);
            }
            else if (parent.Equals(ParentType.Topo))
            {
                filledRegionType = new FilteredElementCollector(doc)
                        .OfClass(typeof(FilledRegionType))
                        .Cast<FilledRegionType>().FirstOrDefault(f => f.IsToposurface(material));
            }
            else if (parent.Equals(ParentType.Toposolid))
            {
                filledRegionType = new FilteredElementCollector(doc)
                        .OfClass(typeof(FilledRegionType))
                        .Cast<FilledRegionType>().FirstOrDefault(f => f.IsToposolid(material));
            }

            return filledRegionType;
        }
        private static FilledRegionType TryGetFilledRegionTypeByNameAndColor(Document doc, string name, Material material)
        {
            // Contains is a substring match, so the name Grass also matches a type named Grass 2.
            var filledRegionType = new FilteredElementCollector(doc)
                    .OfClass(typeof(FilledRegionType))
                    .Cast<FilledRegionType>().FirstOrDefault(f => f.Name.Contains(name) &&
                            f.IsSameColor(material));
            return filledRegionType;
        }
        private static FilledRegionType TryGetFilledRegionTypeByName(Document doc, string name)
        {
            var filledRegionType = new FilteredElementCollector(doc)
                    .OfClass(typeof(FilledRegionType))
                    .Cast<FilledRegionType>().FirstOrDefault(f => f.Name.Contains(name));


            // A type found only by name may differ in material from the surface, so the flag is
            // raised and Execute shows the alert later.
            if (filledRegionType != null)
            {
                FilledRegionMy.Common.Data.IsAlertMessageNeeded = true;
            }
            return filledRegionType;
        }
        /// <summary>
        /// Duplicates the first filled region type in the document under the new name and sets it
        /// up from the material, all in its own committed transaction.
        /// </summary>
        private static FilledRegionType CreateFilledRegionTypeWithTransaction(Document doc, string name, Material material, ParentType parent, ElementId surfaceElementId)
        {
            FilledRegionType filledRegionType;

            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Create Filled Region Type");

                var existType = new FilteredElementCollector(doc).OfClass(typeof(FilledRegionType)).Cast<FilledRegionType>().FirstOrDefault();

                filledRegionType = existType.Duplicate(name) as FilledRegionType;

                filledRegionType.IsMasking = false;

                filledRegionType.BackgroundPatternId = GetFillPattrenElementIdOrDefaultIfNotExist(doc, material.SurfaceBackgroundPatternId);
                // When the material has no surface background pattern, the material's own colour
                // is used instead of the pattern colour; the foreground below follows the same
                // rule.
                filledRegionType.BackgroundPatternColor = material.SurfaceBackgroundPatternId.Equals(ElementId.InvalidElementId)
                                                        ? material.Color
                                                        : material.SurfaceBackgroundPatternColor;

                filledRegionType.ForegroundPatternId = GetFillPattrenElementIdOrDefaultIfNotExist(doc, material.SurfaceForegroundPatternId);
                filledRegionType.ForegroundPatternColor = material.SurfaceForegroundPatternId.Equals(ElementId.InvalidElementId)
                                                        ? material.Color
                                                        : material.SurfaceForegroundPatternColor;
                MaterialStorage.SetMaterialId(filledRegionType, material.Id);
                // Topography types get Data.snTopo as the name parameter value; every other parent
                // gets the name passed in.
                var nameParameterValue = parent.Equals(ParentType.Topo)
                                        ? FilledRegionMy.Common.Data.snTopo : name;
                ParametersSetter.SetParamsToFilledRegionType(filledRegionType, material.Name, nameParameterValue);
                ParametersSetter.SetTypeModifiable(filledRegionType, 1);
                ParentTypeStorage.SetParentType(filledRegionType, parent);
                // Floor types store the floor type id, and toposolid types store their id through
                // a separate schema; the floor value is what TryGetFilledRegionTypeFromParameter
                // compares.
                if (parent.Equals(ParentType.Floor))
                {
                    SchemaStore.SetStoredElementId(filledRegionType, surfaceElementId);
                }
                if (parent.Equals(ParentType.Toposolid))
                {
                    ToposolidTypeIdSchema.SetStoredTypeId(filledRegionType, surfaceElementId);
                }

                transaction.Commit();
            }

            return filledRegionType;
        }
        /// <summary>
        /// A valid id is returned as is when it refers to a fill pattern element and null when it
        /// does not; an invalid id falls back to the pattern with that exact name, or
        /// InvalidElementId if none exists.
        /// </summary>
        private static ElementId GetFillPattrenElementIdOrDefaultIfNotExist(Document doc, ElementId fillPatternElementId)
        {
            if (fillPatternElementId != ElementId.InvalidElementId)
                return (doc.GetElement(fillPatternElementId) as FillPatternElement)?.Id;
            var fillPatternElement = new FilteredElementCollector(doc)
                                .OfClass(typeof(FillPatternElement))
                                .Cast<FillPatternElement>().FirstOrDefault(a => a.Name.Equals("<Сплошная заливка>"));
            return fillPatternElement != null ? fillPatternElement.Id : ElementId.InvalidElementId;
        }
        /// <summary>
        /// Copies parameters for the whole document in a committed transaction of its own, so it
        /// cannot be called while another transaction is open.
        /// </summary>
        private static void trans(Document doc)
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Проверка параметров");
                ParametersSetter.CopyParametersToValidParameters(doc);
                transaction.Commit();
            }
        }
        /// <summary>
        /// Removes invalid bindings from one region without opening a transaction; both callers run
        /// it while their own transaction is open.
        /// </summary>
        private static void trans(FilledRegion filledRegion)
        {
            ParametersSetter.RemoveInvalidBindings(filledRegion);
        }
        /// <summary>
        /// Re-applies the stored material's patterns to an existing type unless its update
        /// parameter is 0; a missing parameter does not stop the update, but a missing material
        /// does.
        /// </summary>
        private static void trans(FilledRegionType filledRegionType)
        {
            var doc = filledRegionType.Document;
            if (filledRegionType.LookupParameter(FilledRegionMy.Common.Data.ParamUpdatePatternName)?.AsInteger() == 0)
                return;

            var material = doc.GetElement(MaterialStorage.GetMaterialId(filledRegionType)) as Material;
            if (material == null)
                return;

            Transaction transaction = new Transaction(doc);
            try
            {
                transaction.Start("Update filled region type material");

                trans(doc, filledRegionType, material);
                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
            }

        }
        /// <summary>
        /// Synchronizes type material of parent surface to filled region type
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="filledRegionType"></param>
        /// <param name="material"></param>
        private static void trans(Document doc, FilledRegionType filledRegionType, Material material)
        {
            filledRegionType.BackgroundPatternId = GetFillPattrenElementIdOrDefaultIfNotExist(doc, material.SurfaceBackgroundPatternId);
            // Unlike type creation, colours are copied from the surface pattern colours even when
            // a pattern id is invalid.
            filledRegionType.BackgroundPatternColor = material.SurfaceBackgroundPatternColor;
            filledRegionType.ForegroundPatternId = GetFillPattrenElementIdOrDefaultIfNotExist(doc, material.SurfaceForegroundPatternId);
            filledRegionType.ForegroundPatternColor = material.SurfaceForegroundPatternColor;
        }

        /// <summary>
        /// Runs the command: checks the Revit version, the view type and the selection, then builds
        /// regions for each selected element under one transaction group.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            new clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location);

            // Sync state is reset and handlers are attached on every run, so each run adds another
            // subscription to both events.
            SyncState.IsSynchronizing = false;
            commandData.Application.Application.DocumentSynchronizingWithCentral += new EventHandler<DocumentSynchronizingWithCentralEventArgs>(SyncState.OnDocumentSynchronizing);
            commandData.Application.Application.DocumentSynchronizedWithCentral += new EventHandler<DocumentSynchronizedWithCentralEventArgs>(SyncState.OnDocumentSynchronized);
            Localizer.Initialize();

            var uiApp = commandData.Application;
            var app = uiApp.Application;
            var doc = uiApp.ActiveUIDocument.Document;
            // Static state from an earlier run is cleared so its results do not carry over.
            GetJoin.curveLoops.Clear();
            ParametersSetter.AreDoubleParametersWereFound = false;
            var activeView = doc.ActiveView;
            var viewIds = new List<ElementId>();
            // Regions are created only in the active view, although the builders accept a list of
            // views.
            viewIds.Add(doc.ActiveView.Id);
            FilledRegionMy.Common.Data.IsAlertMessageNeeded = false;
            if (int.Parse(app.VersionNumber) < 2019)
            {
                TaskDialog.Show(Localizer.Translate("Error"), Localizer.Translate("This version to work with 2019."));
                return Result.Succeeded;
            }
            // Floor, ceiling and structural plans are accepted here, while IsCommandAvailable
            // enables the command only in floor plans.
            var acceptableViewTypes = activeView.ViewType == ViewType.FloorPlan ||
                                      activeView.ViewType == ViewType.CeilingPlan ||
                                      activeView.ViewType == ViewType.EngineeringPlan;
            if (acceptableViewTypes)
            {
                try
                {
                    Selection selection = uiApp.ActiveUIDocument.Selection;
                    var selectedTopographyIds = selection.GetElementIds();
                    if (selectedTopographyIds.Count < 1)
                    {
                        TaskDialog.Show(Localizer.Translate("Error"), Localizer.Translate("Не найдены элемента для обработки, выберете элементы и запустить команду заново."));
                        return Result.Succeeded;
                    }
                    // When kept, the group merges every transaction from the builders and helpers
                    // into a single undo step.
                    using (TransactionGroup transGroup = new TransactionGroup(doc))
                    {
                        transGroup.Start(Localizer.Translate("Create filled region from surface"));
                        foreach (var topography in selectedTopographyIds)
                        {
                            CreateFilledRegion(doc, viewIds, topography);
                        }
                        // Post decides the outcome: true assimilates all changes, while false
                        // rolls back every region, type and material created in this run.
                        var result = MessagePoster.Post(doc);

                        if (result)
                        {
                            transGroup.Assimilate();
                        }
                        else
                        {
                            transGroup.RollBack();

                        }
                    }
                    // The alert is shown after the group has closed, whether the group was kept or
                    // rolled back.
                    if (FilledRegionMy.Common.Data.IsAlertMessageNeeded)
                    {
                        FilledRegionMy.Common.Data.ShowTypeWithDifferentMaterialExistAllertMessage();
                    }
                }
                catch (Exception e)
                {
                    // Any exception during processing is logged with the Revit version and build
                    // instead of being rethrown, and the command still reports success.
                    var revitVersion = ("Данная программа обкатывалась на версии Ревита 2018.3 и 2020.2, сборках 20180815_1515(x64), 20190716_1515(x64) соответственно."
                                            + app.VersionNumber.ToString() + "Ваша версия:" + app.VersionBuild.ToString() + "сборка) нет. Возможно, в этой версии Ревита стандартные модули работают неправильно.");
                    ErrorLogger.LogError(Localizer.Translate("Error"), revitVersion + "Ошибка #11, на связи (0000000000)", e.ToString(), true);
                }
            }
            else
            {
                TaskDialog.Show(Localizer.Translate("Error"), Localizer.Translate("Активный вид должен быть \nСтруктурный план или План потолка."));
                return Result.Succeeded;
            }
            return Result.Succeeded;
        }
        /// <summary>
        /// Clears the static flag when any curve element holding one of two schemas records this
        /// host in its hostId field; schemas absent from the document are skipped, and any error
        /// leaves the flag true.
        /// </summary>
        public static void GetCanConvertValue(HostObject hostObject)
        {
            IsCanConvertModelCurvesToDetailCurves = true;
            try
            {
                var detectSchemaGuidList = new List<Guid>()
                {
                    new Guid("8303240F-D7A9-254F-8298-EA88B97B78CC"), new Guid("6A00CC14-5CBB-448D-A38E-4323BBFB9EC9")
                };
                var schemas = detectSchemaGuidList.Select(Schema.Lookup).Where(a => a != null).ToList();
                if (!schemas.Any())
                    return;

                foreach (var schema in schemas)
                {
                    var filter = new ExtensibleStorageFilter(schema.GUID);
                    var curveElements = new FilteredElementCollector(hostObject.Document)
                           .OfClass(typeof(CurveElement))
                           .WherePasses(filter).Cast<CurveElement>().ToList();
                    if (curveElements.Any())
                    {
                        foreach (CurveElement curveElement in curveElements)
                        {
                            try
                            {
                                var entity = curveElement.GetEntity(schema);
                                var value = entity.Get<ElementId>("hostId");
                                // The first match is enough, so the method returns at once.
                                if ((value.Equals(hostObject.Id)) == true)
                                {
                                    IsCanConvertModelCurvesToDetailCurves = false;
                                    return;
                                }
                            }
                            catch (Exception) { }
                        }
                    }
                }


            }
            catch { }
        }

    }
}
