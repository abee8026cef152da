/*
 * Backs the wall-arranging dialog. On construction it attaches value checks to three text boxes,
 * loads the saved arrangement settings from the document, writes the length values into the
 * window's text boxes in display units, and builds the list of target category choices. While the
 * dialog is open, the mode flag, the selection counts and the category ticks decide whether OK is
 * enabled. GetArrangeData reads the edited values back from the text boxes' internal values, not
 * from the bound properties. Arrange groups the chosen walls into sequences and runs a
 * WallArranger per wall group with shared cut levels, all inside one transaction group. The
 * settings are saved only if no step throws.
 */
using ArrangeWalls.BL;
using ArrangeWalls.BL.Arrange;
using ArrangeWalls.BL.Arrange.Data;
using ArrangeWalls.UI.Views;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using EnvironmentTextBox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using TextBox = System.Windows.Controls.TextBox; // the host's Autodesk.Revit.UI has a TextBox too

namespace ArrangeWalls.UI.ViewModels
{
	public class ArrangeWallsViewModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		private UIDocument _uiDoc;
		private Document _doc;
		/// <summary>
		/// The dialog whose controls the setup methods, IsExpanded and GetArrangeData read and
		/// write directly; it must be assigned before EditFieldsActions and GetArrangeParameters
		/// run.
		/// </summary>
		public ArrangeWallsWindow Window;
		/// <summary>
		/// Supplies the unit conversion and text formatting used when the loaded values are written
		/// into the text boxes.
		/// </summary>
		private clOldConnector _oldConnector;

        public ArrangeWallsViewModel(Document doc, ArrangeWallsWindow window)
        {
            _doc = doc;
            _uiDoc = new UIDocument(doc);
            Window = window;
            _oldConnector = new clOldConnector(doc);
			// Window and _oldConnector are assigned above because both calls use them;
			// GetDefaultArrangeParameters also checks the pattern radio button.
			EditFieldsActions();
			GetArrangeParameters();
        }
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public Document RevitDocument { get => _doc; set { _doc = value; OnPropertyChanged("RevitDocument"); } }

		private void EditFieldsActions()
		{
			// Each AdditionalActions command returns whether a parsed value is acceptable. The
			// step and main-part boxes require a positive value, while the step rounding box
			// accepts anything, including zero or negative values.
			Window.TbFormationStepPattern.AdditionalActions = new RelayCommandWithResult((double a) => EditEmptyField(a));
			Window.TbFormationStepRoundingPattern.AdditionalActions = new RelayCommandWithResult((double a) => AcceptAnyValue(a));
			Window.TbMasterPartPattern.AdditionalActions = new RelayCommandWithResult((double a) => EditEmptyField(a));
		}

		/// <summary>
		/// Checks the manual-selection radio button when IsManualSelection is true and the pattern
		/// radio button otherwise; the initial check made during loading follows
		/// IsEnableLengthPattern instead.
		/// </summary>
		public void SetMode()
        {
			if (IsManualSelection)
			{
                Window.RbManualSelectionMode.IsChecked = true;
			}
			else
			{
				Window.RbPatternMode.IsChecked = true;
			}
		}

		/// <summary>
		/// Rounding to nine decimals treats tiny leftovers as zero: 1e-10 rounds to 0 and is
		/// rejected, while 0.001 passes.
		/// </summary>
		private bool EditEmptyField(double a) => Math.Round(a, 9) > 0;
		private bool AcceptAnyValue(double a) => true;

		private void GetArrangeParameters()
        {
            // Resetting the wall count keeps IsOkButtonEnabled false until walls are counted
            // again.
            CountSelectedWalls = 0;
			// The defaults must be loaded first, because the text box lines below read the freshly
			// set properties. Each line converts an internal length to a number, swaps a comma
			// decimal separator for a dot, and hands the text to the connector's formatting
			// together with the document's units.
			GetDefaultArrangeParameters();

            (Window.TbMinWallHeightPattern as TextBox).Text = _oldConnector.ChangeTextToExternalUnitFormat(_oldConnector.ConvertFromInternalUnits(_doc, MinimumHeight, InternalUnitType.Length).ToString().Replace(',', '.'), _doc.GetUnits(), InternalUnitType.Length);
            (Window.TbWallDimensionsPattern as TextBox).Text = _oldConnector.ChangeTextToExternalUnitFormat(_oldConnector.ConvertFromInternalUnits(_doc, Depth, InternalUnitType.Length).ToString().Replace(',', '.'), _doc.GetUnits(), InternalUnitType.Length);
            (Window.TbFormationStepPattern as TextBox).Text = _oldConnector.ChangeTextToExternalUnitFormat(_oldConnector.ConvertFromInternalUnits(_doc, StepOffset, InternalUnitType.Length).ToString().Replace(',', '.'), _doc.GetUnits(), InternalUnitType.Length);
            (Window.TbFormationStepRoundingPattern as TextBox).Text = _oldConnector.ChangeTextToExternalUnitFormat(_oldConnector.ConvertFromInternalUnits(_doc, StepRoundOff, InternalUnitType.Length).ToString().Replace(',', '.'), _doc.GetUnits(), InternalUnitType.Length);
            (Window.TbReferencedBottomPattern as TextBox).Text = _oldConnector.ChangeTextToExternalUnitFormat(_oldConnector.ConvertFromInternalUnits(_doc, DistanceToReference, InternalUnitType.Length).ToString().Replace(',', '.'), _doc.GetUnits(), InternalUnitType.Length);
            (Window.TbMasterPartPattern as TextBox).Text = _oldConnector.ChangeTextToExternalUnitFormat(_oldConnector.ConvertFromInternalUnits(_doc, MainPart, InternalUnitType.Length).ToString().Replace(',', '.'), _doc.GetUnits(), InternalUnitType.Length);
            (Window.TbResidualPattern as TextBox).Text = _oldConnector.ChangeTextToExternalUnitFormat(_oldConnector.ConvertFromInternalUnits(_doc, LeftOver, InternalUnitType.Length).ToString().Replace(',', '.'), _doc.GetUnits(), InternalUnitType.Length);
        }
		
		private void GetDefaultArrangeParameters()
		{
			// Settings saved in the document; every property below is seeded from them.
			var data = ArrangeDataLoader.LoadArrangeData(_doc);
			this.MinimumHeight = data.MinimumHeight;
            this.Depth = data.Depth;
			// A saved step of zero or less is replaced with 1 internal length unit. A missing or
			// cleared step therefore never reaches the step box as 0, which its check would
			// reject.
			this.StepOffset = data.StepOffset <= 0 ? 1 : data.StepOffset;
			this.StepRoundOff = data.StepRoundOff;
            this.IsEnableLengthPattern = data.IsLengthPatternEnabled;
            this.MainPart = data.MainPart;
            this.LeftOver = data.LeftOver;
            this.DistanceToReference = data.DistanceToReference;
            this.AnalyzeLinks = data.AnalyzeLinks;
			// The backup is seeded with the same value so that leaving manual mode later restores
			// the saved choice. The IsManualSelection assignment next may then force AnalyzeLinks
			// on: a saved AnalyzeLinks of false with manual mode on leaves AnalyzeLinks true and
			// this backup false.
			_lastAnalyzeLinksData = data.AnalyzeLinks;
            this.IsManualSelection = data.IsManualSelection;
            // The pattern radio button is checked from the negated length-pattern flag, not from
            // IsManualSelection.
            Window.RbPatternMode.IsChecked = !IsEnableLengthPattern;
            // A new collection replaces the field-initialized one, and the Categories setter
            // raises no change notification.
            Categories = new ObservableCollection<ListBoxItemModel>();
            // One item can map to several categories. It starts selected if any of them appears in
            // the saved target categories.
            Categories.Add(new ListBoxItemModel { Name = LocalizationHelper.Translate("lblCategoryRoofs"), Categories = new List<BuiltInCategory> { (BuiltInCategory)(-2001340), (BuiltInCategory)(-2001341) }, IsSelected = data.TargetCategories.Any(c => c == (BuiltInCategory)(-2001340)) || data.TargetCategories.Any(c => c == (BuiltInCategory)(-2001341))});
            // VersionNumber is parsed as an integer, so the host version decides which extra items
            // are offered; int.Parse throws if the text is not purely numeric.
            var revitVersion = int.Parse(_doc.Application.VersionNumber);
            if (revitVersion >= 2024)
			{
                // The addition is wrapped so that any exception while building the item leaves the
                // list without that entry instead of stopping the load.
                try
                {
                    Categories.Add(new ListBoxItemModel { Name = LocalizationHelper.Translate("lblCategoryFloors"), Categories = new List<BuiltInCategory> { (BuiltInCategory)(-2001079) }, IsSelected = data.TargetCategories.Any(c => c == (BuiltInCategory)(-2001079)) });
                }
				catch { }
            }
            // Every item's IsSelected is computed from the saved categories, overriding the
            // model's default of true.
            Categories.Add(new ListBoxItemModel { Name = LocalizationHelper.Translate("lblCategoryIsolatedFoundations"), Categories = new List<BuiltInCategory> { BuiltInCategory.OST_Floors }, IsSelected = data.TargetCategories.Any(c => c == BuiltInCategory.OST_Floors) });
            Categories.Add(new ListBoxItemModel { Name = LocalizationHelper.Translate("lblCategoryStairs"), Categories = new List<BuiltInCategory> { BuiltInCategory.OST_Roofs }, IsSelected = data.TargetCategories.Any(c => c == BuiltInCategory.OST_Roofs) });
            Categories.Add(new ListBoxItemModel { Name = LocalizationHelper.Translate("lblCategoryStairsRailings"), Categories = new List<BuiltInCategory> { BuiltInCategory.OST_Stairs, BuiltInCategory.OST_Ramps }, IsSelected = data.TargetCategories.Any(c => c == BuiltInCategory.OST_Stairs) || data.TargetCategories.Any(c => c == BuiltInCategory.OST_Ramps) });
            Categories.Add(new ListBoxItemModel { Name = LocalizationHelper.Translate("lblCategoryRailings"), Categories = new List<BuiltInCategory> { (BuiltInCategory)(-2001220) }, IsSelected = data.TargetCategories.Any(c => c == (BuiltInCategory)(-2001220)) });
            // Same guarded addition as above, gated at a lower version number.
            if (revitVersion >= 2022)
            {
                try
                {
                    Categories.Add(new ListBoxItemModel { Name = LocalizationHelper.Translate("lblCategoryCurtainWall"), Categories = new List<BuiltInCategory> { (BuiltInCategory)(-2001036) }, IsSelected = data.TargetCategories.Any(c => c == (BuiltInCategory)(-2001036)) });
                }
                catch { }
            }
        }

        /// <summary>
        /// The values come from the text boxes' InternalValue, so what the user typed is used
        /// rather than the numeric properties of this class. The mode and link flags are read from
        /// their backing fields.
        /// </summary>
        public ArrangeData GetArrangeData()
		{
			return new ArrangeData
			{
				MinimumHeight = Window.TbMinWallHeightPattern.InternalValue,
                Depth = Window.TbWallDimensionsPattern.InternalValue,
                StepOffset = Window.TbFormationStepPattern.InternalValue,
                StepRoundOff = Window.TbFormationStepRoundingPattern.InternalValue,
                IsLengthPatternEnabled = _isEnableLengthPattern,
                MainPart = Window.TbMasterPartPattern.InternalValue,
                LeftOver = Window.TbResidualPattern.InternalValue,
                DistanceToReference = Window.TbReferencedBottomPattern.InternalValue,
                IsManualSelection = _isManualSelection,
                TargetElements = TargetElements,
                TargetCategories = GetSelectedCategories(),
				AnalyzeLinks = _analyzeLinks
			};
		}

		private double _minimumHeight = 0;
		private double _depth = 0;
		private double _stepOffset = 0;
		private double _stepRoundOff = 0;
		private bool _isEnableLengthPattern = false;
		private double _mainPart = 0;
		private double _leftOver = 0;
		private double _distanceToReference = 0;
		private bool _isManualSelection = false;
		/// <summary>
		/// Remembers the AnalyzeLinks choice made outside manual mode, so that IsManualSelection
		/// can put it back.
		/// </summary>
		private bool _lastAnalyzeLinksData = false;

        public double MinimumHeight
        {
            get => _minimumHeight;
            set
            {
                _minimumHeight = value;
                OnPropertyChanged(nameof(MinimumHeight));
            }
        }
        public double Depth
        {
            get => _depth;
            set
            {
                _depth = value;
                OnPropertyChanged(nameof(Depth));
            }
        }
        public double StepOffset
        {
            get => _stepOffset;
            set
            {
                _stepOffset = value;
                OnPropertyChanged(nameof(StepOffset));
            }
        }
        public double StepRoundOff
        {
            get => _stepRoundOff;
            set
            {
                _stepRoundOff = value;
                OnPropertyChanged(nameof(StepRoundOff));
            }
        }
        public bool IsEnableLengthPattern
        {
            get => _isEnableLengthPattern;
            set
            {
                _isEnableLengthPattern = value;
                OnPropertyChanged(nameof(IsEnableLengthPattern));
            }
        }
        public double MainPart
        {
            get => _mainPart;
            set
            {
                _mainPart = value;
                OnPropertyChanged(nameof(MainPart));
            }
        }
        public double LeftOver
        {
            get => _leftOver;
            set
            {
                _leftOver = value;
                OnPropertyChanged(nameof(LeftOver));
            }
        }
        public double DistanceToReference
        {
            get => _distanceToReference;
            set
            {
                _distanceToReference = value;
                OnPropertyChanged(nameof(DistanceToReference));
            }
        }
        public bool IsManualSelection
        {
            get => _isManualSelection;
            set
            {
                _isManualSelection = value;
                OnPropertyChanged(nameof(IsManualSelection));
                // OK depends on the mode, so its binding is refreshed here too.
                OnPropertyChanged(nameof(IsOkButtonEnabled));
				// Manual mode saves the current AnalyzeLinks and forces it on; leaving manual mode
				// restores the saved value.
				if (value)
				{
					_lastAnalyzeLinksData = AnalyzeLinks;
					AnalyzeLinks = true;
				}
                else
                {
					AnalyzeLinks = _lastAnalyzeLinksData;
                }
            }
        }

        /// <summary>
        /// Number of picked target elements; it matters for OK only in manual mode.
        /// </summary>
        public int CountSelectedTargetElements
        {
            get => _countSelectedTargetElements;
            set
            {
                _countSelectedTargetElements = value;
                OnPropertyChanged(nameof(CountSelectedTargetElements));
                OnPropertyChanged(nameof(IsOkButtonEnabled));
            }
        }

		private int _countSelectedTargetElements = 0;

        /// <summary>
        /// Number of picked source walls; OK stays disabled while it is zero.
        /// </summary>
        public int CountSelectedWalls
        {
            get => _countSelectedWalls;
            set
            {
                _countSelectedWalls = value;
                OnPropertyChanged(nameof(CountSelectedWalls));
                OnPropertyChanged(nameof(IsOkButtonEnabled));
            }
        }

        /// <summary>
        /// OK needs at least one wall, plus at least one picked target element in manual mode or at
        /// least one ticked category in pattern mode. For example, 3 walls in pattern mode with no
        /// ticked category gives false. Ticking a category raises no notification from this class.
        /// </summary>
        public bool IsOkButtonEnabled => _countSelectedWalls > 0 && ((_isManualSelection && CountSelectedTargetElements > 0) || (!_isManualSelection && Categories.Any(c => c.IsSelected)));

        private int _countSelectedWalls = 0;
		private bool _isExpanded = false;
		/// <summary>
		/// Expanding raises the window's minimum height from 520 to 630, and collapsing lowers it
		/// back.
		/// </summary>
		public bool IsExpanded
		{
			get => _isExpanded;
			set
			{
				_isExpanded = value;
				if (value)
				{
					Window.MinHeight = 630;
				}
				else
				{
					Window.MinHeight = 520;
				}
				OnPropertyChanged(nameof(IsExpanded));
			}
		}

		private ObservableCollection<ListBoxItemModel> _categories = new ObservableCollection<ListBoxItemModel>();
		public ObservableCollection<ListBoxItemModel> Categories
		{
			get => _categories;
			set
			{
				_categories = value;
			}
		}

		/// <summary>
		/// Flattens every item's categories, ticked or not; an item with two categories contributes
		/// both.
		/// </summary>
		public List<BuiltInCategory> GetAllCategories() => Categories.SelectMany(c => c.Categories).ToList();
		/// <summary>
		/// The same flattening, restricted to ticked items; GetArrangeData uses the result as
		/// TargetCategories.
		/// </summary>
		public List<BuiltInCategory> GetSelectedCategories() => Categories.Where(c => c.IsSelected).SelectMany(c => c.Categories).ToList();

        /// <summary>
        /// Builds one OR filter over all offered categories, regardless of ticks. LogicalOrFilter
        /// takes two filters, so the first category fills both slots and each remaining category is
        /// folded on: categories A, B, C give ((A or A) or B) or C. First throws if no category is
        /// listed.
        /// </summary>
        public ElementFilter GetManualModeSelectionFilter()
        {
            var categories = Categories.SelectMany(c => c.Categories).ToList();

            LogicalOrFilter filter = new LogicalOrFilter(new ElementCategoryFilter(categories.First()), new ElementCategoryFilter(categories.First()));

            foreach (var category in categories.Skip(1))
                filter = new LogicalOrFilter(filter, new ElementCategoryFilter(category));

            return filter;
        }

        private bool _analyzeLinks = false;
        public bool AnalyzeLinks
        {
            get => _analyzeLinks;
            set
            {
                _analyzeLinks = value;
                OnPropertyChanged(nameof(AnalyzeLinks));
            }
        }

        /// <summary>
        /// Elements picked in manual mode, each paired with the id named in the tuple. Arrange
        /// returns early when manual mode is on and this list fails IsExists.
        /// </summary>
        public List<(ElementId sourceId, ElementId linkedDocumentIdOrInstance)> TargetElements = new List<(ElementId sourceId, ElementId linkedDocumentIdOrInstance)>();

		/// <summary>
		/// Works inside one transaction group, so all sequences either become a single undoable
		/// group or are all rolled back. Any exception, including a cancel from the progress
		/// window, lands in the catch and discards everything, and the settings are then not saved.
		/// </summary>
		public void Arrange(IEnumerable<Wall> sourceWalls)
		{
			// Nothing happens unless at least one wall is still a valid Revit object.
			if (!sourceWalls.Any(c => c.IsValidObject))
				return;

			var arrangeParams = GetArrangeData();
			// The mode decides which target source must be present: picked elements in manual
			// mode, ticked categories otherwise.
			if ((arrangeParams.IsManualSelection && !arrangeParams.TargetElements.IsExists()) || (!arrangeParams.IsManualSelection && !arrangeParams.TargetCategories.IsExists()))
				return;

            // WallGrouper turns the walls into sequences, and invalid sequences are dropped.
            var sequanceCollection = WallGrouper.BuildSequences(sourceWalls).Where(c => c.IsValidObject).ToList();
			if (!sequanceCollection.IsExists())
				return;
			ProgressWindow progressWindow = null;

            using (var tr = new TransactionGroup(_doc))
            {
                tr.Start(LocalizationHelper.Translate("dstTransactionGroup"));
                try
                {
                    for (int i = 0; i < sequanceCollection.Count; i++)
                    {
						if (progressWindow != null)
							if (progressWindow.IsCancelled)
							{
								throw new InvalidOperationException();
							}

                        // Creates one WallArranger per group of walls in this sequence, skipping
                        // groups whose walls are all invalid.
                        List<WallArranger> changes = new List<WallArranger>();

                        foreach (var wallGroup in sequanceCollection[i].WallGroupsByPrimitives)
                        {
                            var primitivesWalls = wallGroup.Where(c => c.IsValidObject).ToList();
							if (primitivesWalls.IsExists())
								changes.Add(new WallArranger(primitivesWalls, arrangeParams, progressWindow));
                        }
						if (!changes.IsExists())
							continue;

                        // The cut levels of all arrangers in a sequence are unified to the lowest
                        // of the lowest levels and the highest of the highest levels; for example,
                        // lowest levels of 3.0, none and 2.5 give 2.5. If no arranger reports
                        // either level, the exception rolls back the whole group, earlier
                        // sequences included.
                        double? minJoinLevel = null;
                        double? maxJoinLevel = null;

                        if (changes.Any(c => c.LowestCutLevel.HasValue))
                            minJoinLevel = changes.Where(c => c.LowestCutLevel.HasValue).Min(c => c.LowestCutLevel.Value);
                        if (changes.Any(c => c.HighestCutLevel.HasValue))
                            maxJoinLevel = changes.Where(c => c.HighestCutLevel.HasValue).Max(c => c.HighestCutLevel.Value);

                        if (!minJoinLevel.HasValue && !maxJoinLevel.HasValue)
                            throw new InvalidOperationException();
						else
						{
							foreach (var change in changes)
							{
								change.LowestCutLevel = minJoinLevel;
								change.HighestCutLevel = maxJoinLevel;
							}

                            // CanArrange runs only after every arranger holds the shared levels,
                            // so each one works with the same range.
                            foreach (var change in changes)
                                change.CanArrange();
                        }

                    }
                    // The settings are written inside the group, so they are kept only together
                    // with a successful arrangement.
                    ArrangeDataWriter.Save(_doc, arrangeParams);
                    tr.Assimilate();
                }
                catch (Exception)
                {
                    tr.RollBack();
                }
            }

			// The progress window is closed after the group ends, whether it was kept or rolled
			// back; errors on closing are ignored.
			try
			{
				if (progressWindow != null)
					progressWindow.Close();
			}
			catch { }
        }
    }

    /// <summary>
    /// One choice in the category list: Categories may hold several categories shown under one
    /// Name, and IsSelected defaults to true until loading sets it.
    /// </summary>
    public class ListBoxItemModel
    {
        public string Name { get; set; } = string.Empty;
        public bool IsSelected { get; set; } = true;
        public List<BuiltInCategory> Categories { get; set; } = new List<BuiltInCategory>();
    }
}
