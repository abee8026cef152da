/*
 * Aligns cap floors to the top surface of reference floors by collecting that surface as triangle
 * meshes and passing them, with the floor ids and offset, to PublicAlignerProvider. For each
 * reference, a transaction is opened and a linked element is copied into the host document.
 * Openings and cuts are then deleted from the floor and its top faces are triangulated. Everything
 * is rolled back so only the meshes remain. The _doc field is set by AlignCaps and read by the
 * private helpers, so AlignCaps must run first. DrawLinesDirectShapes is a separate path that
 * commits a wireframe of a mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitFloorHoleCaps.Utils;
using RevitFloorHoleCaps.Utils.Extensions;
using UltimateTopographyEditTool.StaticClasses.PublicAlignerNS;

namespace RevitFloorHoleCaps.Entities.ShapeByTopoFloorAligner
{
    public class ShapeByTopoAligner : IFloorAligner
    {
        private Document _doc;

        public ShapeByTopoAligner()
        {
        }

        public void AlignCaps(UIApplication uiapp, IList<HostObject> floorList, List<Reference> references, double offset, bool includeInterPoints)
        {
            // First throws on an empty list, so callers must pass at least one floor; all later
            // work uses this floor's document.
            _doc = floorList.First().Document;
            var meshes = references.SelectMany(GetMesh).ToList();
            PublicAlignerProvider.Align(uiapp,
                                        floorList.Select(x => x.Id).ToList(),
                                        meshes,
                                        new AlignSettings(offset, false, false) {ProgressBarTitle = Namee.AlignWithTopographyProgressBar});
        }

        private View GetViewBelowFloor()
        {
            // The first 3D view family type found is used to create an isometric view, which
            // disappears with the surrounding rollback.
            var vft = new FilteredElementCollector(_doc)
                                              .OfClass(typeof(ViewFamilyType))
                                              .Cast<ViewFamilyType>()
                                              .FirstOrDefault(x => x.ViewFamily == ViewFamily.ThreeDimensional);
            return View3D.CreateIsometric(_doc, vft?.Id);
        }

        private List<Mesh> GetMesh(Reference reference)
        {
            using (Transaction t = new Transaction(_doc))
            {
                t.Start(Namee.AlignWithTopographyTransactionName);
                var failOps = t.GetFailureHandlingOptions();
                // Warnings raised while deleting openings are handed to DeleteAllWarnings rather
                // than interrupting the operation.
                failOps.SetFailuresPreprocessor(new DeleteAllWarnings());
                t.SetFailureHandlingOptions(failOps);
                View viewBelowFloor = GetViewBelowFloor();
                var floor = GetElement(reference);
                // Openings are removed before the top faces are read, so the triangulated surface
                // has no holes where inserts or cuts were.
                DeleteOpeningsInFloor(floor, viewBelowFloor);
                var meshes = HostObjectUtils.GetTopFaces(floor as HostObject)
                                  .Select(floor.GetGeometryObjectFromReference)
                                  .Cast<Face>()
                                  .Select(x => x.Triangulate())
                                  .ToList();
                // Rolling back undoes the view, the deletions and any copy from a link; the meshes
                // were already built, so they are still returned.
                t.RollBack();
                return meshes;
            }
        }

        private void DeleteOpeningsInFloor(Element element, View activeView)
        {
            // Only Floor elements are cleaned; roofs and other hosts keep their openings.
            if (element is not Floor floor)
                return;
            IList<ElementId> hostedInserts = floor.FindInserts(true, true, true, true); // окна, двери
            ICollection<ElementId> addedSolidsToFloor = SolidSolidCutUtils.GetCuttingSolids(element);
            ICollection<ElementId> addedVoidsToFloor = InstanceVoidCutUtils.GetCuttingVoidInstances(element);
            BoundingBoxXYZ boundingBox = element.get_BoundingBox(activeView);
            Outline outline = new Outline(boundingBox.Min, boundingBox.Max);
            // Opening elements are found by intersecting with the floor's box in the given view,
            // using a tolerance of 1.0.
            BoundingBoxIntersectsFilter floorBoundingBoxFilter = new BoundingBoxIntersectsFilter(outline, 1.0);
            var openingInHost = new FilteredElementCollector(_doc, activeView.Id)
                                      .WherePasses(floorBoundingBoxFilter)
                                      .OfClass(typeof(Opening))
                                      .ToElementIds();
            // Ids from all four sources are merged and de-duplicated so the same element is not
            // passed to Delete twice.
            var allIds = hostedInserts.Concat(addedSolidsToFloor)
                                      .Concat(addedVoidsToFloor)
                                      .Concat(openingInHost)
                                      .Distinct()
                                      .ToList();
            if (CollectionChecks.HasItems(allIds))
            {
                _doc.Delete(allIds);
                // Regenerating updates the floor geometry before its top faces are read.
                _doc.Regenerate();
            }
        }

        private Element GetElement(Reference reference)
        {
            var element = _doc.GetElement(reference);
            // Host elements are used directly; a reference into a link is resolved by copying the
            // linked element into this document.
            if (element is not RevitLinkInstance linkInst)
                return element;
            return CopyElementFromLink(linkInst, reference);
        }

        private Element CopyElementFromLink(RevitLinkInstance link, Reference reference)
        {
            var doc = link.GetLinkDocument();
            var element = doc.GetElement(reference.LinkedElementId);
            var type = doc.GetElement(element.GetTypeId());
            // Renames any host type that has the linked type's name first, so the copy is not
            // mapped onto the existing host type by the handler below.
            CreateUniqueName(type);
            return CopyElement(link, reference);
        }

        private Element CopyElement(RevitLinkInstance link, Reference reference)
        {
            CopyPasteOptions opt = new CopyPasteOptions();
            opt.SetDuplicateTypeNamesHandler(new DuplicateTypeNamesHandler());
            // The link's total transform places the copy at the linked element's position in host
            // coordinates.
            var pasteIds = ElementTransformUtils.CopyElements(link.GetLinkDocument(),
                                                              new List<ElementId>() {reference.LinkedElementId},
                                                              _doc,
                                                              link.GetTotalTransform(),
                                                              opt);
            return _doc.GetElement(pasteIds.First());
        }

        /// <summary>
        /// Searches host types of the same class and category; if one shares the name, it gets the
        /// first free numeric suffix. Example: with types Slab and Slab0 present, 0 is taken and 1
        /// is free, so the host Slab becomes Slab1.
        /// </summary>
        private void CreateUniqueName(Element element)
        {
            var elementsInSource = new FilteredElementCollector(_doc)
                                 .WhereElementIsElementType()
                                 .Where(x => x.GetType() == element.GetType())
                                 .Where(x => x.Category.Id == element.Category.Id).ToList();
            var elementName = elementsInSource.Find(x => x.Name == element.Name);
            if (elementName == null)
                return;
            int index = Enumerable.Range(0, int.MaxValue).FirstOrDefault(x => elementsInSource.Find(item => item.Name == $"{element.Name + x}") == null);
            elementName.Name = element.Name + index;
        }

        /// <summary>
        /// Each triangle yields three edges, with k wrapping so the third edge runs from vertex 2
        /// back to vertex 0. Edges Revit refuses to build, such as those between coincident
        /// vertices, are skipped by the empty catch.
        /// </summary>
        private List<Line> GetLinesFromMesh(Mesh mesh)
        {
            var lines = new List<Line>();
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                var triangle = mesh.get_Triangle(i);
                var pts = Enumerable.Range(0, 3).Select(x => triangle.get_Vertex(x)).ToList();
                for (int j = 0; j < 3; j++)
                {
                    int k = j == 2 ? 0 : j + 1;
                    try
                    {
                        var line = Line.CreateBound(pts[j], pts[k]);
                        lines.Add(line);
                    }
                    catch { }
                }
            }
            return lines;
        }

        /// <summary>
        /// Commits a Generic Model DirectShape whose wireframe is the mesh's triangle edges; it
        /// works on the doc argument, not _doc.
        /// </summary>
        public void DrawLinesDirectShapes(Document doc, Mesh mesh)
        {
            var lines = GetLinesFromMesh(mesh).Cast<Curve>().ToList();
            using (Transaction t = new Transaction(doc))
            {
                t.Start(Namee.DrawLinesFromMeshForDirectShapesTransactionName);
                WireframeBuilder wireframeBuilder = new WireframeBuilder();
                ElementId catId = new ElementId(BuiltInCategory.OST_GenericModel);
                lines.ForEach(wireframeBuilder.AddCurve);
                DirectShape ds = DirectShape.CreateElement(doc, catId);
                ds.SetShape(wireframeBuilder);
                t.Commit();
            }
        }

        private class DuplicateTypeNamesHandler : IDuplicateTypeNamesHandler
        {
            /// <summary>
            /// Tells the copy to reuse a host type whenever one with the same name already exists.
            /// </summary>
            public DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args)
            {
                return DuplicateTypeAction.UseDestinationTypes;
            }
        }
    }
}
