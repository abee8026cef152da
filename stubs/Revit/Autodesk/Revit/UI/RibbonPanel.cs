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

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2) => new[] { AddItem(item1), AddItem(item2) }.ToList();

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2, RibbonItemData item3) =>
            new[] { AddItem(item1), AddItem(item2), AddItem(item3) }.ToList();

        public bool Enabled { get; set; } = true;

        public IList<RibbonItem> GetItems() => _items.ToList();

        public string Name { get; }

        public string TabName { get; }

        public string Title { get; set; }

        public bool Visible { get; set; } = true;
    }
}
