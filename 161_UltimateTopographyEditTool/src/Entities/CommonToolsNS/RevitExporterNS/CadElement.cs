/*
 * Wraps one imported CAD instance, placed in the host model or inside a Revit link, together with
 * its geometry split into CadLayerGroup objects per layer. Each constructor resolves the document
 * that owns the import and the transform into host coordinates, then hands them to every layer
 * group. CreateBoxOnEveryView builds a padded box-shaped DirectShape per view around that view's
 * layer geometry and hides it in the other given views. Selection flags set by
 * ChangeLayersSelection decide what RehideElements and HideAllElements ask each layer group to do.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS.MVVM.ViewModel;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS
{
    internal class CadElement
    {
        private readonly Document _hostDoc;
        public Reference Reference { get; }
        public IList<CadLayerGroup> Layers { get; }
        public List<ElementId> DirectcShapesIds { get; set; }
        /// <summary>
        /// Groups the elements by LayerId and gives every layer group one combined transform from
        /// CAD-local coordinates to host coordinates.
        /// </summary>
        public CadElement(Document hostDoc, IGrouping<Reference, CadGeomElement> group)
        {
            _hostDoc = hostDoc;
            Reference = group.Key;
            Document instanceDoc = GetInstanceDoc();
            Transform instanceTransform = GetInstanceTransform();
            Transform linkTransform = GetLinkTransform();
            // The instance transform is applied first, then the link transform; for an import
            // placed directly in the host the link transform is identity, so the result equals the
            // import's own total transform.
            var transform = linkTransform * instanceTransform;
            List<CadGeomElement> cadGeomElements = group.ToList();
            Layers = cadGeomElements.GroupBy(x => x.LayerId).Select(s => new CadLayerGroup(s, instanceDoc, _hostDoc, transform)).ToList();
            DirectcShapesIds = new List<ElementId>();
        }

        /// <summary>
        /// Groups by graphic style reference with ReferenceComparer and passes only the link
        /// transform plus the reference; DirectcShapesIds is not set here and stays null until
        /// CreateBoxOnEveryView assigns it.
        /// </summary>
        public CadElement(Document hostDoc, IGrouping<Reference, VisibilityResult> group)
        {
            _hostDoc = hostDoc;
            Reference = group.Key;
            Document instanceDoc = GetInstanceDoc();
            Transform linkTransform = GetLinkTransform();
            var ungroupedVisibilityResults = group.ToList();
            Layers = ungroupedVisibilityResults.GroupBy(x => x.GraphicStylereference, new ReferenceComparer()).Select(s => new CadLayerGroup(s, instanceDoc, _hostDoc, linkTransform, Reference)).ToList();
        }

        /// <summary>
        /// For a direct import, returns its total transform; for a link instance, finds the import
        /// inside the link document by LinkedElementId; any other element gives null.
        /// </summary>
        private Transform GetInstanceTransform()
        {
            Element rvtElement = _hostDoc.GetElement(Reference);
            ImportInstance import = rvtElement as ImportInstance;
            if (import != null)
            {
                return import.GetTotalTransform();
            }


            if (!(rvtElement is RevitLinkInstance rvtLink)) return null;
            if (!(rvtLink.GetLinkDocument().GetElement(Reference.LinkedElementId) is ImportInstance linkImport)) return null;
            var transform = linkImport.GetTotalTransform();

            return transform;
        }
        /// <summary>
        /// The link's document when the reference resolves to a RevitLinkInstance, otherwise the
        /// host document.
        /// </summary>
        private Document GetInstanceDoc()
        {
            Element rvtElement = _hostDoc.GetElement(Reference);
            if (!(rvtElement is RevitLinkInstance rvtLink))
            {
                return _hostDoc;
            }

            Document cadDoc = rvtLink.GetLinkDocument();
            return cadDoc;
        }

        /// <summary>
        /// Identity for non-link references, so multiplying by it changes nothing.
        /// </summary>
        private Transform GetLinkTransform()
        {
            Element rvtElement = _hostDoc.GetElement(Reference);
            if (!(rvtElement is RevitLinkInstance rvtLink))
            {
                return Transform.Identity;
            }

            var transform = rvtLink.GetTotalTransform();
            return transform;
        }

        /// <summary>
        /// Creates elements in the host document, so it must run inside an open transaction. Views
        /// whose layers give no geometry, or whose solid fails, are skipped, so the returned list
        /// can be shorter than views. The result also replaces DirectcShapesIds.
        /// </summary>
        public IList<ElementId> CreateBoxOnEveryView(IList<View> views)
        {
            DirectShape directShape = default;
            var directShapesIds = new List<ElementId>();
            foreach (View view in views)
            {
                directShape = CreateBBOnView(view);
                if (directShape == null)
                    continue;

                // Hiding the new shape in every other view leaves each view showing only the box
                // built for it.
                HideOnViews(directShape, views.Where(x => x != view).ToList());
                SetTransparency(directShape, view);


                directShapesIds.Add(directShape.Id);
            }

            DirectcShapesIds = directShapesIds;
            return directShapesIds;
        }
        /// <summary>
        /// Sets surface transparency to 0, fully opaque, only where the view allows overrides.
        /// </summary>
        private void SetTransparency(DirectShape directShape, View view)
        {
            if (!view.AreGraphicsOverridesAllowed()) return;
            OverrideGraphicSettings elementOverrides = view.GetElementOverrides(directShape.Id);
            if (elementOverrides == null)
                return;
            elementOverrides.SetSurfaceTransparency(0);
            view.SetElementOverrides(directShape.Id, elementOverrides);
        }

        private void HideOnViews(DirectShape directShape, List<View> views)
        {
            foreach (View view in views)
            {
                if (!directShape.CanBeHidden(view)) continue;
                if (directShape.IsHidden(view)) continue;
                view.HideElements(new List<ElementId> { directShape.Id });
            }
        }

        private DirectShape CreateBBOnView(View view)
        {
            // Geometry from all layers is pooled, so one box encloses every layer visible in this
            // view.
            var geomObjects = Layers.SelectMany(s => s.CollectGeomObjectByView(view)).ToList();
            BoundingBoxXYZ box = GetBBox(geomObjects);
            if (box == null)
                return null;
            Solid solid = CreateSolidFromBB(box);
            if (solid == null)
                return null;
            var directShape = DirectShape.CreateElement(_hostDoc, new ElementId(BuiltInCategory.OST_GenericModel));
            directShape.SetShape(new List<GeometryObject> { solid });
            return directShape;
        }


        /// <summary>
        /// Builds an axis-aligned box from the tessellated points, padded by 7 on every side; X
        /// values 10 to 20 give minX 3 and maxX 27. Returns null when no points exist.
        /// </summary>
        private BoundingBoxXYZ GetBBox(IList<GeometryObject> geomObjects)
        {
            IList<XYZ> points = TesselateGeomObjects(geomObjects);
            if (!points.Any())
                return null;
            var minX = points.Min(s => s.X) - 7;
            var maxX = points.Max(s => s.X) + 7;
            var minY = points.Min(s => s.Y) - 7;
            var maxY = points.Max(s => s.Y) + 7;
            var minZ = points.Min(s => s.Z) - 7;
            var maxZ = points.Max(s => s.Z) + 7;
            var min = new XYZ(minX, minY, minZ);
            var max = new XYZ(maxX, maxY, maxZ);
            BoundingBoxXYZ bBox = new BoundingBoxXYZ()
            {
                Min = min,
                Max = max
            };
            return bBox;
        }

        /// <summary>
        /// Draws the box's bottom rectangle at Min.Z and extrudes it up by the box height plus 5;
        /// with Min.Z 0 and Max.Z 14 the height is 19. The 7-unit padding keeps every rectangle
        /// edge at least 14 long. Any exception yields null, which CreateBBOnView treats as no box.
        /// </summary>
        private Solid CreateSolidFromBB(BoundingBoxXYZ bbox)
        {
            XYZ pnt1;
            XYZ pnt2;
            XYZ pnt3;
            XYZ pnt4;
            Line edge1;
            Line edge2;
            Line edge3;
            Line edge4;
            double d;
            CurveLoop baseLoop;
            Solid mySolid;
            try
            {

                pnt1 = new XYZ(bbox.Min.X, bbox.Min.Y, bbox.Min.Z);
                pnt2 = new XYZ(bbox.Max.X, bbox.Min.Y, bbox.Min.Z);
                pnt3 = new XYZ(bbox.Max.X, bbox.Max.Y, bbox.Min.Z);
                pnt4 = new XYZ(bbox.Min.X, bbox.Max.Y, bbox.Min.Z);
                edge1 = Line.CreateBound(pnt1, pnt2);
                edge2 = Line.CreateBound(pnt2, pnt3);
                edge3 = Line.CreateBound(pnt3, pnt4);
                edge4 = Line.CreateBound(pnt4, pnt1);
                d = 5;
                double height = bbox.Max.Z - bbox.Min.Z + d;
                baseLoop = CurveLoop.Create(new List<Curve>() { edge1, edge2, edge3, edge4 });
                // The extrusion is moved by the box's own Transform, which is identity for a box
                // created as in GetBBox.
                mySolid = SolidUtils.CreateTransformed(GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { baseLoop }, XYZ.BasisZ, height), bbox.Transform);
            }
            catch
            {
                mySolid = null;
            }
            return mySolid;
        }

        private IList<XYZ> TesselateGeomObjects(IList<GeometryObject> geomObjects)
        {
            return geomObjects.SelectMany(TesselateGeomObject).ToList();
        }

        /// <summary>
        /// Only curves and polylines add points; any other geometry returns an empty list and does
        /// not affect the box.
        /// </summary>
        private IList<XYZ> TesselateGeomObject(GeometryObject geometryObject)
        {
            var curve = geometryObject as Curve;
            if (curve != null)
                return curve.Tessellate();

            var polyLine = geometryObject as PolyLine;
            return polyLine != null ? polyLine.GetCoordinates() : new List<XYZ>();
        }

        /// <summary>
        /// One list entry per layer group, in the order of Layers.
        /// </summary>
        public IList<ListViewElement> CollectListViewElements()
        {
            return Layers.Select(s => new ListViewElement(s)).ToList();
        }

        /// <summary>
        /// Layers whose LayerId is absent from the list become deselected, so the list fully
        /// replaces the previous selection.
        /// </summary>
        public void ChangeLayersSelection(IList<ElementId> selectedLayerIds)
        {
            foreach (CadLayerGroup layerGroup in Layers)
            {
                layerGroup.IsSelected = selectedLayerIds.Contains(layerGroup.LayerId);
            }
        }

        /// <summary>
        /// Selected layers get their elements created, unselected ones get theirs hidden.
        /// </summary>
        public void RehideElements()
        {
            foreach (CadLayerGroup layerGroup in Layers)
            {
                if (layerGroup.IsSelected)
                {
                    layerGroup.CreateElements();
                }
                else
                {
                    layerGroup.HideElements();

                }
            }
        }

        /// <summary>
        /// Hides only the selected layers' elements and leaves the selection flags as they are.
        /// </summary>
        public void HideAllElements()
        {
            foreach (CadLayerGroup layerGroup in Layers)
            {
                if (layerGroup.IsSelected)
                {
                    layerGroup.HideElements();
                }
            }
        }
    }
}
