/*
 * Backs edit mode's curve settings controls. It lists the curve types that can be picked. Picking
 * a type, or getting a result from the settings dialog, writes the choice into a CurveSettings
 * object and then into the control point where the selected alignment segment starts, after which
 * EditMode.Update rebuilds the alignment. Both paths first find the segment whose element is the
 * selected direct shape, then the control point whose guid is that segment's first base guid.
 * SuppressNotifications decides whether the SelectedAssociatedCurveType setter goes on to apply
 * the choice. Code that only wants to move the combo box sets the flag to false around the
 * assignment and back to true afterwards.
 */
using CurveSettingsData = AlignmentCreator.Common.Data.Entities.CurveSettingsData;
using System;
using AlignmentCreator.Common.UIController;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using AlignmentCreator.Common.Data.Entities;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.Modes.EditMode.Management;
using Autodesk.Revit.DB;

#pragma warning disable CS0067

internal sealed partial class CurveSettingsViewModel2 : INotifyPropertyChanged
{
    #region Parameters

    public event PropertyChangedEventHandler? PropertyChanged;
    /// <summary>Raises PropertyChanged for the named property.</summary>
    private void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    /// <summary>
    /// Passed to the settings dialog in CallCurveSettingsWindow.
    /// </summary>
    private Document _document;
    /// <summary>
    /// Supplies the selected direct shape, the alignment's segments and control points, and the
    /// Update call that rebuilds the alignment.
    /// </summary>
    private EditMode _editMode;
    /// <summary>
    /// The working curve settings, filled by the type setter or replaced by the dialog result, then
    /// read by ApplyCurveSettings; it stays null until the end of the constructor.
    /// </summary>
    private CurveSettings _curveSettings;
    private CurveSettingsData.AssociatedCurveTypeItem? _selectedAssociatedCurveType;

    /// <summary>
    /// While true, assigning SelectedAssociatedCurveType applies the type to the model; while
    /// false, the setter only updates visibility and raises the notification.
    /// </summary>
    public bool SuppressNotifications = true;

    private double _radius = 0;
    private bool _curveShapeIsLine = false;
    private bool _isAllowChangeCurveShape = false;
    private bool _isClothoidSettingsVisible = false;

    /// <summary>
    /// Holds a single Arc entry, built in the constructor.
    /// </summary>
    public ObservableCollection<CurveSettingsData.AssociatedCurveTypeItem> LineComboboxCollection { get; set; } = new();

    /// <summary>
    /// The curve types that can be picked, each one cloned, with Various left out.
    /// </summary>
    public ObservableCollection<CurveSettingsData.AssociatedCurveTypeItem> AssociatedCurveTypes { get; set; } = new();

    /// <summary>
    /// Each of these setters stores the value and raises PropertyChanged every time, even when the
    /// value has not changed; the property name comes from StringTable.
    /// </summary>
    public double Radius
    {
        get => _radius;
        set
        {
            _radius = value;
            OnPropertyChanged(StringTable.Get(-1649602223));
        }
    }

    public bool CurveShapeIsLine
    {
        get => _curveShapeIsLine;
        set
        {
            _curveShapeIsLine = value;
            OnPropertyChanged(StringTable.Get(-1649602234));
        }
    }

    public bool IsAllowChangeCurveShape
    {
        get => _isAllowChangeCurveShape;
        set
        {
            _isAllowChangeCurveShape = value;
            OnPropertyChanged(StringTable.Get(-1649602115));
        }
    }

    public bool IsClothoidSettingsVisible
    {
        get => _isClothoidSettingsVisible;
        set
        {
            _isClothoidSettingsVisible = value;
            OnPropertyChanged(StringTable.Get(-1649602315));
        }
    }

    public CurveSettingsData.AssociatedCurveTypeItem? SelectedAssociatedCurveType
    {
        get => _selectedAssociatedCurveType;
        set
        {
            _selectedAssociatedCurveType = value;
            // The value must not be null, because its CurveType is read here; the clothoid
            // settings are shown for every type except Arc.
            IsClothoidSettingsVisible = !_selectedAssociatedCurveType!.CurveType.Equals(AssociatedSpiralType.Arc);
            OnPropertyChanged(StringTable.Get(-1649602358));

            // An assignment made while SuppressNotifications is false stops here: the UI state has
            // already changed, but nothing in the model has been touched.
            if (!SuppressNotifications)
                return;

            // Nothing is applied unless there is a selected direct shape that is still valid in
            // the document.
            if (_editMode?._controller?.SelectedDirectShape?.IsValidObject != true)
                return;

            var segment = _editMode?.GetEnvAlignment().Structure.Segments.FirstOrDefault(IsSelectedSegment);
            if (segment == null)
                return;

            var controlPoint = _editMode!.GetEnvAlignment().Structure.ControlPoints
                .FirstOrDefault(point => IsSegmentControlPoint(segment, point));
            if (controlPoint == null)
                return;

            // Only the curve type comes from the pick. Radius and spiral lengths are taken from
            // the control point's current transition options, so they carry over to the new type,
            // and both spiral values restart at 0.
            _curveSettings.CurveType = value!.CurveType;
            _curveSettings.CurveRadius = controlPoint.CurveParameters.TransitionCreationOptions.Radius;
            _curveSettings.SpiralInLength = controlPoint.CurveParameters.TransitionCreationOptions.SpiralLengthIn;
            _curveSettings.SpiralOutLength = controlPoint.CurveParameters.TransitionCreationOptions.SpiralLengthOut;
            _curveSettings.SpiralInValue = 0;
            _curveSettings.SpiralOutValue = 0;
            ApplyCurveSettings(segment, controlPoint);
        }
    }

    #endregion

    #region Constructor

    public CurveSettingsViewModel2(Document document, EditMode curEditMode)
    {
        _document = document;
        _editMode = curEditMode;

        AssociatedCurveTypes = new ObservableCollection<CurveSettingsData.AssociatedCurveTypeItem>(
            CurveSettingsData.AllAssociatedCurveTypes.CurveTypes
                .Where(IsSelectableCurveType)
                .Select(ToCurveTypeItem));

        // The line combo box offers one entry only: a translated label paired with Arc.
        LineComboboxCollection = new ObservableCollection<CurveSettingsData.AssociatedCurveTypeItem>(
            new List<CurveSettingsData.AssociatedCurveTypeItem>
            {
                new CurveSettingsData.AssociatedCurveTypeItem(
                    LocalizationHelper.Translate(StringTable.Get(-1649602196)),
                    AssociatedSpiralType.Arc)
            });

        // The first type is chosen while SuppressNotifications is false, so the setter stops
        // before reading _curveSettings, which stays null until the next statements; setting the
        // flag back to true lets later picks apply.
        SuppressNotifications = false;
        SelectedAssociatedCurveType = AssociatedCurveTypes?.FirstOrDefault();
        SuppressNotifications = true;

        _curveSettings = new CurveSettings();
    }

    #endregion

    /// <summary>
    /// Opens the curve settings window for the selected segment's control point and applies the
    /// result once, unless the dialog is cancelled or nothing changed.
    /// </summary>
    public void CallCurveSettingsWindow()
    {
        // Uses the same lookup as the type setter: a valid selected shape, then its segment, then
        // the segment's starting control point; if any of these is missing, nothing happens.
        if (_editMode?._controller?.SelectedDirectShape?.IsValidObject != true)
            return;
        var segment = _editMode.GetEnvAlignment().Structure.Segments.FirstOrDefault(IsSelectedSegment);
        if (segment == null)
            return;
        var controlPoint = _editMode.GetEnvAlignment().Structure.ControlPoints
            .FirstOrDefault(point => IsSegmentControlPoint(segment, point));
        if (controlPoint == null)
            return;
        try
        {
            // The main window is disabled while the dialog is open. The finally block enables it
            // again, also after the early return and after an exception, which is swallowed.
            UIControlHandler.Window?.Disable();
            var chosen = AlignmentCreator.MVVM.ViewModels.CurveSettings.CurveSettingsViewModel.EditInDialog(_document, _curveSettings, controlPoint.CurveParameters);
            if (chosen == null)
                return;
            _curveSettings = chosen;
            // Sets the combo box to the chosen type without applying, then applies once below.
            SuppressNotifications = false;
            // The combo box item is matched by curve type. If no item has the chosen type, the
            // selection stays as it was, and the settings are still applied.
            var matchingCurveType = AssociatedCurveTypes.FirstOrDefault(item => item.CurveType == _curveSettings.CurveType);
            if (matchingCurveType != null)
                SelectedAssociatedCurveType = matchingCurveType;
            SuppressNotifications = true;
            ApplyCurveSettings(segment, controlPoint);
        }
        catch
        {
        }
        finally
        {
            UIControlHandler.Window?.Enable();
        }
    }

    #region Helpers

    /// <summary>
    /// Callers check SelectedDirectShape before calling this; a segment without an element never
    /// matches.
    /// </summary>
    private bool IsSelectedSegment(AlignmentSegment segment) =>
        segment.Element?.Id.Equals(_editMode._controller.SelectedDirectShape.Id) == true;

    /// <summary>A segment's curve belongs to the control point it starts at (its first base guid).</summary>
    private static bool IsSegmentControlPoint(AlignmentSegment segment, ControlPoint point) =>
        segment.BaseGuids?.FirstOrDefault() is Guid start && point.Guid.Equals(start);

    /// <summary>Every curve type but the hidden Various entry can be chosen.</summary>
    private static bool IsSelectableCurveType(CurveSettingsData.AssociatedCurveTypeItem item) =>
        !item.CurveType.Equals(AssociatedSpiralType.Various);

    /// <summary>Items are cloned, so edits here never touch the shared list.</summary>
    private static CurveSettingsData.AssociatedCurveTypeItem ToCurveTypeItem(CurveSettingsData.AssociatedCurveTypeItem item) => item.Clone();

    /// <summary>
    /// Gives the control point the chosen curve settings and rebuilds the alignment, then selects
    /// the segment again with notifications off; boundary control points are never changed.
    /// </summary>
    private void ApplyCurveSettings(AlignmentSegment segment, ControlPoint controlPoint)
    {
        // A boundary control point returns here, before the window is disabled.
        if (controlPoint?.IsBoundary ?? false)
            return;
        try
        {
            UIControlHandler.Window?.Disable();
            // The type and transition options are written into the control point's curve
            // parameters before Update, which rebuilds the alignment from them with the
            // ChangeAssociatedCurve operation.
            controlPoint.CurveParameters.CurveType = _curveSettings.CurveType;
            controlPoint.CurveParameters.TransitionCreationOptions = _curveSettings?.ToTransitionCreationOptions();
            _editMode?.Update(_editMode?.GetEnvAlignment(), controlPoint.Position, controlPoint, AlignmentGeometryOperations.ChangeAssociatedCurve, false, false, true, true);
            // The segment's element is selected again while SuppressNotifications is false, and
            // the flag goes back to true afterwards so later picks by the user apply.
            SuppressNotifications = false;
            _editMode._controller.SelectedDirectShape = segment.Element;
            SuppressNotifications = true;
        }
        catch
        {
        }
        finally
        {
            UIControlHandler.Window?.Enable();
        }
    }

    #endregion
}
