// Stand-in for the host (Autodesk.Windows): a button on the ribbon, with the command it runs when clicked.
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.Windows
{
    public class RibbonButton : RibbonItem
    {
        public ICommand CommandHandler { get; set; }

        public Orientation Orientation { get; set; } = Orientation.Vertical;
    }
}
