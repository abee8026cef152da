// Stand-in for the host (Revit API): a text box on a ribbon panel, holding the value typed into it.
namespace Autodesk.Revit.UI
{
    public class TextBox : RibbonItem
    {
        internal TextBox(RibbonItemData data) : base(data)
        {
        }

        public object Value { get; set; }
    }
}
