using MatchSlope.Annotations;
using MatchSlope.Common;
using MatchSlope.Common.MultilangManagerNS;
using MatchSlope.MVVM.View;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MatchSlope.MVVM.VM
{
    /// <summary>
    /// ViewModel для окна предпросмотра выбора.
    /// </summary>
    public class ViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Событие изменения значения свойства.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Количество выбранных объектов.
        /// </summary>
        private int _elementCount;

        /// <summary>
        /// Представляет собой строку, в которой отображается количество выбранных объектов.
        /// </summary>
        private string _elemCountString;

        /// <summary>
        /// Текст пояснения.
        /// </summary>
        private string _labelText;

        /// <summary>
        /// Событие, по которому можно закрыть окно.
        /// </summary>
        public event EventHandler OnRequestClose;

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="labelText">Надпись в окне.</param>
        public ViewModel(string labelText)
        {
            LabelText = labelText;
            ElementCount = 0;
        }

        /// <summary>
        /// Содержит количество выбранных объектов и передает ее в строковое свойство ElemCountString.
        /// </summary>
        public int ElementCount
        {
            get =>  _elementCount;
            set
            {
                _elementCount = value;
                // Zero shows a localized "none" word instead of "0"; any other count is shown as a
                // number.
                ElemCountString = ElementCount == 0
                    ? CurrentLanguageService.GetText(MultiLangKey.StrNo)
                    : ElementCount.ToString();
                OnPropertyChanged(nameof(ElementCount));
            }
        }

        /// <summary>
        /// Свойствор для привязки команды к кнопке.
        /// </summary>
        public RelayCommand<ICloseable> ApplyCommand => new RelayCommand<ICloseable>(ApplyExecute, ApplyCanExecute);
    

        /// <summary>
        /// Свойствор для привязки команды к кнопке.
        /// </summary>
        public RelayCommand<ICloseable> CancelCommand => new RelayCommand<ICloseable>(CancelExecute);
       

        /// <summary>
        /// Текст пояснения в окне.
        /// </summary>
        public string LabelText
        {
            get => _labelText;
            set
            {
                _labelText = value;
                OnPropertyChanged(nameof(LabelText));
            }
        }

        /// <summary>
        /// Строка с количеством выбранных объектов.
        /// </summary>
        public string ElemCountString
        {
            get => _elemCountString;
            set
            {
                _elemCountString = value;
                OnPropertyChanged(nameof(ElemCountString));
            }
        }
        
        /// <summary>
        /// Метод, проверяющий, есть ли выделенные объекты.
        /// </summary>
        /// <param name="window">Окно, в котором работает метод.</param>
        /// <returns>Истина, если список объектов не пуст, ложь - в противном случае.</returns>
        private bool ApplyCanExecute(ICloseable window)
        {
            // Apply stays disabled until at least one element has been selected.
            return ElementCount > 0;
        }

        /// <summary>
        /// Метод отключения окна от основного цикла.
        /// </summary>
        /// <param name="window">Окно, в котором работает метод.</param>
        private void CancelExecute(ICloseable window)
        {
            // Which button was pressed is recorded before the Esc press, so whoever reacts to Esc
            // can tell apply from cancel.
            CurrentState.EscSender = EscSender.Cancel;
            // Sends an Esc key press; the sender recorded just above is what tells apply from
            // cancel.
            PressKey.Esc();
            if (window != null) window.Close();
        }

        /// <summary>
        /// Метод отключения окна от основного цикла.
        /// </summary>
        /// <param name="window">Окно, в котором работает метод.</param>
        private void ApplyExecute(ICloseable window)
        {
            CurrentState.EscSender = EscSender.Apply;
            PressKey.Esc();
            if (window != null) window.Close();
        }
         
        /// <summary>
        /// Свойство для завершения привязки событием.
        /// </summary>
        /// <param name="propertyName">Имя свойства.</param>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Метод для закрытия окна.
        /// </summary>
        public void CloseView()
        {
            // The window closes only if a subscriber is attached, which SelectionEvent adds when
            // it builds the window.
            this.OnRequestClose?.Invoke(this, new EventArgs());
        }

    }
}
