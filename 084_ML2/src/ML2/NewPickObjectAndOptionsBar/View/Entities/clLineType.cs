/*
 * Item of the text note type dropdown, holding the type's name and element id string. The read
 * code matches stored and selected types by Name, not Id.
 */
using Autodesk.Revit.DB;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ML2.NewPickObjectAndOptionsBar.View.Entities
{
    public class clLineType : INotifyPropertyChanged
    {
        public clLineType(string Name, string Id)
        {
            this.Name = Name;
            this.Id = Id;
            // Both flags start true. Their setters raise PropertyChanged on every assignment, even
            // when the value is unchanged.
            IsRowEnabled = true;
            IsSelectable = true;
        }

        public string Name { get; set; }
        /// <summary>
        /// Holds the invalid element id string for the blank mixed-selection entry.
        /// </summary>
        public string Id { get; }

        private bool _isRowEnabled;
        public bool IsRowEnabled
        {
            get => _isRowEnabled;
            set
            {
                _isRowEnabled = value;
                OnPropertyChanged(nameof(IsRowEnabled));
            }
        }

        private bool _isSelectable;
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
