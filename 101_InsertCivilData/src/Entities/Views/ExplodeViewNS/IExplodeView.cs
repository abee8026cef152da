/*
 * Contract that shows a view for a selected ViewItem with an ExplodeAction under an owner window
 * handle and returns a ViewResult.
 */
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using System;

namespace InsertCivilData.Entities.Views.ExplodeViewNS
{
    internal interface IExplodeView
    {
        ViewResult Show(UIApplication uiApp, ViewItem selectedListBoxItem, ExplodeAction explodeAction, IntPtr intPtr);
    }
}
