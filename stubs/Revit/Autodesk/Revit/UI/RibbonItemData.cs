// Stand-in for the host (Revit API): what describes a ribbon item before it is added.
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name)
        {
            Name = name;
        }

        internal abstract RibbonItem CreateItem();

        public ImageSource LargeImage { get; set; }

        public string Name { get; }

        public void SetContextualHelp(ContextualHelp contextualHelp) => ContextualHelp = contextualHelp;

        internal ContextualHelp ContextualHelp { get; private set; }

        public string Text { get; set; }

        public string ToolTip { get; set; }

        public ImageSource ToolTipImage { get; set; }

        public string LongDescription { get; set; }

        public ImageSource Image { get; set; }
    }
}
