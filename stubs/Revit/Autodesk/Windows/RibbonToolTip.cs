// Stand-in for the host (Autodesk.Windows): the tool tip of a ribbon item.
using System;

namespace Autodesk.Windows
{
    public class RibbonToolTip
    {
        public object Content { get; set; }

        public string ExpandedContent { get; set; }

        public Uri ExpandedVideo { get; set; }

        public string Title { get; set; }
    }
}
