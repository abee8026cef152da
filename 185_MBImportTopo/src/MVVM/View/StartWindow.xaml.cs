/*
 * Code-behind for the start window. It implements ICloseable explicitly so the view model's
 * commands can close it through the interface. Its Closed handler calls PressKey.Esc on every
 * close, including the title-bar button, and after Apply or Cancel this call follows the command's
 * own.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using MBImportTopo.Common;
using MBImportTopo.MVVM.VM;
using MBImportTopo.Properties.Lang;
using System.Windows.Controls;
using System.Windows;
using System;

using GroupedCmbForRevitFamilies;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI.Selection;

namespace MBImportTopo.MVVM.View
{
    /// <summary>
    /// StartWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class StartWindow : Window, ICloseable
    {
        public StartWindow()
        {
            InitializeComponent();
            
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            PressKey.Esc();
        }


        void ICloseable.Close()
        {
            this.Close();
        }
    }
}
