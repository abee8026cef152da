/*
 * A bindable pair of a family id string and a name. Each setter raises PropertyChanged on every
 * assignment, using the calling property's name.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace TestTreeApp.UsersWindowWPF.MVVM.Entities
{
    public class FamilyHeader : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;


        private string id;
        public string Id
        {
            get => id;
            set
            {
                id = value;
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


        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
