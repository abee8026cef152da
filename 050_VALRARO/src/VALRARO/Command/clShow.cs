/*
 * Builds the wall layout window for a Revit command, gives it a MainViewModel as DataContext,
 * places it at a point computed from the Revit application, makes Revit's main window its owner
 * and shows it. The constructor also writes the parent library name into the shared static
 * LibraryConfig, so the most recently constructed clShow decides that value. The parameterless
 * CreateAndSetupWindow shows the window modelessly and returns at once. The overload taking a View
 * passes that view to the view model and blocks in ShowDialog until the window closes.
 */
using VALRARO.MVVM;
using VALRARO.MVVM.View;
using VALRARO.MVVM.VM;
using Autodesk.Revit.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Drawing;
using Autodesk.Revit.DB;
using WindowLocationProviderNS;
using VALRARO;

namespace VALRARO.Command
{
    public class clShow
    {       
        private UIApplication m_uiapp;
        private UIDocument m_uidoc;
        /// <summary>
        /// Assigned only by CreateAndSetupWindow, so CloseWindow must come after one of those calls
        /// and closes the window from the latest one.
        /// </summary>
        private WallLayoutMainWindow myWin;

        public clShow(UIApplication uiapp1, UIDocument uidoc1, string parentLibName)
        {
            m_uiapp = uiapp1;
            m_uidoc = uidoc1;
            LibraryConfig.SetParentLibName(parentLibName);
        }             

        public void CreateAndSetupWindow()
        {
            myWin = new WallLayoutMainWindow();
            MainViewModel mDc = new MainViewModel(m_uidoc, myWin);
            myWin.DataContext = mDc;
            //WindowLocationProvider.GetLocationPoint()方法是根据当前活动窗口中心+最大 Rvt 窗口尺寸的一半，计算窗口位置。
            SetPositionWinOfDialog(myWin);
            WindowInteropHelper interopHelper = new WindowInteropHelper(myWin);//父窗口操作类                                                                               
            SetOwner(ref interopHelper);//调用子窗体显示,关联父窗口
            myWin.Show();
        }

        public void CreateAndSetupWindow(View viewForUpdate)
        {
            myWin = new WallLayoutMainWindow();
            MainViewModel mDc = new MainViewModel(m_uidoc, myWin, viewForUpdate);
            myWin.DataContext = mDc;
            //WindowLocationProvider.GetLocationPoint()方法是根据当前活动窗口中心+最大 Rvt 窗口尺寸的一半，计算窗口位置。
            SetPositionWinOfDialog(myWin);
            WindowInteropHelper interopHelper = new WindowInteropHelper(myWin);//父窗口操作类                                                                               
            SetOwner(ref interopHelper);//调用子窗体显示,关联父窗口
            myWin.ShowDialog();
        }
        /// <summary>
        /// 设定父窗口
        /// </summary>
        /// <param name="interopHelper"></param>
        private void SetOwner(ref WindowInteropHelper interopHelper)
        {
            interopHelper.Owner = m_uiapp.MainWindowHandle;
        }

        private void SetPositionWinOfDialog(Window myWin)
        {
            System.Drawing.Point point = WindowLocationProvider.GetLocationPoint(m_uiapp);
            // Manual makes the Left and Top set below the window's start position.
            myWin.WindowStartupLocation = WindowStartupLocation.Manual;
            myWin.Left = point.X;
            myWin.Top = point.Y;
        }

        public void CloseWindow()
        {
            myWin.Close();
        }
    }
}
