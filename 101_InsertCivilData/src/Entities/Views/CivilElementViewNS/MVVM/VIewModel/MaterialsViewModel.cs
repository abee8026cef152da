/*
 * Sets up the shared civil element view model for assigning materials. The material column and
 * topography in road cross sections are shown. Check boxes, check all or none, Apply, the category
 * column, the station controls and not-loaded or not-selected items are hidden.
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
            Title = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.TitleSetMaterials);
            ShowStationControls = false;
        }
    }
}
