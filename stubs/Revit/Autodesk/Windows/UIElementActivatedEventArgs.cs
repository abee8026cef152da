// Stand-in for the host (Autodesk.Windows): tells which ribbon element was used.
using System;

namespace Autodesk.Windows
{
    public class UIElementActivatedEventArgs : EventArgs
    {
        public UIElementActivatedEventArgs(RibbonItem item)
        {
            Item = item;
        }

        public RibbonItem Item { get; }
    }
}
