/*
 * Represents one category row for binding, holding a name, element id and built-in category, and
 * notifies bound views when its enabled or selectable flag changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using InsertCivilData.Annotations;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    public class CategoryInstance : INotifyPropertyChanged
    {
        #region Public Properties

        public CategoryInstance(string name, ElementId elementId, BuiltInCategory buildInCategory)
        {
            // With a null name the constructor returns early, so Name and ElementId stay null,
            // both flags stay false and BuildInCategory keeps the enum's default value.
            if (Equals(name, null)) return;

            Name = name;
            ElementId = elementId;
            BuildInCategory = buildInCategory;
            IsRowEnabled = true;
            IsSelectable = true;
        }

        /// <summary>
        /// Only IsRowEnabled and IsSelectable raise PropertyChanged; changes to these three
        /// auto-properties are not reported to bindings.
        /// </summary>
        public string Name { get; set; }
        public ElementId ElementId { get; set; }
        public BuiltInCategory BuildInCategory { get; set; }

        private bool _isRowEnabled;

        public bool IsRowEnabled
        {
            get => _isRowEnabled;
            set
            {
                _isRowEnabled = value;
                // The name is passed explicitly instead of using the CallerMemberName default, so
                // it must match the property name for bindings to update.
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

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
