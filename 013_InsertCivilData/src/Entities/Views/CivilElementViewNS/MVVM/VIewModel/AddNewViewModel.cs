/*
 * Configures the shared civil element view model for adding new elements. Selection check boxes,
 * check all and none, Apply, the material column, topography in road cross sections, not loaded
 * and not selected items and station controls are all shown, while the category column is hidden;
 * the title is localized.
 */
using System;
using System.Windows;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultilangManagerNS;

namespace InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel
{
    class AddNewViewModel : CivilElementsViewModel
    {
        public AddNewViewModel(ViewItem viewItem, IntPtr handler)
            : base(viewItem, handler)
        {
            CheckAllCheckNoneButtonsVisibility = Visibility.Visible;
            ApplyButtonVisibility = Visibility.Visible;
            CheckBoxVisibility = Visibility.Visible;
            ShowNotLoaded = true;
            IsMaterialColumnVisible = true;
            IsCategoryColumnVisible = false;
            ShowTopoInRoadCrossSections = true;
            ShowNotSelected = true;
            Title = IoC.IoCContainer.ResolveMain<IMultiLangManager>()
                .GetValue(MultiLangKey.TitleSetVisibleElements);
            ShowStationControls = true;
        }
    }
}
