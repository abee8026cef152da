/*
 * Builds, for each view open in the UI, a box-shaped solid that wraps one referenced element as it
 * appears in that view. The constructor goes through the open views and keeps only those where
 * CanUseView accepts the element's geometry. For each kept view it takes the bounding box of the
 * element's geometry in that view, applies the link transform when the reference is a linked
 * instance, and extrudes the box outline into a solid. HideInViews hides a DirectShape in the
 * given views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// 선택된 요소를 뷰마다 감싸는 3D Solid를 갖고 있는 객체
/// </summary>
internal sealed class ViewSolidBuilder
{
    private readonly Reference                                _reference;
    private readonly UIDocument                               _uiDocument;
    /// <summary>
    /// Only views that yielded a solid are added here; rejected views are left out rather than
    /// mapped to null.
    /// </summary>
    private readonly Dictionary<View, Solid>                  _viewSolids;
    private          IList<ElementId>                         _hiddenElementIds = new List<ElementId>();
    private readonly Document                                 _document;
    private readonly IList<View>                              _openViews;
    private readonly bool                                     _isValid;

    #region 생성자

    public ViewSolidBuilder(UIDocument uiDocument, Reference reference)
    {
        _viewSolids = new Dictionary<View, Solid>();
        _reference = reference;
        _uiDocument = uiDocument;
        _document = uiDocument.Document;
        _openViews = GetOpenViews();
        foreach (var view in _openViews) {
            var solid = CreateSolid(view);
            if (solid != null) {
                _viewSolids.Add(view, solid);
            }
        }
        _isValid = _viewSolids != null;
    }

    #endregion

    public Reference GetReference()
    {
        return _reference;
    }

    public IList<ElementId> GetHiddenElementIds()
    {
        return _hiddenElementIds;
    }

    public bool IsValid => _isValid;

    #region Private Methds

    /// <summary>
    /// 열린 뷰를 목록으로 반환
    /// </summary>
    /// <returns>열린 뷰 </returns>
    private IList<View> GetOpenViews()
    {
        // Each open UI view's ViewId is resolved to its element, and any element that is not a
        // View is dropped.
        return _uiDocument.GetOpenUIViews()
                  .Select(x => x.ViewId)
                  .Select(_document.GetElement)
                  .OfType<View>()
                  .ToList();
    }

    private Solid CreateSolid(View view)
    {
        if (!CanUseView(view)) {
            return null;
        }
        var boundingBox = GetBoundingBox(view);
        if (boundingBox == null) {
            return null;
        }
        Transform transform = GetLinkTransform();
        // The link transform replaces the box's own transform, so for an element that is not a
        // link the solid is built with Identity.
        boundingBox.Transform = transform;
        return CreateSolid(boundingBox);
    }

    private bool CanUseView(View view)
    {
        // The referenced element's geometry is queried in the view; a null result or a missing
        // graphics style rejects the view.
        GeometryElement geometry = _document.GetElement(GetReference()).get_Geometry(new Options { View = view });
        if (geometry == null) {
            return false;
        }
        if (geometry.GraphicsStyleId.Equals(ElementId.InvalidElementId)) {
            return false;
        }
        var style = _document.GetElement(geometry.GraphicsStyleId);
        // If the view cannot hide the style's id at all, the element counts as visible; otherwise
        // the view is usable only while that id is not hidden.
        if (!(view.CanCategoryBeHidden(style.Id))) {
            return true;
        }
        if ((view.GetCategoryHidden(style.Id))) {
            return false;
        }
        return true;
    }

    private Solid CreateSolid(BoundingBoxXYZ boundingBox)
    {
        try {
            var min = new XYZ(boundingBox.Min.X, boundingBox.Min.Y, boundingBox.Min.Z);
            var point = new XYZ(boundingBox.Max.X, boundingBox.Min.Y, boundingBox.Min.Z);
            var point2 = new XYZ(boundingBox.Max.X, boundingBox.Max.Y, boundingBox.Min.Z);
            var point3 = new XYZ(boundingBox.Min.X, boundingBox.Max.Y, boundingBox.Min.Z);
            var l = Line.CreateBound(min, point);
            var l2 = Line.CreateBound(point, point2);
            var l3 = Line.CreateBound(point2, point3);
            var l4 = Line.CreateBound(point3, min);
            var list = new List<Curve>();
            list.Add(l);
            list.Add(l2);
            list.Add(l3);
            list.Add(l4);
            // Height is the box's Z extent plus a small fixed margin; for example, Min.Z 0 and
            // Max.Z 3 give an extrusion of a little over 3 upward along BasisZ from the rectangle
            // at Min.Z.
            double num = boundingBox.Max.Z - boundingBox.Min.Z + 5.0 * 0.00065616797900262466;
            CurveLoop curveLoop = CurveLoop.Create(list);
            return SolidUtils.CreateTransformed(GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { curveLoop }, XYZ.BasisZ, num), boundingBox.Transform);
        } catch {
            return null;
        }
    }

    private Transform GetLinkTransform()
    {
        var linkInstance = _document.GetElement(GetReference()) as RevitLinkInstance;
        return linkInstance == null ? Transform.Identity : linkInstance.GetTotalTransform();
    }

    private BoundingBoxXYZ GetBoundingBox(View view)
    {
        var element = _document.GetElement(GetReference());
        var linkInstance = element as RevitLinkInstance;
        // For a linked instance the box comes from the linked element, found by LinkedElementId in
        // the link document; null geometry gives a null box, which makes CreateSolid return null.
        return linkInstance == null ? element.get_Geometry(new Options { View = view })?.GetBoundingBox() : linkInstance.GetLinkDocument().GetElement(GetReference().LinkedElementId).get_Geometry(new Options { View = view })?.GetBoundingBox();
    }

    /// <summary>
    /// 볼륨을 표현하는 직접 모양 요소를 보기에 숨깁니다.
    /// </summary>
    /// <param name="views">여러 개의 View</param>
    /// <param name="directShape">볼륨과 동일한 모양을 갖는 DirectShape</param>
    private void HideInViews(IList<View> views, DirectShape directShape)
    {
        foreach (var view in views) {
            try {
                // Views where the shape cannot be hidden, or where it is already hidden, are
                // skipped. An exception in one view is swallowed so that the remaining views are
                // still processed.
                if (!directShape.CanBeHidden(view)) continue;

                if (directShape.IsHidden(view)) continue;

                view.HideElements(new List<ElementId> { directShape.Id });
            } catch { }
        }
    }

    #endregion
}
