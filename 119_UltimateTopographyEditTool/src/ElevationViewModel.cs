/*
 * Edits a topography elevation as text relative to a reference chosen from a list, and turns the
 * entry into one of two stored offsets. The selected reference decides which offset is live: a
 * Relative reference feeds the secondary offset, and any other reference feeds the primary. Typing
 * parses the text in length units, colours the box valid or invalid and, on success, rewrites the
 * live offset. Choosing a new reference instead refreshes the text, marks the elevation type dirty
 * and recalculates the slope arrow. CreateElevationData packages both offsets with the current
 * type.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Data;
using System.Windows.Media;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Properties;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ElevationViewModel : INotifyPropertyChanged
{
    #region Fields

    private PropertyChangedEventHandler _propertyChanged;
    private double _primaryElevation;
    private double _secondaryElevation;
    private Document _document;
    private string _elevation;
    private ListCollectionView _items;
    private ElevationReference _selectedItem;
    private SolidColorBrush _textBoxBrush;
    private readonly double _baseOfTopoNormalization;

    #endregion

    #region Methods

    /// <summary>
    /// Order matters here. Items must exist before the base value and the initial selection are
    /// read from it, and SelectedItem is assigned before ElevationString because parsing the text
    /// uses the selected reference. Assigning SelectedItem also runs the same dirty-marking and
    /// slope arrow recalculation as any later selection.
    /// </summary>
    public ElevationViewModel(Document document, ElevationOrigin elevation)
    {
        Document = document;
        _primaryElevation = elevation.GetHorizontalOffset();
        _secondaryElevation = elevation.GetVerticalOffset();
        Items = GetDisplayItems();
        _baseOfTopoNormalization = GetBaseOfTopoNormalization();
        SelectedItem = GetElevationEntryForTopoElevation(elevation);
        ElevationString = GetElevationEntryText();
    }

    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            var oldHandler = _propertyChanged;
            PropertyChangedEventHandler assumed;
            do
            {
                assumed = oldHandler;
                var newHandler = (PropertyChangedEventHandler) Delegate.Combine(assumed, value);
                oldHandler = Interlocked.CompareExchange(ref _propertyChanged, newHandler, assumed);
            } while (!ReferenceEquals(oldHandler, assumed));
        }
        remove
        {
            var oldHandler = _propertyChanged;
            PropertyChangedEventHandler assumed;
            do
            {
                assumed = oldHandler;
                var newHandler = (PropertyChangedEventHandler) Delegate.Remove(assumed, value);
                oldHandler = Interlocked.CompareExchange(ref _propertyChanged, newHandler, assumed);
            } while (!ReferenceEquals(oldHandler, assumed));
        }
    }

    [NotifyPropertyChangedInvocator]
    protected void OnPropertyChanged(string propertyName)
    {
        _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// The 'base' value of the topo.
    /// </summary>
    private double GetBaseOfTopoNormalization() =>
        Items.Cast<ElevationReference>().FirstOrDefault(x => x.IsSystemLocation)?.GetElevationValue() ?? 0d;

    /// <summary>
    /// Returns the reference elevation the slider should use (either primary or secondary).
    /// </summary>
    private double GetEffectiveElevationForSlider()
    {
        // With no selection, or with a reference that is not Relative, the slider uses the primary
        // offset; only a Relative reference switches it to the secondary offset.
        if (SelectedItem == null)
        {
            return _primaryElevation;
        }

        if (!SelectedItem.GetElevationType().Equals(ElevationType.Relative))
        {
            return _primaryElevation;
        }

        return _secondaryElevation;
    }

    /// <summary>
    /// Tries to map a given ElevationOrigin to the ElevationReference that best describes it.
    /// </summary>
    private ElevationReference GetElevationEntryForTopoElevation(ElevationOrigin a)
    {
        // Prefers the first reference whose type equals the origin's and falls back to the
        // system-location reference, so the result is null when neither exists.
        var matchingElevationType =
            Items.Cast<ElevationReference>().FirstOrDefault(x => x.GetElevationType().Equals(a.ElevationType));

        return matchingElevationType ??
               Items.Cast<ElevationReference>().FirstOrDefault(x => x.IsSystemLocation);
    }

    public Document Document
    {
        get => _document;
        set
        {
            _document = value;
            OnPropertyChanged(nameof(Document));
        }
    }

    public string ElevationString
    {
        get => _elevation;
        set
        {
            // The field is stored before parsing because the parse reads the ElevationString
            // property back. A failed parse keeps the typed text and the previous offsets and only
            // switches the brush to the invalid colour.
            _elevation = value;
            var didParse = ServiceContainer.GetDimensionManager().TryParseToInternalNoThrow(ElevationString, InternalUnitType.Length, out var d);
            TextBoxBrush = didParse ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
            if (didParse)
            {
                SetElevation(d);
            }

            OnPropertyChanged(nameof(ElevationString));
        }
    }

    private void SetElevation(double a)
    {
        // For example, text 2.0 against a reference value of 10.0 with a base of 3.0 gives 2.0 +
        // 10.0 - 3.0 = 9.0. That result is stored in the secondary offset for a Relative reference
        // and in the primary offset otherwise. A null selection throws here.
        var delta = a + SelectedItem.GetElevationValue() - _baseOfTopoNormalization;
        if (SelectedItem.GetElevationType().Equals(ElevationType.Relative))
        {
            _secondaryElevation = delta;
        }
        else
        {
            _primaryElevation = delta;
        }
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

    public ElevationReference SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            OnSelectedItemChanged();

            ServiceContainer.GetActiveUIDocument().MarkDirty(CommandId.ElevationType);
            ServiceContainer.GetSlopeArrow().Recalculate();

            OnPropertyChanged(nameof(SelectedItem));
        }
    }

    /// <summary>
    /// Writes the backing field directly and raises the notification by hand, so the refreshed text
    /// is not parsed again and the stored offsets are not recomputed against the new reference.
    /// </summary>
    private void OnSelectedItemChanged()
    {
        var s = GetElevationEntryText();
        _elevation = s;
        OnPropertyChanged(nameof(ElevationString));
        TextBoxBrush = ViewColors.ValidBrush;
    }

    /// <summary>
    /// Applies the same conversion as SetElevation but only returns the result, leaving the stored
    /// offsets untouched; it returns null when the text does not parse.
    /// </summary>
    public double? ParseElevationValue()
    {
        var plusOffset = ServiceContainer.GetDimensionManager().TryParseToInternalNoThrow(ElevationString, InternalUnitType.Length, out var d);
        if (!plusOffset)
        {
            return null;
        }

        return d + SelectedItem.GetElevationValue() - _baseOfTopoNormalization;
    }

    public SolidColorBrush TextBoxBrush
    {
        get => _textBoxBrush;
        set
        {
            _textBoxBrush = value;
            OnPropertyChanged(nameof(TextBoxBrush));
        }
    }

    public ElevationOrigin CreateElevationData()
    {
        return new ElevationOrigin(_primaryElevation, _secondaryElevation, SelectedItem.GetElevationType());
    }

    #endregion
}
