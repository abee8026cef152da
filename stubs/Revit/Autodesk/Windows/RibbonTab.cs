// Stand-in for the host (Autodesk.Windows): a ribbon tab, holding its panels and knowing the ribbon it stands on; it tells when a property such as IsActive changes.
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Autodesk.Windows
{
    public class RibbonTab : INotifyPropertyChanged
    {
        private bool _isActive;

        public RibbonTab()
        {
        }

        public RibbonTab(RibbonControl ribbonControl)
        {
            RibbonControl = ribbonControl;
        }

        public string Id { get; set; }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsActive)));
            }
        }

        public bool IsVisible { get; set; } = true;

        public string Name { get; set; }

        public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();

        public event PropertyChangedEventHandler PropertyChanged;

        public RibbonControl RibbonControl { get; }

        public string Title { get; set; }
    }
}
