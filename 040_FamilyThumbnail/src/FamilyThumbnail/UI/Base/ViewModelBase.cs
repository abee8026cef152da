using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FamilyThumbnail.UI.Base
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        //Events
        public event PropertyChangedEventHandler? PropertyChanged;

        public ViewModelBase()
        {
        }

        //Methods
        protected virtual void OnPropertyChanged([CallerMemberName] string? _propertyName = null)
        {
            // With no subscribers this does nothing. Called from a property setter, the name
            // defaults to that property through CallerMemberName.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(_propertyName));
        }
    }
}
