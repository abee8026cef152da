/*
 * Backs a WPF panel of split-line settings for a Revit document. It holds an offset that is either
 * measured along the surface or given as an absolute elevation, plus a reference element picked
 * from the elevation-type list. The offset is shown as unit-formatted text. The absolute value is
 * stored as a raw elevation and shown relative to the selected element's base elevation. Setters
 * for mode, selection and text call one another to keep the text, the brush and the stored fields
 * in step. Draw-mode changes and the insert command write a PostAction into shared current state
 * and then send Esc.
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
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SplitLine;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UnitsConverter;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SplitLine.Up
{
    internal class SplitLineViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Offset for AlongSurface mode, stored exactly as parsed from the text.
        /// </summary>
        private double _relativeOffset;
        /// <summary>
        /// Elevation for AbsolutePosition mode. The text box shows it minus the selected element's
        /// base elevation, so it is stored without that shift.
        /// </summary>
        private double _absoluteOffset;
        /// <summary>
        /// Base elevation of the first Mode item in the list, or 0.0 if there is none. It replaces
        /// the shown value when nothing is selected.
        /// </summary>
        private readonly double _internalOriginElevation;

        /// <summary>
        /// Creates new instance of <see cref="SplitLineViewModel"/>
        /// </summary>
        /// <param name="document"><see cref="Document"/>. The active Revit document</param>
        /// <param name="initialSettings"><see cref="SplitLineInitialSettings"/>. Initial settings</param>
        public SplitLineViewModel(Document document, SplitLineInitialSettings initialSettings)
        {
            Document = document;
            _pressKey = IoCContainer.ResolveMain<Entities.CommonToolsNS.PressKeyNS.IPressKey>();
            _currentState = IoCContainer.ResolveMain<Entities.CommonToolsNS.CurrentStateNS.ICurrentState>();
            // The offsets go straight into the fields before any setter runs, because the
            // selection and mode setters read them to build the text.
            _relativeOffset = initialSettings.RelativeOffset;
            _absoluteOffset = initialSettings.AbsoluteOffset;
            _unitsConvarter = IoCContainer.ResolveMain<IUnitsConverter>();
            ElevationTypeItems = CreateItems();
            // The selection is set before the mode. Its recalculation returns early while
            // OffsetString is still null, and the SplitLineMode setter that follows builds the
            // first text against this selection.
            SelectedElevationTypeElement = GetSelectedElevationTypeElement(initialSettings);
            SplitLineMode = initialSettings.SplitLineMode;
            _internalOriginElevation = GetInternalOriginPointElevation();
            // Like any later change, this assignment records the current draw mode as the previous
            // one, posts SplitLineDrawModeChanged and sends Esc.
            SplitLineDrawMode = initialSettings.SplitLineDrawMode;
            Interpolate = false;
        }

        /// <summary>
        /// For Level, it tries the item whose id matches the saved level id, then the first Level
        /// item, then the first Mode item. For other types, it tries the first valid item of that
        /// type, then the first Mode item. The result is null only if every step finds nothing.
        /// </summary>
        private ElevationTypeElement GetSelectedElevationTypeElement(SplitLineInitialSettings initialSettings)
        {
            var elevationType = initialSettings.ElevationType;
            var isLevel = elevationType.Equals(ElevationType.Level);
            if (isLevel)
                return ElevationTypeItems
                    .Cast<ElevationTypeElement>()
                    .FirstOrDefault(x => x.ElevationType.Equals(ElevationType.Level) &&
                                         x.CorrespondedElemId.Equals(new ElementId(initialSettings.SelectedLevelIdIntegerValue))) ??
                       ElevationTypeItems
                           .Cast<ElevationTypeElement>()
                           .FirstOrDefault(x => x.ElevationType.Equals(ElevationType.Level)) ??
                       ElevationTypeItems
                           .Cast<ElevationTypeElement>()
                           .FirstOrDefault(x => x.ElevationType.Equals(ElevationType.Mode));

            return ElevationTypeItems
                       .Cast<ElevationTypeElement>()
                       .FirstOrDefault(x => x.IsValid && x.ElevationType.Equals(elevationType)) ??
                   ElevationTypeItems
                       .Cast<ElevationTypeElement>()
                       .FirstOrDefault(x => x.ElevationType.Equals(ElevationType.Mode));
        }

        private double GetInternalOriginPointElevation()
        {
            var result = ElevationTypeItems.Cast<ElevationTypeElement>()
                .FirstOrDefault(x => x.ElevationType.Equals(ElevationType.Mode));
            return result is not null ? result.BaseElevation : 0.0;
        }

        private ListCollectionView CreateItems()
        {
            var allElements = IoCContainer.ResolveMain<IElevationTypeElementsManager>().GetElements();

            // Elements of type Absolute are left out of the list.
            var collection = new ListCollectionView(allElements
                .Where(x => x.ElevationType.Equals(ElevationType.Absolute) == false).ToList());
            // Grouping by the ElevationType property puts the items under one header per type.
            collection.GroupDescriptions?.Add(new PropertyGroupDescription("ElevationType"));

            return collection;
        }

        private string ConvertToString(double value)
        {
            return _unitsConvarter.Format(value, InternalUnitType.LENGTH);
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

        public SolidColorBrush TextBoxBrush
        {
            get => _textBoxBrush;
            set
            {
                _textBoxBrush = value;
                OnPropertyChanged();
            }
        }

        public SplitLineMode SplitLineMode
        {
            get => _splitLineMode;
            set
            {
                _splitLineMode = value;
                // The text is rebuilt from the stored field of the new mode before the combo box
                // flag is updated and the change is notified.
                ResetOffsetValueAccordingToMode();

                var splitLineMode = SplitLineMode;
                // The reference element can be picked only in AbsolutePosition mode.
                IsComboboxActive = splitLineMode.Equals(SplitLineMode.AbsolutePosition);

                OnPropertyChanged("SplitLineMode");
            }
        }

        private void ResetOffsetValueAccordingToMode()
        {
            var splitLineMode = SplitLineMode;
            switch (splitLineMode)
            {
                case SplitLineMode.AlongSurface:
                    SetAlongSurfaceValue();
                    break;
                case SplitLineMode.AbsolutePosition:
                    SetAbsoluteValue();
                    break;
                default:
                    // Any SplitLineMode value other than these two throws;
                    // SetNewDoubleValueForOffset does the same.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SetAbsoluteValue()
        {
            var valueToSet = _absoluteOffset;
            var baseElevation = SelectedElevationTypeElement?.BaseElevation;
            // This is double? arithmetic and gives null when nothing is selected. In that case the
            // origin elevation is formatted instead. Example: an absolute value of 13 with a base
            // of 5 shows the text for 8.
            var doubleValue = valueToSet - baseElevation;
            OffsetString = ConvertToString(doubleValue ?? _internalOriginElevation);
        }

        private void SetAlongSurfaceValue()
        {
            OffsetString = ConvertToString(_relativeOffset);
        }

        public string OffsetString
        {
            get => _offsetStringString;
            set
            {
                // The raw text is stored first, so invalid input stays visible. Only text that
                // parses updates the stored offset, so the last valid value is kept.
                _offsetStringString = value;
                var isDouble = IsDouble(OffsetString, out var newValue);
                // The brush shows whether the current text parses as a length.
                TextBoxBrush = isDouble ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
                if (isDouble)
                    SetNewDoubleValueForOffset(newValue);

                OnPropertyChanged("OffsetString");
            }
        }

        private void SetNewDoubleValueForOffset(double newValue)
        {
            var splitLineMode = SplitLineMode;
            switch (splitLineMode)
            {
                case SplitLineMode.AlongSurface:
                    SetNewValueForRelative(newValue);
                    break;
                case SplitLineMode.AbsolutePosition:
                    SetNewValueForAbsolute(newValue);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SetNewValueForAbsolute(double newValue)
        {
            var baseElevation = SelectedElevationTypeElement?.BaseElevation;
            // The addition binds before ??. With a selection, typing 8 against a base of 5 stores
            // 13, and SetAbsoluteValue turns 13 back into 8.
            _absoluteOffset = newValue + baseElevation ?? -_internalOriginElevation;
        }

        private void SetNewValueForRelative(double newValue)
        {
            _relativeOffset = newValue;
        }
        /// <summary>
        /// Null text gives false and 0.0. Any other text is parsed by the units converter as a
        /// length.
        /// </summary>
        private bool IsDouble(string offsetString, out double value)
        {
            if (offsetString is null)
            {
                value = 0.0;
                return false;
            }

            return _unitsConvarter.Parse(offsetString, InternalUnitType.LENGTH, out value);
        }

        public ListCollectionView ElevationTypeItems
        {
            get => _elevationTypeItems;
            set
            {
                _elevationTypeItems = value;
                OnPropertyChanged();
            }
        }

        public ElevationTypeElement SelectedElevationTypeElement
        {
            get => _selectedElevationTypeElement;
            set
            {
                _selectedElevationTypeElement = value;
                // Recalculating before notifying keeps the absolute elevation fixed and shifts
                // only the shown text to the new base.
                RecalculateOfssetValue();
                OnPropertyChanged("SelectedElevationTypeElement");
            }
        }

        /// <summary>
        /// This returns early while the current text does not parse, so invalid input is not
        /// overwritten, or while no selection is present. Example: an absolute value of 13, a base
        /// of 5 and an origin of 0 give 8.
        /// </summary>
        private void RecalculateOfssetValue()
        {
            var isNewOffsetDoubleValue = IsDouble(OffsetString, out _);
            if (isNewOffsetDoubleValue == false || SelectedElevationTypeElement == null)
                return;

            var newOffsetValue = _absoluteOffset - SelectedElevationTypeElement.BaseElevation;
            // This assignment goes through the OffsetString setter, so the formatted text is
            // parsed again and stored into the field of the current mode.
            OffsetString = ConvertToString(newOffsetValue);
        }

        public SplitLineDrawMode SplitLineDrawMode
        {
            get => _splitLineDrawMode;
            set
            {
                // The old value is captured before it is overwritten, so
                // GetPreviousSplitLineDrawingMode returns the mode in effect before the last
                // change.
                _previousSplitLineDrawMode = SplitLineDrawMode;

                _splitLineDrawMode = value;

                // The new mode is not applied here. The action is first recorded in the shared
                // current state, and then Esc is sent through the key-press service.
                _currentState.PostAction = PostAction.SplitLineDrawModeChanged;
                _pressKey.Esc();

                OnPropertyChanged("SplitLineDrawMode");
            }
        }

        public bool Interpolate
        {
            get => _interpolate;
            set
            {
                _interpolate = value;
                OnPropertyChanged();
            }
        }

        public bool IsComboboxActive
        {
            get => _isComboboxActive;
            set
            {
                _isComboboxActive = value;
                OnPropertyChanged();
            }
        }

        public double? GetOffsetValue()
        {
            // Returns the stored field for the current mode, never null here. In AbsolutePosition
            // this is the raw elevation, not the relative value shown in the text box.
            return SplitLineMode.Equals(SplitLineMode.AbsolutePosition) ? _absoluteOffset : _relativeOffset;
        }

        public SplitLineDrawMode GetPreviousSplitLineDrawingMode()
        {
            return _previousSplitLineDrawMode;
        }

        public RelayCommand InsertSplitLinesCommand
        {
            get
            {
                // Each read of this property creates a new RelayCommand.
                return new RelayCommand(InsertSplitLines);
            }
        }

        private void InsertSplitLines(object obj)
        {
            // Same pattern as the draw-mode change: set the PostAction first, then send Esc.
            _currentState.PostAction = PostAction.InsertSplitLines;
            _pressKey.Esc();
        }

        public SplitLineInitialSettings GetSplitLineInitialSettings()
        {
            // Builds the settings from which a later view model can be created. The arguments are
            // absolute offset, relative offset, mode, elevation type, element id value and draw
            // mode. The selected element is dereferenced here, so it must not be null.
            return new SplitLineInitialSettings(
                _absoluteOffset,
                _relativeOffset,
                _splitLineMode,
                SelectedElevationTypeElement.ElevationType,
                SelectedElevationTypeElement.CorrespondedElemId.Value,
                SplitLineDrawMode);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the property name when none is passed. Some setters pass the
        /// same name as a string.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        private Document _document;
        private SolidColorBrush _textBoxBrush;
        private SplitLineMode _splitLineMode;
        private string _offsetStringString;
        private ListCollectionView _elevationTypeItems;
        private ElevationTypeElement _selectedElevationTypeElement;
        private SplitLineDrawMode _splitLineDrawMode;
        private bool _interpolate;

        private readonly IUnitsConverter _unitsConvarter;
        private bool _isComboboxActive;
        private readonly Entities.CommonToolsNS.PressKeyNS.IPressKey _pressKey;
        private readonly Entities.CommonToolsNS.CurrentStateNS.ICurrentState _currentState;

        private SplitLineDrawMode _previousSplitLineDrawMode;
    }
}
