/*
 * Supplies Revit ISelectionFilter classes for picking; each one decides, per element and per
 * picked reference, whether the pick is allowed. Several match ElementIds against a list given at
 * construction or taken from an alignment's control, vertex or user vertex points. Others accept
 * direct shapes that resolve to a valid alignment, or topography. EditModeSegmentFilter can be
 * switched off through IsEnabled, and it then passes everything until Reset. ViewZoomFilter
 * accepts nothing, but each element check can rebuild ViewInfoRegistry when the active plan view's
 * zoom or direction has changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;

namespace AlignmentCreator; // the tool's own classes: other parts hold global classes of the same name

internal sealed partial class SelectionFilters
{
    public sealed partial class EditModeSegmentFilter : ISelectionFilter
    {
        /// <summary>
        /// May be null; element picks are then refused, while references pass.
        /// </summary>
        private EditMode editMode = default;
        /// <summary>
        /// The three include flags are opt-in extras that AllowElementInternal checks after the
        /// segment test.
        /// </summary>
        private bool includeControlPoints = false;
        private bool includeVertexPoints = false;
        private bool includeElementsFromOtherLink = false;
        /// <summary>
        /// Public switch: while false, both AllowElement and AllowReference pass every element.
        /// </summary>
        public bool IsEnabled = true;
        public EditModeSegmentFilter(EditMode? editMode, bool includeControlPoints = false, bool includeVertexPoints = false, bool includeElementsFromOtherLink = false)
        {
            this.editMode = editMode;
            this.includeControlPoints = includeControlPoints;
            this.includeVertexPoints = includeVertexPoints;
            this.includeElementsFromOtherLink = includeElementsFromOtherLink;
        }
        public bool AllowElement(Element elem)
        {
            // Element picks pass false as the references flag, so elements from other documents
            // can be accepted here when that option is set.
            return AllowElementInternal(elem, false);
        }

        public bool AllowReference(Autodesk.Revit.DB.Reference reference, XYZ position)
        {
            if (!IsEnabled) return true;

            var referenceElement = editMode?.ModeDocument?.GetElement(reference);
            // When the mode or selector is missing the comparison is null, and such an element
            // is treated like one that is not a segment.
            if (editMode?._selector?.IsSegment(referenceElement) != true)
                return true;

            // Default geometry options; the position of the picked geometry object in this list
            // decides the result.
            var geometries = referenceElement.get_Geometry(new Autodesk.Revit.DB.Options()).ToList();

            var indexOf = geometries.IndexOf(referenceElement.GetGeometryObjectFromReference(reference));
            // Rejects the first and last geometry objects of a segment and accepts the rest: with
            // 5 objects, only indices 1 to 3 pass. An object not found gives -1, which passes, and
            // a segment with one or two objects rejects every reference.
            return !indexOf.Equals(0) && !indexOf.Equals(geometries.Count - 1);
        }

        /// <summary>
        /// Passes the edit mode's segments, and its control points and vertex points or elements of
        /// other (linked) documents when the constructor asked for them; a disabled filter passes
        /// everything. The references flag is false for element picks.
        /// </summary>
        private bool AllowElementInternal(Element elem, bool references)
        {
            if (!IsEnabled) return true;
            if (elem == null || editMode == null) return false;
            // Segments pass whatever the include flags say.
            if (editMode._selector?.IsSegment(elem) == true) return true;
            var structure = editMode.Alignment?.Structure;
            // Control points match by the Id of their element; a point with no element never
            // matches.
            if (includeControlPoints && structure?.ControlPoints.Any(c => c.Element?.Id == elem.Id) == true) return true;
            if (includeVertexPoints && structure?.GetAllVertexPoints().Any(v => v.Element?.Id == elem.Id) == true) return true;
            // Last case: an element whose document differs from the mode's document passes, only
            // when that flag is set.
            return includeElementsFromOtherLink && !references && elem.Document != editMode.ModeDocument;
        }

        /// <summary>Turns the filter back on after an edit that switched it off.</summary>
        public void Reset() => IsEnabled = true;
    }
    public sealed class NonBoundaryPointFilter : ISelectionFilter
    {
        private EnvAlignment _alignment = default;
        public NonBoundaryPointFilter(EnvAlignment alignment)
        {
            this._alignment = alignment;
        }
        public bool AllowElement(Element elem)
        {
            // With fewer than three control points, every element is rejected.
            if (_alignment.Structure.ControlPoints.Count < 3) return false;

            var cp = _alignment?.Structure?.ControlPoints?.FirstOrDefault(n => n.Element?.Id == elem?.Id);

            if (cp == null) return false;
            // Only this alignment's control points that are not boundary points pass.
            return !cp.IsBoundary;
        }

        public bool AllowReference(Autodesk.Revit.DB.Reference reference, XYZ position)
        {
            // References always pass; the element test decides.
            return true;
        }
    }
    public sealed class UserVertexFilter : ISelectionFilter
    {
        private EnvAlignment _alignment = default;
        public UserVertexFilter(EnvAlignment alignment)
        {
            this._alignment = alignment;
        }
        public bool AllowElement(Element elem)
        {
            // Passes only elements belonging to the alignment's user vertex points.
            return _alignment.Structure.UserVertexPoints.Any(n => n.Element.Id == elem.Id);
        }

        public bool AllowReference(Autodesk.Revit.DB.Reference reference, XYZ position)
        {
            return true;
        }
    }
    public sealed class DirectShapeFilter : ISelectionFilter
    {
        private Document _document;
        private IList<DirectShape> _directShapes = new List<DirectShape>();
        /// <summary>
        /// Optional extra test for references; when it is null, every reference is rejected.
        /// </summary>
        private readonly Func<Autodesk.Revit.DB.Reference, XYZ, bool>? _filterFunc;

        public DirectShapeFilter(Document document,
            IList<DirectShape> directShapes,
            Func<Autodesk.Revit.DB.Reference, XYZ, bool>? filterFunc)
        {
            _document = document;
            this._directShapes = directShapes;
            this._filterFunc = filterFunc;
        }

        public bool AllowElement(Element elem)
        {
            return _directShapes.Any(n => n.Id == elem.Id);
        }

        public bool AllowReference(Autodesk.Revit.DB.Reference reference, XYZ position)
        {
            // The picked element must be one of the given direct shapes before the extra test
            // runs.
            if (!_directShapes.Any(n => n.Id == _document.GetElement(reference).Id))
                return false;

            return _filterFunc?.Invoke(reference, position) ?? false;
        }

    }
    public sealed class ViewZoomFilter : ISelectionFilter
    {
        private DirectContextServer2 alignmentCreatorUI;
        public ViewZoomFilter(DirectContextServer2 alignmentCreatorUI)
        {
            this.alignmentCreatorUI = alignmentCreatorUI;
        }
        public bool AllowElement(Element elem)
        {
            // Requires a valid active graphical view with a matching open UI view; otherwise it
            // returns false and changes nothing.
            if (alignmentCreatorUI.UiDocument.ActiveGraphicalView?.IsValidObject != true) return false;

            UIView? uIView = alignmentCreatorUI.UiDocument?.GetOpenUIViews().FirstOrDefault(x => x.ViewId == alignmentCreatorUI.UiDocument.ActiveGraphicalView.Id);
            if (uIView?.IsValidObject != true) return false;

            IList<XYZ> viewCorners;
            // Only a stored ViewPlanInfo for the active view is compared; when there is none, the
            // registry is rebuilt for all open views.
            ViewInfo? viewInfo = ViewInfoRegistry.ViewInfos.Where(x => x.GetType() == typeof(ViewPlanInfo)).FirstOrDefault(x => x.ViewId == alignmentCreatorUI.UiDocument.ActiveGraphicalView.Id);
            if (viewInfo != null)
            {
                viewCorners = new List<XYZ>();
                try
                {
                    // If reading the zoom corners throws, the list stays empty and the check
                    // returns false without rebuilding.
                    viewCorners = uIView.GetZoomCorners();
                }
                catch { }

                if (!viewCorners.Any())
                {
                    return false;
                }

                // The width is the distance from the first to the last zoom corner, the same way
                // CornerDistance is stored.
                var width = viewCorners.First().DistanceTo(viewCorners.Last());
                var viewDirection = (alignmentCreatorUI.Document.GetElement(uIView.ViewId) as Autodesk.Revit.DB.View).ViewDirection;
                // Rebuilds when the width differs after rounding to 6 decimals, the view direction
                // changed, or the first corner moved by at least ShortCurveTolerance. For example,
                // widths 10.0000004 and 10.0000001 both round to 10.000000 and count as equal.
                if (!Math.Round(width, 6).Equals(Math.Round(viewInfo.CornerDistance, 6)) ||
                    !viewInfo.ViewDirection.IsAlmostEqualTo(viewDirection) ||
                    viewInfo.ViewCorners.First().DistanceTo(viewCorners.First()) >= GeometrySettings.ShortCurveTolerance)
                {
                    ViewInfoRegistry.SetupUIViewZoomCorners(alignmentCreatorUI.UiDocument, null);
                }
            }
            else
            {
                ViewInfoRegistry.SetupUIViewZoomCorners(alignmentCreatorUI.UiDocument, null);
            }

            // Every element is rejected, so this filter never completes a pick.
            return false;
        }

        public bool AllowReference(Autodesk.Revit.DB.Reference reference, XYZ position)
        {
            return false;
        }
    }
    public sealed class AlignmentShapeFilter : ISelectionFilter
    {
        public AlignmentShapeFilter()
        {
        }
        public bool AllowElement(Element elem)
        {
            var ad = elem as DirectShape;
            // Accepts a direct shape only when AlignmentFactory resolves it to an alignment whose
            // element is still valid.
            return ad != null && AlignmentFactory.Get(ad)?.Element()?.IsValidObject == true;
        }

        public bool AllowReference(Autodesk.Revit.DB.Reference reference, XYZ position)
        {
            return true;
        }
    }
    public sealed class TopographyFilter : ISelectionFilter
    {
        public TopographyFilter()
        {
        }
        public bool AllowElement(Element elem)
        {
            // Besides TopographySurface, elements are also matched by the runtime type name held
            // as a hidden string.
            return elem is TopographySurface || elem.GetType().Name.Equals(ResourceStrings.rg(102811023));
        }

        public bool AllowReference(Autodesk.Revit.DB.Reference reference, XYZ position)
        {
            return true;
        }
    }
    public sealed class AlignmentValidShapeFilter : ISelectionFilter
    {
        public AlignmentValidShapeFilter()
        {
        }
        public bool AllowElement(Element elem)
        {
            var ds = elem as DirectShape;
            // Same test as AlignmentShapeFilter.
            return ds != null && AlignmentFactory.Get(ds)?.Element()?.IsValidObject == true;
        }

        public bool AllowReference(Autodesk.Revit.DB.Reference reference, XYZ position)
        {
            return true;
        }
    }
    public sealed class ElementIdFilter : ISelectionFilter
    {
        /// <summary>
        /// Ids to accept. The constructor taking a list of ids keeps the caller's list, so later
        /// changes to that list affect the filter.
        /// </summary>
        protected List<ElementId> ElementIds = new List<ElementId>();
        /// <summary>
        /// References pass or fail as a whole through this flag; only elements are matched by Id.
        /// </summary>
        public bool AllowReferences = true;
        public ElementIdFilter(ElementId elementId)
        {
            ElementIds = new List<ElementId> { elementId };
        }
        public ElementIdFilter(Element element)
        {
            ElementIds = new List<ElementId> { element.Id };
        }
        public ElementIdFilter(List<ElementId> HostIds)
        {
            this.ElementIds = HostIds;
        }
        public ElementIdFilter(List<Element> elements)
        {
            ElementIds = elements.Select(x => x.Id).ToList();
        }
        public bool AllowElement(Element elem)
        {
            // Matches by ElementId equality, so an empty list rejects every element.
            return ElementIds.Any(x => x.Equals(elem.Id));
        }
        public bool AllowReference(Autodesk.Revit.DB.Reference reference, XYZ position)
        {
            return AllowReferences;
        }
    }
}
