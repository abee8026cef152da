/*
 * Bindable pair of a Revit element id and a display name, filled by ToRevitTypeEntity for filled
 * region types. Each setter raises PropertyChanged under its own property name, so a bound list
 * refreshes just that field.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace TreeAreaOutline.Entities
{
    public class EnvRevitType : INotifyPropertyChanged
    {
        private ElementId _id;
        private string _name;
        public EnvRevitType()
        {
            //Empty
        }

        public ElementId Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
