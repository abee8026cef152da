// Stand-in for WPF's PresentationFramework under Mono: a grouped and sorted view of a collection. Its items
// come sorted by the sort descriptions, then gathered by the groups in the order the groups first appear; a
// property the items lack sorts and groups nothing.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace System.Windows.Data
{
    public class CollectionView
    {
        private readonly IEnumerable collection;

        public CollectionView(IEnumerable collection)
        {
            this.collection = collection;
        }

        public virtual int Count => Items().Length;

        public virtual object GetItemAt(int index) => Items()[index];

        public virtual ObservableCollection<GroupDescription> GroupDescriptions { get; } = new ObservableCollection<GroupDescription>();

        public virtual SortDescriptionCollection SortDescriptions { get; } = new SortDescriptionCollection();

        private object[] Items()
        {
            var items = collection.Cast<object>().ToList();
            foreach (SortDescription sort in SortDescriptions.Reverse())
            {
                Func<object, object> key = item => item?.GetType().GetProperty(sort.PropertyName ?? string.Empty)?.GetValue(item);
                items = (sort.Direction == ListSortDirection.Ascending ? items.OrderBy(key, Comparer<object>.Default) : items.OrderByDescending(key, Comparer<object>.Default)).ToList();
            }
            foreach (GroupDescription group in GroupDescriptions.Reverse())
            {
                var names = items.Select(item => group.GroupNameFromItem(item, 0, CultureInfo.InvariantCulture)).ToList();
                var order = names.Distinct().ToList();
                items = items.Select((item, i) => (item, i)).OrderBy(p => order.IndexOf(names[p.i])).Select(p => p.item).ToList();
            }
            return items.ToArray();
        }
    }
}
