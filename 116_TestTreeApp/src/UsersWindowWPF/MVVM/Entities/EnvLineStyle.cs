/*
 * A bindable line style made of an element id and a name. Each setter raises PropertyChanged so
 * that WPF views update.
 */
using Autodesk.Revit.DB;

using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace TestTreeApp.UsersWindowWPF.MVVM.Entities
{
    public class EnvLineStyle : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
 

        private ElementId id;
        public ElementId Id
        {
            get => id;
            set
            {
                id = value;
                // The event is raised on every assignment, even when the new value is the same as
                // the old one.
                OnPropertyChanged();
            }
        }


        private string name;
        public string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// CallerMemberName fills in the name of the property that calls this method, so each
        /// setter reports its own name.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
