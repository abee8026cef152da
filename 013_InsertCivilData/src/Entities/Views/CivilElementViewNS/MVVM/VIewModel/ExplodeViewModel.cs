/*
 * Configures the shared civil element view model for exploding. Only the category column is shown.
 * Check boxes, check all and none, Apply, materials, topography in road cross sections, not loaded
 * and not selected items and station controls are hidden, and the title is localized.
 */
using System;
using System.Windows;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultilangManagerNS;

namespace InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel
{
    class ExplodeViewModel : CivilElementsViewModel
    {
        public ExplodeViewModel(ViewItem viewItem, IntPtr handler)
            : base(viewItem, handler)
        {
            CheckAllCheckNoneButtonsVisibility = Visibility.Collapsed;
            ApplyButtonVisibility = Visibility.Collapsed;
            CheckBoxVisibility = Visibility.Collapsed;
            ShowNotLoaded = false;
            IsMaterialColumnVisible = false;
            IsCategoryColumnVisible = true;
            ShowTopoInRoadCrossSections = false;
            ShowNotSelected = false;
            Title = IoC.IoCContainer.ResolveMain<IMultiLangManager>()
                .GetValue(MultiLangKey.TitleSetCategories);
            ShowStationControls = false;
        }
    }
}
