/*
 * Contract that builds a CivilElementsViewModel from a ViewItem, a WindowMode and a window handle.
 * The mode and handle are arguments, so one factory instance can serve different windows.
 */
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel;
using System;

namespace InsertCivilData.Entities.Views.CivilElementViewNS.ViewModelFactoryNS
{
    using System;
    using InsertCivilData.Entities.MainViewItemNS;
    using InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel;
    using InsertCivilData.Common;

    internal interface IViewModelFactory
    {
        CivilElementsViewModel GetViewModel(ViewItem viewItem, WindowMode windowMode, IntPtr handler);
    }
}
