/*
 * Represents a Revit material as a bindable id and name pair, raising PropertyChanged when either
 * property is set.
 */
using Autodesk.Revit.DB;
using System.ComponentModel;

namespace ImportList.UI.Views.DataBaseView.ViewEntities
{
    public class EnvUIMaterial : INotifyPropertyChanged
    {
        private string name;
        private ElementId id;

        public EnvUIMaterial() { }


        public ElementId Id
        {
            set
            {
                id = value;
                OnPropertyChanged(nameof(Id));
            }

            get => id;
        }

        public string Name
        {
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
            }

            get => name;
        }

        /// <summary>
        /// The copy is filled through the fields, so it raises no change events, and it shares the
        /// same ElementId object as the source.
        /// </summary>
        public EnvUIMaterial Clone() => new EnvUIMaterial() { id = this.Id, name = this.Name };

        public event PropertyChangedEventHandler? PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
