/*
 * Sets up the shared civil-element view model for assigning materials. The material column and
 * ShowTopoInRoadCrossSections are on. Check boxes, check-all and check-none buttons, Apply, the
 * category column, station controls, and not-loaded and not-selected items are off. The title
 * comes from the localized TitleSetMaterials entry.
 */
using System.Windows;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel
{
    internal class MaterialsViewModel : CivilElementsViewModel
    {
        public MaterialsViewModel(ViewItem viewItem, nint handler) : base(viewItem, handler)
        {
            CheckAllCheckNoneButtonsVisibility = Visibility.Collapsed;
            ApplyButtonVisibility = Visibility.Collapsed;
            CheckBoxVisibility = Visibility.Collapsed;
            ShowNotLoaded = false;
            IsMaterialColumnVisible = true;
            IsCategoryColumnVisible = false;
            ShowTopoInRoadCrossSections = true;
            ShowNotSelected = false;
            Title = IoCContainer.ResolveMain<IMultiLangManager>()
                .GetValue(MultiLangKey.TitleSetMaterials);
            ShowStationControls = false;
        }
    }
}
