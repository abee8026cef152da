/*
 * Configures the shared civil element view model for choosing materials. The material column and
 * topography in road cross sections are shown. Check boxes, check all and none, Apply, the
 * category column, not loaded and not selected items and station controls are hidden, and the
 * title is localized.
 */
using System;
using System.Windows;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultilangManagerNS;

namespace InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel
{
    class MaterialsViewModel : CivilElementsViewModel
    {
        public MaterialsViewModel(ViewItem viewItem, IntPtr handler)
            : base(viewItem, handler)
        {
            CheckAllCheckNoneButtonsVisibility = Visibility.Collapsed;
            ApplyButtonVisibility = Visibility.Collapsed;
            CheckBoxVisibility = Visibility.Collapsed;
            ShowNotLoaded = false;
            IsMaterialColumnVisible = true;
            IsCategoryColumnVisible = false;
            ShowTopoInRoadCrossSections = true;
            ShowNotSelected = false;
            Title = IoC.IoCContainer.ResolveMain<IMultiLangManager>()
                .GetValue(MultiLangKey.TitleSetMaterials);
            ShowStationControls = false;
        }
    }
}
