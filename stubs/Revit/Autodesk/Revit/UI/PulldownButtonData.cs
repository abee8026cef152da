// Stand-in for the host (Revit API): describes a pull-down button before it is added to a panel.
namespace Autodesk.Revit.UI
{
    public class PulldownButtonData : RibbonItemData
    {
        public PulldownButtonData(string name, string text) : base(name)
        {
            Text = text;
        }

        internal override RibbonItem CreateItem() => new PulldownButton(this);
    }
}
