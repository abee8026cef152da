// Stand-in for the host (Autodesk.Windows): an element of a ribbon panel.
using System.Windows.Media;

namespace Autodesk.Windows
{
    public class RibbonItem
    {
        public string Id { get; set; }

        public ImageSource Image { get; set; }

        public bool IsEnabled { get; set; } = true;

        public bool IsVisible { get; set; } = true;

        public ImageSource LargeImage { get; set; }

        public string Name { get; set; }

        public bool ShowText { get; set; } = true;

        public RibbonItemSize Size { get; set; } = RibbonItemSize.Standard;

        public string Text { get; set; }

        public object ToolTip { get; set; }
    }
}
