/*
 * Places family instances at a list of points for a line scatter tool, and runs the interactive
 * pick of a reference model. ScatterPlacer holds a document, the ArrayOptions and the points:
 * PlaceInstances jitters the points and then creates one instance at each, while PlaceOriented
 * creates the instances, turns each one against the tangent of the nearest path-loop curve and
 * jitters them only afterwards. Both copy the reference instance's rotation when it is valid and
 * end with ApplyRotation. AssemblyPickerController repeats PickObject inside a transaction group
 * that is later rolled back, then stores the picked reference in WindowEventHandler and raises its
 * external event.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using LineScatterIoC.Entities.RevitWindowNS.MVVM.UserControls.Panels;
using System;
using System.Collections.Generic;
using System.Linq;
using LineScatterIoC.Entities.RevitWindowNS.MVVM.UserControls.Panels.SelectAssemblyMode;
using ScatterOptions;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Creates and positions instances of the options' family symbol on the options' level, one per
/// point; every Revit call here changes the document, so callers must already have an open
/// transaction.
/// </summary>
internal class ScatterPlacer
{
    private Document document;
    private ArrayOptions options;
    private List<XYZ> points = new List<XYZ>();
    /// <summary>
    /// One generator is shared by the position jitter and by the random rotation, so both draw from
    /// the same sequence.
    /// </summary>
    private readonly Random random = new Random();

    /// <summary>
    /// The points list is kept by reference; PlaceInstances replaces it with the jittered copy, so
    /// a second call on the same placer jitters the already moved points again.
    /// </summary>
    public ScatterPlacer(Document document, ArrayOptions options, List<XYZ> points)
    {
        this.document = document;
        this.options = options;
        this.points = points;
    }

    /// <summary>
    /// Places one instance per point and returns the ids of those that are still valid. When the
    /// chosen reference instance is valid, its rotation is copied onto each new instance.
    /// </summary>
    public List<ElementId> PlaceInstances()
    {
        // An empty point list returns an empty id list before anything is created in the document.
        if (!CollectionHelper.HasItems(points)) return new List<ElementId>();

        List<ElementId> elementId = new List<ElementId>();

        // Jitter happens before creation here, so each instance is created directly at its shifted
        // point.
        points = JitterPoints(points);

        foreach (XYZ xyz in points)
        {
            FamilyInstance familyInstance = null;

            // Create component
            if (options.GetFamilySymbol().Family.IsInPlace)
            {
                // The reference rotation is copied only when the reference instance is valid and
                // is itself in-place like the symbol being placed.
                if (options.GetFamilyInstance()?.IsValidObject == true && options.GetFamilyInstance().Symbol.Family.IsInPlace)
                {
                    // In-place instances are created at the origin and then moved, because their
                    // placement is measured by the bounding-box centre rather than by an insertion
                    // point.
                    familyInstance = document.Create.NewFamilyInstance(XYZ.Zero, options.GetFamilySymbol(), options.GetLevel(), StructuralType.NonStructural);

                    // Regenerate is needed so that get_BoundingBox reflects the new geometry.
                    document.Regenerate();

                    BoundingBoxXYZ boundingBoxXYZ = familyInstance.get_BoundingBox(null);
                    // The box corners are taken to model space and averaged, and Z is dropped;
                    // e.g. corners (0,0,0) and (4,2,3) give centre (2,1,0), and a target (10,5,0)
                    // then gives a move of (8,4,0).
                    XYZ moveVector = GeometryExtensions.WithZ(boundingBoxXYZ.Transform.OfPoint(boundingBoxXYZ.Min).Add(boundingBoxXYZ.Transform.OfPoint(boundingBoxXYZ.Max)).Multiply(0.5), 0);

                    // Rotating about the vertical line through the centre before moving keeps that
                    // centre fixed, so the following move still lands it on the target point.
                    ElementTransformUtils.RotateElement(document, familyInstance.Id, Line.CreateUnbound(moveVector, XYZ.BasisZ), GetInstanceRotation(options.GetFamilyInstance()));
                    ElementTransformUtils.MoveElement(document, familyInstance.Id, xyz.Subtract(moveVector));

                    document.Regenerate();
                }
                else
                {
                    familyInstance = document.Create.NewFamilyInstance(XYZ.Zero, options.GetFamilySymbol(), options.GetLevel(), StructuralType.NonStructural);

                    document.Regenerate();

                    BoundingBoxXYZ boundingBoxXYZ = familyInstance.get_BoundingBox(null);
                    XYZ moveVector = GeometryExtensions.WithZ(boundingBoxXYZ.Transform.OfPoint(boundingBoxXYZ.Min).Add(boundingBoxXYZ.Transform.OfPoint(boundingBoxXYZ.Max)).Multiply(0.5), 0);

                    ElementTransformUtils.MoveElement(document, familyInstance.Id, xyz.Subtract(moveVector));

                    document.Regenerate();
                }
            }
            else
            {
                // Ordinary families are created directly at the point, so the copied rotation
                // turns about the vertical line through that point.
                if (options.GetFamilyInstance()?.IsValidObject == true)
                {
                    familyInstance = document.Create.NewFamilyInstance(xyz, options.GetFamilySymbol(), options.GetLevel(), StructuralType.NonStructural);

                    document.Regenerate();

                    ElementTransformUtils.RotateElement(document, familyInstance.Id, Line.CreateUnbound(xyz, XYZ.BasisZ), GetInstanceRotation(options.GetFamilyInstance()));
                }
                else
                {
                    familyInstance = document.Create.NewFamilyInstance(xyz, options.GetFamilySymbol(), options.GetLevel(), StructuralType.NonStructural);

                    document.Regenerate();
                }

            }
            // Extra random or fixed rotation is applied only to an instance that exists and is
            // still valid.
            if (familyInstance?.IsValidObject == true)
            {
                ApplyRotation(document, options, familyInstance);
            }
            // Only ids of instances that are still valid after all transforms are returned.
            if (familyInstance?.IsValidObject == true)
            {
                elementId.Add(familyInstance.Id);
            }
        }
        return elementId;
    }
    /// <summary>
    /// Places instances at the unjittered points, turns each one relative to the path loop's
    /// tangent at that point, and jitters the placed instances at the end.
    /// </summary>
    public List<ElementId> PlaceOriented()
    {
        if (!CollectionHelper.HasItems(points)) return new List<ElementId>();

        List<ElementId> elementId = new List<ElementId>();

        foreach (XYZ pickedPoint in points)
        {
            FamilyInstance familyInstance = null;

            if (options.GetFamilySymbol().Family.IsInPlace)
            {
                if (options?.GetFamilyInstance()?.IsValidObject == true)
                {
                    familyInstance = document.Create.NewFamilyInstance(XYZ.Zero, options.GetFamilySymbol(), options.GetLevel(), StructuralType.NonStructural);

                    document.Regenerate();

                    BoundingBoxXYZ boundingBoxXYZ = familyInstance.get_BoundingBox(null);
                    XYZ moveVector = GeometryExtensions.WithZ(boundingBoxXYZ.Transform.OfPoint(boundingBoxXYZ.Min).Add(boundingBoxXYZ.Transform.OfPoint(boundingBoxXYZ.Max)).Multiply(0.5), 0);

                    ElementTransformUtils.RotateElement(document, familyInstance.Id, Line.CreateUnbound(moveVector, XYZ.BasisZ), GetInstanceRotation(options.GetFamilyInstance()));
                    ElementTransformUtils.MoveElement(document, familyInstance.Id, pickedPoint.Subtract(moveVector));

                    document.Regenerate();

                    (IntersectionResult, Curve) tuple = CurveGeometryHelpers.ProjectPointOnLoop(options.GetPathLoop(), GeometryExtensions.WithZ(pickedPoint, 0), false, out double distance);
                    // With no curve found, this point skips the tangent turn, ApplyRotation and
                    // the id recording.
                    if (tuple.Item2 == null) continue;

                    XYZ start = CurveGeometryHelpers.GetCurveTangentAtPoint(pickedPoint, tuple.Item2, false);
                    // The angle is the atan2 of the facing orientation minus the tangent, doubled,
                    // and it is applied about the vertical line through the picked point.
                    double angle = Math.Atan2(familyInstance.FacingOrientation.Y - start.Y, familyInstance.FacingOrientation.X - start.X) * 2;
                    ElementTransformUtils.RotateElement(document, familyInstance.Id, Line.CreateUnbound(pickedPoint, XYZ.BasisZ), angle);
                    document.Regenerate();
                }
                else
                {
                    familyInstance = document.Create.NewFamilyInstance(XYZ.Zero, options.GetFamilySymbol(), options.GetLevel(), StructuralType.NonStructural);

                    document.Regenerate();

                    BoundingBoxXYZ boundingBoxXYZ = familyInstance.get_BoundingBox(null);
                    XYZ moveVector = GeometryExtensions.WithZ(boundingBoxXYZ.Transform.OfPoint(boundingBoxXYZ.Min).Add(boundingBoxXYZ.Transform.OfPoint(boundingBoxXYZ.Max)).Multiply(0.5), 0);

                    ElementTransformUtils.MoveElement(document, familyInstance.Id, pickedPoint.Subtract(moveVector));

                    document.Regenerate();

                    (IntersectionResult, Curve) tuple = CurveGeometryHelpers.ProjectPointOnLoop(options.GetPathLoop(), GeometryExtensions.WithZ(pickedPoint, 0), false, out double distance);
                    if (tuple.Item2 == null) continue;

                    XYZ start = CurveGeometryHelpers.GetCurveTangentAtPoint(pickedPoint, tuple.Item2, false);
                    double angle = Math.Atan2(familyInstance.FacingOrientation.Y - start.Y, familyInstance.FacingOrientation.X - start.X);
                    // The sign of the angle picks an up or down axis and the magnitude is doubled;
                    // e.g. -0.3 rad gives a turn of 0.6 rad about the downward axis.
                    Line axis = angle >= 0 ? Line.CreateUnbound(pickedPoint, XYZ.BasisZ) : Line.CreateUnbound(pickedPoint, XYZ.BasisZ.Negate());
                    angle = Math.Abs(angle) * 2;
                    ElementTransformUtils.RotateElement(document, familyInstance.Id, axis, angle);
                    document.Regenerate();
                }

            }
            else
            {
                if (options?.GetFamilyInstance()?.IsValidObject == true)
                {
                    familyInstance = document.Create.NewFamilyInstance(pickedPoint, options.GetFamilySymbol(), options.GetLevel(), StructuralType.NonStructural);

                    document.Regenerate();

                    ElementTransformUtils.RotateElement(document, familyInstance.Id, Line.CreateUnbound(pickedPoint, XYZ.BasisZ), GetInstanceRotation(options.GetFamilyInstance()));

                    (IntersectionResult, Curve) tuple = CurveGeometryHelpers.ProjectPointOnLoop(options.GetPathLoop(), GeometryExtensions.WithZ(pickedPoint, 0), false, out double angle);
                    if (tuple.Item2 == null) continue;

                    XYZ start = CurveGeometryHelpers.GetCurveTangentAtPoint(pickedPoint, tuple.Item2, false);
                    angle = Math.Atan2(familyInstance.FacingOrientation.Y - start.Y, familyInstance.FacingOrientation.X - start.X) * 2;
                    ElementTransformUtils.RotateElement(document, familyInstance.Id, Line.CreateUnbound(pickedPoint, XYZ.BasisZ), angle);
                    document.Regenerate();
                }
                else
                {
                    familyInstance = document.Create.NewFamilyInstance(pickedPoint, options.GetFamilySymbol(), options.GetLevel(), StructuralType.NonStructural);

                    document.Regenerate();

                    (IntersectionResult, Curve) tuple = CurveGeometryHelpers.ProjectPointOnLoop(options.GetPathLoop(), GeometryExtensions.WithZ(pickedPoint, 0), false, out double angle);
                    if (tuple.Item2 == null) continue;

                    XYZ start = CurveGeometryHelpers.GetCurveTangentAtPoint(pickedPoint, tuple.Item2, false);
                    angle = Math.Atan2(familyInstance.FacingOrientation.Y - start.Y, familyInstance.FacingOrientation.X - start.X);
                    Line axis = angle >= 0 ? Line.CreateUnbound(pickedPoint, XYZ.BasisZ) : Line.CreateUnbound(pickedPoint, XYZ.BasisZ.Negate());
                    angle = Math.Abs(angle) * 2;
                    ElementTransformUtils.RotateElement(document, familyInstance.Id, axis, angle);
                    document.Regenerate();
                }

            }

            if (familyInstance?.IsValidObject == true)
            {
                ApplyRotation(document, options, familyInstance);
            }
            if (familyInstance?.IsValidObject == true)
            {
                elementId.Add(familyInstance.Id);
            }
        }
        // Jitter comes after placement because the tangent projection above must use the picked
        // points, not the shifted ones.
        elementId = JitterInstances(elementId);
        return elementId;
    }

    /// <summary>
    /// Returns a new list with X and Y each moved by a random offset and Z kept; with no points or
    /// zero Randomizing the input list comes back unchanged.
    /// </summary>
    private List<XYZ> JitterPoints(List<XYZ> positions)
    {
        if (!CollectionHelper.HasItems(positions) || options.Randomizing == 0) return positions;

        FamilySymbol familySymbol = options?.GetFamilySymbol();
        // The range scales with the symbol width; e.g. a width of 2 ft and Randomizing 3 give 2 ×
        // 3 / 12 = 0.5 ft, so each axis moves by up to ±0.5 ft.
        double maxRandomRange = (familySymbol != null ? GeometryExtensions.GetSymbolWidth(familySymbol) : UnitConstants.MetersToFeet) * options.Randomizing / 12;

        return positions.Select(position => new XYZ(position.X + RandomOffset(maxRandomRange), position.Y + RandomOffset(maxRandomRange), position.Z)).ToList();
    }

    /// <summary>
    /// Moves already placed elements by random X and Y offsets and returns the same id list; Z is
    /// never changed.
    /// </summary>
    private List<ElementId> JitterInstances(List<ElementId> elementIds)
    {
        if (!CollectionHelper.HasItems(elementIds) || options.Randomizing == 0) return elementIds;
        Element element;
        XYZ moveVector;

        FamilySymbol familySymbol = options?.GetFamilySymbol();
        double maxRandomRange = (familySymbol != null ? GeometryExtensions.GetSymbolWidth(familySymbol) : UnitConstants.MetersToFeet) * options.Randomizing / 12;

        foreach (ElementId elementId1 in elementIds)
        {
            element = document.GetElement(elementId1);
            // Elements without a point location use the origin as their base, so the move vector
            // is still just the random offset.
            moveVector = (element.Location as LocationPoint)?.Point ?? XYZ.Zero;
            XYZ endPoint = new XYZ(moveVector.X + RandomOffset(maxRandomRange), moveVector.Y + RandomOffset(maxRandomRange), moveVector.Z);

            // Only the difference between the new and the current point is passed, because
            // MoveElement takes a translation, not a target.
            ElementTransformUtils.MoveElement(document, elementId1, endPoint.Subtract(moveVector));
        }
        return elementIds;
    }

    private double RandomOffset(double randomRange)
    {
        // NextDouble lies in [0, 1), so the result lies in [-range, range); e.g. 0.75 with range
        // 0.5 gives 0.25.
        return ((random.NextDouble() * 2 - 1) * randomRange);
    }

    /// <summary>
    /// Uses the point location's rotation when there is one; otherwise the angle of the transform's
    /// X axis in the XY plane.
    /// </summary>
    private static double GetInstanceRotation(FamilyInstance instance)
    {
        if (instance.Location is LocationPoint locationPoint) return locationPoint.Rotation;
        Transform transform = instance.GetTransform();
        return Math.Atan2(transform.BasisX.Y, transform.BasisX.X);
    }

    /// <summary>
    /// Adds a random angle in [0, π) when RandomRotation is selected, plus AdditionalAngle in every
    /// mode; a total of exactly zero leaves the element untouched.
    /// </summary>
    private void ApplyRotation(Document document, ArrayOptions arrayOptions, Element element)
    {
        if (element?.IsValidObject != true) return;

        double angleRotate = 0;

        switch (arrayOptions.RotateCondition)
        {
            case RotationMode.RandomRotation:
                angleRotate = random.NextDouble() * Math.PI;
                break;
            default:
                break;
        }

        angleRotate += arrayOptions.AdditionalAngle;

        if (angleRotate.Equals(0d)) return;

        XYZ rotateCenter = XYZ.Zero;
        // In-place instances turn about their flattened bounding-box centre, the same point used
        // to place them; other elements turn about their flattened location point.
        if (element is FamilyInstance familyInstance && familyInstance.Symbol.Family.IsInPlace)
        {
            BoundingBoxXYZ boundingBoxXYZ = element.get_BoundingBox(null);
            XYZ min = boundingBoxXYZ.Transform.OfPoint(boundingBoxXYZ.Min);
            XYZ max = boundingBoxXYZ.Transform.OfPoint(boundingBoxXYZ.Max);
            rotateCenter = GeometryExtensions.WithZ(min.Add(max).Multiply(0.5), 0);
        }
        else
        {
            rotateCenter = GeometryExtensions.WithZ((element.Location as LocationPoint).Point, 0);
        }
        ElementTransformUtils.RotateElement(document, element.Id, Line.CreateUnbound(rotateCenter, XYZ.BasisZ), angleRotate);
    }
}

/// <summary>
/// Runs the reference-model pick loop and hands the picked reference to WindowEventHandler for the
/// external event to act on.
/// </summary>
internal class AssemblyPickerController : CommandBase
{
    private Document document;
    private UIDocument uiDocument;
    private ScatterViewModel viewModel;
    private DefaultModePanel defaultModePanel;
    private HighlightViewModel highlightViewModel;
    private SelectAssemblyModePanel selectAssemblyModePanel;
    private AssemblySelectionViewModel assemblySelectionViewModel;
    /// <summary>
    /// Each panel gets its own view model: the default panel is bound to highlighting, and the
    /// select panel to assembly selection for this document.
    /// </summary>
    public AssemblyPickerController(Document document, ScatterViewModel viewModel)
    {
        this.document = document;
        uiDocument = new UIDocument(document);
        this.viewModel = viewModel;
        defaultModePanel = new DefaultModePanel();
        highlightViewModel = new HighlightViewModel(viewModel);
        defaultModePanel.DataContext = highlightViewModel;
        selectAssemblyModePanel = new SelectAssemblyModePanel();
        assemblySelectionViewModel = new AssemblySelectionViewModel(document, viewModel);
        selectAssemblyModePanel.DataContext = assemblySelectionViewModel;
    }

    public override CommandResult Mode()
    {
        return CommandResult.Default;
    }

    /// <summary>
    /// Panel switches go through the window's view model and do nothing while it is null.
    /// </summary>
    public override void ShowControl(System.Windows.Controls.UserControl userControl)
    {
        WindowEventHandler.ViewModel?.SetSelectionPanel(userControl);
    }

    public override void Execute()
    {
        // When a reference is already stored, the pick is skipped and the event is raised again
        // with the AssemblySelected state.
        if (WindowEventHandler.SelectedReference != null)
        {
            WindowEventHandler.State = CommandResult.AssemblySelected;
            AppState.SetPendingRequest(WindowEventHandler.RevitEvent.Raise());
            return;
        }

        PrepareSelectionUi();

        Reference reference = null;

        // Start transaction group
        TransactionGroup transactionGroup = new TransactionGroup(document);

        try
        {
            // Picking and highlighting run inside a group that is always rolled back, so the
            // document is left as it was found.
            transactionGroup.Start("Select Model");
            WindowEventHandler.IsBusy = false;
            // The loop keeps asking for picks until IsBusy turns true; it is reset to false first,
            // so a value left over from an earlier run does not end the loop at once.
            while (!WindowEventHandler.IsBusy)
            {
                // A pending request means the user cancelled, and the method leaves without
                // storing anything.
                if (WindowEventHandler.IsPending) return;
                try
                {
                    if (uiDocument != null) GeometryExtensions.EnsureValidActiveView(uiDocument);
                    // Each successful pick replaces the reference, switches to the select panel
                    // and moves the highlight to the new element.
                    reference = uiDocument.Selection.PickObject(ObjectType.Element, new AssemblySelectionFilter(), Localizer.Translate("Pick a model"));
                    ShowControl(selectAssemblyModePanel);
                    selectAssemblyModePanel.SelectButton.IsEnabled = true;

                    viewModel?.relatedElements?.DeleteHighlights();

                    Element element = document.GetElement(reference);
                    if (element?.IsValidObject == true)
                    {
                        viewModel?.relatedElements?.HighlightElement(element);
                    }
                }
                catch (System.Exception)
                {
                    // Auto change to default mode
                    ShowControl(defaultModePanel);
                    // PickObject throws when the pick is cancelled, so each cancel falls back to
                    // the default panel and turns off the select button.
                    selectAssemblyModePanel.SelectButton.IsEnabled = false;

                    if (!assemblySelectionViewModel.isAssemblySelected) reference = null; // Not chose model from assembly

                    viewModel?.relatedElements?.DeleteHighlights();

                    if (highlightViewModel.IsHighlight) viewModel?.relatedElements?.RebuildHighlights();
                }
            }
            WindowEventHandler.IsBusy = false;

            // Rollback 3D view temporary
            ViewState viewState = new ViewState();
            // The view state is captured before the rollback and restored after it, so the user's
            // view survives the undo of the group.
            viewState.Save(uiDocument);

            transactionGroup.RollBack();
            viewState.Restore();
        }
        finally
        {
            (transactionGroup as IDisposable)?.Dispose();
        }

        // A request that became pending during the loop stops the hand-off of the reference.
        if (WindowEventHandler.IsPending) return; // Canceled

        // Only a non-null reference is stored and raised; a cancelled pick that was not confirmed
        // in the assembly panel ends here with nothing raised.
        if (reference != null)
        {
            WindowEventHandler.SelectedReference = reference;

            WindowEventHandler.State = CommandResult.AssemblySelected;

            AppState.SetPendingRequest(WindowEventHandler.RevitEvent.Raise());
        }
    }

    public override void CloseHost()
    {
        // Clearing IsBusy here only resets the flag; the pick loop itself ends only when IsBusy
        // becomes true or a request is pending.
        WindowEventHandler.IsBusy = false;
    }

    /// <summary>
    /// Locks the main controls, enables Cancel and shows a red status line while a pick is in
    /// progress.
    /// </summary>
    private void PrepareSelectionUi()
    {
        ShowControl(defaultModePanel);
        viewModel.AreMainControlsEnabled = false;
        viewModel.IsCancelEnabled = true;
        viewModel.MainTextVisibility = System.Windows.Visibility.Visible;
        viewModel.MainText = Localizer.Translate("Model selecting is executing");
        viewModel.MainTextColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
        viewModel.FamilyAndTypePanelVisibilty = System.Windows.Visibility.Visible;
    }
}
