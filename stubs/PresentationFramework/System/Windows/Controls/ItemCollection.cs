// Stand-in for WPF's PresentationFramework under Mono: the items of a list or menu, kept in order.
using System.Collections;
using System.Collections.Generic;

namespace System.Windows.Controls
{
    public class ItemCollection : IEnumerable
    {
        private readonly List<object> _items = new List<object>();

        public int Add(object newItem)
        {
            _items.Add(newItem);
            return _items.Count - 1;
        }

        public void Clear() => _items.Clear();

        public IEnumerator GetEnumerator() => _items.GetEnumerator();

        public int IndexOf(object item) => _items.IndexOf(item);
    }
}
