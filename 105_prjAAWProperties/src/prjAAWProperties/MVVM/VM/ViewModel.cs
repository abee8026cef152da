/*
 * Provides the WPF view model for the wall approximation settings window, along with its combo
 * item type and two ICommand relays. Every data setter sets
 * ApplicationState.IsViewModelInitialized to true, and the Apply command requires that flag.
 * Validation runs through IDataErrorInfo: the indexer parses bound text with clOldConnector
 * against the document units and paints the matching Brush property. CanApplyWin then reads those
 * brushes back by reflection. Apply and Finish fill ViewModelManager through its getters, call
 * SaveToStorage and post Escape to Revit; Finish and Cancel also close the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Revit.DB;
using prjAAWProperties.Common;

namespace prjAAWProperties.MVVM.VM;

/// <summary>
/// Pairs a JoinStatusType with its localized label. The view model decides joined or not by
/// comparing Name with the localized rbIsJoinedYes text, so the two localized labels must differ.
/// </summary>
public class ComboBoxItem
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _name;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private JoinStatusType _type;

    public ComboBoxItem(JoinStatusType type)
    {
        Type = type;
        Name = GetStatusName(type);
    }

    public string Name
    {
        get => _name;
        set => _name = value;
    }

    public JoinStatusType Type
    {
        get => _type;
        set => _type = value;
    }

    private string GetStatusName(JoinStatusType type)
    {
        // Allow maps to the rbIsJoinedYes text; every other JoinStatusType value maps to
        // rbIsJoinedNo.
        return type == JoinStatusType.Allow ? LanguageLoader.Localize("rbIsJoinedYes") : LanguageLoader.Localize("rbIsJoinedNo");
    }
}


/// <summary>
/// Wraps delegates as an ICommand; a null canExecute makes the command always executable.
/// CanExecuteChanged is forwarded to CommandManager.RequerySuggested, so WPF re-queries CanExecute
/// on its own input events.
/// </summary>
public class RelayCommand : ICommand
{
    private readonly Action<object> executeAction;
    private readonly Func<object, bool> canExecuteAction;

    public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
    {
        executeAction = execute;
        canExecuteAction = canExecute;
    }

    public event EventHandler CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    public bool CanExecute(object parameter)
    {
        return canExecuteAction == null || canExecuteAction(parameter);
    }

    public void Execute(object parameter)
    {
        executeAction(parameter);
    }
}




/// <summary>
/// The parameter is cast to T in both CanExecute and Execute, so a command parameter of another
/// type throws InvalidCastException. A null execute delegate is rejected with
/// ArgumentNullException.
/// </summary>
public class RelayCommand<T> : ICommand
{
    private readonly Predicate<T> canExecuteAction2;
    private readonly Action<T> executeAction2;

    public RelayCommand(Action<T> execute) : this(execute, null)
    {
        executeAction2 = execute;
    }

    public RelayCommand(Action<T> execute, Predicate<T> canExecute)
    {
        if (execute == null)
        {
            throw new ArgumentNullException(nameof(execute));
        }
        executeAction2 = execute;
        canExecuteAction2 = canExecute;
    }

    public bool CanExecute(object parameter)
    {
        return canExecuteAction2 == null || canExecuteAction2((T)parameter);
    }

    public void Execute(object parameter)
    {
        executeAction2((T)parameter);
    }

    public event EventHandler CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }
}


public class ViewModel : INotifyPropertyChanged, IDataErrorInfo
{
    private readonly Document _doc;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private PropertyChangedEventHandler _PropertyChanged;

    /// <summary>
    /// Built in the constructor and exposed read-only through
    /// ChangeTextToExternalUnitFormatCommand; it reformats all three text fields.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly RelayCommand _changeTextToExternalUnitFormatCommand;

    #region Поля

    private string _maximumWallLength;
    private string _secondHordeLength;
    private string _rotateAngle;
    private List<ComboBoxItem> _comboBoxItems;

    private ComboBoxItem _selectedItem;

    #endregion

    #region Commands

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EventHandler _onRequestClose;

    #region Свойства

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RelayCommand<ICloseable> _applyCommand;

    public RelayCommand<ICloseable> ApplyCommand
    {
        get => _applyCommand;
        set => _applyCommand = value;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RelayCommand<ICloseable> _cancelCommand;

    public RelayCommand<ICloseable> CancelCommand
    {
        get => _cancelCommand;
        set => _cancelCommand = value;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RelayCommand<ICloseable> _finishCommand;

    public RelayCommand<ICloseable> FinishCommand
    {
        get => _finishCommand;
        set => _finishCommand = value;
    }

    #endregion

    #endregion

    #region Полей

    private bool _isEnableSecondHordeLength;
    private bool _isMergeHords;


    private SolidColorBrush _maximumWallLengthBrush;
    private SolidColorBrush _secondHordeLengthBrush;
    private SolidColorBrush _rotateAngleBrush;

    #endregion

    #region Свойств

    /// <summary>
    /// Like every data setter here, it sets IsViewModelInitialized, which Apply requires.
    /// SelectedItem also writes this backing field directly.
    /// </summary>
    public bool IsEnableSecondHordeLength
    {
        get => _isEnableSecondHordeLength;
        set
        {
            _isEnableSecondHordeLength = value;
            ApplicationState.IsViewModelInitialized = true;
            OnPropertyChanged(nameof(IsEnableSecondHordeLength));
        }
    }

    public bool IsMergeHords
    {
        get => _isMergeHords;
        set
        {
            _isMergeHords = value;
            ApplicationState.IsViewModelInitialized = true;
            OnPropertyChanged(nameof(IsMergeHords));
        }
    }

    public string MaximumWallLength
    {
        get => _maximumWallLength;
        set
        {
            _maximumWallLength = value;
            ApplicationState.IsViewModelInitialized = true;
            OnPropertyChanged(nameof(MaximumWallLength));
        }
    }

    public string SecondHordeLength
    {
        get => _secondHordeLength;
        set
        {
            _secondHordeLength = value;
            ApplicationState.IsViewModelInitialized = true;
            OnPropertyChanged(nameof(SecondHordeLength));
        }
    }

    public string RotateAngle
    {
        get => _rotateAngle;
        set
        {
            _rotateAngle = value;
            ApplicationState.IsViewModelInitialized = true;
            OnPropertyChanged(nameof(RotateAngle));
        }
    }

    public List<ComboBoxItem> ComboBoxItems
    {
        get => _comboBoxItems;
        set
        {
            _comboBoxItems = value;
            ApplicationState.IsViewModelInitialized = true;
            OnPropertyChanged(nameof(ComboBoxItems));
        }
    }

    /// <summary>
    /// Enables the second length field exactly when the chosen label differs from the localized yes
    /// text; for example, the rbIsJoinedNo item enables it. It writes the backing field directly
    /// and raises notifications for that flag and for SecondHordeLength. The new item must not be
    /// null, because its Name is read at once.
    /// </summary>
    public ComboBoxItem SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            _isEnableSecondHordeLength = SelectedItem.Name != LanguageLoader.Localize("rbIsJoinedYes");
            ApplicationState.IsViewModelInitialized = true;
            OnPropertyChanged(nameof(SelectedItem));
            OnPropertyChanged(nameof(SecondHordeLength));
            OnPropertyChanged(nameof(IsEnableSecondHordeLength));
        }
    }

    /// <summary>
    /// SetColorForError writes this through reflection, matching the name pattern property name +
    /// "Brush"; renaming either side stops the colouring for that field.
    /// </summary>
    public SolidColorBrush MaximumWallLengthBrush
    {
        get => _maximumWallLengthBrush;
        set
        {
            _maximumWallLengthBrush = value;
            OnPropertyChanged(nameof(MaximumWallLengthBrush));
        }
    }

    public SolidColorBrush SecondHordeLengthBrush
    {
        get => _secondHordeLengthBrush;
        set
        {
            _secondHordeLengthBrush = value;
            OnPropertyChanged(nameof(SecondHordeLengthBrush));
        }
    }

    public SolidColorBrush RotateAngleBrush
    {
        get => _rotateAngleBrush;
        set
        {
            _rotateAngleBrush = value;
            OnPropertyChanged(nameof(RotateAngleBrush));
        }
    }

    #endregion

    public ViewModel(Document doc1)
    {
        _doc = doc1;
        // Apply uses CanApplyMacro, which needs an edit since the last Apply. Finish uses
        // CanApplyWin, which needs only valid data, and Cancel has no condition.
        ApplyCommand = new RelayCommand<ICloseable>(ApplyWin, CanApplyMacro);
        CancelCommand = new RelayCommand<ICloseable>(CancelWin);
        FinishCommand = new RelayCommand<ICloseable>(FinishWin, CanApplyWin);

        ComboBoxItems = Enum.GetValues(typeof(JoinStatusType))
            .Cast<JoinStatusType>()
            .ToList().Select(p => new ComboBoxItem(p)).ToList();
        // Assigning ComboBoxItems and SelectedItem both set IsViewModelInitialized, so Apply is
        // available right after construction once the fields validate.
        if (ComboBoxItems.Any()) SelectedItem = ComboBoxItems[0];

        _changeTextToExternalUnitFormatCommand = new RelayCommand(ChangeTextToExternalUnitFormat);
    }

    /// <summary>
    /// True only when all three texts parse, the lengths with unit 0 and the angle with unit 1, and
    /// none of the three brushes is PaleVioletRed. Brushes start null, which counts as no error, so
    /// the brush check reflects only fields the indexer has already validated.
    /// </summary>
    private bool CanApplyWin(ICloseable window)
    {
        return IsValidData(MaximumWallLength, 0) &&
               IsValidData(SecondHordeLength, 0) &&
               IsValidData(RotateAngle, 1) &&
               GetColorForError(nameof(MaximumWallLengthBrush)) != Brushes.PaleVioletRed &&
               GetColorForError(nameof(SecondHordeLengthBrush)) != Brushes.PaleVioletRed &&
               GetColorForError(nameof(RotateAngleBrush)) != Brushes.PaleVioletRed;
    }

    /// <summary>
    /// ApplyWin resets IsViewModelInitialized and only the data setters set it again, so Apply
    /// re-enables only after a field changes.
    /// </summary>
    private bool CanApplyMacro(ICloseable window)
    {
        return ApplicationState.IsViewModelInitialized && CanApplyWin(window);
    }

    /// <summary>
    /// CurrentState is already Cancel when Escape is posted to Revit; a null window only skips the
    /// close.
    /// </summary>
    private void CancelWin(ICloseable window)
    {
        ApplicationState.CurrentState = State.Cancel;
        PressKey.CancelSelection();
        window?.Close();
    }

    /// <summary>
    /// Transfers the same settings as ApplyWin, but the state becomes Finish and the window closes.
    /// Joined is decided by comparing the selected label with the localized yes text.
    /// </summary>
    private void FinishWin(ICloseable window)
    {
        ViewModelManager.IsJoined = SelectedItem.Name == LanguageLoader.Localize("rbIsJoinedYes");
        ViewModelManager.SegmentLength = ViewModelManager.GetFeetHordeLength();
        ViewModelManager.Spacing = ViewModelManager.GetFeetSecondHordeLength();
        ViewModelManager.RotateAngle = ViewModelManager.GetRotateAngle();
        ViewModelManager.ConnectShortSegments = ViewModelManager.GetIsMergeHords();
        ViewModelManager.SaveToStorage();
        
        ApplicationState.CurrentState = State.Finish;
        PressKey.CancelSelection();
        window?.Close();
    }

    /// <summary>
    /// Saves the settings and posts Escape while leaving the window open. Resetting
    /// IsViewModelInitialized disables Apply until a field changes again.
    /// </summary>
    private void ApplyWin(ICloseable window)
    {
        ViewModelManager.IsJoined = SelectedItem.Name == LanguageLoader.Localize("rbIsJoinedYes");
        ViewModelManager.SegmentLength = ViewModelManager.GetFeetHordeLength();
        ViewModelManager.Spacing = ViewModelManager.GetFeetSecondHordeLength();
        ViewModelManager.RotateAngle = ViewModelManager.GetRotateAngle();
        ViewModelManager.ConnectShortSegments = ViewModelManager.GetIsMergeHords();
        ViewModelManager.SaveToStorage();


        ApplicationState.CurrentState = State.Apply;
        ApplicationState.IsViewModelInitialized = false;
        PressKey.CancelSelection();
    }

    /// <summary>
    /// Subscribes without a lock: the combined delegate is published with
    /// Interlocked.CompareExchange. The loop retries when another thread replaced _PropertyChanged
    /// between the read and the exchange, so concurrent add or remove calls never lose a handler.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            PropertyChangedEventHandler handler = _PropertyChanged;
            PropertyChangedEventHandler comparand;
            do
            {
                comparand = handler;
                PropertyChangedEventHandler value2 =
                    (PropertyChangedEventHandler)Delegate.Combine(comparand, value);
                handler = Interlocked.CompareExchange(ref _PropertyChanged, value2, comparand);
            } while (handler != comparand);
        }
        remove
        {
            PropertyChangedEventHandler handler = _PropertyChanged;
            PropertyChangedEventHandler comparand;
            do
            {
                comparand = handler;
                PropertyChangedEventHandler value2 =
                    (PropertyChangedEventHandler)Delegate.Remove(comparand, value);
                handler = Interlocked.CompareExchange(ref _PropertyChanged, value2, comparand);
            } while (handler != comparand);
        }
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        _PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Invokes the OnRequestClose handlers with this view model as sender; a handler must be
    /// subscribed beforehand because _onRequestClose is invoked directly.
    /// </summary>
    public void CloseView()
    {
        _onRequestClose(this, new EventArgs());
    }

    public RelayCommand ChangeTextToExternalUnitFormatCommand => _changeTextToExternalUnitFormatCommand;

    /// <summary>
    /// Rewrites each field in the document's display unit format via clOldConnector. Commas become
    /// dots for the two lengths only, while the angle text passes unchanged. Each assignment raises
    /// a notification and sets IsViewModelInitialized.
    /// </summary>
    public void ChangeTextToExternalUnitFormat()
    {
        clOldConnector man = new clOldConnector(_doc);
        MaximumWallLength = man.ChangeTextToExternalUnitFormat(MaximumWallLength.Replace(',', '.'),
            _doc.GetUnits(),
            InternalUnitType.Length);
        SecondHordeLength = man.ChangeTextToExternalUnitFormat(SecondHordeLength.Replace(',', '.'),
            _doc.GetUnits(),
            InternalUnitType.Length);
        RotateAngle = man.ChangeTextToExternalUnitFormat(RotateAngle,
            _doc.GetUnits(),
            InternalUnitType.Angle);
    }

    private void ChangeTextToExternalUnitFormat(object parameter)
    {
        ChangeTextToExternalUnitFormat();
    }

    #region RequestClose [event]

    /// <summary>
    ///     Raised when this workspace should be removed from the UI.
    /// </summary>
    public event EventHandler OnRequestClose
    {
        // Uses the same compare-exchange retry as PropertyChanged.
        add
        {
            EventHandler handler = _onRequestClose;
            EventHandler comparand;
            do
            {
                comparand = handler;
                EventHandler value2 = (EventHandler)Delegate.Combine(comparand, value);
                handler = Interlocked.CompareExchange(ref _onRequestClose, value2, comparand);
            } while (handler != comparand);
        }
        remove
        {
            EventHandler handler = _onRequestClose;
            EventHandler comparand;
            do
            {
                comparand = handler;
                EventHandler value2 = (EventHandler)Delegate.Remove(comparand, value);
                handler = Interlocked.CompareExchange(ref _onRequestClose, value2, comparand);
            } while (handler != comparand);
        }
    }

    #endregion

    #region IsDataValid

    /// <summary>
    /// Проверка валидности вводимых данных.
    /// </summary>
    /// <param name="sValue">Вводимая строка.</param>
    /// <param name="myUnit">Юнит.</param>
    /// <returns>Результат.</returns>
    public bool IsValidData(string sValue, int myUnit)
    {
        // Null, empty or whitespace text is invalid before any parsing; otherwise the text is
        // valid when GetValidData returns a number.
        if (string.IsNullOrWhiteSpace(sValue)) return false;
        sValue = UnitConversion.NormalizeDecimalSeparator(sValue);
        double? value = GetValidData(sValue, myUnit);
        return value != null;
    }

    /// <summary>
    /// Проверка вводимых данных.
    /// </summary>
    /// <param name="sValue">Вводимая строка.</param>
    /// <param name="myUnit">Юнит.</param>
    /// <returns>Преобразованное в дабл значение.</returns>
    public double? GetValidData(string sValue, int myUnit)
    {
        // Returns null while the document is closed or otherwise invalid, so every field reports
        // invalid in that state.
        if (!_doc.IsValidObject) return null;
        clOldConnector man = new clOldConnector(_doc);
        // The text is reformatted to the document's unit format before TryParse reads it back.
        // myUnit is cast to InternalUnitType, with 0 used here for lengths and 1 for the rotation
        // angle.
        sValue = man.ChangeTextToExternalUnitFormat(sValue.Replace(',', '.'),
            _doc.GetUnits(), (InternalUnitType)myUnit);

        double result = 0;
        bool isSuccess = man.TryParse(sValue,
            _doc.GetUnits(), (InternalUnitType)myUnit, ref result);
        return isSuccess ? result : null;
    }

    #endregion

    #region DataErrorInfo

    /// <summary>
    /// Reports no object-level error; only the indexer's per-property messages reach the view.
    /// </summary>
    public string Error => null;

    /// <summary>
    /// WPF calls this for each bound property name. MaximumWallLength is always passed as the
    /// property subject to the minimum, so only that field gets the CentimetersToFeet(22) floor.
    /// Returns an empty string when valid, otherwise a localized warning.
    /// </summary>
    public string this[string columnName]
    {
        get
        {
            string value = string.Empty;
            IsValidData(columnName,
                nameof(MaximumWallLength),
                out value);
            return value;
        }
    }

    #endregion

    #region Методы

    /// <summary>
    /// Finds the public property named value + "Brush" and sets it; for example, "RotateAngle"
    /// gives RotateAngleBrush. Setting it raises that property's notification, and no match changes
    /// nothing.
    /// </summary>
    private void SetColorForError(string value, SolidColorBrush color)
    {
        PropertyInfo[] properties = this.GetType().GetProperties();
        for (int i = 0; i < properties.Length; i++)
        {
            if (properties[i].Name == value + "Brush")
            {
                properties[i].SetValue(this, color);
                break;
            }
        }
    }

    /// <summary>
    /// Reads a property by name and returns it as text; an unknown name gives an empty string,
    /// which then fails validation.
    /// </summary>
    private string GetValueByName(string value)
    {
        PropertyInfo[] properties = this.GetType().GetProperties();
        for (int i = 0; i < properties.Length; i++)
        {
            if (properties[i].Name == value)
            {
                return properties[i].GetValue(this).ToString();
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns the brush property named value, or White when no property has that name.
    /// </summary>
    private SolidColorBrush GetColorForError(string value)
    {
        PropertyInfo[] properties = this.GetType().GetProperties();
        for (int i = 0; i < properties.Length; i++)
        {
            if (properties[i].Name == value)
            {
                return (SolidColorBrush)properties[i].GetValue(this);
            }
        }

        return Brushes.White;
    }

    #endregion

    #region Методы валидации

    /// <summary>
    /// Проверяет вводимые значения
    /// </summary>
    /// <param name="value">Имя свойства для проверки</param>
    /// <param name="errorValue">Имя свойства с проверкой минимальной длины</param>
    /// <param name="innerError">Сообщение об ошибке</param>
    /// <returns>Наличие ошибки при вводе</returns>
    private bool IsValidData(string value, string errorValue, out string innerError)
    {
        // Returns true when the field has an error and false when it is valid. Checks run in
        // order: parse, the minimum for errorValue, then the spacing bound for SecondHordeLength.
        // The first failure sets innerError, paints the brush PaleVioletRed and stops; success
        // clears the message and paints White.
        int myUnit = 0;
        if (value == nameof(RotateAngle))
        {
            myUnit = 1;
        }

        string changeStr = GetValueByName(value);
        if (!IsValidData(changeStr, myUnit))
        {
            innerError = LanguageLoader.Localize("warnIncorrect");
            SetColorForError(value, Brushes.PaleVioletRed);
            return true;
        }

        double myValue = 0;
        clOldConnector man = new clOldConnector(_doc);
        // The parse result is not rechecked because the same text already passed IsValidData
        // above.
        man.TryParse(changeStr.Replace(',', '.'),
            _doc.GetUnits(), (InternalUnitType)myUnit, ref myValue);

        if (value == errorValue)
        {
            // Only the field named by errorValue must reach the CentimetersToFeet(22) minimum; any
            // lower value, including zero or a negative one, is an error.
            if (myValue < UnitConversion.CentimetersToFeet(22))
            {
                innerError = LanguageLoader.Localize("warnIncorrect");
                SetColorForError(value, Brushes.PaleVioletRed);
                return true;
            }
        }

        if (value == nameof(SecondHordeLength))
        {
            // myValue is overwritten with the maximum length here, so the comparison below uses
            // the two fields' values instead of the value validated above.
            man.TryParse(MaximumWallLength.Replace(',', '.'),
                _doc.GetUnits(), (InternalUnitType)myUnit, ref myValue);

            double myValue2 = 0;
            man.TryParse(SecondHordeLength.Replace(',', '.'),
                _doc.GetUnits(), (InternalUnitType)myUnit, ref myValue2);

            // A negative spacing is allowed only while its magnitude does not exceed the maximum
            // length. With maximum 3 and spacing -2 the check passes; with spacing -4 it fails
            // with warnInvalidSpacing. Zero or positive spacing skips the check.
            if (myValue2 < 0)
            {
                if (Math.Abs(myValue2) > myValue)
                {
                    innerError = LanguageLoader.Localize("warnInvalidSpacing");
                    SetColorForError(value, Brushes.PaleVioletRed);
                    return true;
                }
            }
        }

        innerError = string.Empty;
        SetColorForError(value, Brushes.White);
        return false;
    }

    #endregion
    
    
}
