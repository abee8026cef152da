/*
 * Backs the modeless selection prompt. It exposes the prompt text and the number of selected
 * elements, and provides Apply and Cancel commands. ElementCount is pushed from outside through
 * ViewModelManager.SetCount. Apply and Cancel record the chosen button in CurrentState.EscSender,
 * send an Esc key press and close the window passed as parameter. CloseView raises OnRequestClose,
 * which SelectionEvent wires to closing the window.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;
using MatchSlope.Annotations;
using MatchSlope.Common;
using MatchSlope.MVVM.View;

namespace MatchSlope.MVVM.VM;

public class ViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;
    
    private int elementCount;
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => 
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    public event EventHandler OnRequestClose;
    private string elemCountString;
    private string labelText;

    /// <summary>
    /// Кол-во выбранных элементов в Ревите
    /// </summary>
    public int ElementCount
    {
        get => elementCount;
        set
        {
            elementCount = value;
            // For example, 0 shows the localized StrNo text and 3 shows "3"; the ElemCountString
            // setter raises its own change notification.
            ElemCountString = ElementCount == 0 ? LocalizationHelper.GetText(Common.MultilangManagerNS.MultiLangKey.StrNo) : ElementCount.ToString();
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Применить
    /// </summary>
    public RelayCommand<ICloseable> ApplyCommand
        => new RelayCommand<ICloseable>(OnApply, CanApply);
    
    /// <summary>
    /// Отмена
    /// </summary>
    public RelayCommand<ICloseable> CancelCommand
        => new RelayCommand<ICloseable>(OnCancel);
    
    /// <summary>
    /// Assigning through the properties makes both LabelText and ElemCountString raise change
    /// notifications.
    /// </summary>
    public ViewModel(string labelText)
    {
        LabelText = labelText;
        ElementCount = 0;
    }

    /// <summary>
    /// Видимость кнопки подтвердить
    /// </summary>
    private bool CanApply(ICloseable obj)
    {
        // Apply is enabled only when at least one element is selected; WPF re-checks this through
        // RequerySuggested.
        return ElementCount > 0;
    }

    private void OnCancel(ICloseable obj)
    {
        // EscSender is set before the Esc press so code reacting to the key can tell Cancel from
        // Apply.
        CurrentState.EscSender = EscSender.Cancel;
        PressKey.Esc();

        if (obj != null)
            obj.Close();
    }

    private void OnApply(ICloseable obj)
    {
        CurrentState.EscSender = EscSender.Apply;
        PressKey.Esc();

        if (obj != null)
            obj.Close();
    }
    
    /// <summary>
    /// Текст подсказки
    /// </summary>
    public string LabelText
    {
        get => labelText;
        set
        {
            labelText = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Визуальное представление кол-ва выбранных элементов
    /// </summary>
    public string ElemCountString
    {
        get => elemCountString;
        set
        {
            elemCountString = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Закрыть окно
    /// </summary>
    public void CloseView()
    {
        // Nothing happens if no window has subscribed.
        OnRequestClose?.Invoke(this, new EventArgs());
    }
}
