/*
 * A bindable view model over a Revit document and a CurveSettings object, kept in step with its
 * selected curve type. Setting CurveSettings copies its CurveType into SelectedCurveType, and that
 * setter writes the type back into the settings, so after either setter both agree. Each setter
 * raises PropertyChanged after storing its value.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using CurveDrawerNS.Entities.Data;

internal sealed partial class CurveSettingsViewModel : INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// Starts with every entry of AllAssociatedCurveTypes.CurveTypes that passes the cache's
	/// IsAvailable test. The setter swaps the collection without raising PropertyChanged.
	/// </summary>
	private ObservableCollection<AssociatedCurveTypeItem> associatedCurveTypes = new ObservableCollection<AssociatedCurveTypeItem>(AllAssociatedCurveTypes.CurveTypes.Where(CurveTypeFilterCache.Instance.IsAvailable));

	private Autodesk.Revit.DB.Document document;

	private CurveDrawerNS.Misc.AssociatedSpiralType selectedCurveType;

	/// <summary>
	/// Starts as a fresh object; the constructor then replaces it with the settings passed in.
	/// </summary>
	private CurveSettings curveSettings = new CurveSettings();

	public CurveSettingsViewModel(Autodesk.Revit.DB.Document document, CurveSettings settings)
	{
		Document = document;
		// Assigned after Document. The setter reads value.CurveType, so a null settings argument
		// throws here.
		CurveSettings = settings;
	}

	public ObservableCollection<AssociatedCurveTypeItem> AssociatedCurveTypes
	{
		get
		{
			return associatedCurveTypes;
		}
		set
		{
			associatedCurveTypes = value;
		}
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
			// The property name passed on is looked up by a numeric id rather than written as a
			// literal.
			OnPropertyChanged(ResourceLookup.GetString(-1351947093));
		}
	}

	public CurveSettings CurveSettings
	{
		get
		{
			return curveSettings;
		}
		set
		{
			curveSettings = value;
			SelectedCurveType = value.CurveType;
			OnPropertyChanged(ResourceLookup.GetString(-1351945551));
		}
	}

	public CurveDrawerNS.Misc.AssociatedSpiralType SelectedCurveType
	{
		get
		{
			return selectedCurveType;
		}
		set
		{
			selectedCurveType = value;
			// Writes into whichever settings object is current, so the two setters stay consistent
			// in either order.
			CurveSettings.CurveType = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351947205));
		}
	}

	[Serializable]
	private sealed partial class CurveTypeFilterCache
	{
		public static readonly CurveTypeFilterCache Instance = new CurveTypeFilterCache();

		public static Func<AssociatedCurveTypeItem, bool> Filter;
	}
}
