/*
 * Builds temporary box shapes around the referenced element, one per open view, so a user can pick
 * the element by clicking its box. The constructor gathers the open views. For each view where the
 * element's category is visible and its view-specific geometry has a bounding box, it precomputes
 * an extruded solid in host coordinates. Create then turns each stored solid into a generic-model
 * DirectShape, records its id and hides it in the other open views. Creating elements this way
 * needs an open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS
{
    internal class BoundingBoxElement
    {
        private readonly UIDocument _uiDoc;
        /// <summary>
        /// Holds a solid only for views where CreateSolid returned one; Create uses key presence to
        /// decide which views get a shape.
        /// </summary>
        private readonly Dictionary<View, Solid> _viewToSolidDict;
        /// <summary>
        /// Filled by Create with one DirectShape id per view that has a solid, in the order of
        /// _views.
        /// </summary>
        private IList<ElementId> _dirShapeIds;
        private readonly Document _doc;
        private readonly IList<View> _views;
        public Reference Reference { get; }
        public IList<ElementId> DirShapeIds => _dirShapeIds;
        public bool IsValid { get; }

        public BoundingBoxElement(UIDocument uiDoc, Reference reference)
        {
            _viewToSolidDict = new Dictionary<View, Solid>();
            _dirShapeIds = new List<ElementId>();
            Reference = reference;
            _uiDoc = uiDoc;
            _doc = uiDoc.Document;
            // The same view list drives both the solids built here and the hiding done later in
            // Create.
            _views = GetViews();
            foreach (View view in _views)
            {
                Solid solid = CreateSolid(view);
                if (solid != null) _viewToSolidDict.Add(view, solid);
            }
            IsValid = _viewToSolidDict != null;
        }

        private IList<View> GetViews()
        {
            IList<UIView> uiViews = _uiDoc.GetOpenUIViews();
            // Maps each open UI view to its View element; OfType drops any id that does not
            // resolve to a View.
            return uiViews.Select(s => s.ViewId).Select(_doc.GetElement).OfType<View>().ToList();
        }

        private Solid CreateSolid(View view)
        {
            if (!IsCategoryVisible(view)) return null;
            BoundingBoxXYZ bbox = GetBoundingBox(view);
            if (bbox == null) return null;
            // For a linked element the box is in the link's coordinates, so the link instance's
            // total transform carries the solid into the host model; otherwise identity leaves it
            // unchanged.
            Transform transform = GetTransform();
            bbox.Transform = transform;
            return CreateSolidFromBB(bbox);
        }

        private bool IsCategoryVisible(View view)
        {
            // Reads the referenced element's geometry as this view displays it; for a link this is
            // the link instance itself, and the category of its graphics style decides visibility.
            GeometryElement geoElement = _doc.GetElement(Reference).get_Geometry(new Options{View = view});
            if (geoElement == null) return false;
            if (geoElement.GraphicsStyleId.Equals(ElementId.InvalidElementId)) return false;
            var subCategory = ((GraphicsStyle)_doc.GetElement(geoElement.GraphicsStyleId)).GraphicsStyleCategory;
            // Categories that cannot be hidden in the view are always treated as visible; otherwise
            // the view's hidden state decides.
            if (!view.CanCategoryBeHidden(subCategory.Id)) return true;
            return view.GetCategoryHidden(subCategory.Id) == false;
        }

        private Solid CreateSolidFromBB(BoundingBoxXYZ bbox)
        {
            try
            {
                // Builds the bottom rectangle at Min.Z from the box's X and Y extents; the box
                // transform is applied only in the final step.
                var p0 = new XYZ(bbox.Min.X, bbox.Min.Y, bbox.Min.Z);
                var p1 = new XYZ(bbox.Max.X, bbox.Min.Y, bbox.Min.Z);
                var p2 = new XYZ(bbox.Max.X, bbox.Max.Y, bbox.Min.Z);
                var p3 = new XYZ(bbox.Min.X, bbox.Max.Y, bbox.Min.Z);
                var l0 = Line.CreateBound(p0, p1);
                var l1 = Line.CreateBound(p1, p2);
                var l2 = Line.CreateBound(p2, p3);
                var l3 = Line.CreateBound(p3, p0);
                var curves = new List<Curve> { l0, l1, l2, l3 };
                // 50 mm converted to Revit's internal feet (304.8 mm per foot), about 0.164 ft, so
                // a box 1 ft tall is extruded about 1.164 ft.
                var offset = 50/304.8;
                var zValue = (bbox.Max.Z - bbox.Min.Z) + offset;
                var curveLoop = CurveLoop.Create(curves);
                // Extrudes the rectangle upward along Z by that height, then applies the box
                // transform to place it in host coordinates.
                var solid = SolidUtils.CreateTransformed(GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { curveLoop }, XYZ.BasisZ, zValue), bbox.Transform);
                return solid;
            }
            catch
            {
                return null;
            }
        }

        private Transform GetTransform()
        {
            if (_doc.GetElement(Reference) is not RevitLinkInstance linkInstance) return Transform.Identity;
            return linkInstance.GetTotalTransform();
        }

        private BoundingBoxXYZ GetBoundingBox(View view)
        {
            Element elem = _doc.GetElement(Reference);
            // For a non-link element its own geometry is bounded; null geometry gives a null box,
            // and CreateSolid then returns null.
            if (elem is not RevitLinkInstance linkInstance) return elem.get_Geometry(new Options { View = view })?.GetBoundingBox();
            // For a link, the linked element is looked up by LinkedElementId inside the link
            // document, so its box is in link coordinates.
            return linkInstance.GetLinkDocument().GetElement(Reference.LinkedElementId).get_Geometry(new Options { View = view })?.GetBoundingBox();
        }

        public void Create()
        {
            foreach (View view in _views)
            {
                // Views without a stored solid get no shape.
                if (!_viewToSolidDict.ContainsKey(view)) continue;
                DirectShape directShape = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
                directShape.SetShape(new List<GeometryObject> { _viewToSolidDict[view] });
                // Styles the shape through the interface manager's transparent-solid overrides.
                UltimateTopographyEditTool.IoC.IoCContainer.ResolveMain<IInterfaceManager>().SetOvverridesForTransparentSolid(directShape);
                _dirShapeIds.Add(directShape.Id);
                // Hiding the shape in every other open view means each view shows only the box
                // built from its own view geometry.
                HideOnOtherViews(_views.Except(new List<View>{view}).ToList(), directShape);
            }
        }
        private void HideOnOtherViews(IList<View> views, DirectShape directShape)
        {
            foreach (View view in views)
            {
                try
                {
                    // Skips views where hiding is not allowed or is already in effect; the empty
                    // catch keeps one failing view from stopping the rest.
                    if (!directShape.CanBeHidden(view)) continue;
                    if (directShape.IsHidden(view)) continue;
                    view.HideElements(new List<ElementId> { directShape.Id });
                }
                catch {}
            }
        }
    }
}
