/*
 * Backs the slope path entry panel, which holds start and end elevations and a slope as editable
 * text, an arc value, and the elevation type whose base the text is measured from. Typed
 * elevations are stored as the shown value plus the selected base minus the internal origin's
 * base, so _startElevation and _endElevation stay in one shared frame when the type changes. Edits
 * that should redraw the path record a PostAction in IoCContainer.CurrentState and then send Esc
 * through IoCContainer.PressKey, except while the selection mode is Box. Callers push geometry in
 * through SetDataFromPoints and RecalculateValues, read results through CalculateEndElevation, and
 * save choices with GetSlopePathInitialSettings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using System.Windows.Media;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SlopePath;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ElevationTypeElementsManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SlopePath.Up
{
    using UltimateTopographyEditTool.Common.EnumsNS; // here, not above: other parts hold global types of the same names

    /// <summary>
    /// Every bindable setter raises PropertyChanged, but Slope is an auto-property and raises
    /// nothing.
    /// </summary>
    internal class SlopePathUpViewModel : INotifyPropertyChanged
    {
        private const double Step = 0.01;

        public event PropertyChangedEventHandler PropertyChanged;

        
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged == null) return;
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }



        /// <summary>
        /// Each read of a command property builds a new RelayCommand, so a binding gets a fresh
        /// instance whenever it re-reads the property.
        /// </summary>
        public RelayCommand InsertCommand
        {
            get
            {
                return new RelayCommand(Insert);
            }
        }
        public RelayCommand UndoCommand
        {
            get
            {
                return new RelayCommand(Undo);
            }
        }
        public RelayCommand DecreaseArcCommand
        {
            get
            {
                return new RelayCommand(DecreaseArc);
            }
        }
        public RelayCommand IncreaseArcCommand
        {
            get
            {
                return new RelayCommand(IncreaseArc);
            }
        }



        public ListCollectionView ElevationTypeElements
        {
            get { return _elevationTypeElements; }
            set
            {
                _elevationTypeElements = value;
                OnPropertyChanged();
            }
        }
        public ElevationTypeElement SelectedElevationTypeElement
        {
            get { return _selectedElevationTypeElement; }
            set
            {
                // The outgoing element is kept so that ChangeElevationType can shift the shown
                // elevations from its base to the new one.
                _previousElevationTypeElement = SelectedElevationTypeElement;
                _selectedElevationTypeElement = value;

                SelectionMode selectionModel = IoCContainer.CurrentState.SelectionMode;
                // In Box mode the text is left as typed, so the same number is then read against
                // the new base.
                if (!selectionModel.Equals(SelectionMode.Box))
                {
                    ChangeElevationType();
                }

                OnPropertyChanged();
            }
        }
        
        private readonly double _internalOriginElevation;
        private ElevationTypeElement _previousElevationTypeElement;
        private void ChangeElevationType()
        {
            // On the first assignment there is no previous base, so the strings are kept
            // unchanged.
            if (_previousElevationTypeElement is null) return;

            ChangeElevationTypeForStartValue();
            ChangeElevationTypeForEndValue();
        }
        private void ChangeElevationTypeForEndValue()
        {

            if (_previousElevationTypeElement is null) return;
            if (!IsElevationValid(EndString, out double doubleValue)) return;

            double prevBaseElevation = _previousElevationTypeElement == null ? CommonStatics.InternalOriginElevation - _internalOriginElevation : _previousElevationTypeElement.BaseElevation;
            double baseElevation = SelectedElevationTypeElement == null ? CommonStatics.InternalOriginElevation - _internalOriginElevation : SelectedElevationTypeElement.BaseElevation;

            // Keeps the absolute elevation while moving the shown number to the new base. Shown 5
            // with previous base 10 and new base 12 becomes 3, and the EndString setter then
            // stores 3 + 12 minus the internal origin, the same as before.
            double newEndValue = doubleValue + prevBaseElevation - baseElevation;
            SetEndElevation(newEndValue);
        }
        private void ChangeElevationTypeForStartValue()
        {
            if (_previousElevationTypeElement is null) return;
            if (!IsElevationValid(StartString, out double doubleValue)) return;

            double prevBaseElevation = _previousElevationTypeElement == null ? CommonStatics.InternalOriginElevation - _internalOriginElevation : _previousElevationTypeElement.BaseElevation;
            double baseElevation = SelectedElevationTypeElement == null ? CommonStatics.InternalOriginElevation - _internalOriginElevation : SelectedElevationTypeElement.BaseElevation;

            // This is the same shift as for the end value, and SetStartElevation goes through
            // StartString, so _startElevation is recomputed from the new text.
            double newStartValue = doubleValue + prevBaseElevation - baseElevation;
            SetStartElevation(newStartValue);
        }

        private void IncreaseArc(object obj)
        {
            // Steps are 87.5 each, so increases from 0 give 87.5, 175 and then the clamp value
            // 223.75.
            double rawNewArc = ArcCurve + 87.5;

            SetNewArcValueAndSedEsc(rawNewArc);
        }
        /// <summary>
        /// This writes the backing field directly, which bypasses the setter. The value is clamped
        /// here instead.
        /// </summary>
        private void SetNewArcValueAndSedEsc(double newValue)
        {
            // Because the setter is bypassed, there is no tolerance check and no snap to tick
            // values, and Esc is sent even when the clamped value equals the current one.
            double checkedValue = CheckArcCurveValue(newValue);

            _arcCurve = checkedValue;
            OnPropertyChanged(nameof(ArcCurve));

            SelectionMode selectionModel = IoCContainer.CurrentState.SelectionMode;
            if (!selectionModel.Equals(SelectionMode.Box))
            {
                IoCContainer.CurrentState.PostAction = PostAction.ArcFast;
                IoCContainer.PressKey.Esc();
            }
        }
        private void DecreaseArc(object obj)
        {
            double rawNewArc = ArcCurve - 87.5;

            SetNewArcValueAndSedEsc(rawNewArc);
        }
        private double CheckArcCurveValue(double newValue)
        {
            // The range is -215 to 223.75, the same as the first and last tick values. For
            // example, 175 + 87.5 = 262.5 is returned as 223.75.
            if (newValue > 223.75)
            {
                return 223.75;
            }

            if (newValue < -215)
            {
                return -215;
            }

            return newValue;
        }

        private void Undo(object obj)
        {
            // The post action is set before the key press, so it is already in the shared state
            // when Esc is sent. Insert does the same with ArcConfirm.
            IoCContainer.CurrentState.PostAction = PostAction.Undo;
            IoCContainer.PressKey.Esc();
        }
        private void Insert(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.ArcConfirm;
            IoCContainer.PressKey.Esc();
        }

        /// <summary>
        /// These are the snap points used by RoundValue, and their ends match the clamp bounds in
        /// CheckArcCurveValue.
        /// </summary>
        private readonly IList<double> _tickValues = new List<double>
        {
            -215,

            0,

            223.75
        };
        public SlopePathUpViewModel(Document document, SlopePathInitialSettings initialSettings)
        {
            Document = document;
            // Setting Option first also sets IsEndEnabled.
            Option = initialSettings.SlopePathFromPointOption;
            // Since _arcCurve already starts at 0, the ArcCurve setter returns at its tolerance
            // check and sends no Esc here.
            ArcCurve = 0;
            ElevationTypeElements = CollectElevationTypeElements();
            // This must follow the collection of elements, because it looks up the internal origin
            // entry among them. It must also come before the Set calls, which use it in their
            // conversions.
            _internalOriginElevation = GetInternalOriginElevation();
            // No element is selected yet, so these conversions use
            // CommonStatics.InternalOriginElevation as the base.
            SetStartElevation(0);
            SetSlope(0);
            SetEndElevation(0);
            // Assigned last. With no previous element, ChangeElevationType returns early, so the
            // zero strings are kept.
            SelectedElevationTypeElement = GetSelectedElevationTypeElement(initialSettings);
        }
        private double GetInternalOriginElevation()
        {
            ElevationTypeElement element = ElevationTypeElements.Cast<ElevationTypeElement>().
                FirstOrDefault(x => x.ElevationType.Equals(ElevationType.InternalOrigin));

            // Without an internal origin entry the common default is used, so the offset terms
            // cancel while no element is selected.
            if (element is null) return CommonStatics.InternalOriginElevation;

            return element.BaseElevation;
        }
        private ElevationTypeElement GetSelectedElevationTypeElement(SlopePathInitialSettings slopePathInitialSettings)
        {
            // Prefers a valid element of the saved type, then any valid element. It returns null
            // when none is valid, and the class then falls back to
            // CommonStatics.InternalOriginElevation.
            ElevationTypeElement typeElement = ElevationTypeElements.Cast<ElevationTypeElement>().Where(x => x.IsValid).
                FirstOrDefault(x => x.ElevationType.Equals(slopePathInitialSettings.ElevationType));

            if (typeElement is null)
            {
                typeElement =
                    ElevationTypeElements.Cast<ElevationTypeElement>().
                        FirstOrDefault(x => x.IsValid);
            }

            return typeElement;
        }

        private ListCollectionView CollectElevationTypeElements()
        {
            IList<ElevationTypeElement> typeElements = IoCContainer.ResolveMain<IElevationTypeElementsManager>().GetElements();

            List<ElevationTypeElement> validElevationTypeElements = typeElements.
                Where(x => (!x.ElevationType.Equals(ElevationType.Toposolid)) || x.IsValid).ToList();

            ListCollectionView elements = new ListCollectionView(validElevationTypeElements);

            ObservableCollection<GroupDescription> groupDescriptions = elements.GroupDescriptions;

            if (groupDescriptions is null) return elements;

            // Groups the view by ElevationTypeGroup.
            groupDescriptions.Add(new PropertyGroupDescription(nameof(UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc.ElevationTypeElement.ElevationTypeGroup)));

            return elements;
        }

        private ListCollectionView _elevationTypeElements;

        private ElevationTypeElement _selectedElevationTypeElement;

        public Document Document
        {
            get
            {
                return _document;
            }
            set
            {
                _document = value;
                OnPropertyChanged();
            }
        }

        private Document _document;


        public SlopePathFromPointOption Option
        {
            get { return _option; }
            set
            {
                _option = value;
                // The end field is editable only when the path is driven by the end elevation. The
                // notification is raised for SlopeString, not Option.
                IsEndEnabled = Option.Equals(SlopePathFromPointOption.EndElevation);
                OnPropertyChanged(nameof(SlopeString));
            }
        }
        private SlopePathFromPointOption _option;

        private string _startString;
        private string _endString;
        private string _slopeString;

        public string StartString
        {
            get
            {
                return _startString;
            }
            set
            {
                _startString = value;

                // The raw text is always kept, but _startElevation changes only when the text
                // parses, and no brush marks invalid start text.
                if (IsElevationValid(value, out double doubleValue))
                {
                    _startElevation =
                        doubleValue +
                        (SelectedElevationTypeElement == null
                            ? CommonStatics.InternalOriginElevation
                            : SelectedElevationTypeElement.BaseElevation) -
                        _internalOriginElevation;
                }
                OnPropertyChanged();
            }
        }
        public string EndString
        {
            get
            {
                return _endString;
            }
            set
            {
                _endString = value;

                bool isValid = IsElevationValid(value, out double doubleValue);

                // Invalid text sets InvalidBrush and returns before any notification, leaving
                // _endElevation at its last valid value.
                EndBrush = isValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;

                if (!isValid) return;

                // Converts the shown value to the shared frame. Shown 5 with base 2 and internal
                // origin 0 gives 7.
                double newEndValue = doubleValue +
                                     ((SelectedElevationTypeElement == null
                                         ? (double?)null
                                         : SelectedElevationTypeElement.BaseElevation) ??
                                      CommonStatics.InternalOriginElevation) - _internalOriginElevation;

                SelectionMode selectionModel = IoCContainer.CurrentState.SelectionMode;

                OnPropertyChanged();
                // Entering an equivalent value, such as text produced by Format from the current
                // value, stops here without a redraw.
                if (Math.Abs(_endElevation - newEndValue) < CommonStatics.Tolerance) return;

                _endElevation = newEndValue;
                if (!selectionModel.Equals(SelectionMode.Box))
                {
                    SlopePathFromPointOption slopePathFromPointOption = Option;
                    // Only the EndElevation option redraws on end edits, because in Slope mode
                    // CalculateEndElevation derives the end from the slope.
                    if (slopePathFromPointOption.Equals(SlopePathFromPointOption.EndElevation))
                    {
                        IoCContainer.CurrentState.PostAction = PostAction.ArcFast;
                        IoCContainer.PressKey.Esc();
                    }
                }
                OnPropertyChanged();
            }
        }

        public void RecalculateSlope(double length)
        {
            // A zero-length path is ignored so the division below cannot produce infinity or NaN.
            if (Math.Abs(length) < CommonStatics.Tolerance) return;

            // Slope is rise over length in the shared frame, so ends 1 and 3 over length 4 give
            // 0.5.
            double doubleValue = (_endElevation - _startElevation) / length;
            SetSlope(doubleValue);
        }

        private bool IsElevationValid(string value, out double doubleValue)
        {
            return IoCContainer.UnitsConverter.Parse(value, InternalUnitType.Distance, out doubleValue);
        }

        public string SlopeString
        {
            get
            {
                return _slopeString;
            }
            set
            {
                _slopeString = value;

                bool isValid = IsSlopeValid(value, out double doubleValue);

                SlopeBrush = isValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;

                if (!isValid) return;

                // Avoids a redraw when the parsed slope equals the current one within tolerance.
                if (Math.Abs(Slope - doubleValue) < CommonStatics.Tolerance)
                {
                    return;
                }

                Slope = doubleValue;

                // In EndElevation mode the slope is derived from the ends, so it does not redraw.
                if (!IoCContainer.CurrentState.SelectionMode.Equals(SelectionMode.Box)
                    && !Option.Equals(SlopePathFromPointOption.EndElevation))
                {
                    IoCContainer.CurrentState.PostAction = PostAction.ArcFast;
                    IoCContainer.PressKey.Esc();
                }
                OnPropertyChanged();
            }
        }

        private bool IsSlopeValid(string value, out double doubleValue)
        {
            return IoCContainer.UnitsConverter.Parse(value, InternalUnitType.Slope, out doubleValue);
        }

        public double ArcCurve
        {
            get
            {
                return _arcCurve;
            }
            set
            {
                // An unchanged value is ignored, so assigning 0 while the arc is already 0 sends no
                // Esc.
                if (Math.Abs(value - _arcCurve) < CommonStatics.Tolerance)
                {
                    return;
                }

                // Values within 1e-7 of a tick are replaced by the exact tick.
                _arcCurve = RoundValue(value);

                if (!IoCContainer.CurrentState.SelectionMode.Equals(SelectionMode.Box))
                {
                    IoCContainer.CurrentState.PostAction = PostAction.ArcFast;
                    IoCContainer.PressKey.Esc();
                }
                OnPropertyChanged();
            }
        }

        private double RoundValue(double value)
        {
            // Returns the exact tick when the input is within 1e-7 of one, so -215.00000001
            // becomes -215. Any other value passes through unchanged.
            if (_tickValues.Any(x => Math.Abs(x - value) < 0.0000001))
            {
                return _tickValues.FirstOrDefault(x => Math.Abs(x - value) < 0.0000001);
            }

            return value;
        }

        public bool IsEndEnabled
        {
            get { return _isEndEnabled; }
            set
            {
                _isEndEnabled = value;
                OnPropertyChanged();
            }
        }

        public SolidColorBrush EndBrush
        {
            get { return _endBrush; }
            set
            {
                _endBrush = value;
                OnPropertyChanged();
            }
        }

        public SolidColorBrush SlopeBrush
        {
            get { return _slopeBrush; }
            set
            {
                _slopeBrush = value;
                OnPropertyChanged();
            }
        }

        private void SetStartElevation(double elevation)
        {
            StartString = IoCContainer.UnitsConverter.Format(elevation, InternalUnitType.Distance);
        }
        private void SetEndElevation(double elevation)
        {
            EndString = IoCContainer.UnitsConverter.Format(elevation, InternalUnitType.Distance);
        }
        private void SetSlope(double value)
        {
            // SlopeString parses the formatted text into Slope, and the next line overwrites it
            // with the unformatted value, so formatting does not round the stored slope.
            SlopeString = IoCContainer.UnitsConverter.Format(value, InternalUnitType.Slope);
            Slope = value;
        }

        /// <summary>
        /// Assigning this property raises no notification and sends no Esc.
        /// </summary>
        public double Slope { get; set; }

        public void RecalculateValues(double length)
        {
            // The option decides which side is derived. Slope mode computes the end elevation,
            // EndElevation mode computes the slope, and any other option throws.
            switch (Option)
            {
                case SlopePathFromPointOption.Slope:
                    RecalculateElevation(length);
                    break;
                case SlopePathFromPointOption.EndElevation:
                    RecalculateSlope(length);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        public void RecalculateElevation(double length)
        {
            if (Math.Abs(length) < CommonStatics.Tolerance) return;

            // This product is the rise over the path, so length 20 at slope 0.1 gives 2.
            double flatLength = length * Slope;
            // The sum is converted back to the shown frame for SetEndElevation. With
            // _startElevation 5, rise 2, base 2 and internal origin 0, the text shows 5, which
            // EndString turns back into 7.
            double newEndElevation = _startElevation + flatLength - GetBaseElevation() + _internalOriginElevation;
            SetEndElevation(newEndElevation);
        }


        private double _arcCurve;
        private bool _isEndEnabled;
        private SolidColorBrush _endBrush;
        private SolidColorBrush _slopeBrush;

        private double _endElevation;
        private double _startElevation;

        public void SetDataFromPoints(IList<XYZ> points)
        {
            // Clears the arc through the setter, so outside Box mode a nonzero arc also sends Esc.
            ArcCurve = 0;

            // Needs at least two points, and only the first two are read.
            XYZ startXyz = points.First();
            XYZ endXyz = points[1];
            // The shown values are the point heights minus this offset, which is the inverse of
            // the conversion in the string setters.
            double baseElevation = GetBaseElevation() - _internalOriginElevation;
            SetStartElevation(startXyz.Z - baseElevation);
            SetEndElevation(endXyz.Z - baseElevation);

            double heightDifference = endXyz.Z - startXyz.Z;
            XYZ startXyzZeroZ = new XYZ(startXyz.X, startXyz.Y, 0);
            // Slope uses horizontal distance only. Points with the same X and Y give a zero
            // divisor, and double division then yields infinity or NaN instead of throwing.
            double distance = new XYZ(endXyz.X, endXyz.Y, 0).DistanceTo(startXyzZeroZ);
            double slope = heightDifference / distance;
            SetSlope(slope);
        }

        private double GetBaseElevation()
        {
            return SelectedElevationTypeElement == null ? CommonStatics.InternalOriginElevation : SelectedElevationTypeElement.BaseElevation;
        }

        public double CalculateEndElevation(double flatLength)
        {
            // The result is in the shared frame used by _startElevation, not in the shown frame.
            switch (Option)
            {
                case SlopePathFromPointOption.Slope:
                    return CalculateEndElevationFromSlope(flatLength);
                case SlopePathFromPointOption.EndElevation:
                    return _endElevation;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private double CalculateEndElevationFromSlope(double flatLength)
        {
            return _startElevation + Slope * flatLength;
        }

        public SlopePathInitialSettings GetSlopePathInitialSettings()
        {
            return new SlopePathInitialSettings(
                Option, 
                SelectedElevationTypeElement == null ? ElevationType.InternalOrigin : SelectedElevationTypeElement.ElevationType);
        }

        public void ResetValues()
        {
            // Backing fields are written directly, so the strings cause no parsing, brush change
            // or Esc. Only ArcCurve goes through its setter.
            _startString = IoCContainer.UnitsConverter.Format(0, InternalUnitType.Distance);
            OnPropertyChanged(nameof(StartString));

            _endString = IoCContainer.UnitsConverter.Format(0, InternalUnitType.Distance);
            OnPropertyChanged(nameof(EndString));

            _slopeString = IoCContainer.UnitsConverter.Format(0, InternalUnitType.Slope);
            OnPropertyChanged(nameof(SlopeString));

            ArcCurve = 0;

            // Both ends get the value that a shown 0 maps to under the selected base, which
            // matches the zero strings above.
            _startElevation = GetBaseElevation() - _internalOriginElevation;

            _endElevation = GetBaseElevation() - _internalOriginElevation;

            Slope = 0;
        }
    }
}
