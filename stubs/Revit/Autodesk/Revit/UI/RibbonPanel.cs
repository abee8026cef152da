// Stand-in for the host (Revit API): a ribbon panel; it records the items added to it.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.UI
{
    public class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();

        public RibbonPanel(string tabName, string name)
        {
            TabName = tabName;
            Name = name;
            Title = name;
        }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            var item = itemData.CreateItem();
            _items.Add(item);
            return item;
        }

        public void AddSeparator() { }

        /// <summary>Items added after this call go to the panel's slide-out area.</summary>
        public void AddSlideOut()
        {
            SlideOutIndex = _items.Count;
        }

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2) => new[] { AddItem(item1), AddItem(item2) }.ToList();

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2, RibbonItemData item3) =>
            new[] { AddItem(item1), AddItem(item2), AddItem(item3) }.ToList();

        public bool Enabled { get; set; } = true;

        public IList<RibbonItem> GetItems() => _items.ToList();

        public string Name { get; }

        /// <summary>Stand-in only: the index of the first slide-out item, or -1 when the panel has no slide-out.</summary>
        public int SlideOutIndex { get; private set; } = -1;

        public string TabName { get; }

        public string Title { get; set; }

        public bool Visible { get; set; } = true;
    }
}
