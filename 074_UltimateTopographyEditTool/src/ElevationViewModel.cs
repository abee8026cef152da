/*
 * Backs an elevation-offset panel. It holds the document, a density snapped to the steps 0, 0.5
 * and 1, the added elevation as user text, and the face mode, and raises PropertyChanged for each.
 * Text and density edits go through the unit converter. A valid edit made while the selection mode
 * equals CacheStore.AddFromFreeFormElementTask switches the mode to free-form creation and
 * refreshes the view manager. BuildOffset and BuildRequest parse the text again at call time to
 * build request objects.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.DB;
using ToolStep = UltimateTopographyEditTool.Common.EnumsNS.MainMode; // ToolStep is 161's MainMode under another name
using UltimateTopographyEditTool;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.Properties;
using FaceSelectionMode = UltimateTopographyEditTool.Common.EnumsNS.AddFaceMode; // FaceSelectionMode is 161's AddFaceMode under another name
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

#endregion

// ReSharper disable ArrangeAccessorOwnerBody

internal sealed class ElevationViewModel : INotifyPropertyChanged
{
    private const double PreciseValue = 0.001;

    /// <summary>
    /// Density steps in ascending order; GetMinimalDensity depends on this order because it takes
    /// the first step above its input.
    /// </summary>
    private readonly IList<double> _densityValues = new List<double> {0, 0.5, 1};
    private Document _document;
    private double _density;
    private string _addElevation;
    private SolidColorBrush _textBoxBrush;
    private FaceSelectionMode _addFaceMode;

    public ElevationViewModel(Document document, PlacementOptions placementOptions)
    {
        Document = document;
        // The value from the options passes through the converter's two-argument overload and then
        // through the AddElevation setter, which picks the brush.
        AddElevation = ServiceLocator.UnitConverter()
            .TryConvertUIString2IU(placementOptions.AddElevation, InternalUnitType.Length);
        Density = 0.5;
        AddFaceMode = placementOptions.GetFace();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected void OnPropertyChanged(string propertyName)
    {
        var changed = PropertyChanged;
        changed?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public Document Document
    {
        get { return _document; }
        set
        {
            _document = value;
            OnPropertyChanged(
                PropertyChangeNames.PropertyNameService.PropertyNameWithoutReflection(() => Document));
        }
    }

    public double Density
    {
        get { return _density; }
        set
        {
            // Values within 0.001 of the current density are ignored, so no refresh or
            // notification happens for them.
            if (DoubleValuesEqual(_density, value)) return;
            // The stored value can differ from the one set: 0.3 becomes 0.5 and 0.7 becomes 1,
            // while 1.2 is kept because no step lies above 1.201.
            _density = GetMinimalDensity(value);
            if (ServiceLocator.ModeState().SelectionMode().Equals(CacheStore.AddFromFreeFormElementTask))
                DoesRefresh();
            OnPropertyChanged(
                PropertyChangeNames.PropertyNameService.PropertyNameWithoutReflection(() => Density));
        }
    }

    /// <summary>
    /// Returns the first step strictly above density when some step exceeds it by more than 0.001;
    /// otherwise density comes back unchanged, so values at or above the top step pass through.
    /// </summary>
    private double GetMinimalDensity(double density)
    {
        return _densityValues.Any(i => i > density + PreciseValue)
            ? _densityValues.FirstOrDefault(i => i > density)
            : density;
    }

    private bool DoubleValuesEqual(double left, double right)
    {
        return Math.Abs(left - right) < PreciseValue;
    }

    public string AddElevation
    {
        get { return _addElevation; }
        set
        {
            // An equal non-empty text is skipped, but a null or empty current value lets any
            // assignment through, so the first assignment runs validation.
            if (!string.IsNullOrEmpty(AddElevation) && AddElevation.Equals(value)) return;
            _addElevation = value;
            var isValid = ServiceLocator.UnitConverter()
                .TryConvertUIString2IU(_addElevation, InternalUnitType.Length, out var elevation);
            // Unparsable text is still stored, and only the brush marks it as invalid.
            TextBoxBrush = isValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;

            // Only text that parses triggers the refresh, and only while the selection mode equals
            // the free-form task marker.
            if (isValid)
                if (ServiceLocator.ModeState().SelectionMode().Equals(CacheStore.AddFromFreeFormElementTask))
                    DoesRefresh();

            OnPropertyChanged(
                PropertyChangeNames.PropertyNameService.PropertyNameWithoutReflection(() => AddElevation));
        }
    }

    /// <summary>
    /// The mode is switched before the refresh, so the view refresh runs under free-form creation.
    /// </summary>
    private void DoesRefresh()
    {
        ServiceLocator.ModeState().SelectionMode(CommandId.FreeFormElementCreation);
        ServiceLocator.ViewManager().Refresh();
    }

    public SolidColorBrush TextBoxBrush
    {
        get { return _textBoxBrush; }
        set
        {
            _textBoxBrush = value;
            OnPropertyChanged(
                PropertyChangeNames.PropertyNameService.PropertyNameWithoutReflection(() => TextBoxBrush));
        }
    }

    /// <summary>
    /// Returns OffsetRequest.Invalid() when the text does not parse as a length; otherwise it pairs
    /// the stored density with the parsed elevation.
    /// </summary>
    public OffsetRequest BuildOffset()
    {
        if (!ServiceLocator.UnitConverter()
                .TryConvertUIString2IU(AddElevation, InternalUnitType.Length, out var elevation))
            return OffsetRequest.Invalid();
        return new OffsetRequest(Density, elevation, true);
    }

    public RelayCommand HeightOffsetCommand => new RelayCommand(DoesHeightOffset, null);

    private void DoesHeightOffset(object obj)
    {
        ServiceLocator.UnitConverter().TryConvertUIString2IU(AddElevation, InternalUnitType.Length, out var elevation);
        if (ServiceLocator.ModeState().SelectionMode().Equals(CacheStore.AddFromFreeFormElementTask))
            DoesRefresh();
    }

    /// <summary>
    /// Unlike the Density setter, this stores the value as given, with no tolerance check, no
    /// snapping and no refresh; it only sends the notification.
    /// </summary>
    public void SetDensityValue(double density)
    {
        _density = density;
        OnPropertyChanged(
            PropertyChangeNames.PropertyNameService.PropertyNameWithoutReflection(() => Density));
    }

    public FaceSelectionMode AddFaceMode
    {
        get { return _addFaceMode; }
        set
        {
            _addFaceMode = value;
            OnPropertyChanged(
                PropertyChangeNames.PropertyNameService.PropertyNameWithoutReflection(() => AddFaceMode));
        }
    }

    /// <summary>
    /// Unparsable text yields an elevation of 0, so callers cannot tell invalid input apart from a
    /// zero offset.
    /// </summary>
    public PlacementOptions BuildRequest()
    {
        var isValid = ServiceLocator.UnitConverter()
            .TryConvertUIString2IU(AddElevation, InternalUnitType.Length, out var elevation);
        return new PlacementOptions(isValid ? elevation : 0d, AddFaceMode);
    }
}
