/*
 * Collects the add-in's supporting pieces: failure preprocessors that Revit calls while a
 * transaction commits, a picking mode that turns a chosen DirectShape into an alignment and hands
 * it to edit mode, a view model that pushes a curve type or dialog settings into every
 * multi-selected vertex, a helper that posts custom warnings, and small geometry value types.
 * Shared state sits in static fields. UIControlHandler's EscSentProgrammatically flag ends the
 * pick loop in LineCreationMode.Start. AlignmentStatesManager's initial and active states are set
 * at the end of Start, and its undo and redo stacks are emptied only when an alignment was built.
 * The view model guards its own setters with flags, so nested sets during a refresh are dropped
 * and programmatic syncs skip applying the type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Extensions;

namespace AlignmentCreator; // the tool's own classes: other parts hold global classes of the same name

public static partial class FailureEventHandlers
{
    /// <summary>
    /// Failure ids that GeometryFailurePreprocessor leaves in the accessor instead of resolving;
    /// when these are the only messages left, it returns Continue.
    /// </summary>
    private static List<Autodesk.Revit.DB.FailureDefinitionId> _ignoredSiteFailures = new List<Autodesk.Revit.DB.FailureDefinitionId>
    {
        Autodesk.Revit.DB.BuiltInFailures.SiteFailures.PointNotInSurface,
        Autodesk.Revit.DB.BuiltInFailures.InaccurateFailures.InaccurateSketchLine,
    };

    private static List<Autodesk.Revit.DB.FailureDefinitionId> _sketchLoopFailures = new List<Autodesk.Revit.DB.FailureDefinitionId>
    {
        Autodesk.Revit.DB.BuiltInFailures.SketchFailures.NoLoops,
        Autodesk.Revit.DB.BuiltInFailures.SketchFailures.NoLoopsError,
        Autodesk.Revit.DB.BuiltInFailures.SketchFailures.NoLoopsPath3d,
    };

    /// <summary>
    /// Empty, so TransactionSuccessPreprocessor's filter keeps every message that survives
    /// DeleteAllWarnings and resolves them all.
    /// </summary>
    private static List<Autodesk.Revit.DB.FailureDefinitionId> _ignoredTransactionFailures =
        new List<Autodesk.Revit.DB.FailureDefinitionId>();

    internal sealed partial class GeometryFailurePreprocessor : Autodesk.Revit.DB.IFailuresPreprocessor
    {
        /// <summary>
        /// While _document is null, the lookup in ProcessFailures finds no elements, so
        /// FailurePoints is set to an empty list.
        /// </summary>
        private Autodesk.Revit.DB.Document _document = null;

        /// <summary>
        /// Replaced on each PreprocessFailures call that finds failures to resolve; it holds the
        /// LocationPoint of each failing element, in the order of the distinct element ids.
        /// </summary>
        public List<Autodesk.Revit.DB.XYZ> FailurePoints { get; set; }

        /// <summary>The elements the failures name.</summary>
        private List<Autodesk.Revit.DB.ElementId> ProcessFailures(List<Autodesk.Revit.DB.FailureMessageAccessor> failures)
            => failures.SelectMany(f => f.GetFailingElementIds()).Distinct().ToList();

        /// <summary>Keeps where the failing elements stand (their location points) in FailurePoints.</summary>
        private List<Autodesk.Revit.DB.XYZ> ProcessFailures(List<Autodesk.Revit.DB.ElementId> elementIds)
        {
            // Missing elements and elements located by something other than a point, such as a
            // curve, are skipped, so the list can be shorter than elementIds.
            FailurePoints = elementIds
                .Select(id => (_document?.GetElement(id)?.Location as Autodesk.Revit.DB.LocationPoint)?.Point)
                .Where(p => p != null)
                .ToList();
            return FailurePoints;
        }

        /// <summary>
        /// Warnings go first; of the remaining messages, those in _ignoredSiteFailures are left
        /// alone, the positions of the others' failing elements are recorded, and those others are
        /// resolved before the commit continues.
        /// </summary>
        public Autodesk.Revit.DB.FailureProcessingResult PreprocessFailures(Autodesk.Revit.DB.FailuresAccessor failuresAccessor)
        {
            failuresAccessor.DeleteAllWarnings();

            var failureMessages = failuresAccessor.GetFailureMessages();

            // Only the remaining messages are filtered, so what reaches this list is what Revit
            // did not delete as a warning, such as errors.
            var failures = failureMessages
                .Where(fa => !_ignoredSiteFailures.Contains(fa.GetFailureDefinitionId()))
                .ToList();

            // Continue lets Revit go on with its normal processing of whatever is left, including
            // the ignored site and sketch-line failures.
            if (!failures.Any())
                return Autodesk.Revit.DB.FailureProcessingResult.Continue;

            // The inner call gathers the distinct failing element ids of the remaining messages;
            // the outer call turns them into FailurePoints.
            ProcessFailures(ProcessFailures(failures));

            failuresAccessor.ResolveFailures(failures);

            // Returning ProceedWithCommit after ResolveFailures makes Revit run failure processing
            // again before the commit.
            return Autodesk.Revit.DB.FailureProcessingResult.ProceedWithCommit;
        }
    }

    /// <summary>
    /// Returns Continue whatever messages are present, so Revit handles all failures and warnings
    /// itself.
    /// </summary>
    internal sealed class MassFailurePreprocessor : Autodesk.Revit.DB.IFailuresPreprocessor
    {
        public Autodesk.Revit.DB.FailureProcessingResult PreprocessFailures(Autodesk.Revit.DB.FailuresAccessor failuresAccessor)
        {
            var failureMessages = failuresAccessor.GetFailureMessages();

            var hasFailures = failureMessages.Any();

            return Autodesk.Revit.DB.FailureProcessingResult.Continue;
        }
    }

    internal sealed class TransactionSuccessPreprocessor : Autodesk.Revit.DB.IFailuresPreprocessor
    {
        public Autodesk.Revit.DB.FailureProcessingResult PreprocessFailures(Autodesk.Revit.DB.FailuresAccessor failuresAccessor)
        {
            // As in GeometryFailurePreprocessor, warnings are deleted first, so only the messages
            // that remain reach the filter.
            failuresAccessor.DeleteAllWarnings();
            var failureMessages = failuresAccessor.GetFailureMessages();

            var failures = failureMessages
                .Where(fa => !_ignoredTransactionFailures.Contains(fa.GetFailureDefinitionId()))
                .ToList();

            // With nothing left to resolve, Continue lets the transaction proceed normally.
            if (!failures.Any())
                return Autodesk.Revit.DB.FailureProcessingResult.Continue;

            // With the ignore list empty, every remaining failure is resolved here and failure
            // processing runs again before the commit.
            failuresAccessor.ResolveFailures(failures);
            return Autodesk.Revit.DB.FailureProcessingResult.ProceedWithCommit;
        }
    }
}

/// <summary>
/// Equality uses the IsAlmostEqualTo tolerance, so the hash is the same for every point. Points
/// within tolerance always share a bucket, and hashed collections keep only one of them.
/// </summary>
internal sealed class XyzComparer : IEqualityComparer<Autodesk.Revit.DB.XYZ>
{
    /// <summary>
    /// IsAlmostEqualTo compares within Revit's default tolerance, so equality need not be
    /// transitive: A may match B and B match C while A and C differ. Which of them a hashed set
    /// keeps then depends on insertion order.
    /// </summary>
    public bool Equals(Autodesk.Revit.DB.XYZ first, Autodesk.Revit.DB.XYZ second)
    {
        return first.IsAlmostEqualTo(second);
    }

    /// <summary>
    /// With the shared hash, every lookup in a HashSet or Distinct compares the new point against
    /// each point already kept, so n points cost on the order of n² Equals calls.
    /// </summary>
    public int GetHashCode(Autodesk.Revit.DB.XYZ point)
    {
        unchecked
        {
            // Tolerance equality cannot be split into buckets by coordinates, so all points share
            // one hash and Equals decides.
            return 0;
        }
    }
}

/// <summary>
/// Holds a point with two numbers, Distance and Parameter, which stay 0 unless set.
/// </summary>
internal sealed class SampledPoint
{
    public Autodesk.Revit.DB.XYZ Point { get; set; }
    public double Distance { get; set; } = 0;
    public double Parameter { get; set; } = 0;
}

internal static class ViewPlaneProvider
{
}

internal sealed partial class LineCreationMode : AlignmentCreator.Common.Modes.Core.IAlignmentMode
{
    private Autodesk.Revit.DB.Document _document;
    private Autodesk.Revit.UI.UIDocument _uiDocument;
    private AlignmentCreator.MVVM.Views.UserControls.Panels.DefaultModePanel _panel;
    private Autodesk.Revit.DB.DirectShape _directShape;
    /// <summary>
    /// Static, so a shape set here before Start skips the pick prompt. It is cleared only when
    /// building an alignment from it throws; after a successful build it stays and is used again by
    /// a later Start while the element remains valid.
    /// </summary>
    public static Autodesk.Revit.DB.DirectShape PreselectedShape;

    /// <summary>
    /// The panel is built once per mode instance and shown again each time Start has to prompt for
    /// a pick.
    /// </summary>
    public LineCreationMode(Autodesk.Revit.DB.Document document)
    {
        _document = document;
        _uiDocument = new Autodesk.Revit.UI.UIDocument(document);
        _panel = new AlignmentCreator.MVVM.Views.UserControls.Panels.DefaultModePanel(document);
    }

    /// <summary>
    /// This mode offers no gizmo arrows or vertex handles; callers receive null from both getters.
    /// </summary>
    public AlignmentCreator.Common.Modes.Core.Handles.GizmoArrows GetGizmoArrows()
    {
        return null;
    }

    public AlignmentCreator.Common.Modes.Core.Handles.VertexHandles GetVertexHandles()
    {
        return null;
    }

    /// <summary>
    /// Reports the default mode, even though a successful pick sets ActiveMode to EditMode.
    /// </summary>
    public AlignmentCreator.Common.Data.Enums.UIAlignmentModes GetUIModeDefinition()
    {
        return AlignmentCreator.Common.Data.Enums.UIAlignmentModes.DefaultMode;
    }

    public void SetUIPanel(System.Windows.Controls.UserControl panel)
    {
        AlignmentCreator.Common.UIController.UIControlHandler.ViewModel?.SetModePanel(panel, false);
    }

    /// <summary>
    /// Picks or takes a DirectShape, builds an EnvAlignment from it and switches the UI to edit
    /// mode. A build failure sends it back to picking, and an invalid shape ends the loop with no
    /// alignment.
    /// </summary>
    public void Start()
    {
        AlignmentCreator.Common.Data.Entities.AlignmentData.EnvAlignment alignment;

        // Each pass either prompts for a shape or uses the preselected one; only a build exception
        // starts another pass.
        while (true)
        {
            // A deleted or stale PreselectedShape counts as none, and the user is asked to pick.
            if (!(PreselectedShape?.IsValidObject ?? false))
            {
                SetUIPanel(_panel);
                // The flag doubles as the pick loop's exit condition, so it is cleared before
                // looping; within this method it is set only once a valid shape is in hand.
                AlignmentCreator.Common.UIController.UIControlHandler.EscSentProgrammatically = false;

                while (!AlignmentCreator.Common.UIController.UIControlHandler.EscSentProgrammatically)
                {
                    try
                    {
                        _uiDocument?.SetGraphicalView();

                        // AlignmentShapeFilter limits what the prompt accepts; a cancelled pick
                        // throws, and the empty catch below loops back to prompt again.
                        Reference reference = _uiDocument.Selection.PickObject(
                            Autodesk.Revit.UI.Selection.ObjectType.Element,
                            new SelectionFilters.AlignmentShapeFilter(),
                            LocalizationHelper.Translate("Select a Directshape")
                        );

                        // Picking something that is not a DirectShape leaves _directShape null,
                        // and the loop prompts again.
                        _directShape = _document.GetElement(reference) as Autodesk.Revit.DB.DirectShape;

                        if (_directShape?.IsValidObject ?? false)
                        {
                            // Setting the flag ends the pick loop after this pass.
                            AlignmentCreator.Common.UIController.UIControlHandler.EscSentProgrammatically = true;
                        }
                    }
                    catch { /* no selection */ }
                }

                // Cleared again, so the flag is false after every pick loop, whatever ended it.
                AlignmentCreator.Common.UIController.UIControlHandler.EscSentProgrammatically = false;

                // When the UI is closing, Start returns at once, without setting
                // AlignmentStatesManager's states or switching modes.
                if (AlignmentCreator.Common.UIController.UIControlHandler.IsClosing)
                    return;
            }
            else
            {
                // A valid preselected shape is used without showing the panel or prompting.
                _directShape = PreselectedShape;
            }

            // Null unless this pass builds one; the states below are created from whatever it
            // holds when the loop ends.
            alignment = null;

            // An invalid shape ends Start with no alignment: InitialState gets an empty
            // EnvAlignment and StartEditing returns at once.
            if (!(_directShape?.IsValidObject ?? false))
                break;

            // The window stays disabled while AlignmentFactory reads the shape; both the failure
            // path and the success path enable it again.
            AlignmentCreator.Common.UIController.UIControlHandler.Window?.Disable();

            try
            {
                var alignmentSource = AlignmentCreator.Common.AlignmentCreation.AlignmentFactory.Get(_directShape);
                alignment = new AlignmentCreator.Common.Data.Entities.AlignmentData.EnvAlignment(alignmentSource);
            }
            catch (Exception)
            {
                // On failure the preselection is dropped, so the next pass prompts the user
                // instead of retrying the same shape.
                AlignmentCreator.Common.UIController.UIControlHandler.Window?.Enable();
                PreselectedShape = null;
                continue;
            }

            // The picked shape's type name is passed on to AlignmentSetup as its pending message.
            AlignmentSetup.PendingMessage =
                _document.GetElement(_directShape.GetTypeId()).Name;

            AlignmentCreator.Common.UIController.UIControlHandler.Window?.Enable();
            AlignmentCreator.Common.UIController.UIControlHandler.ActiveMode =
                AlignmentCreator.Common.Data.Enums.UIAlignmentModes.EditMode;

            AlignmentSetup.SetExternalEventRequest(
                AlignmentCreator.Common.UIController
                    .UIControlHandler.Instance.Raise());
            break;
        }

        // If no alignment was built, an empty EnvAlignment is used so InitialState is never null,
        // although StartEditing still receives null and then leaves the history as it is.
        AlignmentCreator.Common.States.AlignmentStates.AlignmentStatesManager.InitialState =
            new AlignmentCreator.Common.States.AlignmentStates.AlignmentState(
                alignment ?? new AlignmentCreator.Common.Data.Entities.AlignmentData.EnvAlignment(),
                AlignmentCreator.Common.Data.Enums.AlignmentGeometryOperations.Initial);

        // The active state starts as the initial state, so the history begins at the picked
        // alignment, or at the empty one.
        AlignmentCreator.Common.States.AlignmentStates.AlignmentStatesManager.ActiveState =
            AlignmentCreator.Common.States.AlignmentStates.AlignmentStatesManager.InitialState;

        StartEditing(alignment);
    }

    public void Stop()
    {
        // Stop only resets the pick-loop flag to false.
        AlignmentCreator.Common.UIController.UIControlHandler.EscSentProgrammatically = false;
    }

    /// <summary>
    /// A picked alignment starts with a fresh edit history: the undo and redo stacks of the
    /// previous alignment are emptied and the window's undo/redo control shows that.
    /// </summary>
    private static void StartEditing(AlignmentCreator.Common.Data.Entities.AlignmentData.EnvAlignment alignment)
    {
        if (alignment == null)
            return;
        // Both stacks are emptied before the control is refreshed, so it is given empty lists.
        AlignmentCreator.Common.States.AlignmentStates.AlignmentStatesManager.UndoStates.Clear();
        AlignmentCreator.Common.States.AlignmentStates.AlignmentStatesManager.RedoStates.Clear();
        // If the window or its control is absent, only the stacks are cleared.
        AlignmentCreator.Common.UIController.UIControlHandler.Window?.UndoRedoControl?.UpdateUndoRedoControl(
            AlignmentCreator.Common.States.AlignmentStates.AlignmentStatesManager.UndoStates,
            AlignmentCreator.Common.States.AlignmentStates.AlignmentStatesManager.RedoStates);
    }
}

/// <summary>
/// Stores a segment's two end points with their precomputed differences; for (1, 2) to (4, 6),
/// DeltaX is 3 and DeltaY is 4.
/// </summary>
internal readonly struct Transformation
{
    public readonly double X1;
    public readonly double Y1;
    public readonly double X2;
    public readonly double Y2;
    public readonly double DeltaX;
    public readonly double DeltaY;

    public Transformation(double x1, double y1, double x2, double y2)
    {
        X1 = x1;
        Y1 = y1;
        X2 = x2;
        Y2 = y2;

        // The deltas are fixed at construction; a segment from a point to itself has both deltas
        // 0.
        DeltaX = x2 - x1;
        DeltaY = y2 - y1;
    }
}

/// <summary>
/// A circle given by its center and squared radius, so no square root is taken. The point
/// constructors fill every field with NaN when the points give no circle.
/// </summary>
internal readonly struct Circle
{
    public readonly double CenterX;
    public readonly double CenterY;
    public readonly double RadiusSquared;

    /// <summary>
    /// Takes the radius already squared; passing a plain radius of 3 here would describe a circle
    /// of radius √3.
    /// </summary>
    public Circle(double centerX, double centerY, double radiusSquared)
    {
        CenterX = centerX;
        CenterY = centerY;
        RadiusSquared = radiusSquared;
    }

    /// <summary>
    /// The circle through three points. Writing it as x² + y² + 2Dx + 2Ey + F = 0 gives one linear
    /// equation per point, 2x·D + 2y·E + F = −(x² + y²), solved for D, E and F; the center is (−D,
    /// −E). For (1, 0), (0, 1) and (−1, 0), this gives D = E = 0 and F = −1, so the center is (0,
    /// 0) and RadiusSquared is 1.
    /// </summary>
    public Circle(Point2 first, Point2 second, Point2 third)
    {
        double x1 = first.X, y1 = first.Y;
        double x2 = second.X, y2 = second.Y;
        double x3 = third.X, y3 = third.Y;

        // Solve linear system: M * C = Rhs
        var matrix = new Matrix3(
            2.0 * x1, 2.0 * y1, 1.0,
            2.0 * x2, 2.0 * y2, 1.0,
            2.0 * x3, 2.0 * y3, 1.0);

        // The matrix is singular when the points are collinear or two of them coincide; if
        // TryInvert reports failure, every field is NaN, and comparisons against NaN are false.
        if (!matrix.TryInvert(out var inverse))
        {
            CenterX = CenterY = RadiusSquared = double.NaN;
            return;
        }

        // The right-hand side is passed as a Point2; only X and Y of the solution, D and E, are
        // read, and F is not used.
        var solution = inverse * new Point2(
            -(x1 * x1 + y1 * y1),
            -(x2 * x2 + y2 * y2),
            -(x3 * x3 + y3 * y3),
            false);

        // Negating D and E gives the center; in the example above both are 0.
        CenterX = -solution.X;
        CenterY = -solution.Y;

        // The squared radius is measured from the center to the first point; up to rounding, the
        // other two points give the same value.
        double dx = CenterX - x1;
        double dy = CenterY - y1;
        RadiusSquared = dx * dx + dy * dy;
    }

    /// <summary>
    /// The smallest circle through two points, with the points as the ends of a diameter: (0, 0)
    /// and (2, 0) give center (1, 0) and RadiusSquared 0.25 × 4 = 1. Coincident points give radius
    /// 0.
    /// </summary>
    public Circle(Point2 first, Point2 second)
    {
        CenterX = (first.X + second.X) * 0.5;
        CenterY = (first.Y + second.Y) * 0.5;

        double dx = first.X - second.X;
        double dy = first.Y - second.Y;

        RadiusSquared = 0.25 * (dx * dx + dy * dy);
    }
}

internal sealed partial class GraphNode
{
    /// <summary>
    /// An edge between two points, kept with their indices; Equals and GetHashCode use only the
    /// indices, never the coordinates.
    /// </summary>
    public uint StartIndex;
    public uint EndIndex;
    public Autodesk.Revit.DB.XYZ Start;
    public Autodesk.Revit.DB.XYZ End;

    public GraphNode(Autodesk.Revit.DB.XYZ start, Autodesk.Revit.DB.XYZ end, uint startIndex, uint endIndex)
    {
        Start = start;
        End = end;
        StartIndex = startIndex;
        EndIndex = endIndex;
    }

    /// <summary>
    /// The product is the same when the ends are swapped, so an edge and its reverse hash alike:
    /// 3→5 and 5→3 both give 15. Different edges can share a hash (1→15 also gives 15), and Equals
    /// tells them apart.
    /// </summary>
    public override int GetHashCode() => (int)(StartIndex * EndIndex);

    /// <summary>
    /// False for null and for objects of another runtime type; the same reference is equal without
    /// comparing indices.
    /// </summary>
    public override bool Equals(object obj) =>
        obj != null && ((object)this == obj || obj.GetType().Equals(GetType()) && IsEqual((GraphNode)obj));

    /// <summary>Two nodes are the same edge when they join the same indices, in either direction (as the hash).</summary>
    private bool IsEqual(GraphNode other) =>
        StartIndex == other.StartIndex && EndIndex == other.EndIndex ||
        StartIndex == other.EndIndex && EndIndex == other.StartIndex;
}

/// <summary>
/// Static slots for the active document, UI document and application, plus a busy flag that starts
/// false; nothing in this class sets them.
/// </summary>
internal static class RevitContext
{
    public static Autodesk.Revit.DB.Document ActiveDocument;
    public static Autodesk.Revit.UI.UIDocument ActiveUIDocument;
    public static Autodesk.Revit.UI.UIApplication Application;

    private static List<Autodesk.Revit.DB.ElementId> _elementIds = new List<Autodesk.Revit.DB.ElementId>();

    public static bool IsBusy = false;
}

internal sealed partial class MultiVertexViewModel : System.ComponentModel.INotifyPropertyChanged
{
    private System.Collections.ObjectModel.ObservableCollection<AlignmentCreator.MVVM.ViewModels.EditModeViewModels.ElevationBase>
        _elevationBases =
            new System.Collections.ObjectModel.ObservableCollection<
                AlignmentCreator.MVVM.ViewModels.EditModeViewModels.ElevationBase>();

    private System.Collections.ObjectModel.ObservableCollection<AlignmentCreator.Common.Data.Entities.CurveSettingsData
        .AssociatedCurveTypeItem> _associatedCurveTypes =
        new System.Collections.ObjectModel.ObservableCollection<
            AlignmentCreator.Common.Data.Entities.CurveSettingsData.AssociatedCurveTypeItem>();

    /// <summary>
    /// When false, curve-type changes applied through UpdateCurveType record no undo state for any
    /// vertex.
    /// </summary>
    public bool NotifySelectionChanges = true;
    /// <summary>
    /// Cleared while FilteredItems refreshes, so any set of SelectedAssociatedCurveType that
    /// arrives during the refresh is ignored.
    /// </summary>
    private bool _canChangeCurveType = true;
    /// <summary>
    /// When false, setting SelectedAssociatedCurveType updates only the selection and visibility,
    /// without touching vertices.
    /// </summary>
    public bool ApplyCurveTypeOnSelection = true;

    private AlignmentCreator.Common.Data.Entities.CurveSettings _curveSettings;
    private Autodesk.Revit.DB.Document _document;
    private AlignmentCreator.Common.Modes.EditMode.Management.EditMode _editMode;

    private System.ComponentModel.ICollectionView _filteredItems;

    private AlignmentCreator.MVVM.ViewModels.EditModeViewModels.ElevationBase _selectedElevationBase;
    private AlignmentCreator.Common.Data.Entities.CurveSettingsData.AssociatedCurveTypeItem _selectedAssociatedCurveType;
    private bool _isClothoidSettingsVisible = false;
    private bool _isEnabledCurveSettings = false;

    public MultiVertexViewModel(Autodesk.Revit.DB.Document document,
        AlignmentCreator.Common.Modes.EditMode.Management.EditMode editMode)
    {
        _document = document;
        _editMode = editMode;

        var elevationBases = AlignmentCreator.MVVM.ViewModels.EditModeViewModels.ElevationBase.Get(document);
        elevationBases.ForEach(AddElevationBase);

        // Selecting the first non-null base runs the setter, which refills the multi-vertex
        // panel's elevation field when edit mode has that panel.
        SelectedElevationBase = ElevationBases.FirstOrDefault(elevationBase => elevationBase != null);

        // Only the items visible at this point are copied, so a type hidden now, Various included,
        // cannot be found in AssociatedCurveTypes later.
        AssociatedCurveTypes = new System.Collections.ObjectModel.ObservableCollection<
            AlignmentCreator.Common.Data.Entities.CurveSettingsData.AssociatedCurveTypeItem>(
            AlignmentCreator.Common.Data.Entities.CurveSettingsData.AllAssociatedCurveTypes.CurveTypes
                .Where(cb => cb.IsVisible));

        FilteredItems = System.Windows.Data.CollectionViewSource.GetDefaultView(AssociatedCurveTypes);
        // The filter hides items whose IsVisible turns false afterwards; it takes effect when the
        // view is refreshed.
        FilteredItems.Filter = cb => ((AlignmentCreator.Common.Data.Entities.CurveSettingsData
            .AssociatedCurveTypeItem)cb).IsVisible;

        _curveSettings = new AlignmentCreator.Common.Data.Entities.CurveSettings();

        // The first item is selected with undo recording off, so any multi-selected vertices take
        // that type without an undo state.
        NotifySelectionChanges = false;
        SelectedAssociatedCurveType = AssociatedCurveTypes?.FirstOrDefault();
        NotifySelectionChanges = true;
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    /// <summary>Raises PropertyChanged for the named property.</summary>
    private void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

    public System.Collections.ObjectModel.ObservableCollection<AlignmentCreator.MVVM.ViewModels.EditModeViewModels
        .ElevationBase> ElevationBases
    {
        get => _elevationBases;

        set => _elevationBases = value;
    }

    public System.Collections.ObjectModel.ObservableCollection<AlignmentCreator.Common.Data.Entities
        .CurveSettingsData.AssociatedCurveTypeItem> AssociatedCurveTypes
    {
        get => _associatedCurveTypes;

        set => _associatedCurveTypes = value;
    }

    public System.ComponentModel.ICollectionView FilteredItems
    {
        get => _filteredItems;

        set => _filteredItems = value;
    }

    public AlignmentCreator.MVVM.ViewModels.EditModeViewModels.ElevationBase SelectedElevationBase
    {
        get => _selectedElevationBase;
        set
        {
            _selectedElevationBase = value;
            OnPropertyChanged("SelectedElevationBase");

            // The elevation shown comes from the controller's VertexElevation, not from the newly
            // selected base.
            _editMode?._editModeMultiVertexPanel?.UpdateElevationField(
                _editMode._controller.VertexElevation.ToString(), false);
        }
    }

    public bool IsClothoidSettingsVisible
    {
        get => _isClothoidSettingsVisible;
        set
        {
            _isClothoidSettingsVisible = value;
            OnPropertyChanged("IsClothoidSettingsVisible");
        }
    }

    public bool IsEnabledCurveSettings
    {
        get => _isEnabledCurveSettings;
        set
        {
            _isEnabledCurveSettings = value;
            OnPropertyChanged("IsEnabledCurveSettings");
        }
    }

    public AlignmentCreator.Common.Data.Entities.CurveSettingsData.AssociatedCurveTypeItem SelectedAssociatedCurveType
    {
        get => _selectedAssociatedCurveType;
        set
        {
            // A set that arrives while _canChangeCurveType is false, that is during the refresh
            // below, is dropped without changing anything.
            if (_canChangeCurveType)
            {
                // Found only if Various was visible when the view model was built.
                var handleItem = AssociatedCurveTypes.FirstOrDefault(b => b.CurveType.Equals(AlignmentCreator.Common.Data.Enums.AssociatedSpiralType.Various));

                if (handleItem != null)
                {
                    // The Various item is shown only while the selected type is Various. A null
                    // value throws here and below.
                    handleItem.IsVisible = value.CurveType
                        .Equals(AlignmentCreator.Common.Data.Enums.AssociatedSpiralType.Various);

                    _canChangeCurveType = false;
                    // Refresh re-runs the IsVisible filter, so the Various entry appears or
                    // disappears at once.
                    FilteredItems?.Refresh();
                    _canChangeCurveType = true;
                }

                _selectedAssociatedCurveType = value;

                // Clothoid settings are shown for every type except Arc, Various included.
                IsClothoidSettingsVisible =
                    !_selectedAssociatedCurveType.CurveType.Equals(AlignmentCreator.Common.Data.Enums.AssociatedSpiralType.Arc);

                OnPropertyChanged("SelectedAssociatedCurveType");

                // UpdateCurveType runs after the notification, so bindings already show the new
                // type while the vertices change.
                if (ApplyCurveTypeOnSelection)
                {
                    UpdateCurveType(value.CurveType);
                }
            }
        }
    }

    private void AddElevationBase(AlignmentCreator.MVVM.ViewModels.EditModeViewModels.ElevationBase elevationBase) => ElevationBases.Add(elevationBase);

    /// <summary>
    /// Gives every multi-selected vertex the chosen type. Arc keeps each vertex's own radius and
    /// spiral lengths; other types copy the last selected vertex's values. Various (mixed types)
    /// changes nothing.
    /// </summary>
    private void UpdateCurveType(AlignmentCreator.Common.Data.Enums.AssociatedSpiralType curveType)
    {
        // Various stands for a mixed selection, so there is no single type to apply.
        if (curveType.Equals(AlignmentCreator.Common.Data.Enums.AssociatedSpiralType.Various)) return;
        if (_editMode?._controller?.SelectedDirectShape?.IsValidObject != true) return;
        // Vertices keep the structure's order, so Last() is the last selected vertex in that
        // order, not the most recently clicked.
        var selectedVertices = _editMode.GetEnvAlignment().Structure.GetAllVertexPoints().Where(IsVertexMultiSelected).ToList();
        if (!selectedVertices.Any()) return;

        AlignmentCreator.Common.UIController.UIControlHandler.Window?.Disable();
        foreach (var vertex in selectedVertices)
        {
            var source = curveType.Equals(AlignmentCreator.Common.Data.Enums.AssociatedSpiralType.Arc) ? vertex : selectedVertices.Last();
            // _curveSettings is one shared object rewritten for each vertex, so after the loop it
            // holds the values written for the last one. With vertices A, B and C and a non-Arc
            // type, all three receive C's radius and spiral lengths, and only C records
            // ChangeAssociatedCurve.
            _curveSettings.CurveType = curveType;
            _curveSettings.CurveRadius = source.CurveParameters.TransitionCreationOptions.Radius;
            _curveSettings.SpiralInLength = source.CurveParameters.TransitionCreationOptions.SpiralLengthIn;
            _curveSettings.SpiralOutLength = source.CurveParameters.TransitionCreationOptions.SpiralLengthOut;
            // The spiral values are reset to 0 for every vertex; only the radius and spiral
            // lengths are carried over.
            _curveSettings.SpiralInValue = 0;
            _curveSettings.SpiralOutValue = 0;
            // Only the last vertex records an undo state, and not for the first selection made
            // while the view model is built.
            ChangeCurveType(vertex, NotifySelectionChanges && vertex.Guid.Equals(selectedVertices.Last().Guid));
        }
        // The undo/redo control is refreshed once, after all vertices, rather than once per
        // vertex.
        _editMode.OverlayController?.RefreshUndoRedoControl();
        AlignmentCreator.Common.UIController.UIControlHandler.Window?.Enable();
    }

    /// <summary>Writes the working settings into one vertex; a failure leaves the others going.</summary>
    private void ChangeCurveType(AlignmentCreator.Common.Modes.EditMode.Data.Profile.VertexPoint vertexPoint, bool isLast)
    {
        // An exception from the conversion or from Update is caught here; the vertex keeps
        // whatever was written to it before that point.
        try
        {
            vertexPoint.CurveParameters.CurveType = _curveSettings.CurveType;
            vertexPoint.CurveParameters.TransitionCreationOptions = _curveSettings?.ToTransitionCreationOptions();
            var operation = isLast
                ? AlignmentCreator.Common.Data.Enums.AlignmentGeometryOperations.ChangeAssociatedCurve
                : AlignmentCreator.Common.Data.Enums.AlignmentGeometryOperations.None;
            _editMode?.Update(_editMode?.GetEnvAlignment(), vertexPoint.Position, vertexPoint, operation, false, false, true, true);
            // Curve settings stay enabled only for non-Arc types; the value reflects the last
            // vertex that got this far.
            IsEnabledCurveSettings = !_curveSettings.CurveType.Equals(AlignmentCreator.Common.Data.Enums.AssociatedSpiralType.Arc);
        }
        catch { }
    }

    /// <summary>
    /// Opens the curve settings window with the last selected vertex's values and, when it is
    /// confirmed with changed settings, writes them into every selected vertex.
    /// </summary>
    public void RearrangeLocalData()
    {
        if (_editMode?._controller?.SelectedDirectShape?.IsValidObject != true) return;
        var selectedVertices = _editMode.GetEnvAlignment().Structure.GetAllVertexPoints().Where(IsVertexMultiSelected).ToList();
        if (!selectedVertices.Any()) return;
        try
        {
            AlignmentCreator.Common.UIController.UIControlHandler.Window?.Disable();
            var vertex = selectedVertices.Last();
            var chosen = AlignmentCreator.MVVM.ViewModels.CurveSettings.CurveSettingsViewModel.EditInDialog(_document, _curveSettings, vertex.CurveParameters, false);
            // Returning here still runs the finally block, so the window is enabled again.
            if (chosen == null) return;
            _curveSettings = chosen;
            // Here the last vertex records ChangeAssociatedCurve regardless of
            // NotifySelectionChanges, unlike in UpdateCurveType.
            foreach (var item in selectedVertices)
                ChangeCurveType(item, vertex.Guid.Equals(item.Guid));
            // Syncs the combo box to the new type without applying it a second time.
            ApplyCurveTypeOnSelection = false;
            SelectedAssociatedCurveType = AssociatedCurveTypes.FirstOrDefault(x => x.CurveType.Equals(_curveSettings.CurveType));
            ApplyCurveTypeOnSelection = true;
            _editMode.OverlayController?.RefreshUndoRedoControl();
        }
        catch { }
        finally
        {
            AlignmentCreator.Common.UIController.UIControlHandler.Window?.Enable();
        }
    }

    /// <summary>
    /// Vertices are matched by Guid, so a VertexPoint instance other than the one held in the
    /// selection still counts when its Guid is the same.
    /// </summary>
    private bool IsVertexMultiSelected(AlignmentCreator.Common.Modes.EditMode.Data.Profile.VertexPoint vertex) =>
        _editMode._controller.ElementsAfterSelection.OfType<AlignmentCreator.Common.Modes.EditMode.Data.Profile.VertexPoint>().Any(x => x.Guid.Equals(vertex.Guid));
}

internal static class FailureDefinitions
{
    /// <summary>
    /// The GUIDs from which the two failure definition ids are made; changing one gives a different
    /// id.
    /// </summary>
    public static readonly Guid FirstFailureGuid = new Guid("d98f5665-6fd2-4e8f-8322-28072f3f4b38");
    public static readonly Guid SecondFailureGuid = new Guid("cec184ae-e3c6-4541-bc8c-20414c324df4");

    /// <summary>
    /// Registered by the application at startup from the GUIDs above; null until then.
    /// </summary>
    public static Autodesk.Revit.DB.FailureDefinitionId FirstFailureId;
    public static Autodesk.Revit.DB.FailureDefinitionId SecondFailureId;

    /// <summary>The warning that a section solid cannot be rotated along the alignment.</summary>
    public static Autodesk.Revit.DB.FailureDefinitionId SOLID_NOT_ROTATE_Str_3009 => FirstFailureId;
    /// <summary>The warning that section solids intersect.</summary>
    public static Autodesk.Revit.DB.FailureDefinitionId INSTERSECTION_309 => SecondFailureId;

    /// <summary>
    /// Posts the warning in the document. Outside a transaction a group and a transaction are
    /// opened for it, non-modal, and assimilated into one undo step; any failure is swallowed.
    /// </summary>
    public static void ShowInfoMessage(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.FailureDefinitionId failureId)
    {
        // Nothing is posted for a null or invalid document.
        if (!(document?.IsValidObject ?? false))
            return;
        try
        {
            // The group is always created but is started only together with the transaction, so
            // the HasStarted checks below decide what to close.
            var group = new Autodesk.Revit.DB.TransactionGroup(document) { IsFailureHandlingForcedModal = false };
            var transaction = new Autodesk.Revit.DB.Transaction(document);
            // When the caller already has a transaction open, the failure goes into that
            // transaction, and neither the group nor the new transaction is started.
            if (!document.IsModifiable)
            {
                var options = transaction.GetFailureHandlingOptions();
                options.SetForcedModalHandling(false);
                transaction.SetFailureHandlingOptions(options);
                // The group starts before the transaction, and the commit comes before the
                // assimilate, so the two nest and close in order.
                group.Start(ResourceStrings.Get(102798056));
                transaction.Start(ResourceStrings.Get(102798069));
            }
            // PostFailure needs an open transaction; the message is handled when that
            // transaction's failures are processed.
            document.PostFailure(new Autodesk.Revit.DB.FailureMessage(failureId));
            if (transaction.HasStarted())
                transaction.Commit();
            if (group.HasStarted())
                group.Assimilate();
        }
        catch (Exception)
        {
        }
    }
}

internal static class CurveFactory
{
}

internal static partial class LocalizationHelper
{
    private static string _activeSubmenuKey = "PT_ACTIVE_SUBMENU";
    private static string _activeLanguageKey = "PT_ACTIVE_LANGUAGE";

    public static MultiLan.MultiLan MultiLanguage;
}
