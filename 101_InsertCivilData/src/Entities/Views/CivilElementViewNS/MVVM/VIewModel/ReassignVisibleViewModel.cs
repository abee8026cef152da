/*
 * Sets up the shared civil-element dialog for reassigning visible content. The constructor shows
 * the check-all/check-none buttons, the checkboxes, unloaded and unselected items, topo in road
 * cross sections and the station controls. It hides the apply button and the material and category
 * columns, and takes its title from the multi-language manager. Confirming goes through the base
 * Ok only when at least one part is marked.
 */
using System;
using System.Linq;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.Views.Misc.Components;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel;

internal class ReassignVisibleViewModel : CivilElementsViewModel
{
    public ReassignVisibleViewModel(ViewItem viewItem, IntPtr handler) : base(viewItem, handler)
    {
        CheckAllCheckNoneButtonsVisibility = System.Windows.Visibility.Visible;
        ApplyButtonVisibility = System.Windows.Visibility.Collapsed;
        CheckBoxVisibility = System.Windows.Visibility.Visible;
        ShowNotLoaded = true;
        IsMaterialColumnVisible = false;
        IsCategoryColumnVisible = false;
        ShowTopoInRoadCrossSections = true;
        ShowNotSelected = true;
        Title = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.TitleFileContent);
        ShowStationControls = true;
    }

    protected override void Ok(ICloseable obj)
    {
        // If no item has a temporarily selected part, a localized warning is shown and the early
        // return skips base.Ok.
        if (CheckIsSomethingSelected() == false)
        {
            ShowMessage();
            return;
        }
            

        base.Ok(obj);
    }

    private bool CheckIsSomethingSelected()
    {
        // True as soon as one item reports a temporarily selected part; an empty item list gives
        // false.
        return _viewItem.Items.Any(x => x.IsAnyPartTempSelected());
    }

    private static void ShowMessage()
    {
        TaskDialog.Show("Whoops", IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.NoContentSelected));
    }
}
