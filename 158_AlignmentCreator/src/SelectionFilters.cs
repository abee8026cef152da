/*
 * Provides Revit selection filters, a change-notifying view model, a static cache of open-view
 * zoom state, failure-handling hooks and a tolerance-based point comparer. Each filter implements
 * ISelectionFilter and decides what can be picked by element id membership, element type or
 * alignment structure. Most filters accept every reference, but the segment filter limits
 * references to interior geometry objects. ActiveViewFilter and ViewInfoCollector share
 * ViewInfoCollector.viewInfos: the collector rebuilds that list from the open UI views, and the
 * filter compares the active floor plan's current zoom against it, triggering a rebuild when it
 * has changed. The failure handlers delete warnings and then resolve or pass through chosen
 * built-in failures so that transactions can still commit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Geometry;
using AlignmentCreator.Visual;

internal sealed partial class SelectionFilters
{
    public SelectionFilters()
    {
    }

    public sealed partial class SegmentInteriorFilter : ISelectionFilter
    {
        /// <summary>
        /// Supplies bvf and _selector, which AllowReference uses to resolve the picked element and
        /// classify it.
        /// </summary>
        private EditMode editMode;
        /// <summary>
        /// Only when this is true (and IsFilterEnabled is true) does AllowReference restrict
        /// references at all.
        /// </summary>
        private bool checkSegmentInterior = false;
        private bool optionTwo = false;
        private bool optionThree = false;
        /// <summary>
        /// Public and mutable, so callers can switch reference checking off without building a new
        /// filter.
        /// </summary>
        public bool IsFilterEnabled = true;
        public SegmentInteriorFilter(EditMode editMode, bool checkSegmentInterior = false, bool optionTwo = false, bool optionThree = false)
        {
            this.editMode = editMode;
            this.checkSegmentInterior = checkSegmentInterior;
            this.optionTwo = optionTwo;
            this.optionThree = optionThree;
        }

        public bool AllowElement(Element elem)
        {
            return this.sz(elem, false);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            Element element;
            bool allowed;
            List<GeometryObject> geometry;
            bool? isSegment;
            bool isInterior;
            // When either switch is off, every reference passes.
            if (!(this.IsFilterEnabled && this.checkSegmentInterior))
                return true;
            // Null-conditional chains yield null when editMode, bvf or _selector is missing, and a
            // null isSegment then lets the reference through.
            element = this.editMode?.bvf?.GetElement(reference);
            isSegment = this.editMode?._selector?.IsSegment(element);
            // Only segments are restricted; any other element, or an element that cannot be
            // classified, is accepted.
            if (isSegment != true)
                return true;
            // Geometry is read with default Options, and the referenced object's position in that
            // list decides the result.
            geometry = element.get_Geometry(new Options()).ToList();
            int index = geometry.IndexOf(element.GetGeometryObjectFromReference(reference));
            // The first and last geometry objects are rejected. For example, with five objects,
            // indexes 0 and 4 fail and 1 to 3 pass. If the referenced object is not in the list,
            // the index is -1, which passes unless the list is empty.
            isInterior = index != 0 && index != geometry.Count - 1;
            allowed = isInterior;
            return allowed;
        }
    }

    public sealed class BoundaryControlPointFilter : ISelectionFilter
    {
        private EnvAlignment alignment;
        public BoundaryControlPointFilter(EnvAlignment alignment)
        {
            this.alignment = alignment;
        }

        public bool AllowElement(Element elem)
        {
            // With fewer than three control points, no point is selectable.
            if (this.alignment.Structure.ControlPoints.Count < 3)
                return false;
            var controlPoint = this.alignment?.Structure?.ControlPoints?.FirstOrDefault(x => x.ControlPointId.Id.Equals(elem.Id));
            // Elements that are not control points of this alignment are rejected.
            if (controlPoint is null)
                return false;
            // Only non-boundary control points pass.
            return !controlPoint.IsBoundary;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }

    public sealed class DirectShapeSelectionFilter : ISelectionFilter
    {
        private Document document;
        /// <summary>
        /// Holds the caller's list, so later changes the caller makes to it affect filtering.
        /// </summary>
        private IList<DirectShape> directShapes = new List<DirectShape>();
        private Func<Reference, XYZ, bool> allowReference;
        public DirectShapeSelectionFilter(Document document, IList<DirectShape> directShapes, Func<Reference, XYZ, bool> allowReference)
        {
            this.document = document;
            this.directShapes = directShapes;
            this.allowReference = allowReference;
        }

        public bool AllowElement(Element elem)
        {
            // Element checks compare ids only, so any element whose id is in the list passes.
            return this.directShapes.Any(x => x.Id.Equals(elem.Id));
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            var element = this.document.GetElement(reference);
            // References must also belong to a listed shape before the callback is consulted.
            if (!this.directShapes.Any(x => x.Id.Equals(element.Id)))
                return false;
            // A null callback rejects every reference.
            return this.allowReference?.Invoke(reference, position) ?? false;
        }
    }

    public sealed class ActiveViewFilter : ISelectionFilter
    {
        private RenderingServer renderingServer;
        public ActiveViewFilter(RenderingServer renderingServer)
        {
            this.renderingServer = renderingServer;
        }

        /// <summary>
        /// Always returns false, so nothing is picked through this filter. Each call is used to
        /// keep ViewInfoCollector.viewInfos in step with the active view's zoom and direction.
        /// </summary>
        public bool AllowElement(Element elem)
        {
            // A missing or invalid active graphical view stops the check without refreshing the
            // cache.
            if (!this.renderingServer.ActiveUIDocument.ActiveGraphicalView?.IsValidObject ?? true)
                return false;
            UIView uiView;
            uiView = this.renderingServer.ActiveUIDocument.GetOpenUIViews().FirstOrDefault(x => x.ViewId.Equals(this.renderingServer.ActiveUIDocument.ActiveGraphicalView.Id));
            if (!uiView?.IsValidObject ?? true)
                return false;
            ViewInfo viewInfo;
            // Only floor plan entries are matched, so for any other view type the else branch
            // rebuilds the whole cache on every call.
            viewInfo = ViewInfoCollector.viewInfos.Where(x => x.UIView.ViewId.Equals(uiView.ViewId)).FirstOrDefault(x => x.View.ViewType == ViewType.FloorPlan);
            if (viewInfo is object)
            {
                IList<XYZ> corners;
                corners = new List<XYZ>();
                try
                {
                    // GetZoomCorners failures are swallowed and leave the list empty, which
                    // returns without a refresh.
                    corners = uiView.GetZoomCorners();
                }
                catch
                {
                }

                if (!corners.Any())
                    return false;
                double cornerDistance;
                XYZ viewDirection;
                // The diagonal between the two zoom corners measures the zoom level.
                cornerDistance = corners.First().DistanceTo(corners.Last());
                viewDirection = (this.renderingServer.ActiveDocument.GetElement(uiView.ViewId) as View).ViewDirection;
                bool viewChanged;
                // The view counts as changed if the diagonal differs after rounding to six
                // decimals, if the direction differs, or if the first corner moved by at least
                // ShortCurveTolerance. For example, diagonals of 100.0000004 and 100.0000001 both
                // round to 100.0 and count as equal.
                viewChanged = Math.Round(cornerDistance, 6) != Math.Round(viewInfo.CornerDistance, 6) || !viewInfo.ViewDirection.IsAlmostEqualTo(viewDirection) || viewInfo.ViewCorners.First().DistanceTo(corners.First()) >= GeometrySettings.ShortCurveTolerance;
                // Null is passed for the view list, so the cache is rebuilt from all open UI
                // views.
                if (viewChanged)
                    ViewInfoCollector.CollectViewInfos(this.renderingServer.ActiveUIDocument, null);
            }
            else
            {
                ViewInfoCollector.CollectViewInfos(this.renderingServer.ActiveUIDocument, null);
            }

            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // Rejects every reference as well, so the filter allows no selection at all.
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
            DirectShape shape;
            shape = elem as DirectShape;
            if (shape is object)
                return AlignmentFactory.Get(shape)?.Element().IsValidObject ?? false;
            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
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
            // Besides TopographySurface, accepts elements whose runtime type name equals a
            // resource string, matching a type by name without referencing it directly.
            return elem is Autodesk.Revit.DB.Architecture.TopographySurface || elem.GetType().Name.Equals(ResourceStrings.rg(102811023));
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }

    public sealed class VertexPointFilter : ISelectionFilter
    {
        private EnvAlignment alignment;
        public VertexPointFilter(EnvAlignment alignment)
        {
            this.alignment = alignment;
        }

        public bool AllowElement(Element elem)
        {
            // Matches on the ids of the alignment's user vertex points, so any other element is
            // rejected.
            return this.alignment.Structure.UserVertexPoints.Any(x => x.ProfileVertexPointId.Id.Equals(elem.Id));
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }

    public sealed class ElementIdFilter : ISelectionFilter
    {
        protected List<ElementId> elementIds = new List<ElementId>();
        /// <summary>
        /// Public and mutable: when set to false, every reference is rejected, even for listed
        /// elements.
        /// </summary>
        public bool AllowAnyReference = true;
        public ElementIdFilter(ElementId id)
        {
            this.elementIds = new List<ElementId>() { id };
        }

        public ElementIdFilter(Element elem)
        {
            this.elementIds = new List<ElementId>() { elem.Id };
        }

        public ElementIdFilter(List<ElementId> ids)
        {
            // Keeps the caller's list, so later additions or removals by the caller change what
            // passes.
            this.elementIds = ids;
        }

        public ElementIdFilter(List<Element> elements)
        {
            this.elementIds = elements.Select(x => x.Id).ToList();
        }

        public bool AllowElement(Element elem)
        {
            return this.elementIds.Any(x => x.Equals(elem.Id));
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return this.AllowAnyReference;
        }
    }

    public sealed class AlignmentShapeValidityFilter : ISelectionFilter
    {
        public AlignmentShapeValidityFilter()
        {
        }

        public bool AllowElement(Element elem)
        {
            // Same test as AlignmentShapeFilter, written as one pattern-matching expression.
            return elem is DirectShape shape && AlignmentFactory.Get(shape)?.Element().IsValidObject == true;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}

internal sealed class NotifyingViewModel : INotifyPropertyChanged
{
    private string currentAlignmentName = string.Empty;
    public NotifyingViewModel()
    {
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public string CurrentAlignmentName
    {
        get
        {
            return this.currentAlignmentName;
        }

        set
        {
            this.currentAlignmentName = value;
            // Raises the event on every assignment, even when the value has not changed. The
            // property name comes from a resource string.
            RaisePropertyChanged(ResourceStrings.rg(102803390));
        }
    }
}

internal static class ViewInfoCollector
{
    /// <summary>
    /// Shared by ActiveViewFilter, which reads it, and by CollectViewInfos, which replaces it
    /// wholesale.
    /// </summary>
    public static List<ViewInfo> viewInfos = new List<ViewInfo>();
    public static void CollectViewInfos(UIDocument uido, IList<UIView> views)
    {
        // A new list is assigned before collecting, so readers holding the old list keep their
        // snapshot.
        viewInfos = new List<ViewInfo>();
        // A null or empty views argument means all open UI views of the document are collected.
        if (!views?.Any() ?? true)
            views = uido.GetOpenUIViews();
        foreach (UIView view in views)
            CollectViewInfo(uido, view);
    }

    private static void CollectViewInfo(UIDocument uido, UIView uiView)
    {
        // Any exception discards only this view's entry. The entry is added last, so a failure
        // partway through never leaves a half-filled ViewInfo.
        try
        {
            ViewInfo viewInfo;
            viewInfo = new ViewInfo();
            viewInfo.UIView = uiView;
            viewInfo.ViewCorners = uiView.GetZoomCorners();
            // The diagonal between the first and last zoom corners is stored for later comparison
            // in ActiveViewFilter.
            viewInfo.CornerDistance = viewInfo.ViewCorners.First().DistanceTo(viewInfo.ViewCorners.Last());
            View view;
            view = uido.Document.GetElement(uiView.ViewId) as View;
            viewInfo.View = view;
            viewInfo.ViewDirection = view.ViewDirection;
            viewInfos.Add(viewInfo);
        }
        catch (Exception)
        {
        }
    }
}

internal static partial class FailureHandling
{
    /// <summary>
    /// Failures whose presence sets the processing result to ProceedWithCommit.
    /// </summary>
    private static List<FailureDefinitionId> continuableFailures = new List<FailureDefinitionId>() { BuiltInFailures.SiteFailures.PointNotInSurface, BuiltInFailures.InaccurateFailures.InaccurateSketchLine };
    /// <summary>
    /// Sketch no-loop failures that ProcessFailures resolves directly.
    /// </summary>
    private static List<FailureDefinitionId> resolvableFailures = new List<FailureDefinitionId>() { BuiltInFailures.SketchFailures.NoLoops, BuiltInFailures.SketchFailures.NoLoopsError, BuiltInFailures.SketchFailures.NoLoopsPath3d };
    private static List<FailureDefinitionId> deletableWarnings = new List<FailureDefinitionId>();
    /// <summary>
    /// Handler for the FailuresProcessing event. Args must be FailuresProcessingEventArgs, because
    /// it is cast and used without a null check.
    /// </summary>
    public static void ProcessFailures(object sender, EventArgs args)
    {
        FailuresAccessor accessor;
        FailuresProcessingEventArgs processingArgs;
        processingArgs = args as FailuresProcessingEventArgs;
        accessor = processingArgs.GetFailuresAccessor();
        // Warnings are deleted first, so the loop below mostly sees non-warning failures.
        accessor.DeleteAllWarnings();
        List<FailureMessageAccessor> messages;
        messages = accessor.GetFailureMessages().ToList();
        bool isResolvable;
        bool isContinuable;
        bool isDeletable;
        foreach (FailureMessageAccessor message in messages)
        {
            // Definitions are compared by Guid in all three lists.
            Guid definitionGuid = message.GetFailureDefinitionId().Guid;
            isResolvable = resolvableFailures.Exists((FailureDefinitionId definition) => definitionGuid.Equals(definition.Guid));
            if (isResolvable)
            {
                // Resolvable failures take priority, and a resolved message is not checked against
                // the other lists.
                accessor.ResolveFailure(message);
            }
            else
            {
                isContinuable = continuableFailures.Exists((FailureDefinitionId definition) => definitionGuid.Equals(definition.Guid));
                if (isContinuable)
                {
                    processingArgs.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
                }
                else
                {
                    isDeletable = deletableWarnings.Exists((FailureDefinitionId definition) => definitionGuid.Equals(definition.Guid));
                    if (isDeletable)
                        accessor.DeleteWarning(message);
                }
            }
        }
    }

    internal sealed partial class FailuresPreprocessor : IFailuresPreprocessor
    {
        private Document document = null;
        public FailuresPreprocessor()
        {
        }

        /// <summary>
        /// Deletes all warnings, then resolves only NoLoops sketch failures. If there are none,
        /// processing continues normally.
        /// </summary>
        public FailureProcessingResult PreprocessFailures(FailuresAccessor fa)
        {
            fa.DeleteAllWarnings();
            IList<FailureMessageAccessor> messages;
            messages = fa.GetFailureMessages();
            List<FailureMessageAccessor> noLoopMessages;
            // Here the definition ids are compared directly, unlike the Guid comparisons in
            // ProcessFailures.
            noLoopMessages = messages.Where(x => x.GetFailureDefinitionId().Equals(BuiltInFailures.SketchFailures.NoLoops)).ToList();
            if (!CollectionUtilities.AnyItems(noLoopMessages))
                return FailureProcessingResult.Continue;
            vb(vb(noLoopMessages));
            // All matching messages are resolved together before ProceedWithCommit is returned.
            fa.ResolveFailures(noLoopMessages);
            return FailureProcessingResult.ProceedWithCommit;
        }
    }

    internal sealed class NoOpPreprocessor : IFailuresPreprocessor
    {
        public NoOpPreprocessor()
        {
        }

        /// <summary>
        /// Leaves every failure and warning untouched and lets Revit handle them as usual.
        /// </summary>
        public FailureProcessingResult PreprocessFailures(FailuresAccessor fa)
        {
            IList<FailureMessageAccessor> messages;
            messages = fa.GetFailureMessages();
            messages.Any();
            return FailureProcessingResult.Continue;
        }
    }

    internal sealed class ResolvingPreprocessor : IFailuresPreprocessor
    {
        public ResolvingPreprocessor()
        {
        }

        public FailureProcessingResult PreprocessFailures(FailuresAccessor fa)
        {
            fa.DeleteAllWarnings();
            IList<FailureMessageAccessor> messages;
            messages = fa.GetFailureMessages();
            List<FailureMessageAccessor> matchingMessages;
            // Matches one extrusion failure by Guid and resolves every occurrence of it after all
            // warnings are deleted.
            matchingMessages = messages.Where(x => x.GetFailureDefinitionId().Guid.Equals(BuiltInFailures.ExtrusionFailures.AlertToo_Common_PareTargetSolidIsNull.Guid)).ToList();
            if (!CollectionUtilities.AnyItems(matchingMessages))
                return FailureProcessingResult.Continue;
            fa.ResolveFailures(matchingMessages);
            return FailureProcessingResult.ProceedWithCommit;
        }
    }
}

internal sealed class XyzComparer : IEqualityComparer<XYZ>
{
    public XyzComparer()
    {
    }

    public bool Equals(XYZ x, XYZ y)
    {
        // Uses IsAlmostEqualTo with its default tolerance.
        return x.IsAlmostEqualTo(y);
    }

    /// <summary>
    /// Because every point shares one hash, HashSet and Distinct fall back to Equals for each pair.
    /// Results depend on order: if A is close to B and B is close to C, but A is not close to C,
    /// then Distinct over A, B, C keeps A and C.
    /// </summary>
    public int GetHashCode(XYZ obj)
    {
        // Tolerance-based equality is not transitive, so no coordinate-based hash can stay
        // consistent with it; every point shares one hash code.
        return 0;
    }
}
