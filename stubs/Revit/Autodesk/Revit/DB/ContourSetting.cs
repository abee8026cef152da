// Stand-in for the host (Revit API): the contour display settings of a toposolid type, a list of contour ranges.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class ContourSetting
    {
        private readonly List<ContourSettingItem> _items = new List<ContourSettingItem>();

        public IList<ContourSettingItem> GetContourSettingItems() => new List<ContourSettingItem>(_items);

        public ContourSettingItem AddContourRange(double start, double stop, double step, ElementId subcategoryId)
        {
            var item = new ContourSettingItem(start, stop, step, subcategoryId);
            _items.Add(item);
            return item;
        }
    }
}
