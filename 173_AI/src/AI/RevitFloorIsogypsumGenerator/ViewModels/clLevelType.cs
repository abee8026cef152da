using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AI.RevitFloorIsogypsumGenerator.ViewModels
{
    public class clLevelType : INotifyPropertyChanged
    {
        private bool _isRowEnabled;  // новое свойство для управления доступностью строки
        private bool _isSelectable;  // новое свойство для управления возможностью выделения

        /// <summary>
        /// New rows start enabled and selectable; Id is fixed here, while Name and GroupName can
        /// change later without raising PropertyChanged.
        /// </summary>
        public clLevelType(string name, string id, string groupName)
        {
            Name = name;
            Id = id;
            GroupName = groupName;
            IsRowEnabled = true;  // по умолчанию строка доступна
            IsSelectable = true;  // по умолчанию строку можно выделять
        }

        public string Name { get; set; }
        public string Id { get; }
        public string GroupName { get; set; }

        // Новое свойство для управления доступностью строки
        public bool IsRowEnabled
        {
            // Setting this raises PropertyChanged even if the value is unchanged, so bound views
            // refresh on every assignment.
            get => _isRowEnabled;
            set
            {
                _isRowEnabled = value;
                OnPropertyChanged(nameof(IsRowEnabled));
            }
        }

        // Новое свойство для управления возможностью выделения строки
        public bool IsSelectable
        {
            // Raises PropertyChanged on every set, including the initial one in the constructor,
            // before any listener can be attached.
            get => _isSelectable;
            set
            {
                _isSelectable = value;
                OnPropertyChanged(nameof(IsSelectable));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
