// Stand-in for the host (Autodesk.Windows): a button on the ribbon, with the command it runs when clicked.
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.Windows
{
    public class RibbonButton : RibbonItem
    {
        // Held as object so that the type loads where WPF is missing (Mono); only a caller that uses the value needs WPF.
        private object _orientation;

        public ICommand CommandHandler { get; set; }

        public Orientation Orientation
        {
            get => _orientation == null ? Orientation.Vertical : (Orientation)_orientation;
            set => _orientation = value;
        }
    }
}
