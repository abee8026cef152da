/*
 * Contract for a view opened on a LinkFile under an owner window handle. It returns a ViewItem
 * with a ViewResult, and Restart takes only a handle.
 */
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using System;

namespace InsertCivilData.Entities.Views.CivilElementViewNS
{
    internal interface IChangeVisibilityView
    {
        (ViewItem viewItem, ViewResult viewResult)Show(UIApplication uiApplication, LinkFile linkFile, IntPtr ownerHandler);
        (ViewItem viewItem, ViewResult viewResult) Restart(IntPtr ownerHandler);
    }
}
