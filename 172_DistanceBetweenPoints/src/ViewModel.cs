/*
 * Backs the distance-measuring window in Revit with bindable readouts and commands. StatusOn hands
 * this instance to the request handler and raises the external event, and a flag allows this only
 * once per view model. CalculateDistanceBPoints turns two points into direct, vertical and
 * horizontal distances and adds each direct distance to a running total. Every length is formatted
 * with the document's length units and has its unit symbol stripped, because the main label
 * already names that unit. Changing Mode clears all readouts and the total, and copies the mode
 * into Data.Mode.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DistanceBetweenPoints.Common;
using DistanceBetweenPoints.Common.MultilangManagerNS;
using DistanceBetweenPoints.Model;

namespace DistanceBetweenPoints
{
    public class ViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Running sum of direct distances in Revit internal units. The Mode setter resets it to 0.
        /// </summary>
        private double _totalLength;
        /// <summary>
        /// Gates StatusOn so the external event is raised at most once. Nothing in this class sets
        /// it back to true.
        /// </summary>
        private bool _canStart;
        private UIDocument _uidoc;
        private ExternalEvent _externalEvent;

        private string _stringTotalLength;

        /// <summary>
        /// Set to 0 by the constructor and by every Mode change.
        /// </summary>
        public int Counter;
        private RequestHandler

            _requestHandler
                ;

        private PropertyChangedEventHandler _propertyChanged
            ;

        private string _stringVertDistance;

        private Mode _mode;

        private bool _isChainModeOn;

        private string _stringHorDistance;

        private string _mainLabelText;

        private string _stringDistance;


        public StartWindow _window;

        /// <summary>
        /// _uidoc must be assigned before GetMainLabelText runs, because it reads the document's
        /// units. Setting IsChainModeOn to false goes through the Mode setter, so Data.Mode starts
        /// as Distance.
        /// </summary>
        public ViewModel(UIDocument uidoc, ExternalEvent externalEvent, RequestHandler requestHandler,
            StartWindow window)
        {
            _uidoc = uidoc;
            StringDistance = string.Empty;
            StringVertDistance = string.Empty;
            StringHorDistance = string.Empty;
            StringTotalLength = string.Empty;

            _totalLength = 0;

            _requestHandler = requestHandler;
            _externalEvent = externalEvent;
            IsChainModeOn = false;
            _window = window;

            _canStart = true;
            Counter = 0;

            MainLabelText = GetMainLabelText();

        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            // The compare-and-swap loop retries whenever another thread replaced the delegate
            // between the read and the swap, so concurrent subscriptions are not lost.
            add {
                PropertyChangedEventHandler current = _propertyChanged;
                PropertyChangedEventHandler original;
                do
                {
                    original = current;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler) Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange( location1: ref _propertyChanged, combined, comparand: original);
                }
                while (current != original);
            }
            // Uses the same retry loop as add, so a concurrent unsubscribe cannot overwrite
            // another thread's change.
            remove {
                PropertyChangedEventHandler current = _propertyChanged;
                PropertyChangedEventHandler original;
                do
                {
                    original = current;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler) Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange( location1: ref _propertyChanged, combined, comparand: original);
                }
                while (current != original);
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this without
        /// arguments.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string property = null)
        {
            _propertyChanged?.Invoke(sender: this, new PropertyChangedEventArgs(property));
        }

        public string MainLabelText
        {
            get => _mainLabelText;
            set
            {
                _mainLabelText = value;
                OnPropertyChanged();
            }
        }

        public Mode Mode
        {
            get => _mode;
            // Raises no PropertyChanged for Mode itself, but each readout setter it calls raises
            // its own.
            set
            {
                _mode = value;
                Data.Mode = value;
                StringTotalLength = string.Empty;
                StringDistance = string.Empty;
                StringVertDistance = string.Empty;
                StringHorDistance = string.Empty;
                _totalLength = 0;
                Counter = 0;
            }
        }


        public bool IsChainModeOn
        {
            get => _isChainModeOn;
            // For example, true becomes Mode.Chain, which clears the readouts and the total before
            // this property's own change is announced.
            set
            {
                _isChainModeOn = value;
                Mode = _isChainModeOn ? Mode.Chain : Mode.Distance;
                OnPropertyChanged();
            }
        }

        public string StringDistance
        {
            get => _stringDistance;
            set
            {
                _stringDistance = value;
                OnPropertyChanged();
            }
        }

        public string StringHorDistance
        {
            get => _stringHorDistance;
            set
            {
                _stringHorDistance = value;
                OnPropertyChanged();
            }
        }

        public string StringVertDistance
        {
            get => _stringVertDistance;
            set
            {
                _stringVertDistance = value;
                OnPropertyChanged();
            }
        }

        public string StringTotalLength
        {
            get => _stringTotalLength;
            set
            {
                _stringTotalLength = value;
                OnPropertyChanged();
            }
        }

        private RelayCommand _statusOnCommand;
        public RelayCommand StatusOnCommand => _statusOnCommand ?? (_statusOnCommand = new RelayCommand(x=> StatusOn(), null));

        /// <summary>
        /// A second call does nothing while _canStart stays false.
        /// </summary>
        public void StatusOn()
        {
            if (_canStart)
            {
                _canStart = false;

                PasPasedDocCommand();
            }
        }

        /// <summary>
        /// The handler needs this instance before Raise, because Revit runs the handler later,
        /// inside its API context.
        /// </summary>
        private void PasPasedDocCommand()
        {
            _requestHandler.ViewModel = this;
            _externalEvent.Raise();
        }

        /// <summary>
        /// Example: points (0,0,0) and (3,0,4) give distance 5 and vertical 4, and horizontal is
        /// sqrt(25 − 16) = 3. The total grows by 5.
        /// </summary>
        public void CalculateDistanceBPoints(XYZ firstPoint, XYZ secondPoint)
        {
            var distance = firstPoint.DistanceTo(secondPoint);
            var vertDistance = Math.Abs(firstPoint.Z - secondPoint.Z);
            var horDistance = Math.Sqrt(Math.Pow(distance, 2) - Math.Pow(vertDistance, 2));

            // The total keeps accumulating in either mode until a Mode change resets it.
            _totalLength += distance;

            StringDistance = FormatLength(distance);
            StringVertDistance = FormatLength(vertDistance);
            StringHorDistance = FormatLength(horDistance);
            StringTotalLength = FormatLength(_totalLength);
        }

        /// <summary>
        /// Reads the unit symbol set for lengths in the document.
        /// </summary>
        private string GetMainLabelText()
        {
            Units units = _uidoc.Document.GetUnits();
            FormatOptions formatOptions = units.GetFormatOptions(SpecTypeId.Length);

            var unitTypeId = formatOptions.GetUnitTypeId();
            var units1 = formatOptions.GetSymbolTypeId();
            var tmpOption = new FormatValueOptions();

            FormatOptions tmp = new FormatOptions(unitTypeId);

            tmpOption.SetFormatOptions(tmp);
            tmpOption.AppendUnitSymbol = false;

            // When no symbol is set, the label is returned without a unit suffix.
            if (string.IsNullOrWhiteSpace(units1.TypeId))
                return Data.WindowMainLabel;
            else
                return $"{Data.WindowMainLabel} ({LabelUtils.GetLabelForSymbol(units1)})";
        }

        /// <summary>
        /// Returns the number formatted like the document shows lengths (its units and accuracy),
        /// without the unit symbol.
        /// </summary>
        private string FormatLength(double xyzCoord)
        {
            Units units = _uidoc.Document.GetUnits();
            FormatOptions formatOptions = units.GetFormatOptions(SpecTypeId.Length);

            var unitTypeId = formatOptions.GetUnitTypeId();
            var tmpOption = new FormatValueOptions();

            FormatOptions tmp = new FormatOptions(unitTypeId)
            {
                Accuracy = formatOptions.Accuracy,
            };

            tmpOption.SetFormatOptions(tmp);
            tmpOption.AppendUnitSymbol = false;

            // Passing false formats for display, so the result can include the unit symbol.
            var labeledValue = UnitFormatUtils.Format(units, SpecTypeId.Length, xyzCoord, false);

            var units1 = formatOptions.GetSymbolTypeId();

            if (string.IsNullOrWhiteSpace(units1.TypeId))
                return labeledValue;

            var labelForSymbol = LabelUtils.GetLabelForSymbol(units1);

            // Replace removes every occurrence of the symbol label, leaving the bare number that
            // appears beside the unit in the main label.
            var valueString = labeledValue.Replace(labelForSymbol, string.Empty);

            return valueString;
        }
    }
}
