using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
#if REVIT2021
using Autodesk.Revit.DB;
#else
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
#endif

namespace AI.RevitFloorIsogypsumGenerator.ViewModels
{
    public class IsogypsumCreationOptionsDialogViewModel : IDataErrorInfo
    {
        private bool _allowEmpty;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string _stepText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string _units;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool _applyToAllFloors;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private LineStyleViewModel _lineStyle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly ICommand _okCommand;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly ICommand _cancelCommand;
        
        private readonly ObservableCollection<LineStyleViewModel> _lineStyles =
            new ObservableCollection<LineStyleViewModel>();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private EventHandler<DialogCloseEventArgs> _requestClose;

        private IsogypsumCreationOptionsDialogViewModel()
        {
            _okCommand = new IsogypsumCreationOptionsCloseDialogCommand(this, true);
            _cancelCommand = new IsogypsumCreationOptionsCloseDialogCommand(this, false);
        }

        private static readonly Lazy<IsogypsumCreationOptionsDialogViewModel> Lazy =
            new Lazy<IsogypsumCreationOptionsDialogViewModel>(() => new IsogypsumCreationOptionsDialogViewModel());

        public static IsogypsumCreationOptionsDialogViewModel Instance => Lazy.Value;

        /// <summary>Коллекция типов линий</summary>
        public IEnumerable<LineStyleViewModel> LineStyles => _lineStyles;

        /// <summary>Шаг изогипс</summary>
        public string StepText { get => _stepText; set => _stepText = value; }

        /// <summary>Единицы измерения</summary>
        public string Units { get => _units; set => _units = value; }

        /// <summary>Изменить все изогипсы на перрытии?</summary>
        public bool ApplyToAllFloors { get => _applyToAllFloors; set => _applyToAllFloors = value; }

        /// <summary>Разрешить пустые значения у StepText</summary>
        public bool AllowEmpty
        {
            get => _allowEmpty;
            set
            {
                _allowEmpty = value;
                if (_allowEmpty)
                {
                    SelectedLineStyle = null;
                    StepText = string.Empty;
                }
            }
        }

        /// <summary>Выбранный тип линий</summary>
        public LineStyleViewModel SelectedLineStyle { get => _lineStyle; set => _lineStyle = value; }

        public string Error => null;

        public string this[string columnName] => columnName == nameof(StepText) && !IsValidStep()
            ? Localizer.Translate("Must be greater than zero.")
            : string.Empty;

        /// <summary>Применить принудительно команду на закрытие окна</summary>
        public ICommand OkCommand => _okCommand;

        /// <summary>Применить принудительно команду на закрытие окна</summary>
        public ICommand CancelCommand => _cancelCommand;

        /// <summary>Событие закрытия окна</summary>
        public event EventHandler<DialogCloseEventArgs> RequestClose
        {
            add
            {
                var handler = _requestClose;
                EventHandler<DialogCloseEventArgs> assumed;

                do
                {
                    assumed = handler;
                    var newRequestCloseHandler = (EventHandler<DialogCloseEventArgs>) Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _requestClose, newRequestCloseHandler,
                        assumed);
                } while (handler != assumed);
            }
            remove
            {
                var handler = _requestClose;
                EventHandler<DialogCloseEventArgs> assumed;

                do
                {
                    assumed = handler;
                    var newRequestCloseHandler = (EventHandler<DialogCloseEventArgs>) Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _requestClose, newRequestCloseHandler,
                        assumed);
                } while (handler != assumed);
            }
        }

        /// <summary>Установить текущее значение шага</summary>
        public void SetDefault(double? step)
        {
            if (step != null)
            {
                StepText = ((double) step).ToString(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>Конвертировать шаг в виде строки в цифры</summary>
        public double? GetStep()
        {
            return double.TryParse(StepText, NumberStyles.Any, CultureInfo.CurrentCulture, out var step)
                ? step
                : (double?) null;
        }

        /// <summary>Проверка шага на корректность</summary>
        public bool IsValidStep()
        {
            if (AllowEmpty && string.IsNullOrWhiteSpace(StepText))
                return true;

            var step = GetStep();
            return step != null && step.Value > 0;
        }

        /// <summary>Установить коллекцию типов линий</summary>
        public void SetLineStyles(IEnumerable<GraphicsStyle> graphicStyles, ElementId defaultStyle)
        {
            _lineStyles.Clear();
            foreach (var graphicsStyle in graphicStyles)
            {
                _lineStyles.Add(new LineStyleViewModel(graphicsStyle));
            }

            SelectedLineStyle = _lineStyles.FirstOrDefault(i => i.LineStyle == defaultStyle) ??
                                _lineStyles.FirstOrDefault();
        }

        /// <summary>Закрыть окно</summary>
        public void Close(bool result)
        {
            _requestClose?.Invoke(this, new DialogCloseEventArgs(result));
        }
    }
}
