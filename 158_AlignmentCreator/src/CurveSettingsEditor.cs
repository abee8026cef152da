/*
 * Lets the user switch the transition curve of the alignment segment selected in edit mode, either
 * from a combo box of curve types or through a modal settings dialog. Both paths go from the
 * selected direct shape to its segment and then to the segment's start control point. They fill
 * the shared curveSettings from that point's transition options and end in ApplyCurveSettings,
 * which writes the settings back to the point and rebuilds the alignment. The isUpdating flag
 * decides whether setting SelectedAssociatedCurveType only updates the display (false) or also
 * applies the change (true); code that changes the selection itself clears it first.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using AlignmentCreator.Common.Data.Entities;
using AlignmentCreator.Common.Data.Entities.CurveSettingsData;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.MVVM.ViewModels.CurveSettings;
using AlignmentCreator.MVVM.Views.UserControls.Windows;
using Autodesk.Revit.DB;

internal sealed class CurveSettingsEditor : INotifyPropertyChanged
{
	private Document document;

	private EditMode editMode;

	private CurveSettings curveSettings;

	private AssociatedCurveTypeItem selectedAssociatedCurveType;

	public bool isUpdating = true;

	private double radius = 0.0;

	private bool curveShapeIsLine = false;

	private bool isAllowChangeCurveShape = false;

	private bool isClothoidSettingsVisible = false;

	public event PropertyChangedEventHandler PropertyChanged;

	public ObservableCollection<AssociatedCurveTypeItem> LineComboboxCollection { get; set; } = new ObservableCollection<AssociatedCurveTypeItem>();

	public ObservableCollection<AssociatedCurveTypeItem> AssociatedCurveTypes { get; set; } = new ObservableCollection<AssociatedCurveTypeItem>();

	public double Radius
	{
		get
		{
			return radius;
		}
		set
		{
			radius = value;
			OnPropertyChanged("Radius");
		}
	}

	public bool CurveShapeIsLine
	{
		get
		{
			return curveShapeIsLine;
		}
		set
		{
			curveShapeIsLine = value;
			OnPropertyChanged("CurveShapeIsLine");
		}
	}

	public bool IsAllowChangeCurveShape
	{
		get
		{
			return isAllowChangeCurveShape;
		}
		set
		{
			isAllowChangeCurveShape = value;
			OnPropertyChanged("IsAllowChangeCurveShape");
		}
	}

	public bool IsClothoidSettingsVisible
	{
		get
		{
			return isClothoidSettingsVisible;
		}
		set
		{
			isClothoidSettingsVisible = value;
			OnPropertyChanged("IsClothoidSettingsVisible");
		}
	}

	public AssociatedCurveTypeItem SelectedAssociatedCurveType
	{
		get
		{
			return selectedAssociatedCurveType;
		}
		// value must not be null, since its CurveType is read before any check. The apply path
		// needs a valid selected direct shape, a segment whose element has that shape's Id, and a
		// control point whose Guid matches the segment's start vertex; if any of these is missing,
		// the setter returns after raising its notifications.
		set
		{
			selectedAssociatedCurveType = value;
			// Spiral options are shown for every type except a plain Arc.
			IsClothoidSettingsVisible = value.CurveType != AssociatedSpiralType.Arc;
			OnPropertyChanged("SelectedAssociatedCurveType");
			if (!isUpdating)
			{
				return;
			}
			bool? isValidObject = editMode?._controller?.SelectedDirectShape?.IsValidObject;
			if (!isValidObject.GetValueOrDefault())
			{
				return;
			}
			AlignmentSegment segment = editMode?.GetEnvAlignment().Structure.Segments.FirstOrDefault((AlignmentSegment item) => item.Element.Id.Equals(editMode._controller.SelectedDirectShape.Id));
			if (segment == null)
			{
				return;
			}
			ControlPoint controlPoint = editMode.GetEnvAlignment().Structure.ControlPoints.FirstOrDefault((ControlPoint point) => point.Guid.Equals(segment.StartVertex.Guid));
			if (controlPoint == null)
			{
				return;
			}
			// Only the curve type comes from the choice: radius and both spiral lengths are kept
			// from the control point's current options, while both spiral values are reset to 0.0.
			curveSettings.CurveType = value.CurveType;
			curveSettings.CurveRadius = controlPoint.CurveParameters.TransitionCreationOptions.Radius;
			curveSettings.SpiralInLength = controlPoint.CurveParameters.TransitionCreationOptions.SpiralLengthIn;
			curveSettings.SpiralOutLength = controlPoint.CurveParameters.TransitionCreationOptions.SpiralLengthOut;
			curveSettings.SpiralInValue = 0.0;
			curveSettings.SpiralOutValue = 0.0;
			ApplyCurveSettings(segment, controlPoint);
		}
	}

	public CurveSettingsEditor(Document document, EditMode editMode)
	{
		this.document = document;
		this.editMode = editMode;
		// Offers five of the known types, Arc, Clothoid, BiQuadraticParabola, Cubic and
		// LemniscateB, in the order AllAssociatedCurveTypes lists them.
		AssociatedCurveTypes = new ObservableCollection<AssociatedCurveTypeItem>(AllAssociatedCurveTypes.CurveTypes.Where((AssociatedCurveTypeItem item) => item.CurveType == AssociatedSpiralType.Arc || item.CurveType == AssociatedSpiralType.Clothoid || item.CurveType == AssociatedSpiralType.BiQuadraticParabola || item.CurveType == AssociatedSpiralType.Cubic || item.CurveType == AssociatedSpiralType.LemniscateB).Select((AssociatedCurveTypeItem item) => item));
		LineComboboxCollection = new ObservableCollection<AssociatedCurveTypeItem>(new List<AssociatedCurveTypeItem>
		{
			new AssociatedCurveTypeItem(Localizer.GetLocalizedText(ResourceStrings.Get(102803331)), AssociatedSpiralType.Arc)
		});
		// The first type is selected with isUpdating false, so the setter stops before the apply
		// path; curveSettings is still null at that point and is only created afterwards.
		isUpdating = false;
		ObservableCollection<AssociatedCurveTypeItem> associatedCurveTypes = AssociatedCurveTypes;
		SelectedAssociatedCurveType = ((associatedCurveTypes != null) ? associatedCurveTypes.FirstOrDefault() : null);
		isUpdating = true;
		curveSettings = new CurveSettings();
	}

	protected void OnPropertyChanged(string propertyName)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	private void ApplyCurveSettings(AlignmentSegment segment, ControlPoint controlPoint)
	{
		// Boundary control points are left unchanged.
		if (controlPoint?.IsBoundary ?? false)
		{
			return;
		}
		try
		{
			// The tool window stays disabled while the alignment is rebuilt and is enabled again
			// in finally, even when a step throws.
			UIControlHandler.Window?.Disable();
			// The point's curve type and transition options are replaced before Update, which
			// rebuilds the alignment from them with the ChangeAssociatedCurve operation.
			controlPoint.CurveParameters.CurveType = curveSettings.CurveType;
			controlPoint.CurveParameters.TransitionCreationOptions = curveSettings?.ToTransitionCreationOptions();
			editMode?.Update(editMode?.GetEnvAlignment(), controlPoint.Position, controlPoint, AlignmentGeometryOperations.ChangeAssociatedCurve, false, false, true, true);
			// Reselecting the segment's element keeps the edited segment selected after the
			// rebuild; isUpdating is false meanwhile so that, if this leads back to
			// SelectedAssociatedCurveType, no second apply runs.
			isUpdating = false;
			editMode._controller.SelectedDirectShape = segment.Element;
			isUpdating = true;
			editMode?.Preview?.Refresh();
		}
		catch
		{
		}
		finally
		{
			UIControlHandler.Window?.Enable();
		}
	}

	public void EditCurveSettings()
	{
		// Same lookup chain as the SelectedAssociatedCurveType setter; the method does nothing if
		// any link is missing.
		bool? isValidObject = editMode?._controller?.SelectedDirectShape?.IsValidObject;
		if (!isValidObject.GetValueOrDefault())
		{
			return;
		}
		AlignmentSegment segment = editMode?.GetEnvAlignment().Structure.Segments.FirstOrDefault((AlignmentSegment item) => item.Element.Id.Equals(editMode._controller.SelectedDirectShape.Id));
		if (segment == null)
		{
			return;
		}
		ControlPoint controlPoint = editMode.GetEnvAlignment().Structure.ControlPoints.FirstOrDefault((ControlPoint point) => point.Guid.Equals(segment.StartVertex.Guid));
		if (controlPoint == null)
		{
			return;
		}
		try
		{
			UIControlHandler.Window?.Disable();
			// Seeds the dialog from the control point, taking the curve type from the options'
			// SpiralType.
			curveSettings.CurveType = controlPoint.CurveParameters.TransitionCreationOptions.SpiralType;
			curveSettings.SpiralInLength = controlPoint.CurveParameters.TransitionCreationOptions.SpiralLengthIn;
			curveSettings.CurveRadius = controlPoint.CurveParameters.TransitionCreationOptions.Radius;
			curveSettings.SpiralOutLength = controlPoint.CurveParameters.TransitionCreationOptions.SpiralLengthOut;
			// The snapshot is taken before curveSettings is handed to the view model, so the
			// result after OK is compared with the values as they were before editing.
			CurveSettings objA = curveSettings?.Clone();
			var curveSettingsWindow = new CurveSettingsWindow(new Autodesk.Revit.UI.UIDocument(document).Application);
			var curveSettingsViewModel = new CurveSettingsViewModel(document, curveSettingsWindow)
			{
				CurrentCurveSettings = curveSettings
			};
			curveSettingsWindow.DataContext = curveSettingsViewModel;
			curveSettingsWindow.ShowDialog();
			// Cancelling, or confirming without any change, returns before anything is applied.
			if (!curveSettingsWindow.IsOk)
			{
				return;
			}
			curveSettings = curveSettingsViewModel.GetCurveSettings();
			if (objA.Equals(curveSettings))
			{
				return;
			}
			// The combo box is moved to the chosen type with isUpdating false so the setter does
			// not apply it. If the type is not among AssociatedCurveTypes, the selection stays as
			// it was, and the settings are applied either way.
			isUpdating = false;
			AssociatedCurveTypeItem matchingCurveType = AssociatedCurveTypes.FirstOrDefault((AssociatedCurveTypeItem item) => item.CurveType == curveSettings.CurveType);
			if (matchingCurveType != null)
			{
				SelectedAssociatedCurveType = matchingCurveType;
			}
			isUpdating = true;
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
}
