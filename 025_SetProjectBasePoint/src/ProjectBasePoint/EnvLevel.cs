/*
 * Holds a named item with a fixed id and a group name, plus two flags that raise PropertyChanged
 * only when their value actually changes, so a bound view can refresh them; Name and GroupName
 * raise no notification when set.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SetProjectBasePoint.ProjectBasePoint
{
    public class EnvLevel : INotifyPropertyChanged
    {
        private bool _isRowEnabled;

        private bool _isSelectable;

        public string Name { get; set; }
        public string Id { get; }
        public string GroupName { get; set; }

        public bool IsRowEnabled
        {
            get => _isRowEnabled;
            set
            {
                // Assigning the value the flag already holds raises nothing; for example, setting
                // true twice notifies only once.
                if (_isRowEnabled != value)
                {
                    _isRowEnabled = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool IsSelectable
        {
            get
            {
                return _isSelectable;
            }
            set
            {
                if(_isSelectable != value)
                {
                    _isSelectable = value;
                    OnPropertyChanged();
                }
            }
        }

        public EnvLevel(string name, string id, string groupName)
        {
            Name = name;
            Id = id;
            // The field starts false, so this raises the event, but no handler can be subscribed
            // yet.
            IsRowEnabled = true;
            GroupName = groupName;
            IsSelectable = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName supplies the calling property's name, such as "IsSelectable".
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
