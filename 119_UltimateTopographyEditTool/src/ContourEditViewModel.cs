/*
 * Holds the contour edit panel's settings for WPF data binding, and every setter raises
 * PropertyChanged for its own property. The constructor copies a ContourOptions while m_IsLoading
 * is true, so setting Option and IsChain then neither sends SettingsChanged to the active UI
 * document nor refreshes the UI. After loading, changing either of them does both. HeightOffset is
 * kept as text, and each assignment re-parses it as a length to choose the text box brush.
 * GetHeightOffsetValue and ToSettings turn text that does not parse into 0.0.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Media;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ContourEditViewModel : INotifyPropertyChanged
{
	/// <summary>
	/// True only while the constructor runs; the Option and IsChain setters check it before
	/// dispatching anything.
	/// </summary>
	private bool m_IsLoading;

	private PropertyChangedEventHandler propertyChanged;

	private Autodesk.Revit.DB.Document document;

	private bool areContoursInTopoSelectable;

	private UltimateTopographyEditTool.Common.EnumsNS.SurfaceFromEdgeSelectionMode option;

	private Autodesk.Revit.DB.Visibility relativeElevationVisibility;

	private string heightOffset;

	private SolidColorBrush textBoxColorBrush;

	private bool isChain;

	public event PropertyChangedEventHandler PropertyChanged
	{
		add
		{
			PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
			PropertyChangedEventHandler propertyChangedEventHandler2;
			// Lock-free subscribe: if another thread swapped the delegate between the read and the
			// CompareExchange, the exchange fails and the loop retries with the newer delegate.
			do
			{
				propertyChangedEventHandler2 = propertyChangedEventHandler;
				PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
				propertyChangedEventHandler = Interlocked.CompareExchange(ref this.propertyChanged, value2, propertyChangedEventHandler2);
			}
			while ((object)propertyChangedEventHandler != propertyChangedEventHandler2);
		}
		remove
		{
			PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
			PropertyChangedEventHandler propertyChangedEventHandler2;
			do
			{
				propertyChangedEventHandler2 = propertyChangedEventHandler;
				PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
				propertyChangedEventHandler = Interlocked.CompareExchange(ref this.propertyChanged, value2, propertyChangedEventHandler2);
			}
			while ((object)propertyChangedEventHandler != propertyChangedEventHandler2);
		}
	}

	protected void OnPropertyChanged(string value)
	{
		// With no subscribers nothing is raised; the string must equal the property name for
		// bindings to update.
		this.propertyChanged?.Invoke(this, new PropertyChangedEventArgs(value));
	}

	public Autodesk.Revit.DB.Document Document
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

	public bool AreContoursInTopoSelectable
	{
		get
		{
			return areContoursInTopoSelectable;
		}
		set
		{
			areContoursInTopoSelectable = value;
			OnPropertyChanged("AreContoursInTopoSelectable");
		}
	}

	public UltimateTopographyEditTool.Common.EnumsNS.SurfaceFromEdgeSelectionMode Option
	{
		get
		{
			return option;
		}
		set
		{
			option = value;
			// Skipped during construction, so loading the initial options does not dispatch
			// SettingsChanged.
			if (!m_IsLoading)
			{
				ServiceContainer.GetActiveUIDocument().Send(ToolStatus.SettingsChanged);
				ServiceContainer.GetUIRefresher().Refresh();
			}
			OnPropertyChanged("Option");
		}
	}

	public Autodesk.Revit.DB.Visibility RelativeElevationVisibility
	{
		get
		{
			return relativeElevationVisibility;
		}
		set
		{
			relativeElevationVisibility = value;
			OnPropertyChanged("RelativeElevationVisibility");
		}
	}

	public string HeightOffset
	{
		get
		{
			return heightOffset;
		}
		set
		{
			heightOffset = value;
			// The parsed number is thrown away; only whether parsing succeeded matters here, and
			// text that does not parse is still stored so the user can keep editing it.
			bool num = ServiceContainer.GetUnitConverter().Convert(value, InternalUnitType.LENGTH, out double _);
			// This raises TextBoxColorBrush's notification before HeightOffset's own.
			TextBoxColorBrush = (num ? UltimateTopographyEditTool.Common.ViewColors.ValidBrush : UltimateTopographyEditTool.Common.ViewColors.InvalidBrush);
			OnPropertyChanged("HeightOffset");
		}
	}

	public SolidColorBrush TextBoxColorBrush
	{
		get
		{
			return textBoxColorBrush;
		}
		set
		{
			textBoxColorBrush = value;
			OnPropertyChanged("TextBoxColorBrush");
		}
	}

	public bool IsChain
	{
		get
		{
			return isChain;
		}
		set
		{
			isChain = value;
			if (!m_IsLoading)
			{
				ServiceContainer.GetActiveUIDocument().Send(ToolStatus.SettingsChanged);
				ServiceContainer.GetUIRefresher().Refresh();
			}
			OnPropertyChanged("IsChain");
		}
	}

	public ContourEditViewModel(Autodesk.Revit.DB.Document document, ContourOptions userInputOption)
	{
		Document = document;
		m_IsLoading = true;
		// Runs while loading, and the HeightOffset setter ignores the flag, so the brush already
		// matches the initial text.
		SetUserInputOption(userInputOption);
		IsChain = userInputOption.IsChain;
		AreContoursInTopoSelectable = userInputOption.AreContoursInTopoSelectable;
		Option = userInputOption.GetContourKind();
		// From here on, changes to Option and IsChain reach the UI document.
		m_IsLoading = false;
	}

	private void SetUserInputOption(ContourOptions uiOption)
	{
		// Formats the stored internal length as display text through the unit converter.
		HeightOffset = ServiceContainer.GetUnitConverter().Convert(uiOption.HeightOffset, InternalUnitType.LENGTH);
	}

	public double GetHeightOffsetValue()
	{
		// Text that does not parse, such as "abc", gives 0.0 rather than an error.
		if (!ServiceContainer.GetUnitConverter().Convert(HeightOffset, InternalUnitType.LENGTH, out double conversionResult))
		{
			return 0.0;
		}
		return conversionResult;
	}

	/// <summary>
	/// Each read builds a new command with no can-execute predicate.
	/// </summary>
	public RelayCommand InsertCommand => new RelayCommand(OnInsertBtnClicked, null);

	public RelayCommand HeightOffsetCommand => new RelayCommand(OnHeightOffsetChanged, null);

	private void OnHeightOffsetChanged(object parameter)
	{
		// When the text does not parse (red brush), nothing is sent and no refresh happens.
		if (ServiceContainer.GetUnitConverter().Convert(HeightOffset, InternalUnitType.LENGTH, out double _))
		{
			ServiceContainer.GetActiveUIDocument().Send(CommandId.ApplyHeightOffset);
			ServiceContainer.GetUIRefresher().Refresh();
		}
	}

	private void OnInsertBtnClicked(object parameter)
	{
		ServiceContainer.GetActiveUIDocument().Send(CommandId.Insert);
		ServiceContainer.GetUIRefresher().Refresh();
	}

	public ContourOptions ToSettings()
	{
		// Uses the same 0.0 fallback as GetHeightOffsetValue, so invalid text is saved as a zero
		// offset.
		double num = (ServiceContainer.GetUnitConverter().Convert(HeightOffset, InternalUnitType.LENGTH, out double conversionResult) ? conversionResult : 0.0);
		return new ContourOptions(Option, AreContoursInTopoSelectable, IsChain, num);
	}
}
