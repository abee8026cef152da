/*
 * Bindable row model for one built-in Revit parameter. It holds the parameter's name, group and
 * the user's text value, together with the workset, phase and comment choices offered to a bound
 * view. Setters of the selected workset, phase and comment, the written comment, the value and the
 * layer row raise PropertyChanged so bound controls refresh; the other properties do not notify.
 */
namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel {
    using InsertCivilData.Annotations;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using Autodesk.Revit.DB;
    using InsertCivilData.Annotations;
    using System.Runtime.CompilerServices;
    using View.Controls;

    public class RevitParameterInstance : INotifyPropertyChanged
    {
        public BuiltInParameter Parameter { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The display label is looked up from BuiltInGroup on every read, so BuiltInGroup must be
        /// set first.
        /// </summary>
        public string GroupName => LabelUtils.GetLabelForGroup(BuiltInGroup);
        public ForgeTypeId BuiltInGroup { get; set; }
        public Workset SelectedWorkSet { get; set; }
        
        /// <summary>
        /// Reads Value as an element id: "123" maps to id 123, while empty or non-integer text such
        /// as "12a" gives InvalidElementId.
        /// </summary>
        public ElementId ElementId => string.IsNullOrEmpty(Value) || !int.TryParse(Value, out _) ? ElementId.InvalidElementId : new ElementId(System.Convert.ToInt64(Value));

        public ObservableCollection<Workset> WorksetItems { get; set; }
        public ObservableCollection<Phase> PhaseItems { get; set; }
        public ObservableCollection<string> CommentItems { get; set; }

        private Workset _selectedWorkset;
        public Workset SelectedWorkset
        {
            get => _selectedWorkset;
            set
            {
                _selectedWorkset = value;
                OnPropertyChanged(nameof(SelectedWorkset));
            }
        }

        private Phase _selectedPhase;
        public Phase SelectedPhase
        {
            get => _selectedPhase;
            set
            {
                _selectedPhase = value;
                OnPropertyChanged(nameof(SelectedPhase));
            }
        }

        private string _selectedComment;
        public string SelectedComment
        {
            get => _selectedComment;
            set
            {
                _selectedComment = value;
                OnPropertyChanged(nameof(SelectedComment));
            }
        }

        private string _writtenComment;
        public string WrittenComment
        {
            get => _writtenComment;
            set
            {
                _writtenComment = value;
                OnPropertyChanged(nameof(WrittenComment));
            }
        }

        private string _value;
        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        private ShowLayerRow _showLayerRow;
        public ShowLayerRow ShowLayerRow
        {
            get => _showLayerRow;

            set
            {
                _showLayerRow = value;
                OnPropertyChanged(nameof(ShowLayerRow));
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name when none is passed; the setters
        /// here pass it explicitly with nameof.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
