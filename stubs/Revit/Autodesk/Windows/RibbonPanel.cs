// Stand-in for the host (Autodesk.Windows): a panel on a ribbon tab; it tells when a property such as IsVisible changes.
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace Autodesk.Windows
{
    public class RibbonPanel : INotifyPropertyChanged
    {
        // Held as object so that the type loads where WPF is missing (Mono); only a caller that uses the value needs WPF.
        private object _floatingOrientation;
        private object _customPanelBackground;

        private bool _isVisible = true;

        public string Cookie { get; set; } = string.Empty;

        public Brush CustomPanelBackground
        {
            get => (Brush)_customPanelBackground;
            set => _customPanelBackground = value;
        }

        public RibbonItem FindItem(string id) => Source.FindItem(id, false);

        public Orientation FloatingOrientation
        {
            get => _floatingOrientation == null ? Orientation.Horizontal : (Orientation)_floatingOrientation;
            set => _floatingOrientation = value;
        }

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
