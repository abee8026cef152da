/*
 * Sets up the shared civil-element view model for choosing visible elements. Check boxes,
 * check-all and check-none buttons, Apply, the material column, station controls,
 * ShowTopoInRoadCrossSections, not-loaded and not-selected items are all on. The category column
 * is hidden, and the title comes from the localized TitleSetVisibleElements entry.
 */
using System.Windows;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel
{
    internal class AddNewViewModel : CivilElementsViewModel
    {
        public AddNewViewModel(ViewItem viewItem, nint handler) : base(viewItem, handler)
        {
            CheckAllCheckNoneButtonsVisibility = Visibility.Visible;
            ApplyButtonVisibility = Visibility.Visible;
            CheckBoxVisibility = Visibility.Visible;
            ShowNotLoaded = true;
            IsMaterialColumnVisible = true;
            IsCategoryColumnVisible = false;
            ShowTopoInRoadCrossSections = true;
            ShowNotSelected = true;
            Title = IoCContainer.ResolveMain<IMultiLangManager>()
                .GetValue(MultiLangKey.TitleSetVisibleElements);
            ShowStationControls = true;
        }
    }
}
