/*
 * Positions and parents WPF windows relative to the Revit main window, and sends Escape to Revit
 * to cancel the current selection. GetLocationPoint takes the Revit window's top-left corner and a
 * monitor scale, divides coordinates by that scale, and picks either that corner or a point offset
 * below the ribbon, depending on whether the offset point lands in an open view.
 * CancelSelectionSend relies on the handle stored by GetActiveWin32Window, so that call must come
 * first, and ResetWin32Window clears it again. CheckIfCursorInTheDrawingArea scales the cursor
 * position the same way and tests it against the open view rectangles.
 */
using SetProjectBasePoint.ProjectBasePoint;
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using System.Diagnostics;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Screen = System.Windows.Forms.Screen;
using SetProjectBasePoint.SelectionFilters;
using CurbRampCreator.PressKeyNS;
using EnvironmentTextBox;

namespace SetProjectBasePoint.PressKeyNS
{
    public static class WindowHandler
    {
        /// <summary>
        /// Set by GetActiveWin32Window and cleared by ResetWin32Window. CancelSelectionSend reads
        /// its Handle with no null check, so it throws if called while this is unset.
        /// </summary>
        private static System.Windows.Forms.IWin32Window _revit_window;

        public static void GetActiveWin32Window()
        {
            // Wraps the ribbon framework's application window handle so later calls can reuse the
            // stored window.
            _revit_window = new JtWindowHandle(ComponentManager.ApplicationWindow);
        }
 

        /// <summary>
        /// Cancel current selection
        /// </summary>
        public static void CancelSelection()
        {
            // Posts an Escape key-down message without waiting.
            PressKey.PostMessage(ComponentManager.ApplicationWindow,
                (uint) PressKey.KEYBOARD_MSG.WM_KEYDOWN, (uint) VirtualKeyCode.VK_ESCAPE, 0);
        }

        /// <summary>
        /// Отменить выбор через другой механизм
        /// </summary>
        public static void CancelSelectionSend()
        {
            // Unlike PostMessage in CancelSelection, SendMessage waits until Revit's window
            // procedure has handled the Escape key-down.
            PressKey.SendMessage(_revit_window.Handle,
                (uint) PressKey.KEYBOARD_MSG.WM_KEYDOWN, (uint) VirtualKeyCode.VK_ESCAPE, 0);
        }

        /// <summary>
        /// Назначить Revit основным окном для окна WPF
        /// </summary>
        /// <param name="view"></param>
        /// <param name="uiapp"></param>
        public static void SetRevitAsFather(Window view, UIApplication uiapp)
        {
            var helper = new WindowInteropHelper(view);
            try
            {
                // If reading Revit's handle throws, the owner comes from the first process named
                // "Revit". If no such process exists, indexing the empty array throws out of this
                // method.
                helper.Owner = GetMainWindowHandle(uiapp);
            }
            catch (Exception)
            {
                var procs = Process.GetProcessesByName("Revit");
                helper.Owner = procs[0].MainWindowHandle;
            }
        }

        public static nint GetMainWindowHandle(UIApplication uiapp)
        {
            nint intPtr;
            intPtr = uiapp.MainWindowHandle;

            return intPtr;
        }


    
 
        /// <summary>
        /// Назначить положение окна относительно Revit
        /// </summary>
        /// <param name="view">окно WPF</param>
        /// <param name="uiapp"></param>
        public static void SetStartPosition(Window view, UIApplication uiapp)
        {
            // Top is placed 44 units above the computed point. Setting the startup location to
            // Manual makes WPF keep these Left and Top values instead of centering the window.
            var point = GetLocationPoint(uiapp);
     
            view.Left = point.X; 
            view.Top = point.Y - 44;  
            
            view.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;

        }

        /// <summary>
        /// Both offsets are multiplied by the monitor scale before use. The vertical one is added
        /// after the ribbon height has been scaled.
        /// </summary>
        private static int _hor_offset = 12;
        private static int _vert_offset = 58;
       
        /// <summary>
        /// пересчитывает координаты точки в масштабе
        /// </summary>
        /// <param name="uiapp"></param>
        /// <returns></returns>
        public static System.Drawing.Point GetLocationPoint(UIApplication uiapp)
        {
            var locPoint = new System.Drawing.Point();
            var point = GetRevitLeftTopPoint(uiapp);  
            

            // Worked example with scale 1.5, corner (0,0) and a ribbon height of 100: rHeight
            // becomes 150 + 58 = 208 and screenPoint is (18, 208). scrPoint is then (12, 138) and
            // newPoint is (0, 0).
            var scale = GetScale(point, uiapp);
            var newPoint = ScalePoint(point, scale);

            var rHeight = GetRibbonHeight();
            rHeight *= scale;
            rHeight += _vert_offset;
            var screenPoint = new System.Drawing.Point(point.X + (int) (_hor_offset * scale), point.Y + (int) rHeight);
            var scrPoint = ScalePoint(screenPoint, scale);

            // When scrPoint falls inside an open view, the scaled window corner is returned.
            // Otherwise the point below the ribbon is returned.
            var isInside = IsPointInsideDrawingArea(uiapp, scrPoint, scale);

            // координаты внутри окна рисования
            locPoint = isInside ? newPoint : scrPoint;

            return locPoint;
        }

        /// <summary>
        /// Получить верхний левый угол окна Revit
        /// </summary>
        /// <param name="uiapp"></param>
        /// <returns></returns>
        private static System.Drawing.Point GetRevitLeftTopPoint(UIApplication uiapp)
        {
            
            // Revit reports this rectangle in screen coordinates, before any scaling.
            var rectPos = uiapp.MainWindowExtents; 

            System.Drawing.Point point = new System.Drawing.Point(rectPos.Left, rectPos.Top);
            return point;

        }

        /// <summary>
        /// Функция расчета масштаба по точке и приложению"
        /// </summary>
        /// <param name="point"></param>
        /// <param name="uiapp"></param>
        /// <returns></returns>
        public static double GetScale(System.Drawing.Point point, UIApplication uiapp)
        {
            
            var monitor = GetScreen(uiapp);
            Rectangle rectangle = monitor.Bounds;
            // Rectangle.Contains excludes the right and bottom edges. Widening the bounds by one
            // pixel on each side lets a point lying exactly on the monitor border still count as
            // on it.
            rectangle.Inflate(1, 1);

            // Chooses the monitor's GetScale when the point lies on that monitor, and GetAngScale
            // otherwise.
            double scale = IsPointInside(rectangle, point) ? monitor.GetScale() : monitor.GetAngScale();
            
            return scale;
        }

        /// <summary>
        /// Получить объект монитора с помощью специальной функции
        /// </summary>
        /// <param name="uiapp"></param>
        /// <returns></returns>
        private static Screen GetScreen(UIApplication uiapp)
        {
            Screen monitor;
            monitor = GetScreenMet(uiapp);

            return monitor;
        }

        /// <summary>
        /// Получить объект монитора другим способом, с помощью
        /// процесса
        /// </summary>
        /// <param name="uiapp"></param>
        /// <returns></returns>
        private static Screen GetScreenMet(UIApplication uiapp)
        {
            Screen monitor;
            try
            {
                // Screen.FromHandle returns the monitor holding the largest part of the window.
                // The catch falls back to the first "Revit" process, just as SetRevitAsFather
                // does.
                monitor = Screen.FromHandle(GetMainWindowHandle(uiapp));
            }
            catch (Exception)
            {
                var procs = Process.GetProcessesByName("Revit");
                monitor = Screen.FromHandle(procs[0].MainWindowHandle);
            }

            return monitor;
        }

        /// <summary>
        /// Масштабирует точку
        /// </summary>
        /// <param name="newPoint"></param>
        /// <param name="scale"></param>
        /// <returns></returns>
        public static System.Drawing.Point ScalePoint(System.Drawing.Point newPoint, double scale)
        {
            // Each coordinate is divided by the scale and then truncated toward zero by the cast.
            // For example, (301, 451) at scale 1.5 becomes (200, 300).
            System.Drawing.Point point = new System.Drawing.Point((int) (newPoint.X / scale ), (int) (newPoint.Y / scale));

            return point;
        }


        /// <summary>
        /// Получить высоту верхней ленты с помощью функции в Autodesk 
        /// </summary>
        /// <returns></returns>
        private static double GetRibbonHeight()
        {
            // The height comes from the active tab's ribbon control as its WPF ActualHeight. This
            // value is scaled by the caller.
            var ribbonTab = Autodesk.Windows.ComponentManager.Ribbon.ActiveTab;

            var ribbon = ribbonTab.RibbonControl;
            var heightArea = ribbon.ActualHeight;


            return heightArea;
        }


        private static bool IsPointInsideDrawingArea(UIApplication uiapp, Point testPoint, double scale)
        {
            var rect = new System.Drawing.Rectangle();
            var result = false;
            // Every open view's window rectangle is divided by the same scale as testPoint, so
            // both are in one unit before Contains is checked.
            var winRectangle = uiapp.ActiveUIDocument.GetOpenUIViews()
                .Select(s => s.GetWindowRectangle());
            foreach (var rectangle in winRectangle)
            {
                // проверяем, не попала ли точка на соседний вид
                rect = new System.Drawing.Rectangle((int)(rectangle.Left / scale),
                    (int)(rectangle.Top / scale),
                    (int)((rectangle.Right - rectangle.Left) / scale),
                    (int)((rectangle.Bottom - rectangle.Top) / scale));
                // The growth is 1 * scale truncated, so it is 1 pixel at scales from 1 to below 2.
                // This lets points on a view's edge, or a pixel beyond it, count as inside.
                rect.Inflate((int)(1 * scale), (int)(1 * scale));
                result = rect.Contains(testPoint);

                // The loop stops at the first view that contains the point. With no open views,
                // the method returns false.
                if (result) break;
            }
            return result;
        }

        /// <summary>
        /// Works like IsPointInsideDrawingArea but without inflating the rectangles, so only points
        /// strictly within a view's scaled rectangle count.
        /// </summary>
        private static bool IsPointInsideDrawingAreaWithoutRibbon(UIApplication uiapp, Point testPoint, double scale)
        {
            var rect = new System.Drawing.Rectangle();
            var result = false;
            var winRectangle = uiapp.ActiveUIDocument.GetOpenUIViews()
                .Select(s => s.GetWindowRectangle());
            foreach (var rectangle in winRectangle)
            {
                rect = new System.Drawing.Rectangle((int)(rectangle.Left / scale),
                    (int)(rectangle.Top / scale),
                    (int)((rectangle.Right - rectangle.Left) / scale),
                    (int)((rectangle.Bottom - rectangle.Top) / scale));
                result = rect.Contains(testPoint);

                if (result) break;
            }

            return result;

            
        }

        private static bool IsPointInside(Rectangle rectangle, Point locPoint)
        {
            var _bool = rectangle.Contains(locPoint);
            return _bool;
        }


        /// <summary>
        /// After this, GetActiveWin32Window must be called again before CancelSelectionSend.
        /// </summary>
        public static void ResetWin32Window()
        {
            // сбросим окно Revit
            _revit_window = null;
        }


        public static void SetFocusToRevit()
        {
            var revitHandle = Autodesk.Windows.ComponentManager.ApplicationWindow;
            // Uses the ribbon framework's application window handle, not the stored wrapper, so
            // this works even after ResetWin32Window.
            PressKey.SetForegroundWindow(revitHandle);
        }


        /// <summary>
        /// The scale is taken at Revit's top-left corner, so a cursor on another monitor is still
        /// divided by that monitor's scale.
        /// </summary>
        public static bool CheckIfCursorInTheDrawingArea(UIApplication uiapp)
        {
            // координаты верхнего левого угла окна Revit
            var point = GetRevitLeftTopPoint(uiapp);

            var scale = GetScale(point, uiapp);

            // Координаты курсора в экранных единицах
            var clientCoord = System.Windows.Forms.Cursor.Position;

            // перевести в единицы Revit
            var clientCoordRevit = ScalePoint(clientCoord, scale);

            // true - окно курсора внутри области рисования
            // false - окно за пределами окна Revit
             
            var isInside = IsPointInsideDrawingAreaWithoutRibbon(uiapp,clientCoordRevit, scale);

            return isInside;
        }
    }

   

}
