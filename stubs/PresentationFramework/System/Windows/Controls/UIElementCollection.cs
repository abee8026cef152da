// Stand-in for WPF's PresentationFramework under Mono: a panel's child elements, kept in order.
using System.Collections.Generic;

namespace System.Windows.Controls
{
    public class UIElementCollection
    {
        private readonly List<UIElement> _elements = new List<UIElement>();

        public int Add(UIElement element)
        {
            _elements.Add(element);
            return _elements.Count - 1;
        }

        public void Clear() => _elements.Clear();
    }
}
