/*
 * Sets up the shared civil-elements dialog for reassign-visible mode and stops the user from
 * confirming until at least one item is marked. The constructor only sets display flags and the
 * title on the base view model. Ok calls CheckIsSomethingSelected, then either shows a localized
 * error dialog or hands over to the base Ok.
 */
using System;
using System.Linq;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.Views.Misc.Components;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel
{
    internal class ReassignVisibleViewModel : CivilElementsViewModel
    {
        #region Constructors

        /// <summary>
        /// These settings run after the base constructor, so they replace any values it assigned to
        /// the same properties.
        /// </summary>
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
            Title = IoCContainer.ResolveMain<MultilangManagerNS.IMultiLangManager>().GetValue(MultilangManagerNS.MultiLangKey.TitleFileContent);
            ShowStationControls = true;
        }

        #endregion

        #region Protected Methods

        protected override void Ok(ICloseable obj)
        {
            // If nothing is marked, only the message appears and base.Ok is skipped, so obj is not
            // passed on.
            if (!CheckIsSomethingSelected())
            {
                ShowMessage();
                return;
            }
            
            base.Ok(obj);
        }

        #endregion

        #region Private Methods

        private bool CheckIsSomethingSelected()
        {
            // Any stops at the first item that has a temporarily selected part. An empty Items
            // collection gives false, which leads to the error message.
            return _viewItem.Items.Any(x => x.IsAnyPartTempSelected());
        }

        private void ShowMessage()
        {
            TaskDialog.Show("Error", IoCContainer.ResolveMain<MultilangManagerNS.IMultiLangManager>().GetValue(MultilangManagerNS.MultiLangKey.NoContentSelected));
        }

        #endregion
    }
}
