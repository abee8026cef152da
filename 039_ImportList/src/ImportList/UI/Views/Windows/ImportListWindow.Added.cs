using System.Windows;
using System.Windows.Controls.Primitives;

namespace ImportList.UI.Views.Windows
{
    // The options popup's placement, which InitiatePopup hands to the popup (its placement is Custom).
    public partial class ImportListWindow
    {
        /// <summary>
        /// The popup stands in the grid's top right corner.
        /// </summary>
        private CustomPopupPlacement[] PlacePopup(Size popupSize, Size targetSize, Point offset)
        {
            return new[] { new CustomPopupPlacement(new Point(targetSize.Width - popupSize.Width, 0), PopupPrimaryAxis.None) };
        }
    }
}
