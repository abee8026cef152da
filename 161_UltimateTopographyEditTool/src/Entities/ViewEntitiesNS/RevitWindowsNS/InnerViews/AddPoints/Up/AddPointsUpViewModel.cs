/*
 * View model for choosing an elevation reference and typing an elevation relative to it. It loads
 * the reference elements, grouped by their Elevation property, then restores the selection and two
 * stored values from saved settings. The text shows a stored value shifted by the selected
 * element's base elevation and the internal origin's elevation. Typed text is parsed and shifted
 * back into the relative slot or the absolute slot, depending on the selected type. Changing the
 * selection reformats the text, sets a post action and sends Esc. GetElevationValue and
 * GetSettings read the results back.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using System.Windows.Media;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ElevationTypeElementsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddPoints;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UnitsConverter;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddPoints.Up;
using UltimateTopographyEditTool.Common.EnumsNS; // here, not above: other parts hold global types of the same names

internal class AddPointsUpViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// The order matters: Items must exist before the origin elevation and the selection are read
    /// from it. The SelectedItem setter already formats the text, sets the post action and sends
    /// Esc during construction.
    /// </summary>
    public AddPointsUpViewModel(Document document, AddPointsInitialSettings initialSettings)
    {
        Document = document;
        _absoluteElevationValue = initialSettings.AbsoluteElevation;
        _relativeAbsoluteValue = initialSettings.RelativeElevation;
        Items = CreateItems();
        _internalOriginElevation = GetInternalOriginPointElevation();
        SelectedItem = SetSelectedItem(initialSettings);
        // Assigning through the setter parses the formatted text back, stores it in the selected
        // type's slot and sets the brush.
        ElevationString = SetElevationString();
    }

    private double GetInternalOriginPointElevation()
    {
        var internalOrigin = Items.Cast<ElevationTypeElement>()
            .FirstOrDefault(x => x.ElevationType.Equals(ElevationType.InternalOrigin));
        // With no InternalOrigin element this is 0, so the offsets then use base elevations alone.
        return internalOrigin is null ? 0 : internalOrigin.BaseElevation;
    }

    private string SetElevationString()
    {
        var value = GetValueToSet();
        var elevationTypeElement = SelectedItem;
        var st = elevationTypeElement?.BaseElevation;
        // Shown value is stored minus base plus origin: stored 5, base 2 and origin 0.5 give 3.5.
        // With no selection n is null, so the text shows the origin elevation.
        var n = value - st;
        var d = (n ?? 0) + _internalOriginElevation;
        return IoCContainer.ResolveMain<IUnitsConverter>().Format(d, InternalUnitType.AbsoluteElevation);
    }

    private double GetValueToSet()
    {
        if (SelectedItem is null) return _absoluteElevationValue;
        // Only RelativeInternalOrigin reads the relative slot; every other type reads the absolute
        // slot.
        return SelectedItem.ElevationType.Equals(ElevationType.RelativeInternalOrigin)
            ? _relativeAbsoluteValue
            : _absoluteElevationValue;
    }

    private ElevationTypeElement? SetSelectedItem(AddPointsInitialSettings initialSettings)
    {
        // Prefers a valid item of the saved type, then the first valid item of any type, else
        // null.
        var item = Items.Cast<ElevationTypeElement>()
            .Where(x => x.IsValid).FirstOrDefault(x => x.ElevationType.Equals(initialSettings.ElevationType)) ??
                   Items.Cast<ElevationTypeElement>().FirstOrDefault(x => x.IsValid);
        return item;
    }

    private ListCollectionView CreateItems()
    {
        var elements = IoCContainer.ResolveMain<IElevationTypeElementsManager>()
            .GetElements()
            .ToList();
        var lcw = new ListCollectionView(elements);
        // Groups by a property named Elevation on each element; the null-conditional skips
        // grouping if GroupDescriptions is null.
        lcw.GroupDescriptions?.Add(new PropertyGroupDescription("Elevation"));
        return lcw;
    }

    public Document Document
    {
        get => _document;
        set
        {
            _document = value;
            OnPropertyChanged();
        }
    }

    public string? ElevationString
    {
        get => _elevationString;
        set
        {
            _elevationString = value;
            var result = IoCContainer.UnitsConverter.Parse(_elevationString!, InternalUnitType.AbsoluteElevation,
                out var res);
            // Unparseable text only turns the box invalid; stored values keep their last parsed
            // numbers.
            TextBoxBrush = result ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
            if (result) ResetElevationValues(res);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// This is the inverse of SetElevationString: shown 8, base 3 and origin 1 give a stored 10. With
    /// no selection nothing is stored.
    /// </summary>
    private void ResetElevationValues(double result)
    {
        if (SelectedItem is null) return;
        var val = result + SelectedItem.BaseElevation - _internalOriginElevation;
        if (SelectedItem.ElevationType.Equals(ElevationType.RelativeInternalOrigin))
        {
            _relativeAbsoluteValue = val;
            return;
        }

        _absoluteElevationValue = val;
    }

    public ListCollectionView Items
    {
        get => _items;
        set
        {
            _items = value;
            OnPropertyChanged();
        }
    }

    public ElevationTypeElement? SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            // Text comes from the new type's stored slot without parsing, so switching types never
            // overwrites a slot.
            SetElevationStringFromCode();
            IoCContainer.CurrentState.PostAction = PostAction.MoveBaseElevationWindowOpening;
            IoCContainer.PressKey.Esc();
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Writes the backing field directly, so showing the value does not run the setter's
    /// parse-and-store step.
    /// </summary>
    private void SetElevationStringFromCode()
    {
        var elevationString = SetElevationString();
        _elevationString = elevationString;
        OnPropertyChanged(nameof(ElevationString));
        TextBoxBrush = ViewColors.ValidBrush;
    }

    public double? GetElevationValue()
    {
        // Returns null for unparseable text; otherwise it applies the same shift back as
        // ResetElevationValues and requires a selected item.
        if (!IoCContainer.UnitsConverter.Parse(ElevationString!, InternalUnitType.AbsoluteElevation, out var res))
        {
            return null;
        }

        var internalOriginElevation = res + SelectedItem!.BaseElevation - _internalOriginElevation;
        return internalOriginElevation;
    }

    public SolidColorBrush TextBoxBrush
    {
        get => _textBoxBrush;
        set
        {
            _textBoxBrush = value;
            OnPropertyChanged();
        }
    }

    private string? _elevationString;
    /// <summary>
    /// These fields are assigned in the constructor before any use.
    /// </summary>
    private ListCollectionView _items = null!;
    private Document _document = null!;
    private ElevationTypeElement? _selectedItem;
    private SolidColorBrush _textBoxBrush = null!;
    private double _absoluteElevationValue;
    private double _relativeAbsoluteValue;
    /// <summary>
    /// Captured once in the constructor, so it does not follow later changes to Items.
    /// </summary>
    private readonly double _internalOriginElevation;

    public AddPointsInitialSettings GetSettings()
    {
        // Both slots are returned whichever is selected, together with the selected type, so a
        // selection is required.
        return new AddPointsInitialSettings(_absoluteElevationValue, _relativeAbsoluteValue, SelectedItem!.ElevationType);
    }
}
