/*
 * View model for a slope and arc panel: it keeps start and end elevations and a slope, both as
 * text and as numbers, plus an arc value. The text is relative to the selected elevation type
 * element, while the numbers are offsets computed as typed value plus selected elevation minus a
 * base elevation. Option decides which value is derived. Under FixEndElevation the end comes from
 * the slope, and under FixSlope the slope comes from the two elevations. ApplyValueChange routes a
 * distance accordingly. Edits that change geometry, made while the current command is Curves, set
 * CurvesArcChange and schedule the idling scheduler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using Autodesk.Revit.DB;
using ToolStep = UltimateTopographyEditTool.Common.EnumsNS.MainMode; // ToolStep is 161's MainMode under another name
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.Properties;
using SlopeFixMode = UltimateTopographyEditTool.Common.EnumsNS.SlopePathFromPointOption; // SlopeFixMode is 161's SlopePathFromPointOption under another name
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ElevationArcViewModel : INotifyPropertyChanged
{
	private ListCollectionView elevationTypeElements;

	private ElevationTypeElement selectedElevationTypeElement;

	private SlopeFixMode option;

	private string startString;

	private string endString;

	private string slopeString;

	/// <summary>
	/// The arc buttons clamp this to the range -1 to 1. The ArcCurve setter snaps it but does not
	/// clamp it.
	/// </summary>
	private double arcCurve;

	private bool isEndEnabled;

	private SolidColorBrush endBrush;

	private SolidColorBrush slopeBrush;

	private double endElevation;

	private double startElevation;

	/// <summary>
	/// Records the element that was selected before the latest change, so typed values can be
	/// shifted to keep the same absolute elevation.
	/// </summary>
	private ElevationTypeElement previousElevationTypeElement;

	/// <summary>
	/// Read once in the constructor, so later changes to the elements do not move it.
	/// </summary>
	private readonly double baseElevation;

	private double slope;

	private Document document;

	/// <summary>
	/// Arc values that SnapArc replaces with these exact numbers.
	/// </summary>
	private readonly IList<double> arcSnapValues = new List<double> { -1.0, 0.0, 1.0 };

	public ElevationArcViewModel(Document doc, OperationConfig config)
	{
		// The order matters: the elements and baseElevation must exist before the selection, and
		// the selection before the elevation setters, which read both.
		Document = doc;
		ElevationTypeElements = GetElevationTypeElements();
		baseElevation = GetBaseElevation();
		SelectedElevationTypeElement = FindElevationTypeElement(config);
		Option = config.GetOperation();
		// Goes through the StartString setter, which sets startElevation to the selected elevation
		// minus the base.
		SetStartElevation(0.0);
		SetEndElevation(0.0);
		SetSlope(0.0);
		ArcCurve = 0.0;
	}

	public event PropertyChangedEventHandler PropertyChanged;

	[NotifyPropertyChangedInvocator]
	protected void OnPropertyChanged(string propertyName)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	public RelayCommand InsertCommand => new RelayCommand(OnInsert, null);

	public RelayCommand UndoCommand => new RelayCommand(OnUndo, null);

	public RelayCommand DecreaseArcCommand => new RelayCommand(OnDecreaseArc, null);

	public RelayCommand IncreaseArcCommand => new RelayCommand(OnIncreaseArc, null);

	public ListCollectionView ElevationTypeElements
	{
		get
		{
			return elevationTypeElements;
		}
		set
		{
			elevationTypeElements = value;
			OnPropertyChanged("ElevationTypeElements");
		}
	}

	public ElevationTypeElement SelectedElevationTypeElement
	{
		get
		{
			return selectedElevationTypeElement;
		}
		set
		{
			// Captured before the overwrite. On the constructor's first assignment it is null, so
			// OnElevationTypeChanged returns at once.
			previousElevationTypeElement = SelectedElevationTypeElement;
			selectedElevationTypeElement = value;
			if (ServiceLocator.GetCommandState().GetCommand().Equals(CacheStore.Curves))
			{
				OnElevationTypeChanged();
			}
			OnPropertyChanged("SelectedElevationTypeElement");
		}
	}

	private void OnElevationTypeChanged()
	{
		if (previousElevationTypeElement == null)
		{
			return;
		}
		UpdateStartForElevationType();
		UpdateEndForElevationType();
	}

	private void UpdateEndForElevationType()
	{
		if (previousElevationTypeElement == null)
		{
			return;
		}
		double itemElevation;
		if (!TryGetItemElevation(EndString, out itemElevation))
		{
			return;
		}
		// Shifts the typed value so the absolute end stays put. With typed 2, previous element 10,
		// new element 12 and base 0, the result is 2 + 10 - 12 = 0, and 0 + 12 - 0 gives the same
		// 12 as before. The setter then sees no change and schedules nothing.
		double num = previousElevationTypeElement.GetElevation() - baseElevation;
		double num2 = SelectedElevationTypeElement.GetElevation() - baseElevation;
		double num3 = itemElevation + num - num2;
		SetEndElevation(num3);
	}

	private void UpdateStartForElevationType()
	{
		if (previousElevationTypeElement == null)
		{
			return;
		}
		double itemElevation;
		if (!TryGetItemElevation(StartString, out itemElevation))
		{
			return;
		}
		double num = previousElevationTypeElement.GetElevation() - baseElevation;
		double num2 = SelectedElevationTypeElement.GetElevation() - baseElevation;
		double startElevationValue = itemElevation + num - num2;
		// The StartString setter never schedules a command, so a start shift alone triggers no
		// recalculation.
		SetStartElevation(startElevationValue);
	}

	private void OnIncreaseArc(object obj)
	{
		// Steps by 0.01. ChangeArc writes the field directly, which skips the setter's snapping
		// and its 0.01 change threshold.
		double arc = ArcCurve + 0.01;
		ChangeArc(arc);
	}

	private void ChangeArc(double arc)
	{
		double num = ClampArc(arc);
		arcCurve = num;
		OnPropertyChanged("ArcString");
		if (!ServiceLocator.GetCommandState().GetCommand().Equals(CacheStore.Curves))
		{
			return;
		}
		ServiceLocator.GetCommandState().SetCommand(CommandId.CurvesArcChange);
		ServiceLocator.GetIdlingScheduler().Schedule();
	}

	private void OnDecreaseArc(object obj)
	{
		double arc = ArcCurve - 0.01;
		ChangeArc(arc);
	}

	private double ClampArc(double arc)
	{
		if (arc > 1.0)
		{
			return 1.0;
		}
		if (arc < -1.0)
		{
			return -1.0;
		}
		return arc;
	}

	private void OnUndo(object obj)
	{
		ServiceLocator.GetCommandState().SetCommand(CommandId.CurvesUndo);
		ServiceLocator.GetIdlingScheduler().Schedule();
	}

	private void OnInsert(object obj)
	{
		ServiceLocator.GetCommandState().SetCommand(CommandId.Insert);
		ServiceLocator.GetIdlingScheduler().Schedule();
	}

	private double GetBaseElevation()
	{
		// Uses the first topography element's elevation, or 0.0 when there is none.
		return ElevationTypeElements.Cast<ElevationTypeElement>().FirstOrDefault((ElevationTypeElement x) => x.Category == BuiltInCategory.OST_Topography)?.GetElevation() ?? 0.0;
	}

	private ElevationTypeElement FindElevationTypeElement(OperationConfig config)
	{
		// Falls back to the first element, or null when the view is empty.
		return ElevationTypeElements.Cast<ElevationTypeElement>().FirstOrDefault((ElevationTypeElement j) => j.GetElevationType().Equals(config.GetElevationType())) ?? ElevationTypeElements.Cast<ElevationTypeElement>().FirstOrDefault();
	}

	public SlopeFixMode Option
	{
		get
		{
			return option;
		}
		set
		{
			option = value;
			// The end field can be edited only under FixSlope. Under FixEndElevation the end is
			// derived from the slope.
			IsEndEnabled = Option.Equals(SlopeFixMode.FixSlope);
			OnPropertyChanged("Option");
		}
	}

	public string StartString
	{
		get
		{
			return startString;
		}
		set
		{
			startString = value;
			if (TryGetItemElevation(value, out var itemElevation))
			{
				// Invalid text leaves startElevation at its last parsed value, and no brush marks
				// the start field.
				startElevation = itemElevation + SelectedElevationTypeElement.GetElevation() - baseElevation;
			}
			OnPropertyChanged("StartString");
		}
	}

	public string EndString
	{
		get
		{
			return endString;
		}
		set
		{
			endString = value;
			bool isValid = TryGetItemElevation(value, out var itemElevation);
			EndBrush = (isValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush);
			if (!isValid)
			{
				return;
			}
			double num = itemElevation + SelectedElevationTypeElement.GetElevation() - baseElevation;
			// A change under 0.00001 only raises the notification and schedules nothing.
			if (Math.Abs(endElevation - num) < 0.00001)
			{
				OnPropertyChanged("EndString");
				return;
			}
			endElevation = num;
			// Under FixEndElevation the end is derived rather than typed, so changing it does not
			// request an arc change.
			if (ServiceLocator.GetCommandState().GetCommand().Equals(CacheStore.Curves) && !Option.Equals(SlopeFixMode.FixEndElevation))
			{
				ServiceLocator.GetCommandState().SetCommand(CommandId.CurvesArcChange);
				ServiceLocator.GetIdlingScheduler().Schedule();
			}
			OnPropertyChanged("EndString");
		}
	}

	public void ApplySlope(double distance)
	{
		// A zero distance is skipped to avoid dividing by it. With end 3, start 1 and distance 4,
		// the slope becomes 0.5.
		if (!(Math.Abs(distance) < 0.00001))
		{
			double num = (endElevation - startElevation) / distance;
			SetSlope(num);
		}
	}

	private bool TryGetItemElevation(string strValue, out double result)
	{
		return ServiceLocator.GetUnitConverter().TryParse(strValue, InternalUnitType.Length, out result);
	}

	public string SlopeString
	{
		get
		{
			return slopeString;
		}
		set
		{
			slopeString = value;
			bool isValid = TryGetSlopeValue(value, out var result);
			SlopeBrush = (isValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush);
			if (!isValid)
			{
				return;
			}
			// An unchanged slope returns without raising a notification.
			if (Math.Abs(Slope - result) < 0.00001)
			{
				return;
			}
			Slope = result;
			if (ServiceLocator.GetCommandState().GetCommand().Equals(CacheStore.Curves))
			{
				ServiceLocator.GetCommandState().SetCommand(CommandId.CurvesArcChange);
				ServiceLocator.GetIdlingScheduler().Schedule();
			}
			OnPropertyChanged("SlopeString");
		}
	}

	private bool TryGetSlopeValue(string strValue, out double result)
	{
		return ServiceLocator.GetUnitConverter().TryParse(strValue, InternalUnitType.Slope, out result);
	}

	public double ArcCurve
	{
		get
		{
			return arcCurve;
		}
		set
		{
			// Changes smaller than 0.01 are ignored, so moving from 0 to 0.005 leaves the arc at
			// 0.
			if (!(Math.Abs(value - arcCurve) < 0.01))
			{
				arcCurve = SnapArc(value);
				if (ServiceLocator.GetCommandState().GetCommand().Equals(CacheStore.Curves))
				{
					ServiceLocator.GetCommandState().SetCommand(CommandId.CurvesArcChange);
					ServiceLocator.GetIdlingScheduler().Schedule();
				}
				OnPropertyChanged("ArcString");
			}
		}
	}

	private double SnapArc(double value)
	{
		// A value within 0.00001 of -1, 0 or 1 is replaced by that snap value; any other value is
		// returned unchanged.
		if (!arcSnapValues.Any((double j) => Math.Abs(j - value) < 0.00001))
		{
			return value;
		}
		return arcSnapValues.FirstOrDefault((double j) => Math.Abs(j - value) < 0.00001);
	}

	public bool IsEndEnabled
	{
		get
		{
			return isEndEnabled;
		}
		set
		{
			isEndEnabled = value;
			OnPropertyChanged("IsEndEnabled");
		}
	}

	public System.Windows.Media.SolidColorBrush EndBrush
	{
		get
		{
			return endBrush;
		}
		set
		{
			endBrush = value;
			OnPropertyChanged("EndBrush");
		}
	}

	public SolidColorBrush SlopeBrush
	{
		get
		{
			return slopeBrush;
		}
		set
		{
			slopeBrush = value;
			OnPropertyChanged("SlopeBrush");
		}
	}

	private void SetStartElevation(double value)
	{
		StartString = ServiceLocator.GetUnitConverter().Format(value, InternalUnitType.Length);
	}

	private void SetEndElevation(double value)
	{
		EndString = ServiceLocator.GetUnitConverter().Format(value, InternalUnitType.Length);
	}

	private void SetSlope(double value)
	{
		SlopeString = ServiceLocator.GetUnitConverter().Format(value, InternalUnitType.Slope);
		// Assigned after the text because the SlopeString setter may return early when the
		// formatted text does not parse or matches the current slope.
		Slope = value;
	}

	public double Slope
	{
		get
		{
			return slope;
		}
		set
		{
			slope = value;
		}
	}

	public void ApplyValueChange(double value)
	{
		switch (Option)
		{
			case SlopeFixMode.FixEndElevation:
				ApplyElevationStep(value);
				break;
			case SlopeFixMode.FixSlope:
				ApplySlope(value);
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	public Document Document
	{
		get
		{
			return document;
		}
		set
		{
			document = value;
			OnPropertyChanged("Document");
		}
	}

	public void ApplyElevationStep(double x)
	{
		if (!(Math.Abs(x) < 0.00001))
		{
			// The end offset is start + x × slope. The selected elevation is subtracted and the
			// base added here because the EndString setter adds them back. With start 1, slope 0.5
			// and x 4, the end becomes 3.
			double num = x * Slope;
			double itemElevation = startElevation + num - SelectedElevationTypeElement.GetElevation() + baseElevation;
			SetEndElevation(itemElevation);
		}
	}

	public void SetFromPoints(IList<XYZ> pts)
	{
		// Goes through the setter, so an arc already within 0.01 of zero is left as it is.
		ArcCurve = 0.0;
		// Needs at least two points: the first and the second define the start and the end.
		XYZ xYZ = pts.First();
		double num = GetSelectedElevation() - baseElevation;
		SetStartElevation(xYZ.Z - num);
		XYZ xYZ2 = pts[1];
		SetEndElevation(xYZ2.Z - num);
		double num2 = xYZ2.Z - xYZ.Z;
		XYZ xYZ3 = new XYZ(xYZ.X, xYZ.Y, 0.0);
		// The slope uses horizontal distance only, because the Z values are flattened to 0 before
		// DistanceTo.
		double num3 = new XYZ(xYZ2.X, xYZ2.Y, 0.0).DistanceTo(xYZ3);
		double slopeValue = num2 / num3;
		SetSlope(slopeValue);
	}

	private double GetSelectedElevation()
	{
		return SelectedElevationTypeElement.GetElevation();
	}

	public double GetElevationForDistance(double arcCurvesDist)
	{
		switch (Option)
		{
			case SlopeFixMode.FixEndElevation:
				return GetElevationAlongSlope(arcCurvesDist);
			case SlopeFixMode.FixSlope:
				// Under FixSlope the end elevation holds at any distance.
				return endElevation;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	private double GetElevationAlongSlope(double arcCurvesDist)
	{
		// Gives the offset at a distance along the slope. With start 1, slope 0.5 and distance 2,
		// it returns 2.
		return startElevation + Slope * arcCurvesDist;
	}

	public OperationConfig CreateSnapshot()
	{
		return new OperationConfig(Option, SelectedElevationTypeElement.GetElevationType());
	}

	public void Reset()
	{
		// Writes the fields directly, so no brush changes and no command is scheduled for these
		// values.
		startString = ServiceLocator.GetUnitConverter().Format(0.0, InternalUnitType.Length);
		OnPropertyChanged("StartString");
		// Matches what the setters would compute for typed 0: selected elevation minus base.
		startElevation = SelectedElevationTypeElement.GetElevation() - baseElevation;
		endString = ServiceLocator.GetUnitConverter().Format(0.0, InternalUnitType.Length);
		OnPropertyChanged("EndString");
		endElevation = SelectedElevationTypeElement.GetElevation() - baseElevation;
		slopeString = ServiceLocator.GetUnitConverter().Format(0.0, InternalUnitType.Slope);
		OnPropertyChanged("SlopeString");
		Slope = 0.0;
		// Goes through the setter, so it may schedule an arc change when the arc was not already
		// near zero.
		ArcCurve = 0.0;
	}
}
