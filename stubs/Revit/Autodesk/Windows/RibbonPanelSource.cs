// Stand-in for the host (Autodesk.Windows): what a ribbon panel shows: its id, title and items.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Autodesk.Windows
{
    public class RibbonPanelSource
    {
        public RibbonButton DialogLauncher { get; set; }

        /// <summary>The first item with that id: among the panel's own items, or also inside rows and split buttons.</summary>
        public RibbonItem FindItem(string id, bool searchInSubItems)
        {
            IEnumerable<RibbonItem> items = Items;
            if (searchInSubItems)
                items = Items.SelectMany(Flatten);
            return items.FirstOrDefault(i => i.Id == id);
        }

        private static IEnumerable<RibbonItem> Flatten(RibbonItem item)
        {
            yield return item;
            var children = item is RibbonRowPanel row ? row.Items : item is RibbonSplitButton split ? split.Items : null;
            if (children != null)
                foreach (var child in children.SelectMany(Flatten))
                    yield return child;
        }

        public string Id { get; set; }

        public ObservableCollection<RibbonItem> Items { get; } = new ObservableCollection<RibbonItem>();

        public string Name { get; set; }

        public string Title { get; set; }
    }
}
