/*
 * Draws a box solid around a picked element's geometry in each open view, where the reference may
 * point into a linked model, and can place those boxes in the model. The constructor gathers the
 * open views and builds a solid for each view where the element is shown. Create then turns each
 * solid into a generic-model DirectShape, makes it transparent, and hides it in every other open
 * view, so each view shows only its own box. Create adds elements and hides them in views, so it
 * has to run inside an open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS
{
    internal class BoundingBoxElement
    {
        private readonly UIDocument _uiDoc;
        /// <summary>
        /// Holds entries only for views where a solid was built. Views where the category is hidden
        /// or there is no geometry get no key, and Create skips them.
        /// </summary>
        private readonly Dictionary<View, Solid?> _viewToSolidDict;
        /// <summary>
        /// Create fills this with one id per DirectShape it makes, in the order of the views.
        /// </summary>
        private IList<ElementId>? _dirShapeIds;
        private readonly Document _doc;
        private readonly IList<View> _views;
        public Reference Reference { get; }
        public IList<ElementId> DirShapeIds => _dirShapeIds;
        public bool IsValid { get; }

        public BoundingBoxElement(UIDocument uiDoc, Reference reference)
        {
            _viewToSolidDict = new Dictionary<View, Solid?>();
            _uiDoc = uiDoc;
            _dirShapeIds = new List<ElementId>();
            _doc = uiDoc.Document;
            _views = GetViews();
            Reference = reference;
            foreach (var view in _views)
            {
                var solid = CreateSolid(view);
                if (solid != null)
                {
                    _viewToSolidDict.Add(view, solid);
                }
            }

            IsValid = _viewToSolidDict != null;
        }

        private IList<View> GetViews()
        {
            IList<UIView> views = _uiDoc.GetOpenUIViews();
            // OfType drops any open UI view whose id does not resolve to a View element.
            var elements = views.Select(s => s.ViewId).Select(_doc.GetElement).OfType<View>().ToList();
            return elements;
        }

        private Solid? CreateSolid(View view)
        {

            if (!IsCategoryVisible(view))
            {
                return null;
            }

            var boundingBox = GetBoundingBox(view);

            if (boundingBox is null)
            {
                return null;
            }

            // The bounding box comes from the linked document's own coordinates. Setting the
            // link's total transform here replaces the box's own transform, so CreateSolidFromBB
            // places the solid in host coordinates. For an element that is not a link, the
            // identity transform leaves the box unchanged.
            var transform = GetTransform();
            boundingBox.Transform = transform;
            return CreateSolidFromBB(boundingBox);
        }

        /// <summary>
        /// Judges visibility from the graphics style of this element's geometry in the view. It
        /// counts as hidden if there is no geometry or no style, and as visible if the view cannot
        /// hide the category. Otherwise it is visible unless the view hides that category.
        /// </summary>
        private bool IsCategoryVisible(View view)
        {
            GeometryElement? ge = _doc.GetElement(Reference).get_Geometry(new Options() { View = view });

            if (ge is null)
            {
                return false;
            }

            if (ge.GraphicsStyleId.Equals(ElementId.InvalidElementId))
            {
                return false;
            }

            var graphicsStyle = (GraphicsStyle)_doc.GetElement(ge.GraphicsStyleId);
            if (!view.CanCategoryBeHidden(graphicsStyle.GraphicsStyleCategory.Id))
            {
                return true;
            }

            return !view.GetCategoryHidden(graphicsStyle.GraphicsStyleCategory.Id);
        }

        /// <summary>
        /// Builds a rectangle at Min.Z from the box's X and Y extents, extrudes it up along Z, and
        /// applies bbox.Transform. For example, Min.Z = 0 and Max.Z = 2 give an extrusion of 12
        /// units. Any exception returns null, such as Line.CreateBound rejecting a zero-width side.
        /// </summary>
        private Solid? CreateSolidFromBB(BoundingBoxXYZ bbox)
        {
            try
            {
                var point1 = new XYZ(bbox.Min.X, bbox.Min.Y, bbox.Min.Z);
                var point2 = new XYZ(bbox.Max.X, bbox.Min.Y, bbox.Min.Z);
                var point3 = new XYZ(bbox.Max.X, bbox.Max.Y, bbox.Min.Z);
                var point4 = new XYZ(bbox.Min.X, bbox.Max.Y, bbox.Min.Z);
                //Расширяет все BoundingBox
                var z = bbox.Max.Z - bbox.Min.Z + 10;
                var line1 = Line.CreateBound(point1, point2);
                var line2 = Line.CreateBound(point2, point3);
                var line3 = Line.CreateBound(point3, point4);
                var line4 = Line.CreateBound(point4, point1);
                List<Curve> curves = new List<Curve>();
                curves.Add(line1);
                curves.Add(line2);
                curves.Add(line3);
                curves.Add(line4);
                var curveLoop = CurveLoop.Create(curves);
                var solid = SolidUtils.CreateTransformed(
                    GeometryCreationUtilities.CreateExtrusionGeometry(
                    new List<CurveLoop>
                    {
                            curveLoop
                    },
                    XYZ.BasisZ,
                    z),
                bbox.Transform);
                return solid;
            }
            catch
            {
                // ignored
            }
            return null;
        }

        /// <summary>
        /// A link instance needs its total transform so that linked geometry lines up with the host
        /// model.
        /// </summary>
        private Transform GetTransform()
        {
            if (_doc.GetElement(Reference) is RevitLinkInstance RevitLinkInstance) 
                return RevitLinkInstance.GetTotalTransform();
            else
                return Transform.Identity;
        }

        private BoundingBoxXYZ? GetBoundingBox(View view)
        {
            // For a link instance, the geometry is read from the linked element named by
            // LinkedElementId in the link's document. A null from get_Geometry makes the result
            // null.
            var element = _doc.GetElement(Reference);
            if (element is RevitLinkInstance RevitLinkInstance)
            {
                return RevitLinkInstance.GetLinkDocument()
                .GetElement(Reference.LinkedElementId)
                .get_Geometry(new()
                {
                    View = view
                })?.GetBoundingBox();
            }
            else
            {
                return element.get_Geometry(new()
                {
                    View = view
                })?.GetBoundingBox();
            }
        }

        public void Create()
        {
            foreach (var view in _views)
            {
                if (_viewToSolidDict.TryGetValue(view, out var value))
                {
                    if (value == null) { continue; }

                    // Only views that have a dictionary entry get a shape. Each shape goes in the
                    // generic model category.
                    DirectShape ds = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
                    IoCContainer.ResolveMain<IInterfaceManager>().SetOvverridesForTransparentSolid(ds);
                    ds.SetShape(new List<GeometryObject>() { value });
                    _dirShapeIds.Add(ds.Id);
                    // Every other open view hides this shape, so a view never shows another view's
                    // box.
                    HideOnOtherViews(_views.Except(new List<View>() { view }).ToList(), ds);
                }
            }
        }

        /// <summary>
        /// Skips views where the shape cannot be hidden or is already hidden. An exception in one
        /// view is swallowed, so the remaining views are still handled.
        /// </summary>
        private void HideOnOtherViews(IList<View> views, DirectShape directShape)
        {
            foreach (var view in views)
            {
                try
                {
                    if (!directShape.CanBeHidden(view))
                    {
                        continue;
                    }

                    if (directShape.IsHidden(view))
                    {
                        continue;
                    }

                    view.HideElements(new List<ElementId>() { directShape.Id });
                }
                catch
                {

                }
            }
        }
    }
}
