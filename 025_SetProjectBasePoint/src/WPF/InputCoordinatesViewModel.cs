/*
 * Holds X, Y and elevation values plus a Revit Document for a WPF view to bind to. Each setter
 * stores its value and raises PropertyChanged, so bound controls refresh. The constructor sets the
 * three coordinates to zero and stores the given document.
 */
using Autodesk.Revit.DB;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SetProjectBasePoint.WPF
{
    internal class InputCoordinatesViewModel : INotifyPropertyChanged
    {
        private Document _doc;
        private double xCoord;
        private double yCoord;
        private double elevationCoord;
        public double XCoord
        {
            get { return xCoord; }
            set
            {
                xCoord = value;
                // The string passed must match the property name exactly, or bindings to XCoord
                // will not update.
                OnPropertyChanged("XCoord");
            }
        }
        public double YCoord
        {
            get { return yCoord; }
            set
            {
                yCoord = value;
                OnPropertyChanged("YCoord");
            }
        }
        public double ElevationCoord
        {
            get { return elevationCoord; }
            set
            {
                elevationCoord = value;
                OnPropertyChanged("ElevationCoord");
            }
        }
        public Document Doc
        {
            get { return _doc; }
            set
            {
                _doc = value;
                OnPropertyChanged("Doc");
            }
        }
        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            // Copying the delegate to a local means a subscriber removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null)
            {
                return;
            }
            handler(this, new PropertyChangedEventArgs(name));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// No one can have subscribed yet, so these setter calls raise no events.
        /// </summary>
        public InputCoordinatesViewModel(Document doc)
        {
            XCoord = 0;
            YCoord = 0;
            Doc = doc;
            ElevationCoord = 0;
        }
    }
}
