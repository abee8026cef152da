// Stand-in for the host (Revit API): a pull-down button; it records the push buttons added to its list.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.UI
{
    public class PulldownButton : RibbonButton
    {
        private readonly List<PushButton> _items = new List<PushButton>();

        public PulldownButton(RibbonItemData data) : base(data)
        {
        }

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            var button = new PushButton(buttonData);
            _items.Add(button);
            return button;
        }

        public void AddSeparator() { }

        public IList<PushButton> GetItems() => _items.ToList();
    }
}
