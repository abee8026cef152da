/*
 * Base contract for view models that raise property change notifications through a caller-invoked
 * method.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ML.NewPickObjectAndOptionsBar.View.ViewModels
{
    /// <summary>
    /// Базовый интерфейс модели представления
    /// </summary>
    public interface IViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Redeclared with new, so it hides the event inherited from INotifyPropertyChanged.
        /// </summary>
        new event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// When called without an argument, name receives the calling member's name.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string? name = null);
    }
}
