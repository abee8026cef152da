// Stand-in for the host (Revit API): an item on a ribbon panel.
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public abstract class RibbonItem
    {
        // Held as object so that the type loads where WPF is missing (Mono); only a caller that uses the value needs WPF.
        private object _toolTipImage;

        protected RibbonItem(RibbonItemData data)
        {
            Name = data.Name;
            ItemText = data.Text;
            ToolTip = data.ToolTip;
            LongDescription = data.LongDescription;
            _toolTipImage = data._toolTipImage;
            ContextualHelp = data.ContextualHelp;
        }

        public ContextualHelp ContextualHelp { get; private set; }

        public bool Enabled { get; set; } = true;

        public ContextualHelp GetContextualHelp() => ContextualHelp;

        public string ItemText { get; set; }

        public string LongDescription { get; set; }

        public string Name { get; }

        public void SetContextualHelp(ContextualHelp contextualHelp) => ContextualHelp = contextualHelp;

        public string ToolTip { get; set; }

        public ImageSource ToolTipImage
        {
            get => (ImageSource)_toolTipImage;
            set => _toolTipImage = value;
        }

        public bool Visible { get; set; } = true;
    }
}
