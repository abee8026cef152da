// Stand-in for WPF's PresentationFramework under Mono: what a list's change of selection reports.
using System.Collections;

namespace System.Windows.Controls
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public IList AddedItems { get; set; } = new ArrayList();

        public IList RemovedItems { get; set; } = new ArrayList();
    }
}
