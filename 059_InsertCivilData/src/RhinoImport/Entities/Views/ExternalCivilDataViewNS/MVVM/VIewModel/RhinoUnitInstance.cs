/*
 * Bindable row for a named unit. Its enabled and selectable flags raise PropertyChanged when set,
 * so a bound list can refresh the row's state.
 */
namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    using InsertCivilData.Annotations;
    using System.ComponentModel;
    using InsertCivilData.Annotations;
    using System.Runtime.CompilerServices;

    public class RhinoUnitInstance : INotifyPropertyChanged
    {
        private bool _isRowEnabled;
        private bool _isSelectable;

        /// <summary>
        /// Only a non-null name sets Name and turns both flags on; with null, Name stays null and
        /// both flags stay false.
        /// </summary>
        public RhinoUnitInstance(string name)
        {

            if (name is { })
            {

                Name = name;
                IsRowEnabled = true;
                IsSelectable = true;
            }
        }


        public string Name { get; set; }


        /// <summary>
        /// Each setter notifies even when the new value equals the old one.
        /// </summary>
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
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
