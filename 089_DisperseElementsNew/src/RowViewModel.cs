/*
 * One row of a multiple-families table: a chosen family symbol with amount, ratio, percent and
 * no-overlap distance, bound to WPF through PropertyChanged. User edits to Amount and Ratio go to
 * the parent MultipleFamiliesViewModel through NormalizeRatios and SetRowPercent. The parent
 * writes values back with SetAmountSilently and SetRatioSilently, and _internalUpdate keeps those
 * writes from calling it again. Setters read the parent's RowList and IsMixListUpdate directly, so
 * the parent is expected to be non-null.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DisperseElementsNew.Common.Entities.Data.MultipleFamilies;
using EnvironmentTextBox;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Controls;


internal sealed class RowViewModel : INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;

	protected void OnPropertyChanged(string propertyName)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
	#region Свойства
	public Guid Guid { get; set; }
	private MultipleFamiliesViewModel _mainData;
	/// <summary>
	/// Marks a trailing blank row; picking a symbol in it may append another new row.
	/// </summary>
	public bool isNewRow = false;
	public bool isLocked = false;
	private Document _revitDocument;
	public Document RevitDocument
	{
		get { return _revitDocument; }
		set
		{
			_revitDocument = value;
			OnPropertyChanged(nameof(RevitDocument));
		}
	}
	private bool _isUnselectedItem = false;
	public bool IsUnselectedItem
	{
		get { return _isUnselectedItem; }
		set
		{
			// The early return zeroes Amount and Ratio only when the row changes to unselected.
			if (_isUnselectedItem == value) return;

			_isUnselectedItem = value;
			OnPropertyChanged(nameof(IsUnselectedItem));

			// These go through the public setters, so the parent recomputes its ratios.
			if (_isUnselectedItem)
			{
				Amount = 0;
				Ratio = 0;
			}
		}
	}
	private ObservableCollection<FamilySymbolItem> _familySymbolsList = new ObservableCollection<FamilySymbolItem>();
	private FamilySymbolItem _selectedElement;

	public FamilySymbolItem SelectedElement
	{
		get { return _selectedElement; }
		set
		{
			// Symbol width replaces NoOverlap only for a valid FamilySymbol and only while the
			// parent is not rebuilding its mix list.
			if (value?.Element?.IsValidObject == true && value?.Element is FamilySymbol fs && !_mainData.IsMixListUpdate)
				NoOverlap = RevitExtensions.GetSymbolWidth(fs);

			_selectedElement = value;
			OnPropertyChanged(nameof(SelectedElement));

			// The row counts as unselected when the item is null, its element is invalid, or it is
			// a multiple-families entry.
			IsUnselectedItem = !(value?.Element?.IsValidObject == true && value?.IsMultipleFamilies == false);

			if (isNewRow)
			{
				// The difference below is the number of unselected rows. For example, 5 rows with
				// 4 selected gives 1, and a row is added while this stays under MinimumRowCount.
				int allDefectedRow = _mainData.RowList.Where(x => x.IsUnselectedItem == false).Count();
				if (Math.Abs(_mainData.RowList.Count - allDefectedRow) < _mainData.MinimumRowCount)
				{
					_mainData?.RowList?.Add(new RowViewModel(_revitDocument, FamilySymbolsList, null, _mainData) { isNewRow = true });
				}
			}

			_mainData?.OnRowListChanged(null, null);
		}
	}
	public ObservableCollection<FamilySymbolItem> FamilySymbolsList
	{
		get { return _familySymbolsList; }
		set { _familySymbolsList = value; }
	}
	private double _noOverlap = UnitConstants.MetersToFeet;
	public double NoOverlap
	{
		get => _noOverlap;
		set
		{
			_noOverlap = value;
			OnPropertyChanged(nameof(NoOverlap));
		}
	}

	/// <summary>
	/// Only positive distances pass this check.
	/// </summary>
	bool AdditionalCheckNoOverlap_Predicate(double value)
	{
		return value > 0;
	}
	private RelayCommandWithResult _additionalCheckNoOverlap;
	public RelayCommandWithResult AdditionalCheckNoOverlap
	{
		get { return _additionalCheckNoOverlap; }
		set
		{
			_additionalCheckNoOverlap = value;
		}
	}
	private bool _internalUpdate = false;
	private double _amount = 1;
	public double Amount
	{
		get { return _amount; }
		set
		{
			// Changes of 0.001 or less are ignored, which also stops write-back loops.
			if (Math.Abs(_amount - value) > 0.001)
			{
				_amount = value;
				OnPropertyChanged(nameof(Amount));
				if (!_internalUpdate)
				{
					_mainData?.NormalizeRatios(this);
				}
			}
		}
	}
	private double _ratio = 0;
	public double Ratio
	{
		get { return _ratio; }
		set
		{
			// When this is the only selected row, any typed value becomes 100.
			bool all100 = !IsUnselectedItem && _mainData.RowList.Where(x => x.IsUnselectedItem == false).Count().Equals(1);
			if (all100) value = 100;

			if (Math.Abs(_ratio - value) > 0.001)
			{
				_ratio = value;
				OnPropertyChanged(nameof(Ratio));

				if (!_internalUpdate)
				{
					_mainData?.SetRowPercent(this, value);
				}
			}
		}
	}
	private double _percent = 0;

	public double Percent
	{
		get => _percent;
		set
		{
			_percent = value;
			// Percent is a fraction: 0.25 is shown as "25 %".
			PercentString = _percent * 100 + " %";
			OnPropertyChanged(nameof(Percent));
		}
	}
	private string _percentString = string.Empty;

	public string PercentString
	{
		get => _percentString;
		set
		{
			_percentString = value;
			OnPropertyChanged(nameof(PercentString));
		}
	}
	#endregion

	#region Конструкторы
	public RowViewModel(Document rvtDocument, IList<FamilySymbolItem> familySymbolsList, MultipleFamiliesElement multipleFamiliesData, MultipleFamiliesViewModel mainData)
	{
		Guid = Guid.NewGuid();
		RevitDocument = rvtDocument;
		_mainData = mainData;

		AdditionalCheckNoOverlap = new RelayCommandWithResult(new Predicate<double>(AdditionalCheckNoOverlap_Predicate));

		this.FamilySymbolsList = new ObservableCollection<FamilySymbolItem>(familySymbolsList);
		if (multipleFamiliesData?.FamilySymbolId != null)
		{
			// The stored symbol is matched by element id; if nothing matches, the first item that
			// has an element is used.
			this.SelectedElement = familySymbolsList.FirstOrDefault(x => x.Element?.Id == multipleFamiliesData.FamilySymbolId);
		}
		if (SelectedElement is null)
		{
			this.SelectedElement = familySymbolsList.FirstOrDefault(x => x.Element?.Id != null);
		}

		// Without stored data, Amount is 1 and Percent is 0; setting Amount can trigger the
		// parent's NormalizeRatios.
		this.Amount = multipleFamiliesData?.Amount ?? 1;
		this.Percent = multipleFamiliesData?.Percent ?? 0;
		// Without stored data, NoOverlap keeps any width already set through SelectedElement.
		this.NoOverlap = multipleFamiliesData?.NoOverlap ?? NoOverlap;
	}
	#endregion

	#region Методы
	/// <summary>
	/// Stores the value and notifies bindings without calling back into the parent.
	/// </summary>
	public void SetAmountSilently(double amount)
	{
		if (Math.Abs(_amount - amount) > 0.001)
		{
			_internalUpdate = true;
			_amount = amount;
			OnPropertyChanged(nameof(Amount));
			_internalUpdate = false;
		}
	}
	public void SetRatioSilently(double ratio)
	{
		if (Math.Abs(_ratio - ratio) > 0.001)
		{
			_internalUpdate = true;
			_ratio = ratio;
			OnPropertyChanged(nameof(Ratio));
			_internalUpdate = false;
		}
	}
	#endregion 
}
