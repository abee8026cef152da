/*
 * Temporarily swaps the work plane of a 3D view for a horizontal sketch plane, and restores the
 * earlier state afterwards. The constructor records the view, its document, its current sketch
 * plane and its first dependent sketch-grid element (_fence). Activate first sets a vertical plane
 * while the view looks straight down. It then sets a horizontal plane at a height from
 * _Get3DViewPlaneOriginOffset, clamped into the section box and the cutoff box, restores the saved
 * orientation and deletes helper elements. Reset puts back the sketch plane, grid spacing and
 * overrides. Revit requires an open transaction for these model changes.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using JetBrains.Annotations;
using VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS;

internal sealed partial class SketchPlaneController : ISketchPlaneFactory
{
    public SketchPlaneController
        ([NotNull, ItemNotNull] View3D view3D
            )
    {
        _view3D = view3D;
        _document = view3D.Document;
        _sketchPlane = view3D.SketchPlane;

        // _GetFence returns the first dependent element in the sketch-grid category, or null when
        // the view has none.
        _fence = _GetFence(view3D);

        SetIsActivated(false);
    }

    #region Fields

    [CanBeNull]
    private ViewOrientation3D _view3DOrientation;

    /// <summary>
    /// Holds the helper elements made during Activate, which DeleteHelperElements removes. It stays
    /// null before Activate.
    /// </summary>
    [ItemNotNull]
    private IList<ElementId> _originPlanesConstraintElements;

    [NotNull]
    private readonly View3D _view3D;

    [NotNull]
    private readonly Document _document;

    [CanBeNull]
    private readonly SketchPlane _sketchPlane;

    [CanBeNull]
    private OverrideGraphicSettings _fenceGraphicSettings;

    [CanBeNull]
    private readonly Element _fence;

    /// <summary>
    /// Holds the grid spacing that _HideFence reads before overwriting it. When no value was read
    /// it is null, and _ResetFenceOffset then does nothing.
    /// </summary>
    [CanBeNull]
    private double? _fenceOffset;

    #endregion


    #region Public methods

    public void Activate()
    {
        // The order matters: _InitializeSketchPlane saves the orientation that
        // _InitializeOriginPlanesHelpers later restores.
        _InitializeSketchPlane();
        _InitializeOriginPlanesHelpers();
        _HideFence();
        SetIsActivated(true);
    }

    private void _InitializeSketchPlane()
    {
        // This plane is vertical and passes through the origin. The horizontal plane set in
        // _InitializeOriginPlanesHelpers replaces it.
        var plane = Plane.CreateByNormalAndOrigin(_GetPlaneBasisZ(),
            XYZ.Zero);
        var sketchPlane = SketchPlane.Create(_document, plane);
        _InitializeViewOrientation();

        _view3D.SketchPlane = sketchPlane;
    }

    [NotNull]
    private XYZ _GetPlaneBasisZ()
    {
        // Compares the normalized view direction with +X and -X. A view looking along (0,0,-1)
        // gets BasisX; one looking along (-1,0,0) gets BasisY.
        var isXOriginPlane = !_view3D.ViewDirection.Normalize().Equals(XYZ.BasisX) && !_view3D.ViewDirection.Normalize()
            .Equals(XYZ.BasisX.Negate());
        var planeBasisZ = isXOriginPlane ? XYZ.BasisX : XYZ.BasisY;

        return planeBasisZ;
    }

    private void _InitializeViewOrientation()
    {
        _view3DOrientation = _view3D.GetOrientation();
        // Keeps the eye position but sets up to +Y and forward to -Z, so the view looks straight
        // down while the vertical plane is assigned.
        var orientationInXYZ = new ViewOrientation3D
            (_view3DOrientation.EyePosition, XYZ.BasisY, XYZ.BasisZ.Negate());
        _view3D.SetOrientation
            (orientationInXYZ);
    }

    private void _InitializeOriginPlanesHelpers()
    {
        var sketchPlane = _GetSketchPlane();

        // The helpers exist only until DeleteHelperElements runs at the end of this method, so the
        // new sketch plane is assigned while they are present.
        _originPlanesConstraintElements = _CreateHelperElements();

        _view3D.ShowActiveWorkPlane();

        _view3D.SketchPlane = sketchPlane;

        _view3D.SetOrientation(_view3DOrientation);

        DeleteHelperElements();
    }

    [CanBeNull]
    private SketchPlane _GetSketchPlane()
    {
        Plane plane = null;
        var planeOriginZ = _GetPlaneOriginZ();
        // The plane is horizontal (normal +Z) at the clamped height, with X and Y of its origin at
        // zero.
        plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, planeOriginZ));

        var sketchPlane = SketchPlane.Create(_document, plane);

        return sketchPlane;
    }

    private double _GetPlaneOriginZ()
    {
        var originOffset = _GetPlaneOriginOffset();
        var filteredOffset = _FilterOffset(originOffset);

        return filteredOffset;
    }

    private double _FilterOffset(double offset)
    {
        var offsetInFence = _FilterOffsetByFence(offset);
        // Clamping runs against the section box first and the view cutoff box second, so the
        // cutoff result wins when both apply.
        var filteredOffset = _FilterOffsetByViewCutoff(offsetInFence);

        return filteredOffset;
    }

    private double _FilterOffsetByViewCutoff(double offset)
    {
        if (_IsViewCutoffActive() == false)
        {
            return offset;
        }

        // The element referenced by this view parameter supplies the cutoff box, measured in this
        // view.
        var viewCutoffLevelId = _view3D.get_Parameter
            (BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP).AsElementId();
        var boundingBoxXYZ = _document.GetElement(viewCutoffLevelId).get_BoundingBox(_view3D);
        if (boundingBoxXYZ == null)
        {
            return offset;
        }

        var minZ = boundingBoxXYZ.Min.Z;
        var maxZ = boundingBoxXYZ.Max.Z;
        // The bounds are exclusive: an offset equal to minZ or maxZ counts as outside.
        if (offset > minZ && offset < maxZ)
        {
            return offset;
        }

        const double inset = 0.01;
        // Any value outside moves just below the top. With a box from Z 0 to 10, an offset of 4
        // stays, while 12, -3 or 0 become 9.99.
        var filteredOffset = maxZ - inset;

        return filteredOffset;
    }

    private bool _IsViewCutoffActive()
    {
        var viewCutoffActive = !_view3D.get_Parameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP)
            .AsElementId().Equals(ElementId.InvalidElementId);

        return viewCutoffActive;
    }

    private double _FilterOffsetByFence(double offset)
    {
        if (_IsFenceActive() == false)
        {
            return offset;
        }

        var boundingBox = _GetFenceWithoutBoundsBoundingBox();
        if (boundingBox == null)
        {
            return offset;
        }

        var fenceMinZ = boundingBox.Min.Z;
        var fenceMaxZ = boundingBox.Max.Z;
        if (offset > fenceMinZ && offset < fenceMaxZ)
        {
            return offset;
        }

        const double inset = 0.01;
        var filteredOffset = fenceMaxZ - inset;

        return filteredOffset;
    }

    [CanBeNull]
    private BoundingBoxXYZ _GetFenceWithoutBoundsBoundingBox()
    {
        // A view-scoped collector returns only elements visible in the view, so this finds a
        // section box shown there.
        var sf3dElementCollector = new FilteredElementCollector(_document, _view3D.Id);
        var fence = sf3dElementCollector.OfCategory(BuiltInCategory.OST_SectionBox)
            .FirstOrDefault();
        if (fence == null)
        {
            // As a fallback, takes the first section box in the document that is hidden in this
            // view, and unhides it just long enough to read its box.
            fence = new FilteredElementCollector(_document)
                .OfCategory(BuiltInCategory.OST_SectionBox).Where(_Predicate).FirstOrDefault();
            _view3D.UnhideElements(new List<ElementId> { fence.Id });
            fence.Document.Regenerate();
            var boundingBoxXYZ = fence.get_BoundingBox(_view3D);
            _view3D.HideElements(new List<ElementId> { fence.Id });
            fence.Document.Regenerate();

            return boundingBoxXYZ;
        }

        return fence.get_BoundingBox(_view3D);
    }

    private bool _IsFenceActive()
    {
        var isSectionBoxActive = _view3D.IsSectionBoxActive;

        return isSectionBoxActive;
    }

    private double _GetPlaneOriginOffset()
    {
        var offset = _Get3DViewPlaneOriginOffset();

        return offset;
    }

    public void ExpandBoundsToPoint
        ([NotNull] BoundingBoxXYZ boundingBoxXYZ, [NotNull] XYZ P1)
    {
        // Grows the box in place by component-wise min and max. Box (0,0,0)-(1,1,1) with point
        // (2,-1,0.5) becomes (0,-1,0)-(2,1,1).
        boundingBoxXYZ.Min = new XYZ(System.Math.Min(boundingBoxXYZ.Min.X, P1.X), System.Math.Min(boundingBoxXYZ.Min.Y, P1.Y),
                System.Math.Min(boundingBoxXYZ.Min.Z, P1.Z));

        boundingBoxXYZ.Max = new XYZ(System.Math.Max(boundingBoxXYZ.Max.X, P1.X), System.Math.Max(boundingBoxXYZ.Max.Y, P1.Y),
                System.Math.Max(boundingBoxXYZ.Max.Z, P1.Z));
    }

    public void ExpandBoundsToBox
        ([NotNull] BoundingBoxXYZ boundingBoxXYZ, [NotNull] BoundingBoxXYZ P1)
    {
        ExpandBoundsToPoint(boundingBoxXYZ, P1.Min);
        ExpandBoundsToPoint(boundingBoxXYZ, P1.Max);
    }

    [NotNull]
    [ItemNotNull]
    private IList<XYZ> _CreateHelpers()
    {
        // With a section box active, this gives two points just inside its corners; otherwise it
        // gives six points at ±29999 on the axes.
        var helperNodes = _IsFenceActive() ?
            _CreateHelpersAroundFence() : _CreateHelpersAtOrigin();

        return helperNodes;
    }

    [NotNull]
    [ItemNotNull]
    private IList<XYZ> _CreateHelpersAroundFence()
    {
        var fenceBoundingBox = _GetFenceWithoutBoundsBoundingBox();
        // Each point moves 0.1 along the unit diagonal. For Min (0,0,0) and Max (3,4,0) the unit
        // diagonal is (0.6,0.8,0), which gives (0.06,0.08,0) and (2.94,3.92,0).
        var fenceDiagonalNormalized = (fenceBoundingBox.Max - fenceBoundingBox.Min).Normalize();

        IList<XYZ> helpersAroundFence = new List<XYZ>
        {
            fenceBoundingBox.Min + fenceDiagonalNormalized * 0.1,
            fenceBoundingBox.Max - fenceDiagonalNormalized * 0.1
        };

        return helpersAroundFence;
    }

    [NotNull]
    [ItemNotNull]
    private IList<XYZ> _CreateHelpersAtOrigin()
    {
        IList<XYZ> helpersAtOrigin = new List<XYZ>
        {
            new XYZ(0, 0, -29999),
            new XYZ(-29999, 0, 0),
            new XYZ(0, 29999, 0),
            new XYZ(29999, 0, 0),
            new XYZ(0, -29999, 0),
            new XYZ(0, 0, 29999)
        };

        return helpersAtOrigin;
    }

    private void _HideFence()
    {
        if (_fence == null)
        {
            return;
        }

        // Saves the grid spacing and then sets it to 1e10. If the parameter is missing, both steps
        // are skipped and _fenceOffset stays null.
        var fenceOffsetParameter = _fence.get_Parameter(BuiltInParameter.SKETCH_GRID_SPACING_PARAM);
        _fenceOffset = fenceOffsetParameter?.AsDouble();
        fenceOffsetParameter?.Set(10_000_000_000.0);
    }

    public void Reset()
    {
        // Undoes Activate: brings back the original sketch plane and the override settings for
        // _fence, hides the work plane and restores the saved grid spacing.
        _ResetSketchPlane();
        _ResetGraphics();
        _view3D.HideActiveWorkPlane();
        _ResetFenceOffset();
    }

    private void _ResetSketchPlane()
    {
        _view3D.SketchPlane = _sketchPlane;
    }

    private void _ResetFenceOffset()
    {
        if (_fenceOffset == null)
        {
            return;
        }

        if (_fence == null)
        {
            return;
        }

        var parameter = _fence.get_Parameter(BuiltInParameter.SKETCH_GRID_SPACING_PARAM);
        if (_fenceOffset != null && parameter != null)
        {
            parameter.Set(_fenceOffset.Value);
        }
    }

    private void _ResetGraphics()
    {
        if (_fence == null)
        {
            return;
        }

        // Overrides are applied only when _fence exists and the view accepts graphics overrides.
        if (_view3D.AreGraphicsOverridesAllowed() == false)
        {
            return;
        }

        _view3D.SetElementOverrides(_fence.Id, _fenceGraphicSettings);
    }

    public void Hide()
    {
        _view3D.HideActiveWorkPlane();
    }

    public void ResetViewSettings()
    {
        IList<ElementId> reset3DViewElements = _Get3DViewResetElements();

        if (reset3DViewElements.Any() == false)
        {
            return;
        }

        _view3D.HideElements(reset3DViewElements);
    }


    private IList<ElementId> _Get3DViewResetElements()
    {
        // Collects the sketch-grid elements in this view, other than _fence, that can be hidden
        // and are not yet hidden.
        var hiddenSketchPlane = new FilteredElementCollector(_document, _view3D.Id)
            .OfCategory(BuiltInCategory.OST_IOSSketchGrid).Where(_Predicate2).Where(_Predicate3).Where(_Predicate4)
            .Select(_GetElementId).ToList();

        return hiddenSketchPlane;
    }

    public bool IsActivated { get; private set; }

    private void SetIsActivated(bool value)
    {
        IsActivated = value;
    }

    #endregion

    #region | CODE FROM OTHER PLACES |


    [CanBeNull]
    private Element _GetFence([NotNull] View view)
    {
        // Filters dependent elements to the sketch-grid category and returns null when none exist.
        var fence = view.GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_IOSSketchGrid))
            .Select(_document.GetElement).FirstOrDefault();

        return fence;
    }

    public void DeleteHelperElements()
    {
        // Relies on the list assigned in _InitializeOriginPlanesHelpers. An empty list leaves the
        // document untouched.
        if (_originPlanesConstraintElements.Any() == false)
        {
            return;
        }

        _document.Delete(_originPlanesConstraintElements);
    }

    private bool _IsVisibleOrRevealed(Element p_element)
    {
        // True while the view reveals hidden elements, or when the element is not hidden in this
        // view.
        return _view3D.IsInTemporaryViewMode(TemporaryViewMode.RevealHiddenElements) || !p_element.IsHidden(_view3D);
    }

    private bool _Predicate(Element p_element)
    {
        // Selects elements hidden in this view; used to find a hidden section box.
        return p_element.IsHidden(_view3D);
    }

    [CanBeNull]
    private BoundingBoxXYZ _GetElementBoundingBox([NotNull] Element p_element)
    {
        return p_element.get_BoundingBox(_view3D);
    }

    [CanBeNull]
    private BoundingBoxXYZ _MergeBoundingBoxes([NotNull] BoundingBoxXYZ p_textnoteBoundingBoxXyz,
        [NotNull] BoundingBoxXYZ p_pointElementBoundingBox)
    {
        ExpandBoundsToBox(p_textnoteBoundingBoxXyz, p_pointElementBoundingBox);

        return p_textnoteBoundingBoxXyz;
    }

    private bool _Predicate2(Element p_element)
    {
        // Keeps _fence out of the elements that ResetViewSettings hides.
        return p_element.Id != _fence?.Id;
    }

    private bool _Predicate3(Element p_element)
    {
        return p_element.CanBeHidden(_view3D);
    }

    private bool _Predicate4(Element p_element)
    {
        return !p_element.IsHidden(_view3D);
    }

    private ElementId _GetElementId(Element p_element)
    {
        return p_element.Id;
    }

    #endregion

}
