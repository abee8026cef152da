/*
 * Item of the base level dropdown. Name is the label shown, Id is the key stored and matched (a
 * level's element id string, or a fixed token for the non-level entries), and GroupName is the
 * heading the list view groups it under.
 */
using Autodesk.Revit.DB;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ML2.NewPickObjectAndOptionsBar.View.Entities
{
    public class clLevelType : INotifyPropertyChanged
    {
        public clLevelType(string name, string id, string groupName)
        {
            Name = name;
            Id = id;
            GroupName = groupName;
            // Both flags start true, and each setter below raises PropertyChanged on every
            // assignment, even when the value does not change.
            IsRowEnabled = true;
            IsSelectable = true;
        }

        public string Name { get; set; }
        /// <summary>
        /// Has no setter, so the stored-selection key is fixed at construction.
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
