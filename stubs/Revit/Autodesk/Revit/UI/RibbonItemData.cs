// Stand-in for the host (Revit API): what describes a ribbon item before it is added.
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public abstract class RibbonItemData
    {
        // Held as object so that the type loads where WPF is missing (Mono); only a caller that uses the value needs WPF.
        internal object _image;
        internal object _toolTipImage;
        internal object _largeImage;

        protected RibbonItemData(string name)
        {
            Name = name;
        }

        internal abstract RibbonItem CreateItem();

        public ImageSource LargeImage
        {
            get => (ImageSource)_largeImage;
            set => _largeImage = value;
        }

        public string Name { get; }

        public void SetContextualHelp(ContextualHelp contextualHelp) => ContextualHelp = contextualHelp;

        internal ContextualHelp ContextualHelp { get; private set; }

        public string Text { get; set; }

        public string ToolTip { get; set; }

        public ImageSource ToolTipImage
        {
            get => (ImageSource)_toolTipImage;
            set => _toolTipImage = value;
        }

        public string LongDescription { get; set; }

        public ImageSource Image
        {
            get => (ImageSource)_image;
            set => _image = value;
        }
    }
}
