/*
 * Row items for the line-type and base-level lists. Each holds a display name, an id string and
 * two flags; the flags start true and raise PropertyChanged whenever they are set, so bound rows
 * update.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace ML.NewPickObjectAndOptionsBar.View.Entities
{
    /// <summary>
    /// A base-level row whose GroupName is the label the list view groups rows by.
    /// </summary>
    public class clLevelType : INotifyPropertyChanged
    {
        private bool _isRowEnabled;
        private bool _isSelectable;

        public clLevelType(string name, string id, string groupName)
        {
            Name = name;
            Id = id;
            GroupName = groupName;
            IsRowEnabled = true;
            IsSelectable = true;
        }
        public string Name { get; set; }
        /// <summary>
        /// Id is fixed at construction and matched against stored ids; Name and GroupName can be
        /// reassigned but raise no change notification.
        /// </summary>
        public string Id { get; }
        public string GroupName { get; set; }
        public bool IsRowEnabled
        {
            get => _isRowEnabled;
            // Raises the event even when the value is unchanged.
            set
            {
                _isRowEnabled = value;
                OnPropertyChanged(nameof(IsRowEnabled));
            }
        }
        public bool IsSelectable
        {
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
            // The null-conditional call skips raising the event when nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A text note type row, like clLevelType but without a group.
    /// </summary>
    public class clLineType : INotifyPropertyChanged
    {
        private bool _isRowEnabled;
        private bool _isSelectable;

        public clLineType(string Name, string Id)
        {
            this.Name = Name;

            this.Id = Id;

            IsRowEnabled = true;
            IsSelectable = true;
        }
        public string Name { get; set; }
        public string Id { get; }
        public bool IsRowEnabled
        {
            get => _isRowEnabled;
            set
            {
                _isRowEnabled = value;
                OnPropertyChanged(nameof(IsRowEnabled));
            }
        }
        public bool IsSelectable
        {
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
