// Stand-in for the host (Autodesk.Windows): the tool tip of a ribbon item.
namespace Autodesk.Windows
{
    public class RibbonToolTip
    {
        public object Content { get; set; }

        public string ExpandedContent { get; set; }

        public string Title { get; set; }
    }
}
