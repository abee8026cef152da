/*
 * Contract that renames the elements of a ViewItem through a UIApplication under an owner window
 * handle.
 */
using Autodesk.Revit.UI;
using InsertCivilData.Entities.MainViewItemNS;
using System;

namespace InsertCivilData.Entities.Views.RenameVIewNS
{
    internal interface IRenameView
    {
        void RenameElements(UIApplication uiApp, ViewItem listBoxItem, IntPtr intPtr);
    }
}
