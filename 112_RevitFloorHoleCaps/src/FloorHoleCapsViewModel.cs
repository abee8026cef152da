/*
 * Holds the state of a dialog that configures floor hole caps: a grouped view of floor types, a
 * level list, the selected type and level, an interior-points flag, and three numbers (related
 * elevation, offset from level, side offset), each paired with a validity flag. Setting any of the
 * three numbers or their flags recomputes IsOkEnabled through CanConfirm before the change notice
 * is raised. The OK command sets Result to true and closes the dialog, while Cancel only closes
 * it. Options and ToSettings then read the selected ids and the numbers, using 0 for any number
 * whose flag is false. Both need SelectedType and SelectedLevel to be set, or they throw on the
 * null reference.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using RevitFloorHoleCaps.Annotations;
using JetBrains.Annotations;
using RevitFloorHoleCaps.Entities.ExtensibleStorage.SettingsStorage;
using RevitFloorHoleCaps.Entities.Holes;
using RevitFloorHoleCaps.Entities.Interface.VM;
using EnvironmentTextBox;
using System.Windows.Controls;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

sealed partial class FloorHoleCapsViewModel : INotifyPropertyChanged
{
    private ListCollectionView floorTypesField;
    private TypeElement selectedTypeField;
    private List<Element> levelListField;
    private Element selectedLevelField;
    private bool includeInteriorPointsField;
    private bool isOkEnabledField;
    private bool? resultField;
    private double offsetFromLevelField;
    private bool isOffsetFromValidField;
    private PropertyChangedEventHandler propertyChangedField;

    private Document documentField;
    private double relatedElevationField;
    private bool isRelatedElevationValidField;
    private double sideOffsetField;
    private bool isSideOffsetValidField;
    
    /// <summary>
    /// A new command object is built on each read, and each one wraps IsNonNegative.
    /// </summary>
    public RelayCommandWithResult CheckCommand => new RelayCommandWithResult(IsNonNegative);
    
    private bool IsNonNegative(double value) 
    {
        // The tolerance lets rounding noise pass: -1e-13 counts as non-negative, while -0.001 does
        // not.
        return value > -1e-12;
    }
    
    public ListCollectionView FloorTypes
    {
        get
        {
            return this.floorTypesField;
        }
        set
        {
            this.floorTypesField = value;
            // The property name comes from a lookup table, so it must match the binding path for
            // the view to refresh.
            this.OnPropertyChanged(TextLookup.fb(1561870560));
        }
    }
    
    public List<Element> LevelList
    {
        get
        {
            return this.levelListField;
        }
        set
        {
            this.levelListField = value;
            this.OnPropertyChanged(TextLookup.fb(1561870577));
        }
    }
    
    public TypeElement SelectedType
    {
        get
        {
            return this.selectedTypeField;
        }
        set
        {
            this.selectedTypeField = value;
            this.OnPropertyChanged(TextLookup.fb(1561870529));
        }
    }
    
    public bool? Result
    {
        get
        {
            return this.resultField;
        }
        // The setter raises no change notice, and Confirm is the only code that sets it, so Result
        // stays at its default of null until OK is used.
        private set
        {
            this.resultField = value;
        }
    }

    /// <summary>
    /// An invalid entry yields 0 rather than the stored value, so a typed 2.5 with its flag false
    /// is sent on as 0.
    /// </summary>
    private double GetOffsetFromLevel() 
    {
        if (!this.IsOffsetFromValid)
        {
            return 0;
        }
        return this.OffsetFromLevel;
    }

    private double GetRelatedElevation()
    {
        if (!this.IsRelatedElevationValid)
        {
            return 0;
        }
        return this.RelatedElevation;
    }
    
    private double GetSideOffset()
    {
        if (!this.IsSideOffsetValid)
        {
            return 0;
        }
        return this.SideOffset;
    }

    /// <summary>
    /// Every read builds a fresh options object from the current state, so two reads can differ if
    /// the inputs changed in between.
    /// </summary>
    public FloorHoleCapsCreationOptionsWithVisualization Options
    {
        get
        {
            return this.CreateOptions();
        }
    }
    
    public Element SelectedLevel
    {
        get
        {
            return this.selectedLevelField;
        }
        set
        {
            this.selectedLevelField = value;
            this.OnPropertyChanged(TextLookup.fb(1561870548));
        }
    }

    public double OffsetFromLevel
    {
        get
        {
            return this.offsetFromLevelField;
        }
        set
        {
            this.offsetFromLevelField = value;
            // IsOkEnabled is updated before this property's own notice, so a listener reacting to
            // it already sees the new OK state.
            this.IsOkEnabled = this.CanConfirm();
            this.OnPropertyChanged(TextLookup.fb(1561871276));
        }
    }

    public bool IsOffsetFromValid
    {
        get
        {
            return this.isOffsetFromValidField;
        }
        set
        {
            this.isOffsetFromValidField = value;
            this.IsOkEnabled = this.CanConfirm();
            this.OnPropertyChanged(TextLookup.fb(1561870520));
        }
    }
    
    public bool IncludeInteriorPoints
    {
        get
        {
            return this.includeInteriorPointsField;
        }
        set
        {
            this.includeInteriorPointsField = value;
            this.OnPropertyChanged(TextLookup.fb(1561871286));
        }
    }

    private FloorHoleCapsCreationOptionsWithVisualization CreateOptions()
    {
        // ElementId.InvalidElementId fills the fourth argument, and the argument order differs
        // from the one in ToSettings.
        return new FloorHoleCapsCreationOptionsWithVisualization(SelectedType.Id,
            this.GetRelatedElevation(), SelectedLevel.Id, ElementId.InvalidElementId, this.GetOffsetFromLevel(), IncludeInteriorPoints, GetSideOffset());
    }

    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            // The add and remove accessors swap the delegate without a lock. Each loop combines or
            // removes the handler on a snapshot and publishes the result only if the field still
            // holds that snapshot. Otherwise it retries with the value another thread stored.
            PropertyChangedEventHandler propertyChangedEventHandler1 = this.propertyChangedField;
            PropertyChangedEventHandler propertyChangedEventHandler2;
            do
            {
                propertyChangedEventHandler2 = propertyChangedEventHandler1;
                PropertyChangedEventHandler value1 = (PropertyChangedEventHandler) Delegate.Combine(propertyChangedEventHandler2, value);
                propertyChangedEventHandler1 = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChangedField, value1, propertyChangedEventHandler2);
            }
            while (propertyChangedEventHandler1 != propertyChangedEventHandler2);
        }
        remove
        {
            PropertyChangedEventHandler propertyChangedEventHandler1 = this.propertyChangedField;
            PropertyChangedEventHandler propertyChangedEventHandler2;
            do
            {
                propertyChangedEventHandler2 = propertyChangedEventHandler1;
                PropertyChangedEventHandler value1 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
                propertyChangedEventHandler1 = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChangedField, value1, propertyChangedEventHandler2);
            }
            while (propertyChangedEventHandler1 != propertyChangedEventHandler2);
        }
    }
    
    [NotifyPropertyChangedInvocator]
    protected void OnPropertyChanged(string propertyName)
    {
        // The field is read once and invoked only when it is non-null, so having no subscribers is
        // not an error.
        this.propertyChangedField?.Invoke((object) this, new PropertyChangedEventArgs(propertyName));
    }
    
    private ListCollectionView CreateFloorTypesView(IList<Element> elements)
    {
        // ToList copies the wrapped elements, so later changes to the source list do not reach the
        // view.
        ListCollectionView typesView = new ListCollectionView(elements.Select(element => new TypeElement(element)).ToList());
        ObservableCollection<GroupDescription> groupDescriptions = typesView.GroupDescriptions;
        // Grouping uses a property path from the lookup table, and the null-conditional skips
        // grouping if the view exposes no group collection.
        groupDescriptions?.Add(new PropertyGroupDescription(TextLookup.fb(1561870464)));
        return typesView;
    }
    
    private void Confirm(DialogView dialog)
    {
        // Result is set before Close so that code which reads it after the dialog returns sees
        // true.
        this.Result = true;
        dialog?.Close();
    }
    
    private void Cancel(DialogView dialog)
    {
        // Cancel leaves Result untouched, so the caller can tell the two exits apart by null
        // versus true.
        dialog?.Close();
    }
    
    public RelayCommand<DialogView> CancelCommand => new RelayCommand<DialogView>(this.Cancel);
    
    public RelayCommand<DialogView> OkCommand => new RelayCommand<DialogView>(this.Confirm);
    
    public bool IsOkEnabled
    {
        get
        {
            return this.isOkEnabledField;
        }
        set
        {
            this.isOkEnabledField = value;
            this.OnPropertyChanged(TextLookup.fb(1561870480));
        }
    }

    public Document Document 
    { 
        get => documentField; 
        set
        {
            documentField = value;
            this.OnPropertyChanged(TextLookup.fb(1561870438));
        }
    }

    public double RelatedElevation
    {
        get => relatedElevationField; 
        set
        {
            relatedElevationField = value;
            IsOkEnabled = CanConfirm();
            this.OnPropertyChanged(TextLookup.fb(1561871301)); 
        }
    }
    public bool IsRelatedElevationValid
    { 
        get => isRelatedElevationValidField;
        set
        {
            isRelatedElevationValidField = value;
            IsOkEnabled = CanConfirm();
            this.OnPropertyChanged(TextLookup.fb(1561870449));
        } 
    }

    public double SideOffset 
    { 
        get => sideOffsetField;
        set
        {
            sideOffsetField = value;
            IsOkEnabled = CanConfirm();
            this.OnPropertyChanged(TextLookup.fb(1561870419)); 
        } 
    }
    public bool IsSideOffsetValid 
    { 
        get => isSideOffsetValidField;
        set
        {
            isSideOffsetValidField = value;
            IsOkEnabled = CanConfirm();
            this.OnPropertyChanged(TextLookup.fb(1561870368)); 
        } 
    }

    private bool CanConfirm()
    {
        // The flags are read from their fields, and only the side offset is sign-checked. For
        // example, with all three flags true, a SideOffset of -0.5 disables OK, while 0 or a
        // negative OffsetFromLevel keeps it enabled.
        return this.isRelatedElevationValidField && this.isOffsetFromValidField && isSideOffsetValidField && IsNonNegative(SideOffset);
    }

    public FloorHoleCapsSettings ToSettings()
    {
        // The settings carry the same adjusted values as Options, with 0 substituted for invalid
        // entries, but in a different argument order.
        return new FloorHoleCapsSettings(SelectedType.Id, this.GetRelatedElevation(), this.IncludeInteriorPoints,
            SelectedLevel.Id, this.GetOffsetFromLevel(), GetSideOffset());
    }
}
