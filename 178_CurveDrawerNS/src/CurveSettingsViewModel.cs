/*
 * Backs a settings view with a document, a curve-settings object, the selected curve type and a
 * list of offered curve types, raising PropertyChanged for the bound view. Setting CurveSettings
 * copies its CurveType into SelectedCurveType, and that setter writes the value back into the
 * current settings, so the two stay in step. The offered types are copied from
 * AllAssociatedCurveTypes.CurveTypes when each instance is created, keeping only items marked
 * visible. The filter delegate is built once and cached in a static field.
 */
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Entities;
using CurveDrawerNS.Misc;
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed partial class CurveSettingsViewModel : global::System.ComponentModel.INotifyPropertyChanged
{
	public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
	protected void RaisePropertyChanged(string propertyName)
	{
		// The handler is copied to a local first, so a subscriber removed between the check and
		// the call cannot cause a null invocation.
		global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
		if (propertyChanged == null)
		{
			return;
		}
		propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
	}

	public global::System.Collections.ObjectModel.ObservableCollection<global::CurveDrawerNS.Entities.Data.AssociatedCurveTypeItem> AssociatedCurveTypes
	{
		get
		{
			return this.associatedCurveTypes;
		}
		set
		{
			// Unlike the other setters, replacing the collection raises no PropertyChanged.
			this.associatedCurveTypes = value;
		}
	}

	public global::Autodesk.Revit.DB.Document Document
	{
		get
		{
			return this.document;
		}
		set
		{
			this.document = value;
			this.RaisePropertyChanged("Document");
		}
	}

	public global::CurveDrawerNS.Entities.Data.CurveSettings CurveSettings
	{
		get
		{
			return this.curveSettings;
		}
		set
		{
			this.curveSettings = value;
			// A null value throws here. The new settings are stored before SelectedCurveType is
			// set, so its setter writes the type back into the new object, and the
			// SelectedCurveType notification fires before the CurveSettings one.
			this.SelectedCurveType = value.CurveType;
			this.RaisePropertyChanged("CurveSettings");
		}
	}

	public global::CurveDrawerNS.Misc.AssociatedSpiralType SelectedCurveType
	{
		get
		{
			return this.selectedCurveType;
		}
		set
		{
			this.selectedCurveType = value;
			// Writes through to whatever settings object is current; the field initializer
			// supplies a default one, so this works even before the constructor assigns settings.
			this.CurveSettings.CurveType = value;
			this.RaisePropertyChanged("SelectedCurveType");
		}
	}

	public CurveSettingsViewModel(global::Autodesk.Revit.DB.Document document, global::CurveDrawerNS.Entities.Data.CurveSettings curveSettings)
	{
		// Document is set before CurveSettings. No handler can be attached yet during
		// construction, so these notifications reach no one.
		this.Document = document;
		this.CurveSettings = curveSettings;
	}

	/// <summary>
	/// Filled once per instance from a snapshot of the shared type list; later changes to that list
	/// are not reflected here.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	private global::System.Collections.ObjectModel.ObservableCollection<global::CurveDrawerNS.Entities.Data.AssociatedCurveTypeItem> associatedCurveTypes = new global::System.Collections.ObjectModel.ObservableCollection<global::CurveDrawerNS.Entities.Data.AssociatedCurveTypeItem>(global::CurveDrawerNS.Entities.Data.AllAssociatedCurveTypes.CurveTypes.Where(AssociatedCurveTypeFilterCache.CachedFilter ?? (AssociatedCurveTypeFilterCache.CachedFilter = new global::System.Func<global::CurveDrawerNS.Entities.Data.AssociatedCurveTypeItem, bool>(AssociatedCurveTypeFilterCache.Instance.IsIncluded))));

	private global::Autodesk.Revit.DB.Document document;

	private global::CurveDrawerNS.Entities.Data.CurveSettings curveSettings = new global::CurveDrawerNS.Entities.Data.CurveSettings();

	/// <summary>
	/// Default type, replaced as soon as the constructor assigns CurveSettings.
	/// </summary>
	private global::CurveDrawerNS.Misc.AssociatedSpiralType selectedCurveType = AssociatedSpiralType.Clothoid;

	[global::System.Serializable]
	private sealed partial class AssociatedCurveTypeFilterCache
	{
		public static readonly AssociatedCurveTypeFilterCache Instance = new AssociatedCurveTypeFilterCache();

		/// <summary>
		/// Null until the first view model is created, then reused by every later instance.
		/// </summary>
		public static global::System.Func<global::CurveDrawerNS.Entities.Data.AssociatedCurveTypeItem, bool> CachedFilter;

		/// <summary>
		/// The types shown in the list are those marked visible.
		/// </summary>
		public bool IsIncluded(global::CurveDrawerNS.Entities.Data.AssociatedCurveTypeItem item)
		{
			return item.IsVisible;
		}
	}
}
