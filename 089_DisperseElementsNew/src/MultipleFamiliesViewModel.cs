using System.Windows.Media;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses;
using DisperseElementsNew.Common.Entities.Data.MultipleFamilies;
using DisperseElementsNew.Dir.LanguageHelper;
using DisperseElementsNew.MVVM;
using DisperseElementsNew.MVVM.AdvancedSelectionView.View;
using DisperseElementsNew.MVVM.VM;
using EnvironmentTextBox;

#region START --> MultipleFamiliesViewModel
/// <summary>
/// Main ViewModel class for multiple families selection and configuration.
/// Handles UI interactions, element selection, and family data management.
/// </summary>
internal sealed partial class MultipleFamiliesViewModel : INotifyPropertyChanged
{
    #region START --> Fields 

    /// <summary>
    /// Number of blank rows appended after the stored rows and after every add.
    /// </summary>
    public int MinimumRowCount = 1;

    public MultipleFamiliesWindow FamiliesWindow;

    private UIDocument RevitUiDocument;

    public event PropertyChangedEventHandler PropertyChanged;

    void OnPropertyChanged(string prop)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
    }
    #endregion END <-- Fields

    #region START --> Constructor

    public MultipleFamiliesViewModel(Document document, MultipleFamiliesCollection multipleFamiliesCollection, IList<FamilySymbolItem> familiesList, MultipleFamiliesWindow window)
    {
        RevitDocument = document;
        RevitUiDocument = new UIDocument(document);
        FamiliesWindow = window;
        CancelCommand = new RelayCommand<ICloseable>(CancelProcess);
        ApplyCommand = new RelayCommand<ICloseable>(ApplyProcess);
        PickOnScreenCommand = new RelayCommand(PickElementByUser, null);
        ResetListCommand = new RelayCommand(ResetList, null);
        SelectPlantingGroupCommand = new RelayCommand(SelectPlantingGroup, null);
        ResetPlantingGroupCommand = new RelayCommand(ResetPlantingGroup, null);

        // Initialize amount entry callback
        AmountEntryCallbackWithResult = new RelayCommandWithResult(ValidatePositiveIntOnly);
        
        // Initialize families collection
        Families = new ObservableCollection<FamilySymbolItem>(familiesList);
        
        // Setup planting group
        SelectedPlantingGroup = ElementDataHelper.FindEntry(RevitDocument, multipleFamiliesCollection?.PlantingGroupGuid);
        // Auto-update is restored only when the stored group still exists in the document.
        if (SelectedPlantingGroup != null)
        {
            IsPlantingGroupSelected = true;
            AutomaticallyUpdateByPlantingGroup = multipleFamiliesCollection.AutomaticallyUpdateByPlantingGroup;
        }

        // Convert collection elements to row items
        List<RowViewModel> listToSet = multipleFamiliesCollection.Elements.Select(p => new RowViewModel(RevitDocument, familiesList, p, this)).ToList();
        
        RowList = new ObservableCollection<RowViewModel>(listToSet);
        RowList.CollectionChanged += OnRowListChanged;
        
        // Create additional default rows
        for (var i = 0; i < MinimumRowCount; i++)
        {
            RowViewModel newObj = new RowViewModel(RevitDocument, familiesList, null, this);
            RowList.Add(newObj);
            // The row is flagged as new after it is added, so later adds insert before it.
            newObj.isNewRow = true;
        }

        // Initialize percentage distribution
        RecalculatePercentages();
        // Percentages are set before the has-items flag is computed. The handler is called
        // directly because the initial rows were passed to the constructor and raised no event.
        OnRowListChanged(null, null);
    }
    #endregion END <-- Constructor

    #region START --> Properties

    /// <summary>
    /// Collection of available families.
    /// </summary>
    public ObservableCollection<FamilySymbolItem> Families { get; set; } = new ObservableCollection<FamilySymbolItem>();

    /// <summary>
    /// Collection of family UI rows.
    /// </summary>
    public ObservableCollection<RowViewModel> RowList { get; set; } = new ObservableCollection<RowViewModel>();

    private bool _rowsListHasItems = false;
    /// <summary>
    /// Gets or sets whether the rows list has items.
    /// </summary>
    public bool RowsListHasItems
    {
        get { return _rowsListHasItems; }
        set { _rowsListHasItems = value; OnPropertyChanged(nameof(RowsListHasItems)); }
    }

    private bool _isPlantingGroupSelected = false;
    /// <summary>
    /// Gets or sets whether a planting group is selected.
    /// Scrolls the grid to its first row when a group gets selected.
    /// </summary>
    public bool IsPlantingGroupSelected
    {
        get { return _isPlantingGroupSelected; }
        set
        {
            // The grid scrolls to its first row before the flag is stored. This needs at least one
            // row with a selected family.
            if (value && RowsListHasItems)
            {
                FamiliesWindow?.FamiliesGrid?.ScrollIntoView(FamiliesWindow.FamiliesGrid.Items[0]);
            }
            _isPlantingGroupSelected = value;
            OnPropertyChanged(nameof(IsPlantingGroupSelected));
        }
    }

    private string _plantingGroupName = LangItem.NA;
    /// <summary>
    /// Gets or sets the name of the selected planting group.
    /// </summary>
    public string PlantingGroupName
    {
        get { return _plantingGroupName; }
        set { _plantingGroupName = value; OnPropertyChanged(nameof(PlantingGroupName)); }
    }

    private bool _automaticallyUpdateByPlantingGroup = true;
    /// <summary>
    /// Gets or sets whether the mix follows changes of the planting group.
    /// </summary>
    public bool AutomaticallyUpdateByPlantingGroup
    {
        get { return _automaticallyUpdateByPlantingGroup; }
        set { _automaticallyUpdateByPlantingGroup = value; OnPropertyChanged(nameof(AutomaticallyUpdateByPlantingGroup)); }
    }

    private string _plantingGroupGuid = string.Empty;
    /// <summary>
    /// Gets or sets the guid of the selected planting group.
    /// </summary>
    public string PlantingGroupGuid
    {
        get { return _plantingGroupGuid; }
        set { _plantingGroupGuid = value; OnPropertyChanged(nameof(PlantingGroupGuid)); }
    }

    private bool _isResetPlantingGroupEnabled = false;
    /// <summary>
    /// Gets or sets whether the planting group selection can be reset.
    /// </summary>
    public bool IsResetPlantingGroupEnabled
    {
        get { return _isResetPlantingGroupEnabled; }
        set { _isResetPlantingGroupEnabled = value; OnPropertyChanged(nameof(IsResetPlantingGroupEnabled)); }
    }

    /// <summary>
    /// Document reference.
    /// </summary>
    public Document RevitDocument
    {
        get { return _revitDocument; }
        set { _revitDocument = value; OnPropertyChanged(nameof(RevitDocument)); }
    }
    #endregion END <-- Properties

    #region START --> Commands

    /// <summary>
    /// Command to cancel the operation and close the window.
    /// </summary>
    public RelayCommand<ICloseable> CancelCommand
    {
        get { return _cancel; }
        set { _cancel = value; }
    }

    /// <summary>
    /// Command to apply changes and close the window.
    /// </summary>
    public RelayCommand<ICloseable> ApplyCommand
    {
        get { return _apply; }
        set { _apply = value; }
    }

    /// <summary>
    /// Command to pick an element from the Revit model.
    /// </summary>
    public RelayCommand PickOnScreenCommand
    {
        get { return _pick; }
        set { _pick = value; }
    }

    /// <summary>
    /// Command to reset the entire list.
    /// </summary>
    public RelayCommand ResetListCommand
    {
        get { return _reset; }
        set { _reset = value; }
    }

    /// <summary>
    /// Command to select a planting group.
    /// </summary>
    public RelayCommand SelectPlantingGroupCommand
    {
        get { return _selectPlantingGroup; }
        set { _selectPlantingGroup = value; }
    }

    /// <summary>
    /// Command to reset the planting group selection.
    /// </summary>
    public RelayCommand ResetPlantingGroupCommand
    {
        get { return _resetPlantingGroup; }
        set { _resetPlantingGroup = value; }
    }
    #endregion END <-- Commands

    #region START --> Fields for Commands

    private RelayCommandWithResult _amountEntryCallbackWithResultField;
    private RelayCommand<ICloseable> _cancel;
    private RelayCommand<ICloseable> _apply;
    private RelayCommand _pick;
    private RelayCommand _reset;
    private RelayCommand _selectPlantingGroup;
    private RelayCommand _resetPlantingGroup;
    private Document _revitDocument;

    #endregion START --> Fields for Commands

    /// <summary>
    /// Callback to validate positive integer input only.
    /// </summary>
    private RelayCommandWithResult AmountEntryCallbackWithResult
    {
        get { return _amountEntryCallbackWithResultField; }
        set { _amountEntryCallbackWithResultField = value; }
    }

    private ScatterProfile _selectedPlantingGroupField;
    /// <summary>
    /// Gets or sets the selected planting group.
    /// Updates related properties when changed.
    /// </summary>
    public ScatterProfile SelectedPlantingGroup
    {
        get { return _selectedPlantingGroupField; }
        set
        {
            if (value == null)
                PlantingGroupName = LangItem.NA;
            else
                PlantingGroupName = value.Name;

            // The guid and the flags follow the group, and all of them are cleared when it is set
            // to null.
            PlantingGroupGuid = value?.GuidValue ?? string.Empty;
            IsPlantingGroupSelected = value != null;
            IsResetPlantingGroupEnabled = value != null;

            _selectedPlantingGroupField = value;
            try
            {
                // Update column visibility based on group selection
                if (FamiliesWindow?.FamiliesGrid != null)
                {
                    // Column index 2 is tied to the grid layout and is shown only while a group is
                    // selected. Failures are ignored because the grid may not be built yet.
                    FamiliesWindow.FamiliesGrid.Columns[2].Visibility = value == null ? Visibility.Collapsed : Visibility.Visible;
                }
            }
            catch { }
            OnPropertyChanged(nameof(SelectedPlantingGroup));
        }
    }

    /// <summary>
    /// True while the rows of a planting group are being added to the list.
    /// </summary>
    public bool IsMixListUpdate = false;
    /// <summary>
    /// Shared by the three percentage methods, so only one of them runs at a time.
    /// </summary>
    private bool _isAdding = false;

    #region START --> Validation Methods

    /// <summary>
    /// Validates if the input is a positive integer only.
    /// Used as a callback for environment text box validation.
    /// </summary>
    /// <param name="value">The value to validate.</param>
    /// <returns>True if the value is a positive integer, false otherwise.</returns>
    private bool ValidatePositiveIntOnly(double value)
    {
        // Check if the value is within reasonable integer range and is a whole number
        return value >= int.MinValue && 
               value <= int.MaxValue && 
               Math.Abs(value % 1) < 1e-9 && 
               value > 0;
    }
    #endregion END --> Validation Methods

    #region START --> Collection Change Handlers

    /// <summary>
    /// Handles changes to the rows list collection.
    /// Updates the RowsListHasItems flag when collection changes.
    /// </summary>
    /// <param name="sender">Event sender.</param>
    /// <param name="e">Event arguments.</param>
    public void OnRowListChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Only rows with a selected family count, so blank placeholder rows leave this false.
        RowsListHasItems = RowList?.Where(p => p.SelectedElement != null).Count() > 0;
    }
    #endregion END --> Collection Change Handlers

    #region START --> Apply and Cancel

    /// <summary>
    /// Commits pending text box input, hands the configured mix to the scatter tool and closes the window.
    /// </summary>
    /// <param name="window">The window to close.</param>
    private void ApplyProcess(ICloseable window)
    {
        try
        {
            // Pending edits in the text boxes are pushed into the rows before they are read.
            // Failures here are ignored and Apply continues.
            List<EnvTextBox> textBoxes = GetEnvTextBoxes(FamiliesWindow.FamiliesGrid);
            foreach (EnvTextBox textBox in textBoxes)
            {
                textBox?.ManualUpdate();
            }
        }
        catch (Exception)
        {
        }

        List<MultipleFamiliesElement> elements = new List<MultipleFamiliesElement>();
        List<RowViewModel> validItems = RowList.Where(p => p.SelectedElement != null).ToList();
        foreach (RowViewModel item in validItems)
        {
            item.Ratio = Math.Min(100, item.Ratio);
        }

        foreach (RowViewModel item in validItems)
        {
            // Only rows with a selected family are handed on, in list order.
            elements.Add(new MultipleFamiliesElement(item.SelectedElement.Element.Id, item.NoOverlap, item.Amount, item.Percent));
        }

        if (CollectionUtils.HasItems(elements))
        {
            MultipleFamiliesCollection collection = new MultipleFamiliesCollection
            {
                Elements = elements,
                IsMultipleFamilies = true,
                PlantingGroupGuid = SelectedPlantingGroup == null ? string.Empty : PlantingGroupGuid,
                AutomaticallyUpdateByPlantingGroup = SelectedPlantingGroup != null && AutomaticallyUpdateByPlantingGroup
            };
            ScatterEventHandler.ViewModel?.ApplyMultipleFamilies(collection);
        }

        // The window closes even when there is nothing to apply.
        window?.Close();
    }

    /// <summary>
    /// The text boxes drawn inside the element (the grid's cells), found down its visual tree.
    /// </summary>
    private static List<EnvTextBox> GetEnvTextBoxes(DependencyObject parent)
    {
        var textBoxes = new List<EnvTextBox>();
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is EnvTextBox textBox)
                textBoxes.Add(textBox);
            textBoxes.AddRange(GetEnvTextBoxes(child));
        }
        return textBoxes;
    }

    /// <summary>
    /// Closes the window without applying changes.
    /// </summary>
    /// <param name="window">The window to close.</param>
    private void CancelProcess(ICloseable window)
    {
        window?.Close();
    }
    #endregion END --> Apply and Cancel

    #region START --> Element Selection and Addition

    /// <summary>
    /// Adds the families stored on an assembly or group to the UI list.
    /// </summary>
    /// <param name="informedElement">The element whose stored families are added to the list.</param>
    /// <param name="clearBefore">True to clear existing items before adding new ones.</param>
    private void AddElementToTheList(Element informedElement, bool clearBefore)
    {
        if (informedElement?.IsValidObject != true)
            return;

        MultipleFamiliesCollection multipleFamiliesCollection = ExtensibleStorageSchemaHolder.GetCompleteFamiliesCollection(informedElement);

        // Containers with no stored families leave the list untouched, even when clearing was
        // requested.
        if (!CollectionUtils.HasItems(multipleFamiliesCollection.Elements))
            return;

        AddElementToTheList(multipleFamiliesCollection.Elements, clearBefore);
    }

    /// <summary>
    /// Processes element addition to the UI list.
    /// Skips entries whose family type is missing from the document.
    /// </summary>
    /// <param name="elements">The elements to add to the list.</param>
    /// <param name="clearBefore">True to clear existing items before adding new ones.</param>
    private void AddElementToTheList(List<MultipleFamiliesElement> elements, bool clearBefore)
    {
        try
        {
            if (!CollectionUtils.HasItems(elements))
                return;

            List<FamilySymbolItem> families = Families.ToList();
            List<RowViewModel> listToReverse = new List<RowViewModel>();

            foreach (MultipleFamiliesElement element in elements)
            {
                // Entries with no id, an invalid id, or a type no longer valid in the document are
                // skipped silently.
                if (element.FamilySymbolId == null || element.FamilySymbolId.Equals(ElementId.InvalidElementId))
                    continue;

                Element symbol = RevitDocument.GetElement(element.FamilySymbolId);
                if (symbol?.IsValidObject != true)
                    continue;

                listToReverse.Add(new RowViewModel(RevitDocument, families, element, this)
                {
                    NoOverlap = element.NoOverlap,
                    Amount = element.Amount,
                    SelectedElement = families.FirstOrDefault(p => element.FamilySymbolId.Equals(p.Element?.Id))
                });
            }

            if (clearBefore)
            {
                // Rows are removed one by one, so each removal raises its own CollectionChanged
                // event.
                while (RowList.Count > 0)
                    RowList.RemoveAt(0);
            }

            // New rows go in front of the first blank placeholder row, so the blank rows stay at
            // the end of the list.
            RowViewModel firstFam = RowList.FirstOrDefault(p => p.isNewRow);
            if (firstFam is not null)
            {
                int indexOfFirstFam = RowList.IndexOf(firstFam);
                
                // Inserting each item at the same index reverses the order, so the list is
                // reversed first. Example: A, B, C inserted at index 2 end up as A, B, C.
                listToReverse.Reverse();
                foreach (RowViewModel item in listToReverse)
                {
                    RowList?.Insert(indexOfFirstFam, item);
                }
            }
            else
            {
                foreach (RowViewModel item in listToReverse)
                {
                    RowList.Add(item);
                }
            }

            // Blank rows are always appended after an add, even when a blank row already exists.
            for (var i = 0; i < MinimumRowCount; i++)
            {
                RowList?.Add(new RowViewModel(RevitDocument, Families, null, this) { isNewRow = true });
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Adds the type of a picked family instance to the first free row or to a new row.
    /// </summary>
    /// <param name="instance">The picked family instance.</param>
    private void AddFamilyInstance(FamilyInstance instance)
    {
        if (instance?.IsValidObject != true)
            return;

        double width = RevitExtensions.GetSymbolWidth(instance.Symbol);
        if (instance?.IsValidObject != true)
            return;

        // A picked type fills the first row without a selection. A new row is only added when
        // every row is in use.
        RowViewModel freeRow = RowList.FirstOrDefault(p => p.SelectedElement == null);
        if (freeRow != null)
        {
            freeRow.NoOverlap = width;
            freeRow.Amount = 1;
            freeRow.SelectedElement = Families.FirstOrDefault(p => instance.Symbol.Id.Equals(p.Element?.Id));
        }
        else
        {
            // The fourth argument is null here, so the new row gets no stored percentage.
            RowList.Add(new RowViewModel(RevitDocument, Families, new MultipleFamiliesElement(instance.Symbol.Id, width, 1, null), this) { isNewRow = true });
        }
    }

    /// <summary>
    /// Returns the assembly or group holding the instance when it passes the filter.
    /// </summary>
    /// <param name="instance">The family instance.</param>
    /// <param name="filter">The filter the container has to pass.</param>
    /// <returns>The container, or null.</returns>
    private Element GetParentContainer(FamilyInstance instance, ElementFilter filter)
    {
        Element container = null;
        // An assembly wins over a group when the instance belongs to both.
        if (!instance.AssemblyInstanceId.Equals(ElementId.InvalidElementId))
            container = RevitDocument.GetElement(instance.AssemblyInstanceId);
        else if (!instance.GroupId.Equals(ElementId.InvalidElementId))
            container = RevitDocument.GetElement(instance.GroupId);

        // The container is returned only if it is valid and passes the filter, so a null filter
        // always yields null.
        bool isValid = container?.IsValidObject == true && filter?.PassesFilter(container) == true;
        return isValid ? container : null;
    }
    #endregion END --> Element Selection and Addition

    #region START --> Percentage Distribution Methods

    /// <summary>
    /// Adjusts percentages automatically based on amount changes.
    /// </summary>
    /// <param name="sender">The family row item that triggered the change.</param>
    public void NormalizeRatios(RowViewModel sender)
    {
        // Re-entry guard: the row setters can call back into these methods while ratios are being
        // written, and this flag stops nested recalculation. Every exit path must reset it.
        if (_isAdding)
            return;

        _isAdding = true;
        List<RowViewModel> validItems = RowList.Where(p => p.SelectedElement != null).ToList();
        
        double totalAmount = validItems.Sum(p => p.Amount);
        
        if (totalAmount <= 0)
        {
            // If total is 0, set all percentages to 0
            foreach (RowViewModel item in validItems)
            {
                item.SetRatioSilently(0);
            }
            _isAdding = false;
            return;
        }

        foreach (RowViewModel item in validItems)
        {
            // Percent share of the total amount. Example: amounts 2 and 6 give 25% and 75%.
            double percentage = (item.Amount * 100) / totalAmount;
            item.SetRatioSilently(percentage);
        }

        _isAdding = false;
    }

    /// <summary>
    /// Adjusts percentages and amounts when a specific item's percentage is modified.
    /// </summary>
    /// <param name="sender">The modified family row item.</param>
    /// <param name="value">The new percentage value.</param>
    public void SetRowPercent(RowViewModel sender, double value)
    {
        if (_isAdding)
            return;

        _isAdding = true;
        List<RowViewModel> validItems = RowList.Where(p => p.SelectedElement != null).ToList();

        if (!CollectionUtils.HasItems(validItems))
        {
            _isAdding = false;
            return;
        }

        double totalAmount = validItems.Sum(p => p.Amount);

        if (totalAmount <= 0)
        {
            // With no usable amounts, the sender keeps its percentage clamped to 0..100 and gets
            // at least one item (or the window minimum). Percentages are then derived from amounts
            // again.
            sender.SetRatioSilently(Math.Max(0, Math.Min(100, value)));
            sender.SetAmountSilently(Math.Max(1, FamiliesWindow.MinAmountValue));
            _isAdding = false;
            RecalculatePercentages();
            return;
        }

        double targetPercentage = Math.Max(0, Math.Min(100, value));
        List<RowViewModel> otherItems = validItems.Where(p => p != sender).ToList();
        // The other rows share what is left. Setting the sender to 30% leaves 70% for the rest.
        double remainingPercentage = Math.Max(0, 100 - targetPercentage);

        double totalRatio = otherItems.Sum(p => p.Ratio);
        
        // The others keep their relative ratios: 20% and 60% become 17.5% and 52.5% of a 70%
        // remainder. If all their ratios are near zero, their amounts decide instead, and if those
        // are also zero the remainder is split evenly.
        if (totalRatio > 0.000000001)
        {
            foreach (RowViewModel item in otherItems)
            {
                double percentage = item.Ratio / totalRatio * remainingPercentage;
                item.SetRatioSilently(percentage);
            }
        }
        else
        {
            double totalCurrentAmount = otherItems.Sum(p => p.Amount);
            
            if (totalCurrentAmount > 0.000000001)
            {
                foreach (RowViewModel item in otherItems)
                {
                    double percentage = item.Amount / totalCurrentAmount * remainingPercentage;
                    item.SetRatioSilently(percentage);
                }
            }
            else
            {
                for (int i = 0; i < otherItems.Count; i++)
                {
                    // This branch only runs with at least one other row, because a lone sender has
                    // a positive total amount and so a zero total ratio on an empty list would
                    // need otherItems to be non-empty to reach the division.
                    otherItems[i].SetRatioSilently(remainingPercentage / otherItems.Count);
                }
            }
        }

        sender.SetRatioSilently(targetPercentage);
        // Each amount is rebuilt from the new percentage and the old total, so the total number of
        // items stays the same. Example: amounts 1, 1, 1 (total 3) with the sender set to 50%
        // gives the others 25% each. That rounds to 2, 1, 1 (Math.Round rounds 1.5 to even), a sum
        // of 4.
        List<double> allAmounts = validItems.Select(p => Math.Round(p.Ratio * totalAmount / 100)).ToList();
        double currentTotal = allAmounts.Sum();
        // The rounding drift is the old total minus the rounded sum; in the example above it is
        // -1.
        double adjustment = totalAmount - currentTotal;

        if (adjustment != 0)
        {
            // The drift goes onto the row with the largest amount before this change, the first
            // one on a tie. Amounts are only written back in the loop below, so the ordering still
            // sees the old values.
            int indexToAdjust = validItems
                .Select((p, i) => new DualValue<RowViewModel, int>(p, i))
                .OrderByDescending(p => p.GetFirst().Amount)
                .First()
                .GetSecond();
            
            allAmounts[indexToAdjust] += adjustment;
            
            // The corrected amount never drops below the window's minimum, even if that leaves the
            // total slightly off.
            if (allAmounts[indexToAdjust] < FamiliesWindow.MinAmountValue)
                allAmounts[indexToAdjust] = FamiliesWindow.MinAmountValue;
        }

        for (var i = 0; i < validItems.Count; i++)
        {
            validItems[i].SetAmountSilently(allAmounts[i]);
        }

        _isAdding = false;
        NormalizeRatios(null);
    }

    /// <summary>
    /// Initializes percentage distribution for all valid rows.
    /// </summary>
    public void RecalculatePercentages()
    {
        if (_isAdding)
            return;

        _isAdding = true;
        List<RowViewModel> validItems = RowList.Where(p => p.SelectedElement != null).ToList();
        
        double totalAmount = validItems.Sum(p => p.Amount);
        
        if (totalAmount <= 0)
        {
            // If total is 0, set all percentages to 0
            foreach (var item in validItems)
            {
                item.SetRatioSilently(0);
            }
            _isAdding = false;
            return;
        }

        foreach (RowViewModel item in validItems)
        {
            double percentage = (item.Amount * 100) / totalAmount;
            item.SetRatioSilently(percentage);
        }

        _isAdding = false;
    }
    #endregion END --> Percentage Distribution Methods

    #region START --> Element Selection

    /// <summary>
    /// Initiates element picking process from the Revit model.
    /// </summary>
    /// <param name="parameter">The parameter object (not used but required for command).</param>
    private void PickElementByUser(object parameter)
    {
        // Picking does not run here. The action is handed to the controller and an Escape key is
        // sent, and PickForTask runs later through that action.
        AreaEditModeController.RefreshAction = new Action(PickForTask);
        WindowInterop.SendEscapeKey(false);
    }

    /// <summary>
    /// Lets the user pick an element and adds its families to the list.
    /// For an instance inside an assembly or group the user chooses what to add.
    /// </summary>
    private void PickForTask()
    {
        try
        {
            FamiliesWindow?.Disable();
            if (RevitUiDocument != null)
            {
                RevitExtensions.EnsureActiveView(RevitUiDocument);
            }

            ScatterSelectionFilter filter = new ScatterSelectionFilter();
            Element picked = RevitDocument.GetElement(RevitUiDocument.Selection.PickObject(ObjectType.Element, filter, ApiLanguageHelper.PickElementPrompt));

            // Assemblies and groups replace the whole list with their stored families.
            if (picked is AssemblyInstance || picked is Group)
            {
                AddElementToTheList(picked, true);
            }
            else if (picked is FamilyInstance familyInstance)
            {
                Element container = GetParentContainer(familyInstance, filter.storageFilter);
                if (container?.IsValidObject == true)
                {
                    try
                    {
                        FamiliesWindow?.Disable();
                        TaskDialog dialog = new TaskDialog(ApiLanguageHelper.Information);
                        dialog.TitleAutoPrefix = false;
                        dialog.MainInstruction = ApiLanguageHelper.ElementInContainerQuestion;
                        dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, ApiLanguageHelper.AddSelectedFamilyOnly);
                        dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, ApiLanguageHelper.AddContainerFamilies);
                        dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink3, ApiLanguageHelper.ReplaceWithContainerFamilies);

                        // Closing the dialog without choosing a link adds nothing.
                        TaskDialogResult result = dialog.Show();
                        if (result == TaskDialogResult.CommandLink1)
                            AddFamilyInstance(familyInstance);
                        else if (result == TaskDialogResult.CommandLink2)
                            AddElementToTheList(container, false);
                        else if (result == TaskDialogResult.CommandLink3)
                            AddElementToTheList(container, true);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        FamiliesWindow?.Enable();
                    }
                }
                else
                {
                    AddFamilyInstance(familyInstance);
                }
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            // The controller's default action is restored whatever the outcome, including when the
            // user cancels the pick.
            AreaEditModeController.RefreshAction = AreaEditModeController.PickAndDeleteElements;
            FamiliesWindow?.Enable();
        }
    }
    #endregion END --> Element Selection

    #region START --> Multiple Families Generation

    /// <summary>
    /// Resets the selected family of every row and clears the planting group.
    /// </summary>
    /// <param name="parameter">The parameter object (not used but required for command).</param>
    private void ResetList(object parameter)
    {
        foreach (RowViewModel item in RowList)
        {
            // Each row is pointed at the family entry that has no element, which clears its
            // selection while keeping the row.
            item.SelectedElement = Families.FirstOrDefault(p => p.Element == null);
        }

        OnRowListChanged(null, null);
        
        // Clear planting group selection
        SelectedPlantingGroup = null;
    }

    /// <summary>
    /// Selects a planting group and updates the UI accordingly.
    /// </summary>
    /// <param name="parameter">The parameter object (not used but required for command).</param>
    private void SelectPlantingGroup(object parameter)
    {
        try
        {
            List<ScatterProfile> plantingGroups = ElementDataHelper.LoadValidEntries(RevitDocument);
            
            if (!CollectionUtils.HasItems(plantingGroups))
            {
                // The window is disabled around the modal message and enabled again afterwards.
                FamiliesWindow?.Disable();
                TaskDialog.Show(ApiLanguageHelper.Information, ApiLanguageHelper.NoPlantingGroupExists);
                FamiliesWindow?.Enable();
                return;
            }

            try
            {
                FamiliesWindow?.Disable();
                MixListWindow mixListWindow = new MixListWindow(RevitUiDocument.Application);
                PlanningGroupsViewModel vm = new PlanningGroupsViewModel(RevitDocument, plantingGroups);
                mixListWindow.DataContext = vm;
                mixListWindow.ShowDialog();

                // Types are taken only when the user applied the dialog and the chosen group lists
                // at least one type.
                bool hasValidTypes = vm.IsApplied && vm.SelectedGroup?.Types != null && CollectionUtils.HasItems(vm.SelectedGroup.Types);
                
                if (hasValidTypes)
                {
                    List<MultipleFamiliesElement> newElements = new List<MultipleFamiliesElement>();
                    
                    foreach (JsonType type in vm.SelectedGroup.Types)
                    {
                        // Types whose id is empty or cannot be resolved in this document are
                        // skipped.
                        if (string.IsNullOrWhiteSpace(type.TypeId) || !RevitExtensions.TryParseElementId(type.TypeId, RevitDocument, out ElementId id))
                            continue;

                        Element el = RevitDocument.GetElement(id);
                        if (el?.IsValidObject == true)
                        {
                            newElements.Add(new MultipleFamiliesElement(el.Id, type.NoOverlap, type.RatioAmount, type.RatioPercent));
                        }
                    }

                    if (CollectionUtils.HasItems(newElements))
                    {
                        // The flag is set only while the group's rows are added, so rows can tell
                        // a group load from user edits.
                        IsMixListUpdate = true;
                        AddElementToTheList(newElements, true);
                        IsMixListUpdate = false;
                    }

                    // The group is kept selected even if none of its types exist in the document;
                    // the list is then left unchanged.
                    SelectedPlantingGroup = vm.SelectedGroup;
                }

                FamiliesWindow?.Enable();
            }
            catch (Exception)
            {
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Resets the planting group selection.
    /// </summary>
    /// <param name="parameter">The parameter object (not used but required for command).</param>
    private void ResetPlantingGroup(object parameter)
    {
        SelectedPlantingGroup = null;
    }
    #endregion END --> Multiple Families Generation
}
#endregion END <-- MultipleFamiliesViewModel
