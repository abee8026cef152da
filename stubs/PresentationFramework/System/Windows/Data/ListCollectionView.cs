// Stand-in for WPF's PresentationFramework under Mono: the grouped and sorted view of a list (CollectionView).
using System.Collections;

namespace System.Windows.Data
{
    public class ListCollectionView : CollectionView
    {
        public ListCollectionView(IList list) : base(list)
        {
        }
    }
}
