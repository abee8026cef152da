/*
 * A WPF view model holds an elevation value, its text form and the Revit document, and raises
 * property-change notifications for bindings. The setters also write these values into the static
 * ApplicationSettings. When the text changes during the SetElevation state, the model flags
 * families for an elevation update, then cancels the selection and returns focus to Revit.
 */
using Autodesk.Revit.DB;
using SetProjectBasePoint.Handlers;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SetProjectBasePoint.WPF
{
    public class ElevationViewModel : INotifyPropertyChanged
    {
        private Document _doc;

        private string elevationWithUnits;

        private double elevation;

        private UserForm _userForm;

        public event PropertyChangedEventHandler PropertyChanged;

        public string ElevationWithUnits
        {
            get
            {
                return elevationWithUnits;
            }
            set
            {
                elevationWithUnits = value;
                var newElevationVal = ApplicationSettings.CurrentState == States.SetElevation;
                OnPropertyChanged(nameof(ElevationWithUnits));
                // The stored text is compared before it is overwritten below, so setting the same
                // text again triggers no update.
                if (newElevationVal && ApplicationSettings.PntHeightText != elevationWithUnits)
                {
                    Update3DFamilies();
                }
                ApplicationSettings.PntHeightText = elevationWithUnits;
            }
        }

        public double Elevation
        { 
            get
            {
                return elevation;
            }
            set
            {
                elevation = value;
                // The value is mirrored into settings before listeners are notified.
                ApplicationSettings.PntHeight = elevation;
                OnPropertyChanged(nameof(Elevation));
            }
        }

        public Document Doc
        {
            get
            {
                return _doc;
            }
            set
            {
                _doc = value;
                OnPropertyChanged(nameof(Doc));
            }
        }

        private void Update3DFamilies()
        {
            ApplicationSettings.NeedToUpdateElevation = NeedToChangeElevationInFamilies.YES;
            PressKeyNS.WindowHandler.CancelSelection();
            PressKeyNS.WindowHandler.SetFocusToRevit();
        }

        void OnPropertyChanged([CallerMemberName] string name = null)
        {
            // With no subscribers attached, this returns early instead of invoking a null
            // delegate.
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public ElevationViewModel(UserForm userForm, Document doc)
        {
            Doc = doc;
            _userForm = userForm;
            // Backing fields are set directly, so they raise no notifications and write nothing to
            // ApplicationSettings; only Doc goes through its setter.
            elevationWithUnits = string.Empty;
            elevation = 0d;
        }
    }
}
