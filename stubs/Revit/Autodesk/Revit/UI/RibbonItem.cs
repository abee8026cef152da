// Stand-in for the host (Revit API): an item on a ribbon panel.
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public abstract class RibbonItem
    {
        protected RibbonItem(RibbonItemData data)
        {
            Name = data.Name;
            ItemText = data.Text;
            ToolTip = data.ToolTip;
            LongDescription = data.LongDescription;
            ToolTipImage = data.ToolTipImage;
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

        public ImageSource ToolTipImage { get; set; }

        public bool Visible { get; set; } = true;
    }
}
