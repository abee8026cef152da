/*
 * Holds one entry of the text note type drop-down, pairing a type name with that type's element id
 * string. IsRowEnabled and IsSelectable both start true and notify bound controls when changed.
 * Name can change later but raises no notification.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ML.NewPickObjectAndOptionsBar.View.Entities
{
    public class clLineType : INotifyPropertyChanged
    {
        public clLineType(string Name, string Id)
        {
            this.Name = Name;
            this.Id = Id;
            this.IsRowEnabled = true;
            this.IsSelectable = true;
        }

        public string Name { get; set; }

        /// <summary>
        /// Fixed at construction. Stored selections are matched by Name, so Id is not used to find
        /// this entry again.
        /// </summary>
        public string Id { get; }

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
