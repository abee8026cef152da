/*
 * View model for an add-lines panel. It holds two text values, a segment count and a distance, and
 * shows whichever one the selected combo box option picks. Each edit is checked, the text box is
 * coloured, and IsAddLinesActive is recomputed from that check and the line and point counts. User
 * actions do no work themselves: they set a command id on the shared command state and ask the
 * idling scheduler to run it later. BuildRequest and CreateSettings turn the stored text into
 * numbers and fall back to defaults when parsing fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using ToolStep = UltimateTopographyEditTool.Common.EnumsNS.MainMode; // ToolStep is 161's MainMode under another name
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.Properties;
using PointInputMode = UltimateTopographyEditTool.Common.EnumsNS.AddLinesMainMode; // PointInputMode is 161's AddLinesMainMode under another name
using prjAAWProperties.MVVM.VM;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class AddLinesViewModel : INotifyPropertyChanged
{
	private IList<ComboBoxItem> comboBoxItems;

	private ComboBoxItem selectedComboBoxItem;

	/// <summary>
	/// Holds the segment count text even while the distance option is shown, so switching back
	/// restores what was typed.
	/// </summary>
	private string segmentCountString;

	/// <summary>
	/// Holds the distance text in display units, kept separately from the count for the same
	/// reason.
	/// </summary>
	private string distanceString;

	private SolidColorBrush textBoxBrush;

	private int numberOfLines;

	private int numberOfPoints;

	private PointInputMode mainMode;

	private bool isCustomSettingsActive;

	private bool isAddLinesActive;

	private SelectionSource cadSelectionMode;

	private string cadFileName;

	private bool insertAsSplitLines;

	/// <summary>
	/// The selection stays null here, so any member that switches on the selected option needs
	/// SelectedComboBoxItem set first.
	/// </summary>
	public AddLinesViewModel()
	{
	}

	public AddLinesViewModel(AddLinesOptions options)
	{
		// Must run before SelectedComboBoxItem is set, because that setter reads the current
		// string for the chosen option.
		LoadValues(options);
		ComboBoxItems = CreateComboBoxItems();
		SelectedComboBoxItem = FindComboBoxItem(options);
		// Zero lines keeps IsAddLinesActive false until the host reports real counts.
		NumberOfLines = 0;
		NumberOfPoints = 0;
		// MainMode is read here by CanAddLines, so it is assigned before the counts can enable
		// adding.
		MainMode = options.GetSnapMethod();
		CadSelectionMode = SelectionSource.Ini;
	}

	public event PropertyChangedEventHandler PropertyChanged;

	[NotifyPropertyChangedInvocator]
	protected void OnPropertyChanged(string propertyName)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	private void LoadValues(AddLinesOptions options)
	{
		segmentCountString = options.GetSegmentCount().ToString();
		// The tolerance is stored in internal length units and shown as text in the user's units.
		distanceString = ServiceLocator.GetUnitConverter().Format(options.GetTolerance(), InternalUnitType.Length);
	}

	private string GetCurrentValue()
	{
		switch (SelectedComboBoxItem.Option)
		{
			case AddLinesTesCurveOption.DistanceBetweenPoints:
				return distanceString;
			case AddLinesTesCurveOption.DivideIntoSegments:
				return segmentCountString;
			default:
				// Any other option, such as SmartPoints, has no text value here, so it throws.
				throw new ArgumentOutOfRangeException();
		}
	}

	private void SetCurrentValue(string value)
	{
		switch (SelectedComboBoxItem.Option)
		{
			case AddLinesTesCurveOption.DistanceBetweenPoints:
				distanceString = value;
				break;
			case AddLinesTesCurveOption.DivideIntoSegments:
				segmentCountString = value;
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	private ComboBoxItem FindComboBoxItem(AddLinesOptions options)
	{
		// Uses the saved option when a matching item exists, else the first item, or null if the
		// list is empty.
		return ComboBoxItems.FirstOrDefault((ComboBoxItem x) => x.Option == options.GetCurveOption()) ?? ComboBoxItems.FirstOrDefault();
	}

	private IList<ComboBoxItem> CreateComboBoxItems()
	{
		// Walks the enum in value order and keeps only the values that have a predefined
		// ComboBoxItem.
		return (from AddLinesTesCurveOption i in System.Enum.GetValues(typeof(AddLinesTesCurveOption))
				select ComboBoxItem.Items.FirstOrDefault((ComboBoxItem j) => j.Option.Equals(i)) into x
				where x != null
				select x).ToList();
	}

	public IList<ComboBoxItem> ComboBoxItems
	{
		get
		{
			return comboBoxItems;
		}
		set
		{
			comboBoxItems = value;
			OnPropertyChanged("ComboBoxItems");
		}
	}

	public ComboBoxItem SelectedComboBoxItem
	{
		get
		{
			return selectedComboBoxItem;
		}
		set
		{
			selectedComboBoxItem = value;
			// Goes through the CountDistStringValue setter so the newly shown value is validated
			// again. For example, switching to segments while "0" is stored turns the box invalid
			// and disables adding.
			CountDistStringValue = GetCurrentValue();
			// Asks the host to recompute the options data for the newly selected option.
			ServiceLocator.GetCommandState().SetCommand(CommandId.OptionsData);
			ServiceLocator.GetIdlingScheduler().Schedule();
			OnPropertyChanged("SelectedComboBoxItem");
		}
	}

	public string CountDistStringValue
	{
		get
		{
			return GetCurrentValue();
		}
		set
		{
			SetCurrentValue(value);
			bool flag = IsValueValid();
			TextBoxBrush = (flag ? ViewColors.ValidBrush : ViewColors.InvalidBrush);
			IsAddLinesActive = CanAddLines();
			OnPropertyChanged("CountDistStringValue");
		}
	}

	private bool IsValueValid()
	{
		switch (SelectedComboBoxItem.Option)
		{
			case AddLinesTesCurveOption.DistanceBetweenPoints:
				return IsDistanceValid();
			case AddLinesTesCurveOption.DivideIntoSegments:
				return IsSegmentCountValid();
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	private bool IsSegmentCountValid()
	{
		// Parses with the current culture, unlike GetSegmentCount. "3" is valid, while "0", "-2"
		// and "abc" are invalid.
		if (!int.TryParse(CountDistStringValue, out var count))
		{
			return false;
		}
		return count > 0;
	}

	private bool IsDistanceValid()
	{
		if (!ServiceLocator.GetUnitConverter().TryParse(CountDistStringValue, InternalUnitType.Length, out var x))
		{
			return false;
		}
		// The distance must be strictly greater than this fixed minimum in internal length units,
		// so a value equal to it is invalid.
		return x > 0.002952755905511811;
	}

	public SolidColorBrush TextBoxBrush
	{
		get
		{
			return textBoxBrush;
		}
		set
		{
			textBoxBrush = value;
			OnPropertyChanged("TextBoxBrush");
		}
	}

	public int NumberOfLines
	{
		get
		{
			return numberOfLines;
		}
		set
		{
			numberOfLines = value;
			IsAddLinesActive = CanAddLines();
			OnPropertyChanged("NumberOfLines");
		}
	}

	public int NumberOfPoints
	{
		get
		{
			return numberOfPoints;
		}
		set
		{
			numberOfPoints = value;
			IsAddLinesActive = CanAddLines();
			OnPropertyChanged("NumberOfPoints");
		}
	}

	public PointInputMode MainMode
	{
		get
		{
			return mainMode;
		}
		set
		{
			mainMode = value;
			IsCustomSettingsActive = MainMode.Equals(PointInputMode.CustomSettings);
			IsAddLinesActive = CanAddLines();
			ServiceLocator.GetCommandState().SetCommand(CommandId.OptionsData);
			ServiceLocator.GetIdlingScheduler().Schedule();
			OnPropertyChanged("MainMode");
		}
	}

	public bool IsCustomSettingsActive
	{
		get
		{
			return isCustomSettingsActive;
		}
		set
		{
			isCustomSettingsActive = value;
			OnPropertyChanged("IsCustomSettingsActive");
		}
	}

	public bool IsAddLinesActive
	{
		get
		{
			return isAddLinesActive;
		}
		set
		{
			isAddLinesActive = value;
			OnPropertyChanged("IsAddLinesActive");
		}
	}

	private bool CanAddLines()
	{
		// SmartPoint mode ignores the text value. Every mode still needs at least one line and at
		// least one point.
		if (MainMode.Equals(PointInputMode.SmartPoint) || IsValueValid())
		{
			if (NumberOfLines > 0)
			{
				return NumberOfPoints > 0;
			}
		}
		return false;
	}

	public AddLinesCurveSettings BuildRequest()
	{
		// SmartPoint mode overrides whatever option the combo box shows.
		AddLinesTesCurveOption option = (MainMode.Equals(PointInputMode.SmartPoint) ? AddLinesTesCurveOption.SmartPoints : SelectedComboBoxItem.Option);
		double dist = GetDistance();
		int noOfPoints = GetSegmentCount();
		// Both the distance and the count are always sent, possibly as fallbacks, together with
		// the validity of the currently shown value only.
		return new AddLinesCurveSettings(option, dist, noOfPoints, IsValueValid());
	}

	private int GetSegmentCount()
	{
		if (!int.TryParse(segmentCountString, NumberStyles.Any, CultureInfo.InvariantCulture, out var result))
		{
			// Unparsable text gives 1 segment. Negative numbers such as "-5" parse and are
			// returned as they are.
			return 1;
		}
		return result;
	}

	private double GetDistance()
	{
		if (!ServiceLocator.GetUnitConverter().TryParse(distanceString, InternalUnitType.Length, out var result))
		{
			// Unparsable text gives a distance of 0.0.
			return 0.0;
		}
		return result;
	}

	/// <summary>
	/// Each read builds a new RelayCommand, with null as its second argument.
	/// </summary>
	public RelayCommand UndoCommand => new RelayCommand(OnUndo, null);

	public RelayCommand InsertCommand => new RelayCommand(OnInsert, null);

	public RelayCommand RecalculatePointsCommand => new RelayCommand(OnRecalculatePoints, null);

	public RelayCommand SelectCadCommand => new RelayCommand(OnSelectCad, null);

	public RelayCommand ResetCadCommand => new RelayCommand(OnResetCad, null);

	public RelayCommand ShowLayersCommand => new RelayCommand(OnShowLayers, null);

	private void OnShowLayers(object obj)
	{
		ServiceLocator.GetCommandState().SetCommand(CommandId.OptionsDataCadLayer);
		ServiceLocator.GetIdlingScheduler().Schedule();
	}

	private void OnResetCad(object obj)
	{
		ServiceLocator.GetCommandState().SetCommand(CommandId.OptionsDataCadReset);
		ServiceLocator.GetIdlingScheduler().Schedule();
	}

	private void OnSelectCad(object obj)
	{
		ServiceLocator.GetCommandState().SetCommand(CommandId.OptionsDataCadFromSel);
		ServiceLocator.GetIdlingScheduler().Schedule();
	}

	private void OnRecalculatePoints(object obj)
	{
		// Recalculation is skipped while the shown value is invalid.
		if (!IsValueValid())
		{
			return;
		}
		ServiceLocator.GetCommandState().SetCommand(CommandId.OptionsData);
		ServiceLocator.GetIdlingScheduler().Schedule();
	}

	private void OnUndo(object obj)
	{
		ServiceLocator.GetCommandState().SetCommand(CommandId.OptionsDataUndo);
		ServiceLocator.GetIdlingScheduler().Schedule();
	}

	private void OnInsert(object obj)
	{
		// Insert is ignored while the current command equals CacheStore.AddLines.
		if (ServiceLocator.GetCommandState().GetCommand().Equals(CacheStore.AddLines))
		{
			return;
		}
		ServiceLocator.GetCommandState().SetCommand(CommandId.Insert);
		ServiceLocator.GetIdlingScheduler().Schedule();
	}

	public AddLinesOptions CreateSettings()
	{
		AddLinesCurveSettings settings = BuildRequest();
		// Goes through BuildRequest, so the saved options use the same SmartPoint override and
		// parse fallbacks as a request.
		return new AddLinesOptions(MainMode, settings.Option, settings.Count, settings.GetTolerance());
	}

	public SelectionSource CadSelectionMode
	{
		get
		{
			return cadSelectionMode;
		}
		set
		{
			cadSelectionMode = value;
			OnPropertyChanged("CadSelectionMode");
		}
	}

	public string CadFileName
	{
		get
		{
			return cadFileName;
		}
		set
		{
			cadFileName = value;
			OnPropertyChanged("CadFileName");
		}
	}

	public bool InsertAsSplitLines
	{
		get
		{
			return insertAsSplitLines;
		}
		set
		{
			insertAsSplitLines = value;
			OnPropertyChanged("InsertAsSplitLines");
		}
	}
}
