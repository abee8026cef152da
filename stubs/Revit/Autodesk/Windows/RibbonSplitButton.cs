// Stand-in for the host (Autodesk.Windows): a split button, holding the buttons of its drop-down list and the one shown now.
using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    public class RibbonSplitButton : RibbonButton
    {
        private RibbonItem _current;

        public RibbonItem Current
        {
            get => _current;
            set
            {
                _current = value;
                OnPropertyChanged(nameof(Current));
            }
        }

        public ObservableCollection<RibbonItem> Items { get; } = new ObservableCollection<RibbonItem>();
    }
}
