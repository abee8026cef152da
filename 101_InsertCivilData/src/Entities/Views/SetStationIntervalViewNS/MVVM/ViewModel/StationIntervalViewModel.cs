/*
 * Backs a dialog in which the user narrows a roadway link to a sub-interval between two stations.
 * Every Start or End value, whether set in code or typed as text, is snapped onto the link's list
 * of known stations and then formatted back through the units converter. Text that fails to parse
 * or falls outside the allowed range stays as typed, with the invalid brush, and leaves the
 * numeric value unchanged. The OK button is enabled only while both ends are valid. IsSucceed
 * reports afterwards whether the dialog was closed through OK.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using InsertCivilData.Annotations;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.UnitsConverter;
using InsertCivilData.Entities.Views.Misc.Components;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.Views.SetStationIntervalViewNS.MVVM.ViewModel
{
    internal class StationIntervalViewModel: INotifyPropertyChanged
    {
        /// <summary>
        /// Set only by Ok, so closing the dialog any other way leaves it false.
        /// </summary>
        private bool _isSucceed;

        private readonly IUnitsConverter _unitsConverter;
        private double _absoluteEndValue;
        private double _absoluteStartValue;
        private double _start;
        private double _end;
        /// <summary>
        /// Validity flags for the two text fields, combined by CheckIsOkEnabled to drive
        /// IsOkEnabled.
        /// </summary>
        private bool _isStartValueValid;
        private bool _isEndValueValid;
        private SolidColorBrush _startBrush;
        private SolidColorBrush _endBrush;
        private string _startString;
        private bool _isOkEnabled;
        private string _endString;
        private string _absoluteStartString;
        private string _absoluteEndString;
        /// <summary>
        /// Sorted station list is assumed, since the snapping helpers treat the first entry as the
        /// lowest and the last as the highest.
        /// </summary>
        private readonly IList<double> _allStas;


        public StationIntervalViewModel(RoadwayLinkElement roadwayLinkElement)
        {
            // Resolved first because the Start and End setters below format through the converter.
            _unitsConverter = IoCContainer.ResolveMain<IUnitsConverter>();

            AbsoluteStartValue = roadwayLinkElement.AbsoluteStartSta;
            AbsoluteEndValue = roadwayLinkElement.AbsoluteEndSta;


            AbsoluteStartString = _unitsConverter.Format(AbsoluteStartValue, InternalUnitType.Length);
            AbsoluteEndString = _unitsConverter.Format(AbsoluteEndValue, InternalUnitType.Length);


            // Assigned before Start and End because their setters snap against this list; with a
            // null list the LINQ calls in the snapping helpers would throw.
            _allStas = roadwayLinkElement.AllStas;

            // Setting Start runs SetStartString, which marks Start valid, but End is not yet
            // valid, so IsOkEnabled stays false until End is set on the next line.
            Start = roadwayLinkElement.SelectedStartSta;
            End = roadwayLinkElement.SelectedEndSta;

            _isSucceed = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public double AbsoluteEndValue
        {
            get => _absoluteEndValue;
            set
            {
                _absoluteEndValue = value;
                OnPropertyChanged(nameof(AbsoluteEndValue));
            }
        }

        public double AbsoluteStartValue
        {
            get => _absoluteStartValue;
            set
            {
                _absoluteStartValue = value;
                OnPropertyChanged(nameof(AbsoluteStartValue));
            }
        }

        public double Start
        {
            get => _start;
            set
            {
                // Snapping happens before storing, so _start always holds a value taken from
                // _allStas (or 0 when the list is empty).
                _start = GetStartSta(value, _allStas);
                SetStartString(Start);

                OnPropertyChanged(nameof(Start));
            }
        }

        /// <summary>
        /// Used only by the numeric setters, whose values are already snapped, so the text is
        /// marked valid without parsing and the brush reset to valid.
        /// </summary>
        private void SetStartString(double value)
        {
            var result = _unitsConverter.Format(value, InternalUnitType.Length);
            _startString = result;
            OnPropertyChanged(nameof(StartString));

            _isStartValueValid = true;
            _startBrush = Data.ValidBrush;

            IsOkEnabled = CheckIsOkEnabled();
            OnPropertyChanged(nameof(StartBrush));
        }

        public double End
        {
            get => _end;
            set
            {
                _end = GetEndSta(value, _allStas);
                SetEndString(End);

                OnPropertyChanged(nameof(End));
            }
        }

        private void SetEndString(double value)
        {
            var result = _unitsConverter.Format(value, InternalUnitType.Length);
            _endString = result;
            OnPropertyChanged(nameof(EndString));

            _isEndValueValid = true;
            _endBrush = Data.ValidBrush;

            IsOkEnabled = CheckIsOkEnabled();
            OnPropertyChanged(nameof(EndBrush));
        }

        /// <summary>
        /// A new command is built on each read; it closes the ICloseable passed as the command
        /// parameter.
        /// </summary>
        public RelayCommand<ICloseable> OkCommand
        {
            get
            {
                return new RelayCommand<ICloseable>(Ok);
            }
        }

        public RelayCommand<ICloseable> CancelCommand
        {
            get
            {
                return new RelayCommand<ICloseable>(Cancel);
            }
        }

        private void Cancel(ICloseable obj)
        {
            obj.Close();
        }

        /// <summary>
        /// The flag is set before closing so it is already true when the modal ShowDialog call
        /// returns to the caller.
        /// </summary>
        private void Ok(ICloseable obj)
        {
            _isSucceed = true;
            obj.Close();
        }

        public bool IsSucceed()
        {
            return _isSucceed;

        }

        public SolidColorBrush StartBrush
        {
            get => _startBrush;
            set
            {
                _startBrush = value;
                OnPropertyChanged(nameof(StartBrush));
            }
        } 
        
        public SolidColorBrush EndBrush
        {
            get => _endBrush;
            set
            {
                _endBrush = value;
                OnPropertyChanged(nameof(EndBrush));
            }
        }

        public string StartString
        {
            get => _startString;
            set
            {
                
                // The parse result is snapped only when valid, so the stored text is the formatted
                // station rather than the raw input. For example, with stations 0, 20, 40, 60 and
                // End 60, typing 25 passes validation, snaps down to 20 and is redisplayed as 20
                // in the converter's format.
                _isStartValueValid = CheckIsStartValueValid(value, out var result);
                if (_isStartValueValid)
                {
                    result = GetStartSta(result, _allStas);
                }

                // Invalid input is kept exactly as typed so the user can correct it.
                _startString = _isStartValueValid ? _unitsConverter.Format(result, InternalUnitType.Length) : value;
                StartBrush = _isStartValueValid ? Data.ValidBrush : Data.InvalidBrush;

                OnPropertyChanged(nameof(StartString));

                IsOkEnabled = CheckIsOkEnabled();

                // An invalid entry stops here, leaving the last valid Start untouched.
                if (!_isStartValueValid)
                {
                    return;
                }

                // Writes the field directly rather than through Start, so the value is not snapped
                // or reformatted a second time.
                SetStart(result);
            }
        }

        private void SetStart(double result)
        {
            _start = result;

            OnPropertyChanged(nameof(Start));
        }

        private bool CheckIsStartValueValid(string value, out double result)
        {
            // Parsing is delegated to the units converter, which fills result only on success; a
            // failed parse is invalid whatever the range.
            var response = _unitsConverter.Parse(value, InternalUnitType.Length, out result);
            if (!response)
            {
                return false;
            }

            // Start must lie below the current End and at or above the absolute start, with a
            // 1e-05 tolerance on both sides.
            return result < End - 1e-05 && result > AbsoluteStartValue - 1e-05;
        }

        public bool IsOkEnabled
        {
            get => _isOkEnabled;
            set
            {
                _isOkEnabled = value;
                OnPropertyChanged(nameof(IsOkEnabled));
            }
        }

        private bool CheckIsOkEnabled()
        {
            // Both sides are required; with stations 0 to 60, a Start of 70 typed as text fails
            // the range check, which disables OK even if End is valid.
            var response = _isStartValueValid && _isEndValueValid;

            return response;
        }

        public string EndString
        {
            get => _endString;
            set
            {
                // Same flow as StartString: parse and range-check, snap valid values up to the
                // next station, reformat, then store only on success.
                _isEndValueValid = CheckIsEndValueValid(value, out var result);
                if (_isEndValueValid)
                {
                    result = GetEndSta(result, _allStas);
                }

                _endString = _isEndValueValid ? _unitsConverter.Format(result, InternalUnitType.Length) : value;

                EndBrush = _isEndValueValid ? Data.ValidBrush : Data.InvalidBrush;

                OnPropertyChanged(nameof(EndString));

                IsOkEnabled = CheckIsOkEnabled();

                if (!_isEndValueValid)
                {
                    return;
                }

                SetEnd(result);
                OnPropertyChanged(nameof(EndString));
            }
        }

        private void SetEnd(double result)
        {
            _end = result;
            OnPropertyChanged(nameof(End));
        }

        private bool CheckIsEndValueValid(string value, out double result)
        {
            var response = _unitsConverter.Parse(value, InternalUnitType.Length, out result);

            if (!response)
            {
                return false;
            }

            // End must lie above the current Start and at or below the absolute end, with a 1e-05
            // tolerance.
            return result > Start + 1e-05 && result < AbsoluteEndValue + 1e-05;
        }

        public string AbsoluteStartString
        {
            get => _absoluteStartString;
            set
            {
                _absoluteStartString = value;
                OnPropertyChanged(nameof(AbsoluteStartString));
            }
        }

        public string AbsoluteEndString
        {
            get => _absoluteEndString;
            set
            {
                _absoluteEndString = value;
                OnPropertyChanged(nameof(AbsoluteEndString));
            }
        }

        /// <summary>
        /// Snaps upward: with stations 0, 20, 40, 60, an End of 25 becomes 40, 70 becomes 60, and
        /// anything within 1e-10 below 60 also becomes 60.
        /// </summary>
        private double GetEndSta(double endStationSta, IList<double> allStas)
        {
            if (endStationSta > allStas.LastOrDefault() - 1e-10)
            {
                return allStas.LastOrDefault();
            }

            if (endStationSta < allStas.FirstOrDefault())
            {
                // A value below the first station goes to the second one so the end stays above a
                // start snapped to the first; with a single station that station is used, and an
                // empty list gives 0.
                return allStas.Count > 1 ? allStas[1] : allStas.FirstOrDefault();
            }

            // The first station not below the value, within 1e-10, so an exact match such as 40
            // stays 40.
            return allStas.FirstOrDefault(x => x > endStationSta - 1e-10);
        }

        /// <summary>
        /// Snaps downward: with stations 0, 20, 40, 60, a Start of 25 becomes 20, anything below 0
        /// + 1e-10 becomes 0, and 70 becomes 40.
        /// </summary>
        private double GetStartSta(double startStationSta, IList<double> allStas)
        {
            if (startStationSta < allStas.FirstOrDefault() + 1e-10)
            {
                return allStas.FirstOrDefault();
            }

            if (startStationSta > allStas.LastOrDefault())
            {
                // A value beyond the last station goes to the second-to-last one so a later
                // station remains available for End.
                return allStas.Count > 1 ? allStas[allStas.Count - 2] : allStas.LastOrDefault();
            }

            // Reverse on the filtered sequence picks the highest station at or below the value,
            // within 1e-10.
            return allStas.Where(x => x < startStationSta + 1e-10).Reverse().FirstOrDefault();
        }
    }
}
