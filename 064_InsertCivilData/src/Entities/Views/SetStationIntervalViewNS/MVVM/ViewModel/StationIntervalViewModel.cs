/*
 * Backs a dialog where the user picks a start and an end station inside a link element's range.
 * Start and End hold numbers that are snapped onto entries of the element's station list.
 * StartString and EndString take typed text, parse it through the units converter and check it
 * against the other bound and the absolute limits. Valid text is snapped and reformatted; invalid
 * text is kept as typed and shown with the invalid brush. OK is enabled only while both sides are
 * valid, and the caller reads IsSucceed after the window closes.
 */
using System;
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
    internal class StationIntervalViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set only by Ok, so it stays false when the window is closed by Cancel or in any other
        /// way.
        /// </summary>
        private bool _isSucceed;
        private readonly IUnitsConverter _unitsConverter;
        private double _absoluteEndValue;
        private double _absoluteStartValue;
        private double _start;
        private double _end;
        /// <summary>
        /// Validity flags combined by CheckIsOkEnabled; the string setters set them from
        /// validation, and SetStartString and SetEndString force them to true.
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
        /// Station list that GetStartSta and GetEndSta snap against; it must be assigned before
        /// Start and End are first set.
        /// </summary>
        private readonly IList<double> _allStas;
        public StationIntervalViewModel(RoadwayLinkElement roadwayLinkElement)
        {
            // The converter is resolved first because the formatting below and the Start and End
            // setters use it.
            _unitsConverter = IoCContainer.ResolveMain<IUnitsConverter>();
            AbsoluteStartValue = roadwayLinkElement.AbsoluteStartSta;
            AbsoluteEndValue = roadwayLinkElement.AbsoluteEndSta;
            AbsoluteStartString = _unitsConverter.Format(AbsoluteStartValue, InternalUnitType.Length);
            AbsoluteEndString = _unitsConverter.Format(AbsoluteEndValue, InternalUnitType.Length);
            // _allStas is stored before Start and End because their setters snap through it. After
            // Start alone the end flag is still false, so IsOkEnabled becomes true only once End
            // is set.
            _allStas = roadwayLinkElement.AllStas;
            Start = roadwayLinkElement.SelectedStartSta;
            End = roadwayLinkElement.SelectedEndSta;
            _isSucceed = false;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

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
                // Snaps the value to the nearest station at or below it and writes the formatted
                // text, marking the start valid without comparing it against End.
                _start = GetStartSta(value, _allStas);
                SetStartString(Start);
                OnPropertyChanged(nameof(Start));
            }
        }

        /// <summary>
        /// Writes the backing fields directly instead of going through StartString, so the text is
        /// not parsed and validated again; the brush returns to valid even if it showed the invalid
        /// colour before.
        /// </summary>
        private void SetStartString(double value)
        {
            var parseString = _unitsConverter.Format(value, InternalUnitType.Length);
            _startString = parseString;
            OnPropertyChanged(nameof(StartString));
            // Set Valid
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
                // Snaps the value up to the nearest station at or above it; see GetEndSta.
                _end = GetEndSta(value, _allStas);

                SetEndString(End);

                OnPropertyChanged(nameof(End));
            }
        }

        private void SetEndString(double value)
        {
            var parseString = _unitsConverter.Format(value, InternalUnitType.Length);
            _endString = parseString;
            OnPropertyChanged(nameof(EndString));
            // set valid
            _isEndValueValid = true;
            _endBrush = Data.ValidBrush;
            IsOkEnabled = CheckIsOkEnabled();
            OnPropertyChanged(nameof(EndBrush));
        }

        /// <summary>
        /// Each read of the property builds a new command. Ok marks success before closing, and
        /// that flag is what IsSucceed reports to the caller.
        /// </summary>
        public RelayCommand<ICloseable> OkCommand => new RelayCommand<ICloseable>(Ok);

        public RelayCommand<ICloseable> CancelCommand => new RelayCommand<ICloseable>(Cancel);

        private void Cancel(ICloseable obj)
        {
            obj.Close();
        }

        private void Ok(ICloseable obj)
        {
            _isSucceed = true;
            obj.Close();
        }

        /// <summary>
        /// Meant to be read after the dialog closes; it is true only if Ok ran.
        /// </summary>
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
                // Parsing and range checks come first, and only a valid value is snapped, so
                // invalid text stays exactly as typed for the user to correct.
                _isStartValueValid = CheckIsStartValueValid(value, out var result);
                if (_isStartValueValid)
                {
                    result = GetStartSta(result, _allStas);
                }
                // A valid entry is replaced by the formatted snapped station: with stations [0,
                // 20, 40], typing 35 shows 20.
                _startString = _isStartValueValid ? _unitsConverter.Format(result, InternalUnitType.Length) : value;
                StartBrush = _isStartValueValid ? Data.ValidBrush : Data.InvalidBrush;
                OnPropertyChanged(nameof(StartString));
                IsOkEnabled = CheckIsOkEnabled();
                if (!_isStartValueValid)
                {
                    return;
                }
                // SetStart writes _start directly and bypasses the Start setter, so the already
                // snapped value is not snapped or formatted again and the text just set is kept.
                SetStart(result);
            }
        }

        private void SetStart(double result)
        {
            _start = result;
            OnPropertyChanged(nameof(Start));
        }

        /// <summary>
        /// Checks against the current End, so the range accepted for the start shrinks as the end
        /// moves down.
        /// </summary>
        private bool CheckIsStartValueValid(string value, out double result)
        {
            var isValid = _unitsConverter.Parse(value, InternalUnitType.Length, out result);
            if (!isValid)
            {
                return false;
            }
            // Both comparisons use a 1e-05 margin, so a start equal to End is rejected, while one
            // equal to the absolute start is accepted.
            return result < End - 1e-05 && result > AbsoluteStartValue - 1e-05;
        }

        public bool IsOkEnabled
        {
            get => _isOkEnabled;
            set
            {
                _isOkEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Both sides must be valid; one bad text box disables OK even when the other one is fine.
        /// </summary>
        private bool CheckIsOkEnabled()
        {
            return _isStartValueValid && _isEndValueValid;
        }

        public string EndString
        {
            get => _endString;
            set
            {
                // Same flow as StartString, but the value is checked against Start and the
                // absolute end and is snapped upward by GetEndSta.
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
                // With no name given, this raises the change for EndString a second time, after
                // End has been updated.
                OnPropertyChanged();
            }
        }

        private void SetEnd(double result)
        {
            _end = result;
            OnPropertyChanged(nameof(End));
        }

        /// <summary>
        /// Depends on the current Start, so moving the start up narrows the range accepted here.
        /// </summary>
        private bool CheckIsEndValueValid(string value, out double result)
        {
            var isValid = _unitsConverter.Parse(value, InternalUnitType.Length, out result);
            if (!isValid)
            {
                return false;
            }
            // A value equal to Start is invalid, while a value equal to the absolute end is
            // accepted.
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
        /// У станции конца должен быть какой то максимум, который она может принять. то есть ему нуюно передать сам список станций,
        /// чтобы рассчиатть такие вещи
        /// </summary>
        private double GetEndSta(double endStationSta, IList<double> allStas)
        {
            // With ascending stations [0, 20, 40, 60], 70 gives 60 and 35 gives 40, the first
            // station not below it. -5 gives 20, the second station, so the end stays above a
            // start snapped to the first one. An empty list yields 0 through the Default calls.
            if (endStationSta > allStas.LastOrDefault() - 1e-10)
            {
                return allStas.LastOrDefault();
            }
            if (endStationSta < allStas.FirstOrDefault())
            {
                if (allStas.Count > 1)
                {
                    return allStas[1];
                }
                return allStas.FirstOrDefault();
            }
            // The 1e-10 margin lets a value a hair below a station still snap to that station
            // rather than to the next one.
            return allStas.FirstOrDefault(x => x > endStationSta - 1e-10);
        }
        /// <summary>
        /// У станции начала должен быть какой то минимум, который она может принять. то есть ему нуюно передать сам список станций,
        /// чтобы рассчиатть такие вещи
        /// </summary>
        private double GetStartSta(double startStationSta, IList<double> allStas)
        {
            // With the same stations [0, 20, 40, 60], -5 gives 0 and 35 gives 20, the last station
            // not above it. 70 gives 40, the second to last, so the start stays below an end
            // snapped to the last station. Exactly 60 stays 60, because the second-to-last rule
            // applies only above the last station. An empty list yields 0.
            if (startStationSta < allStas.FirstOrDefault() + 1e-10)
            {
                return allStas.FirstOrDefault();
            }
            if (startStationSta > allStas.LastOrDefault())
            {
                if (allStas.Count > 1)
                {
                    return allStas[allStas.Count - 2];
                }
                return allStas.LastOrDefault();
            }
            // Reversing the filtered sequence makes FirstOrDefault pick the last station that lies
            // within the 1e-10 margin.
            return allStas.Where(x => x < startStationSta + 1e-10).Reverse().FirstOrDefault();
        }
    }
}
