/*
 * Sets up the shared civil-element view model for assigning categories. Only the category column
 * is switched on. Check boxes, check-all and check-none buttons, Apply, the material column,
 * ShowTopoInRoadCrossSections, station controls, and not-loaded and not-selected items are all
 * off. The title comes from the localized TitleSetCategories entry.
 */
using System.Windows;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel
{
    internal class ExplodeViewModel : CivilElementsViewModel
    {
        public ExplodeViewModel(ViewItem viewItem, nint handler) : base(viewItem, handler)
        {
            CheckAllCheckNoneButtonsVisibility = Visibility.Collapsed;
            ApplyButtonVisibility = Visibility.Collapsed;
            CheckBoxVisibility = Visibility.Collapsed;
            ShowNotLoaded = false;
            IsMaterialColumnVisible = false;
            IsCategoryColumnVisible = true;
            ShowTopoInRoadCrossSections = false;
            ShowNotSelected = false;
            Title = IoCContainer.ResolveMain<IMultiLangManager>()
                .GetValue(MultiLangKey.TitleSetCategories);
            ShowStationControls = false;
        }
    }
}
