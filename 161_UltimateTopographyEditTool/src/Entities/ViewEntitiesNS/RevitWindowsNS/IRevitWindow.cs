/*
 * Window contract: create and show it with the UIApplication, activate or close it, and read its
 * IntPtr handle and its location as a System.Drawing.Point.
 */
using System;
using System.Drawing;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS
{
    internal interface IRevitWindow
    {
        void CreateAndShow(UIApplication uiapp);
        void Activate();
        void Close();
        IntPtr GetHandle();
        Point GetLocationPoint();
    }
}
