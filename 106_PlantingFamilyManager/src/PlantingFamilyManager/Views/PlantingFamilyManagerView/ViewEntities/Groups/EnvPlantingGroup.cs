using Autodesk.Revit.DB;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using PlacingMethod = DisperseElementsNew.Common.PlacingMethod;
using GroupNameLogicType = DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses.GroupNameLogicType;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups
{
    /// <summary>
    /// Represents a group of plantings, including its types, spacing, and scheduling options,
    /// suitable for data binding in the planting family manager view.
    /// </summary>
    public partial class EnvPlantingGroup : INotifyPropertyChanged
	{
		private bool _IsModified;
		private bool _isResetting;
		private EnvPlantingFamilySymbol _placeholder;
		private readonly PlantingGroupsViewModel _parentViewModel;
		private bool _isSpacingEditable;
		private Document _doc;
		private string _guidValue;
		private string _name;
		private ObservableCollection<EnvTypeRatio> _envTypeRatio;
		private double _gridSize;
		private EnvGroupFloor _floorRepresentation;
		private bool _createTypeSchedule;
		private string _ScheduleId;
		private DisplayItem<GroupNameLogicType> _alignWithOption;
		private DisplayItem<PlacingMethod> _placingMethod;
		private int _suppressedPropertyNotifications = 0;
		private bool _isNewlyCreated = false;

		public EnvPlantingGroup(Document doc, PlantingGroupsViewModel plantingGroupsViewModel)
		{
			_parentViewModel = plantingGroupsViewModel;
			Doc = doc;
			Types = new ObservableCollection<EnvTypeRatio>();
			Types.CollectionChanged += OnCollectionChanged;
		}

		public event Action PreviewStateChanged;

		/// <summary>
		/// Indicates whether the parent view model is in edit mode.
		/// </summary>
		/// <returns></returns>
		internal bool IsInEditMode()
		{
			return _parentViewModel?.IsEditMode ?? false;
		}

		public IEnumerable<EnvTypeRatio> DisplayableTypes => Types.Where(t => t.Type != null && !t.Type.IsPlaceholder);

		/// <summary>
		/// Indicates whether the group has unsaved changes.
		/// </summary>
		public bool IsModified
		{
			get => _IsModified;
			private set
			{
				if (_IsModified == value) return;
				_IsModified = value;
				OnPropertyChanged();
			}
		}
		//toggles whether property changes mark the group as modified
		internal void ToggleModifiedSuppression()
		{
			_isResetting = !_isResetting;
		}
		
		
		/// <summary>
		/// Gets or sets the Revit document associated with this planting group.
		/// </summary>
		public Document Doc
		{
			get => _doc;
			set { _doc = value; OnPropertyChanged(); }
		}

		/// <summary>
		///  If a parameter is not editable, it needs to be recalculated according to its related parameters.
		/// </summary>
		public bool IsSpacingEditable
		{
			get => _isSpacingEditable;
			set
			{
				_isSpacingEditable = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
        /// Name text
        /// </summary>
		public string Name
		{
			get => _name;
			set { _name = value; OnPropertyChanged(); UpdateModificationState(); }
		}
		/// <summary>
		/// List of TypeRatio - per type for planting
		/// </summary>
		public ObservableCollection<EnvTypeRatio> Types
		{
			get => _envTypeRatio;
			set
			{
				//Removes the old subscription before switching* this is really unlikely to ever happen*
				if (_envTypeRatio != null)
				{
					_envTypeRatio.CollectionChanged -= OnCollectionChanged;
				}

				_envTypeRatio = value;

				// Adding a new subscription
				if (_envTypeRatio != null)
				{
					_envTypeRatio.CollectionChanged += OnCollectionChanged;
				}

				OnPropertyChanged();
			}
		}
		public double GridSize
		{
			get => _gridSize;
			set
			{
				// Changes smaller than 1e-6 are ignored, which stops the spacing cascade below
				// from running again when a binding writes back the same value.
				if (Math.Abs(_gridSize - value) < 1e-6) return;
				// A value that shows as the current size after unit conversion is treated as
				// unchanged, so a round trip through the displayed text does not mark the group as
				// modified.
				if (GeometryUtils.IsRoundTripStable(value, _gridSize, _doc, 0d))
				{
					return;
				}
				_gridSize = value;
				UpdateModificationState();
				OnPropertyChanged();
				// In every method other than Dense, each real type's spacing follows the grid
				// size, so the types are updated once the new size has been stored.
				UpdateAllSpacingsOnlyForGridSize();
			}
		}
		public bool CreateTypeSchedule
		{
			get => _createTypeSchedule;
			set { _createTypeSchedule = value; OnPropertyChanged(); UpdateModificationState(); }
		}
		public string ScheduleId
		{
			get => _ScheduleId;
			set { _ScheduleId = value; OnPropertyChanged(); }
		}

		public DisplayItem<GroupNameLogicType> AlignWithOption
		{
			get => _alignWithOption;
			set { _alignWithOption = value; OnPropertyChanged(); UpdateModificationState(); }
		}

		public DisplayItem<PlacingMethod> PlacingMethod
		{
			get => _placingMethod;
			set
			{
				if (value == null || _placingMethod == value) return;

				// One suspension covers the whole switch, so the preview refreshes once when the
				// scope ends rather than once for each spacing change.
				using (SuspendPreviewEvents())
				{
					_placingMethod = value;
					OnPropertyChanged();
					UpdateModificationState();

					// The grid size is taken from the spacings before they are overwritten.
					// Running this after the update would only read back the old grid size.
					PropagateGridSizeFromMaxSpacing();

					// This ensures spacing values are updated immediately to match the new method's constraints.
					UpdateAllSpacingsBasedOnMethod();
					// The backing field is set directly because only Dense lets each type keep its
					// own spacing. The notification is raised by hand.
					_isSpacingEditable = _placingMethod.RealName == global::DisperseElementsNew.Common.PlacingMethod.Dense;
					OnPropertyChanged(nameof(IsSpacingEditable));
				}
			}
		}

		private void PropagateGridSizeFromMaxSpacing()
		{
			// The grid size is taken from the spacings only for a new group under a method other
			// than Dense. A saved group keeps its stored grid size.
			if (PlacingMethod == null) return;

			// Only perform this logic for new, unsaved groups.
			if (!IsNewlyCreated)
			{
				return;
			}

			using var scope = SuspendPreviewEvents();
			if (PlacingMethod.RealName != global::DisperseElementsNew.Common.PlacingMethod.Dense)
			{
				var displayableTypes = Types.Where(t => !t.Type.IsPlaceholder);
				if (displayableTypes.Any())
				{
					double max = displayableTypes.Max(t => t.Spacing);
					GridSize = max;
				}
			}
		}

		/// <summary>
		/// Represents the graphical floor representation for this planting group, or null if not set.
		/// </summary>
		public EnvGroupFloor FloorRepresentation
		{
			get => _floorRepresentation;
			set
			{
				// A floor may belong to only one group. When it is rejected, the notification is
				// still raised so the bound control goes back to the current value. The group
				// itself also sits in ListOfGroups, so picking its own floor again is rejected as
				// well.
				if (value != null && _parentViewModel != null && _parentViewModel.ListOfGroups != null && !value.IsNone)
				{
					bool s = _parentViewModel.ListOfGroups
									   .Any(g => g.FloorRepresentation != null && g.FloorRepresentation.Id == value.Id);
					if (s)
					{
						MessageBox.Show(LocalizationHelper.Localize("Selected floor is already assigned to another planting group. Please select a different floor or unassign it from the other group first."), LocalizationHelper.Localize("Not Applicable"), MessageBoxButton.OK, MessageBoxImage.Hand);

						OnPropertyChanged(nameof(FloorRepresentation));
						return;
					}
				}

				_floorRepresentation = value;
				OnPropertyChanged(nameof(FloorRepresentation));
				UpdateModificationState();
			}
		}
		public string GuidValue
		{
			get => _guidValue;
			set
			{
				_guidValue = value;
			}
		}
		public bool IsNewlyCreated
		{
			get => _isNewlyCreated;
			set => _isNewlyCreated = value;
		}
		
		/// <summary>
		/// Creates a deep clone of the current <see cref="EnvPlantingGroup"/> instance,
		/// including its name, types, grid size, scheduling options, placing method,
		/// and floor representation. Event processing is suspended during cloning to
		/// prevent unintended UI updates or notifications.
		/// </summary>
		public EnvPlantingGroup Clone()
		{
			var clonedGroup = new EnvPlantingGroup(_doc, _parentViewModel);
			// Suppression is turned on so that copying the values does not mark the clone as
			// modified, and it is turned back on at the end. Because this is a toggle, the calls
			// must stay paired.
			clonedGroup.ToggleModifiedSuppression();

			// The suspension is created without a refresh on resume, so copying the values never
			// raises PreviewStateChanged.
			using (clonedGroup.SuspendPreviewEvents(false))
			{
				clonedGroup.GuidValue = this.GuidValue;
				clonedGroup.Name = this.Name;
				clonedGroup.GridSize = this.GridSize;
				clonedGroup.CreateTypeSchedule = this.CreateTypeSchedule;
				clonedGroup.ScheduleId = this.ScheduleId;
				clonedGroup.AlignWithOption = this.AlignWithOption;
				clonedGroup.PlacingMethod = this.PlacingMethod;
				// The floor is copied past the setter, whose one-group-per-floor check would count
				// this group and reject its own floor.
				clonedGroup._floorRepresentation = this.FloorRepresentation?.Clone();
				clonedGroup.IsNewlyCreated = this.IsNewlyCreated;
				// Only real types are copied. Initialize then attaches the handlers and adds a
				// single fresh blank row.
				clonedGroup.Types = new ObservableCollection<EnvTypeRatio>(
					Types.Where(t => t.Type != null && !t.Type.IsPlaceholder)
			         .Select(t => t.Clone()));
				clonedGroup.Initialize(_placeholder);
			}
			
			clonedGroup.ToggleModifiedSuppression();
			return clonedGroup;
		}
		
		/// <summary>
		/// Suspends preview notifications until the returned scope is disposed.
		/// </summary>
		public IDisposable SuspendPreviewEvents(bool triggerOnResume = true)
		{
			return new PreviewSuspension(this, triggerOnResume);
		}

		
		private void UpdateModificationState()
		{
			if (!IsModified && !_isResetting)
			{
				IsModified = true;
			}
		}


		/// <summary>
		/// This function initilizes the type list with a placeholder.
		/// This makes it possible for the user to select a type that will create more placeholders
		/// </summary>
		/// <param name="placeholder"></param>
		public void Initialize(EnvPlantingFamilySymbol placeholder)
        {
			using var scope = SuspendPreviewEvents();
			_placeholder = placeholder;

			// Handlers are detached first so that repeated calls never attach a second handler to
			// the same item.
			foreach (var item in Types)
			{
				item.PropertyChanged -= OnTypeRatioPropertyChanged;
			}
            // (Re)attach subscriptions for each type
            foreach (var item in Types)
            {
				item.PropertyChanged += OnTypeRatioPropertyChanged;
				item.UpdateDensity();
			}
			RecalculateAmountsBasedOnDensity();
			EnsurePlaceholderExists();
        }

		/// <summary>
		/// Formats the Spacing and Density properties of each EnvTypeRatio in the collection
		/// and assigns the formatted values to their corresponding text properties.
		/// </summary>
		/// <remarks>
		/// This method is intended to update the text representations of Spacing and Density
		/// for use in UI binding or display purposes. It does not modify the underlying numeric values.
		/// </remarks>
		public void FormatDensitiesAndSpacings()
		{
			foreach (var item in Types)
			{
				item.SpacingText = PlantingMixBL.FormatValue(_doc, item.Spacing);
				item.DensityText = PlantingMixBL.ToSquareFeetText(item.Density);
			}
		}

		/// <summary>
		/// Monitor any changes to EnvType and trigger redraw in GUI
		/// </summary>
		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Adding or removing rows always counts as an edit, even while the preview is
			// suspended.
			UpdateModificationState();
			
			if (_suppressedPropertyNotifications == 0)
			{
				PreviewStateChanged?.Invoke();
			}
		}
		
        /// <summary>
        /// Handles the addition of a new plant type, creating a new type ratio entry.
        /// </summary>
        /// <param name="item"></param>
        private void AddPlaceholderType(EnvPlantingFamilySymbol item = null)
		{
			using (SuspendPreviewEvents())
			{
				var newTypeRatio = new EnvTypeRatio(this, _doc);
				newTypeRatio.Type = item ?? _placeholder; //Placeholder needs to be assigned to prevent selection issues
				newTypeRatio.PropertyChanged += OnTypeRatioPropertyChanged;
				Types.Add(newTypeRatio);
			}
		}

		private void OnTypeRatioPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (sender is not EnvTypeRatio type) return;
			
			bool shouldUpdate = false;

			// These changes are not acted on, so they never mark the group as modified. Several of
			// them are set by this class while it recalculates.
			if (e.PropertyName == nameof(EnvTypeRatio.Spacing) ||
			    e.PropertyName == nameof(EnvTypeRatio.Percent) ||
			    e.PropertyName == nameof(EnvTypeRatio.Amount) ||
			    e.PropertyName == nameof(EnvTypeRatio.EditablePercent) ||
			    e.PropertyName == nameof(EnvTypeRatio.RatioAmount))
			{
				return;
			}
			else if (e.PropertyName == nameof(EnvTypeRatio.SpacingText))
			{
				// SpacingText changes when a type is picked. Choosing a real type in the blank
				// last row adds a new blank row, and a blank row that is no longer last is
				// removed.
				using (SuspendPreviewEvents())
				{
					if (type.Type != null)
					{
						if (!type.Type.IsPlaceholder && Types.LastOrDefault() == type)
						{
							// If it is not a placeholder, and it's last => EnsurePlaceholderExists.
							EnsurePlaceholderExists();
						}
						else if (type.Type.IsPlaceholder && Types.LastOrDefault() != type)
						{
							// If it's a placeholder, but it ISN't last => DeletePlaceholderType.
							DeletePlaceholderType(type);
						}
					}
				}
			}
			else if (e.PropertyName == nameof(EnvTypeRatio.Density))
			{
				RecalculateAmountsBasedOnDensity();
			}
			else if (e.PropertyName == nameof(EnvTypeRatio.DensityText))
			{
				RecalculateAmountsBasedOnDensity();
			}
			else if (e.PropertyName == nameof(EnvTypeRatio.IsVisible))
			{
				shouldUpdate = true;
			}
			else if (e.PropertyName == nameof(EnvTypeRatio.IsPreviewEnabled))
			{
				shouldUpdate = true;
			}

			// Only visibility and preview toggles refresh the preview here. Every other change
			// that reaches this point only marks the group as modified.
			if (shouldUpdate && _suppressedPropertyNotifications == 0)
			{
				PreviewStateChanged?.Invoke();
			}
			UpdateModificationState();
		}

		private void DeletePlaceholderType(EnvTypeRatio item)
		{
			if (item == null) return;
			
			using (SuspendPreviewEvents())
			{
				item.PropertyChanged -= OnTypeRatioPropertyChanged;
				Types.Remove(item);
				RecalculateAmountsBasedOnDensity();
			}
		}
		

		/// <summary>
		/// Makes sure there is always a placeholder available.
		/// </summary>
		private void EnsurePlaceholderExists()
		{
			var last = Types.LastOrDefault();
			
			if (last == null || last.Type?.IsPlaceholder != true)
			{
				// Adding blank rows stops once there are 100 real types, so the list can never
				// hold more than that.
				int realCount = Types.Where(t => !t.Type.IsPlaceholder).Count();

				if (realCount < 100)
				{
					AddPlaceholderType();
				}
			}
		}
		
		/// <summary>
		/// Updates all TypeRatio spacings according to new PlacingMethod
		/// </summary>
		public void UpdateAllSpacingsBasedOnMethod()
		{
			if (PlacingMethod == null) return;
			using (SuspendPreviewEvents())
			{
				if (PlacingMethod.RealName != global::DisperseElementsNew.Common.PlacingMethod.Dense)
				{
					foreach (var ratio in Types)
					{
						if (ratio.Type != null && !ratio.Type.IsPlaceholder)
						{
							// Forcing the update makes each new spacing recompute the type's
							// density even where the spacing change would not do so by itself.
							ratio.SetForceDensityUpdate(true);
							ratio.Spacing = GridSize;
							ratio.SetForceDensityUpdate(false);
						}
					}
				}
				else
				{
					foreach (var ratio in Types)
					{
						if (ratio.Type != null && !ratio.Type.IsPlaceholder)
						{
							ratio.SetForceDensityUpdate(true);
							var typeIdElement = _doc.GetElement(ratio.Type.Id);
							if (typeIdElement is FamilySymbol fs)
							{
								ratio.Spacing = fs.GetFamilySymbolSize();
							}
							else
							{
								// This fallback spacing is used when the type's element is not a
								// FamilySymbol.
								ratio.Spacing = 3.2808398950131235;
							}
							ratio.SetForceDensityUpdate(false);
						}
					}
				}
				
				RecalculateAmountsBasedOnDensity();
			}
		}

		public void UpdateAllSpacingsOnlyForGridSize()
		{
			if(PlacingMethod == null) return;
			using (SuspendPreviewEvents())
			{
				if (PlacingMethod.RealName != global::DisperseElementsNew.Common.PlacingMethod.Dense)
				{
					foreach (var ratio in Types)
					{
						if (ratio.Type != null && !ratio.Type.IsPlaceholder)
						{
							ratio.SetForceDensityUpdate(true);
							ratio.Spacing = GridSize;
							ratio.SetForceDensityUpdate(false);
						}
					}
					RecalculateAmountsBasedOnDensity();
				}
			}
		}

		/// <summary>
		/// Derives whole-number ratio amounts for the real types from their densities
		/// and percentages, reduced by their greatest common divisor.
		/// </summary>
		public void RecalculateAmountsBasedOnDensity()
		{
			// 1) Collect
			var realTypes = Types.Where(t => !t.Type.IsPlaceholder).ToList();
			if (!CollectionHelper.IsNotEmpty(realTypes))
				return;

			var sumPercent = realTypes.Sum(t => t.EditablePercent);

			// Amounts are derived only when the editable percentages add up to 100 within 0.01;
			// while the user is still balancing the shares, the old RatioAmount values are left as
			// they are.
			if (Math.Abs(sumPercent - 100.0) > 0.01)
				return;

			// 2) Convert Density-to-seeds
			var epsilon = 0.0000001;
			var numericDensity = new List<double>();
			{
				foreach (var ratio in realTypes)
				{
					// The density in display units is weighted by the type's share, so the ratio
					// reflects both how close a type is planted and how much of the mix it makes
					// up.
					var seedsPerSqFoot = PlantingMixBL.DensityFromInternalUnits(ratio.Density) * ratio.EditablePercent;
					numericDensity.Add(seedsPerSqFoot);
				}
			}

			//panic if all density <Epsilon
			if (numericDensity.All(r => r < epsilon))
			{
				using (SuspendPreviewEvents())
				{
					foreach (var ratio in realTypes)
					{
						ratio.RatioAmount = 0;
					}
				}
				return;
			}

			// 3) Build integer ratio as integer/double
			var scaled = numericDensity
				.Select(r => (long)Math.Round(r))
				.ToList();

			// 4) GCD for int ratio
			var gcdVal = scaled[0];
			for (var i = 1; i < scaled.Count; i++)
			{
				// Reduces the rounded amounts to their smallest whole-number ratio: scaled values
				// 40, 60 and 20 give a divisor of 20 and amounts 2, 3 and 1. Zeros do not disturb
				// the result, since the divisor of any value and 0 is that value.
				gcdVal = GCD(gcdVal, scaled[i]);
			}

			using (SuspendPreviewEvents())
			{
				// 5) Assign int in RatioAmount
				for (var i = 0; i < realTypes.Count; i++)
				{
					var amt = scaled[i];
					int val = 0;

					// A type whose weighted density is positive but rounds to zero still gets an
					// amount of 1, so a small share is never shown as absent from the mix.
					if (amt == 0 && numericDensity[i] > 1e-6)
					{
						// If amt == 0, but density is NOT tiny => RatioAmount = 1
						val = 1;
					}
					else if (gcdVal > 0)
					{
						val = (int)(amt / gcdVal);
					}

					// Limits to int
					realTypes[i].RatioAmount = Math.Max(0, val);
				}
			}
		}
	
		/// <summary>
		/// Compute the greatest common divisor (GCD) of two long integers using the Euclidean algorithm.
		/// </summary>
		/// <param name="a">The first long integer.</param>
		/// <param name="b">The second long integer.</param>
		/// <returns>The greatest common divisor of 'a' and 'b'.</returns>
		long GCD(long a, long b)
		{
			while (b != 0)
			{
				var t = b;
				b = a % b;
				a = t;
			}

			return a;
		}
		
		/// <summary>
		/// This method ensures that the sum of percentages for all real types
		/// equals exactly 100. It starts by calculating the difference between
		/// 100 and the current total percentage, then spreads it over the types.
		/// </summary>
		public void DistributeRemainingPercent()
		{
			// Collect real types.
			var realTypes = Types.Where(t => !t.Type.IsPlaceholder).ToList();
			if (!CollectionHelper.IsNotEmpty(realTypes))
				return;

			using (SuspendPreviewEvents())
			{
				int currentTotal = realTypes.Sum(t => t.Percent);
				int difference = 100 - currentTotal;
				if (difference == 0)
					return;

				var nonZeroTypes = realTypes.Where(t => t.Percent > 0).ToList();

				// A positive difference goes only to types that already have a share, so types
				// deliberately set to 0 stay at 0. A negative difference, or one where every share
				// is 0, is spread over all real types.
				var targetTypes = (difference > 0 && CollectionHelper.IsNotEmpty(nonZeroTypes))
					? nonZeroTypes
					: realTypes;

				int typeCount = targetTypes.Count;
				// Integer division spreads the difference evenly and the remainder is handed out
				// one unit at a time from the first type on. A difference of 7 over 3 types adds
				// 3, 2 and 2; a difference of -7 removes 3, 2 and 2.
				int basePortion = difference / typeCount; //should be an integer value without decimals.
				int remainder = difference % typeCount;

				for (int i = 0; i < typeCount; i++)
				{
					double currentPercent = targetTypes[i].EditablePercent;
					double newValue = currentPercent + basePortion;

					if (remainder > 0)
					{
						newValue += 1;
						remainder--;
					}
					else if (remainder < 0)
					{
						newValue -= 1;
						remainder++;
					}
					
					// Shares are clamped at 0, so when a type cannot give up its full portion the
					// total can still end up above 100.
					targetTypes[i].EditablePercent = Math.Max(0, newValue);
				}
			}
		}
	
		/// <summary>
		/// Resets the modified state, indicating no unsaved changes exist
		/// </summary>
		public void AcceptChanges()
        {
            IsModified = false;
        }


        /// <summary>
        /// PropertyChanged event for implementing INotifyPropertyChanged changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
	        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

		private sealed class PreviewSuspension : IDisposable
		{
			private readonly EnvPlantingGroup _owner;
			private readonly bool _triggerOnResume;

			public PreviewSuspension(EnvPlantingGroup owner, bool triggerOnResume = true)
			{
				_owner = owner;
				_triggerOnResume = triggerOnResume;
				// Suspensions nest as a counter. Events fire only when the outermost scope is
				// disposed, so every suspension must be disposed exactly once.
				_owner._suppressedPropertyNotifications++;
			}

			public void Dispose()
			{
				_owner._suppressedPropertyNotifications--;
				if (_triggerOnResume && _owner._suppressedPropertyNotifications == 0)
				{
					_owner.PreviewStateChanged?.Invoke();
				}
			}
		}
    }
}
