// Stand-in for the host (Revit API): a combo box on a ribbon panel, with the entry chosen in it.
namespace Autodesk.Revit.UI
{
    public class ComboBox : RibbonItem
    {
        internal ComboBox(RibbonItemData data) : base(data)
        {
        }

        public ComboBoxMember Current { get; set; }
    }
}
