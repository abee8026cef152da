/*
 * Maps a window mode to the view model that drives the shared civil-element dialog. The row item
 * and window handle go unchanged to the chosen constructor.
 */
using System;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel;

namespace InsertCivilData.Entities.Views.CivilElementViewNS.ViewModelFactoryNS
{
    internal class ViewModelFactory : IViewModelFactory
    {
        #region Public Methods

        public CivilElementsViewModel GetViewModel(ViewItem viewItem, Common.WindowMode windowMode, IntPtr handler)
        {
            switch (windowMode)
            {
                case Common.WindowMode.ResetMaterials:
                    return new MaterialsViewModel(viewItem, handler);

                case Common.WindowMode.Explode:
                    return new ExplodeViewModel(viewItem, handler);

                case Common.WindowMode.AddNew:
                    return new AddNewViewModel(viewItem, handler);

                case Common.WindowMode.ReassignVisible:
                    return new ReassignVisibleViewModel(viewItem, handler);

                default:
                    // Any mode not listed, including a value outside the enum, throws
                    // ArgumentOutOfRangeException instead of returning null.
                    throw new ArgumentOutOfRangeException(nameof(windowMode), windowMode, null);
            }
        }

        #endregion
    }
}
