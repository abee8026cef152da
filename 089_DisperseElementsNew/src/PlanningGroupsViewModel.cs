using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Autodesk.Revit.DB;
using DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses;
using DisperseElementsNew.MVVM;
using DisperseElementsNew.MVVM.VM;

/// <summary>
/// Класс, отображающий название элемента распределения в визарде
/// </summary>
internal sealed class PlanningGroupsViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Stays false unless Apply runs, so a window closed any other way reads as not confirmed.
    /// </summary>
    public bool IsApplied;
    /// <summary>
    /// Коллекция всех названий элементов распределения плана 
    /// </summary>
    public ObservableCollection<ScatterProfile> PlangingGroups { get; set; } = new ObservableCollection<ScatterProfile>();
    /// <summary>
    /// Команда для обработки события отмены
    /// </summary>
    public RelayCommand<ICloseable> CancelCommand { get; set; }
    /// <summary>
    /// Команда для обработки события применения результата
    /// </summary>
    public RelayCommand<ICloseable> ApplyCommand { get; set; }
    
    public ScatterProfile SelectedGroup
    {
        get { return selectedGroup; }
        set
        {
            // Raising only on a real change avoids redundant notifications to the bound view.
            if (selectedGroup != value)
            {
                selectedGroup = value;
                RaisePropertyChanged("SelectedGroup");
            }
        }
    }

    ScatterProfile selectedGroup;

    /// <summary>
    /// Событие, что значение было свойство было изменено
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    
    /// <summary>
    /// Конструктор класса 
    /// </summary>
    /// <param name="doc">Документ RevitAPI</param>
    /// <param name="GroupNames">Названия всех элементов распределения</param>
    public PlanningGroupsViewModel(Document doc, List<ScatterProfile> GroupNames)
    {
        // The collection is rebuilt from the given list, replacing the empty one from the
        // initializer; a null list throws here.
        PlangingGroups = new ObservableCollection<ScatterProfile>(GroupNames);

        foreach (var group in PlangingGroups)
        {
            foreach (var type in group.Types)
            {
                // Null entries in a profile's type list are skipped; each remaining type is
                // refreshed against the open model before the list is shown.
                type?.Update(doc);
            }
        }
        CancelCommand = new RelayCommand<ICloseable>(Cancel);
        ApplyCommand = new RelayCommand<ICloseable>(Apply);
    }

    /// <summary>
    /// Функция, вызывающая событие изменения поля
    /// </summary>
    /// <param name="propertyName">Название измененного поля</param>
    protected void RaisePropertyChanged(string propertyName)
    {
        // Nothing is raised when no handler is attached.
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    
    /// <summary>
    /// Метод, обрабатывающий применение
    /// </summary>
    /// <param name="window">Закрываемое окно</param>
    private void Apply(ICloseable window)
    {
        IsApplied = true;
        // The flag is set before closing so that code running on close already sees the result.
        window?.Close();
    } 
    /// <summary>
    /// Метод, обрабатывающий отмену
    /// </summary>
    /// <param name="window">Закрываемое окно</param>
    private void Cancel(ICloseable window)
    {
        IsApplied = false;
        // Clearing the selection lets callers treat a null SelectedGroup as "nothing chosen" after
        // cancelling.
        SelectedGroup = null;
        window?.Close();
    }
}
