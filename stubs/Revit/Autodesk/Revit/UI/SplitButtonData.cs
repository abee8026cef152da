// Stand-in for the host (Revit API): describes a split button before it is added to a panel.
namespace Autodesk.Revit.UI
{
    public class SplitButtonData : RibbonItemData
    {
        public SplitButtonData(string name, string text) : base(name)
        {
            Text = text;
        }

        internal override RibbonItem CreateItem() => new SplitButton(this);
    }
}
