using System.ComponentModel;
using System.Runtime.CompilerServices;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Properties;
using PropertyChangedEventHandler = System.ComponentModel.PropertyChangedEventHandler;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddFaces.Down;

/// <summary>
/// View model for add faces downer window
/// </summary>
internal class AddFacesDownViewModel : INotifyPropertyChanged
{
    #region INotifyPropertyChanged implementation
    /// <summary>
    /// Базовое событие
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;
    /// <summary>
    /// Базовая реализация доступа к событию
    /// </summary>
    /// <param name="propertyName"></param>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null!)
    {
        // Raises PropertyChanged for the named property. With CallerMemberName, a setter can call
        // this with no argument and the name of the calling property is filled in at compile time.
        // The null-conditional invoke makes a call with no subscribers do nothing. The handler
        // list is read once, so a handler removed on another thread mid-call cannot cause a null
        // reference. Each call allocates new event args. Nothing checks that the name matches a
        // real property, so a wrong explicit name fails silently in bindings.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
    #region Main commands
    /// <summary>
    /// Команда undo downing points
    /// </summary>
    public RelayCommand UndoPointsCommand => new RelayCommand(UndoPoints, null);
    /// <summary>
    /// Команда insert downing points
    /// </summary>
    public RelayCommand InsertPointsCommand => new RelayCommand(InsertPoints, null);
    /// <summary>
    /// Остановка добавления точек для понижения рельефа
    /// </summary>
    /// <param name="obj"></param>
    private void InsertPoints(object obj)
    {
        //Присваиваем тип событию
        IoCContainer.CurrentState.PostAction = PostAction.AddFacesDownInsert;
        //Эмулируем нажатие
        IoCContainer.PressKey.Esc();
    }
    /// <summary>
    /// Отмена добавления точек для понижения рельефа
    /// </summary>
    /// <param name="obj"></param>
    private void UndoPoints(object obj)
    {
        //Присваиваем тип событию
        IoCContainer.CurrentState.PostAction = PostAction.AddFacesDownUndo;
        //Эмулируем нажатие
        IoCContainer.PressKey.Esc();
    }
    #endregion
}
