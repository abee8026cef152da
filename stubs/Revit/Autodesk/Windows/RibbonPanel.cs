// Stand-in for the host (Autodesk.Windows): a panel on a ribbon tab; it tells when a property such as IsVisible changes.
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace Autodesk.Windows
{
    public class RibbonPanel : INotifyPropertyChanged
    {
        private bool _isVisible = true;

        public string Cookie { get; set; } = string.Empty;

        public Brush CustomPanelBackground { get; set; }

        public RibbonItem FindItem(string id) => Source.FindItem(id, false);

        public Orientation FloatingOrientation { get; set; } = Orientation.Horizontal;

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible == value)
                    return;
                _isVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisible)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public RibbonPanelSource Source { get; set; } = new RibbonPanelSource();
    }
}
