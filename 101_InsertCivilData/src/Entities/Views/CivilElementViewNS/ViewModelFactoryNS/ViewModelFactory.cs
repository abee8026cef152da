/*
 * Picks which civil-element view model drives the shared dialog from the requested WindowMode.
 * Each call creates a new instance and passes the item and window handle through.
 */
using System;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;

namespace InsertCivilData.Entities.Views.CivilElementViewNS.ViewModelFactoryNS
{
    internal class ViewModelFactory : IViewModelFactory
    {
        public CivilElementsViewModel GetViewModel(ViewItem viewItem, WindowMode windowMode, IntPtr handler)
        {
            switch (windowMode)
            {
                case WindowMode.ResetMaterials:
                    return new MaterialsViewModel(viewItem, handler);
                case WindowMode.Explode:
                    return new ExplodeViewModel(viewItem, handler);
                case WindowMode.AddNew:
                    return new AddNewViewModel(viewItem, handler);
                case WindowMode.ReassignVisible:
                    return new ReassignVisibleViewModel(viewItem, handler);
                default:
                    // A WindowMode without a case here throws instead of returning null, so
                    // callers never get an unconfigured dialog.
                    throw new ArgumentOutOfRangeException(nameof(windowMode), windowMode, null);
            }
        }
    }
}
