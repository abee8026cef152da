/*
 * Contract for a view shown with a UIApplication, an ObservableCollection of ViewItem and an owner
 * window handle. It returns a LinkFile and a ViewResult, and Restart needs only a handle.
 */
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using System;
using System.Collections.ObjectModel;

namespace InsertCivilData.Entities.Views.AddNewLinkFileViewNS
{
    internal interface IAddNewLinkFileView
    {
       (LinkFile linkFile, ViewResult viewResult) Show(UIApplication uiapp, ObservableCollection<ViewItem> listBoxItems, IntPtr ownerHandler);
       (LinkFile linkFile, ViewResult viewResult) Restart(IntPtr intPtr);
    }
}
