/*
 * Contract for a view opened for one ViewItem under an owner window handle that returns a
 * ViewResult. Restart takes only a handle.
 */
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using System;

namespace InsertCivilData.Entities.Views.ChangeMaterialViewNS
{
    internal interface IChangeMaterialView
    {
        ViewResult Show(UIApplication uiApplication, ViewItem viewItem, IntPtr ownerHandler);
        ViewResult Restart(IntPtr intPtr);
    }
}
