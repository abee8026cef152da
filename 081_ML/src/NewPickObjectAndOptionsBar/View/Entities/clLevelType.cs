/*
 * Holds one row of the elevation-base drop-down: a display name, an id string and the group it is
 * shown under. The id is a StorageRelated constant for a fixed base, a level's element id, or
 * empty for a blank placeholder. IsRowEnabled and IsSelectable start true and raise
 * PropertyChanged when set; Name and GroupName raise nothing.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ML.NewPickObjectAndOptionsBar.View.Entities
{
    public class clLevelType : INotifyPropertyChanged
    {
        public clLevelType(string name, string id, string groupName)
        {
            this.Name = name;
            this.Id = id;
            this.GroupName = groupName;
            this.IsRowEnabled = true;
            this.IsSelectable = true;
        }

        public string Name { get; set; }

        /// <summary>
        /// Set only by the constructor; the stored selection is found again by comparing this
        /// string.
        /// </summary>
        public string Id { get; }

        public string GroupName { get; set; }

        private bool _isRowEnabled;

        public bool IsRowEnabled
        {
            get => _isRowEnabled;

            set
            {
                _isRowEnabled = value;
                OnPropertyChanged("IsRowEnabled");
            }
        }

        private bool _isSelectable;

        public bool IsSelectable
        {
            get => _isSelectable;

            set
            {
                _isSelectable = value;
                OnPropertyChanged("IsSelectable");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
