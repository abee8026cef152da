/*
 * Backs the elevation panel: it lists the valid elevation options grouped by category and tracks
 * the chosen reference. It also converts between the internal working-plane elevation and the
 * value shown relative to that reference. The displayed value is the internal elevation minus the
 * selected option's elevation plus a pivot, which is taken from the first valid option. Editing
 * the displayed value writes the new internal elevation to the restore manager and fires the
 * registered change handlers; selecting another option only recalculates the display. The
 * constructor also picks the panel colours from the Revit version and the UI theme.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SnapSketchPlan.Common;
using SnapSketchPlan.Entities.RestoreManagerNS;
using SnapSketchPlan.IoC;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using SnapSketchPlan.Entities.MultilangManagerNS;


internal sealed class ElevationViewModel : INotifyPropertyChanged
{
    #region fields


    private Action? _sliderValueChangedNotifier;
    /// <summary>
    /// The internal elevation from which the displayed value is derived; it changes only through
    /// the ValueToDisplay setter or SetBaseElevation.
    /// </summary>
    private double _elevationInternal;
    private Document? _document;
    private ListCollectionView _items;
    private ElevationOption? _selectedItem;
    private double _valueToDisplay;
    /// <summary>
    /// Fixed at construction as the elevation of the first valid item, or 0 when there is none.
    /// </summary>
    private readonly double _pivot;

    #endregion


    /// <summary>
    /// Items must be built before the pivot, and the pivot before the first SelectedItem
    /// assignment, because that setter immediately computes the displayed value from both.
    /// </summary>
    public ElevationViewModel(UIApplication uiApplication)
    {
        Document = uiApplication.ActiveUIDocument.Document;

        _elevationInternal = 0;
        Items = GetFiltered();
        _pivot = GetPivot();

        SelectedItem = Items.Cast<ElevationOption>().FirstOrDefault();
        SelectItemHandler(_document);
    }



    public event PropertyChangedEventHandler PropertyChanged;


    public void AddValueChangedHandler(Action handle)
    {
        _sliderValueChangedNotifier += handle;
    }

    public void RemoveValueChangedHandler(Action handle)
    {
        _sliderValueChangedNotifier -= handle;
    }

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Versions before 2024 always get the light background with black text. Later versions get the
    /// dark background with white text unless the theme reports Light, and a failure while reading
    /// the theme counts as dark.
    /// </summary>
    private void SelectItemHandler(Document doc)
    {
        TextColor = Brushes.Black;

        if (int.Parse(doc.Application.VersionNumber) < 2024)
        {
            var bc = new BrushConverter();
            BackgroundColor = (Brush)bc.ConvertFrom("#EDEDED");
            return;
        }

        var isLightTheme = false;
        try
        {
            isLightTheme = IsLightTheme();
        }
        catch (Exception )
        {
            // ignored
        }

        if (!isLightTheme)
        {
            var bc = new BrushConverter();
            BackgroundColor = (Brush)bc.ConvertFrom("#1D1D1D");
            TextColor = Brushes.White;
            return;
        }

        var bc2 = new BrushConverter();

        BackgroundColor = (Brush)bc2.ConvertFrom("#EDEDED");


    }

    private bool IsLightTheme()
    {
        return UIThemeManager.CurrentTheme == UITheme.Light;
    }


    public Document? Document
    {
        get => _document;
        set
        {
            _document = value;
            OnPropertyChanged(nameof(Document));
        }
    }


    private double GetPivot()
    {
        return Items.Cast<ElevationOption>().FirstOrDefault(F => F.IsValid)?.GetElevationValue() ?? 0;
    }


    /// <summary>
    /// Example: an internal elevation of 5, a selected option at 3 and a pivot of 10 give 5 - 3 +
    /// 10 = 12.
    /// </summary>
    private double GetElevationToDisplay()
    {
        return _elevationInternal - SelectedItem.GetElevationValue() + _pivot;
    }


    private ListCollectionView GetFiltered()
    {
        // Invalid options are dropped here, so every listed item has a real elevation.
        var allItems = IoCContainer.ResolveMain<IElevationItemProvider>().Get()
            .Where(F=>F.IsValid)
            .ToList();

        var result = new ListCollectionView(allItems);

        // Groups by the CategoryName property, which holds each option's localized group label.
        result.GroupDescriptions?.Add(new PropertyGroupDescription("CategoryName"));

        return result;

    }


    public ListCollectionView Items
    {
        get => _items;
        set
        {
            _items = value;
            OnPropertyChanged(nameof(Items));
        }
    }

    public ElevationOption? SelectedItem
    {
        get => _selectedItem;
        set
        {
            ElevationOption? previousValue = _selectedItem;
            // ElevationOption does not override Equals, so only reselecting the very same instance
            // is ignored.
            if (previousValue != null && value != null && previousValue.Equals(value))
                return;

            _selectedItem = value;
            ValueToDisplayCalculation();

            OnPropertyChanged(nameof(SelectedItem));
        }
    }

    private void ValueToDisplayCalculation()
    {
        _valueToDisplay = GetElevationToDisplay();

        OnPropertyChanged(nameof(ValueToDisplay));
    }

    public double ValueToDisplay
    {
        get => _valueToDisplay;
        set
        {
            // Captured before recomputing, so that a change smaller than 1e-08 can skip
            // persistence and notification.
            double previousElevationInternal = _elevationInternal;

            _valueToDisplay = value;

            // Inverse of GetElevationToDisplay: a display of 12, a selected option at 3 and a
            // pivot of 10 give an internal elevation of 12 + 3 - 10 = 5.
            _elevationInternal = _valueToDisplay + SelectedItem.GetElevationValue() - _pivot;

            OnPropertyChanged(nameof(ValueToDisplay));

            if (Math.Abs(previousElevationInternal - _elevationInternal) < 1e-08)
                return;

            IoCContainer.ResolveMain<IRestoreManager>().SetElevation(_elevationInternal);
            _sliderValueChangedNotifier?.Invoke();
        }
    }


    /// <summary>
    /// Sets the internal elevation directly and refreshes the display, without saving the value or
    /// invoking the change handlers.
    /// </summary>
    public void SetBaseElevation(double value)
    {
        _elevationInternal = value;
        ValueToDisplayCalculation();
    }

    private Brush _backgroundColor;

    public Brush BackgroundColor
    {
        get => _backgroundColor;
        set
        {
            _backgroundColor = value;
            OnPropertyChanged(nameof(BackgroundColor));
        }
    }

    private Brush _textColor;

    public Brush TextColor
    {
        get => _textColor;
        set
        {
            _textColor = value;
            OnPropertyChanged(nameof(TextColor));
        }
    }
}
