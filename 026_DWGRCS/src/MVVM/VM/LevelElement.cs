/*
 * Captures a Revit Level's name and id for a list row, with enabled and selectable flags that
 * raise PropertyChanged when set. A null level leaves Name and ElementId null and both flags
 * false.
 */
using System.ComponentModel;
using Autodesk.Revit.DB;
using DWGRCS.Annotations;

namespace DWGRCS.MVVM.VM
{
    public class LevelElement : INotifyPropertyChanged
    {
        public LevelElement(Level level)
        {
            if (level != null)
            {
                // Name is read once here, so a later rename of the level does not change it;
                // ElementId has no setter and stays fixed after construction.
                Name = level.Name;
                ElementId = level.Id;
                IsRowEnabled = true;
                IsSelectable = true;
            }
        }

        public string Name { get; set; }
        public ElementId ElementId { get; }
        private bool _isRowEnabled;
        public bool IsRowEnabled
        {
            get
            {
                return _isRowEnabled;
            }
            set
            {
                // During construction no subscriber exists yet, so the ?. in OnPropertyChanged
                // skips the invoke.
                _isRowEnabled = value; 
                OnPropertyChanged(A_0.R());
            }
        }
        private bool _isSelectable;
        public bool IsSelectable
        {
            get
            {
                return _isSelectable;
            }
            set
            {
                _isSelectable = value; 
                OnPropertyChanged(A_0.S());
            }
        }

        /// <summary>
        /// Событие вызываемое при изменении свойств
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Вызов события для списка свойств объекта
        /// </summary>
        /// <param name="propertyName">Название свойств</param>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged( [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    
}
