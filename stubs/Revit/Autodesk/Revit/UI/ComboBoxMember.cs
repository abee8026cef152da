// Stand-in for the host (Revit API): one entry of a ribbon combo box.
namespace Autodesk.Revit.UI
{
    public class ComboBoxMember : RibbonItem
    {
        internal ComboBoxMember(RibbonItemData data) : base(data)
        {
        }
    }
}
