using Autodesk.Revit.UI;
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.MatchReferenceSurface.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.WindowLocationProviderNS
{
    /// <summary>
    /// Расположение окна
    /// </summary>
    class WindowLocationProvider : IWindowLocationProvider
    {

        /// <summary>
        /// Горизонтальный отступ окна от окна ревит. Измеряется в пикселях
        /// </summary>
        static int _hor_offset = 19;

        /// <summary>
        /// Вертикальный отступ окна от окна ревит. Измеряется в пикселях
        /// </summary>
        static int _vert_offset = 34;


        /// <summary>
        /// Получение расположения окна
        /// </summary>
        /// <returns></returns>
        public Point GetLocationPoint(UIApplication uiapp) // точка положения окна может быть только Point, поскольку других подходящих точек просто нет
        {
            // All positions begin at the top-left corner of the Revit main window, in physical
            // screen pixels.
            Point newPoint = GetRevitLeftTopPoint(uiapp); //базовая точка, изначально определяется точной левого верхнего угла ревит.
            // The scale is the monitor DPI divided by 96, for example 144 / 96 = 1.5 at 150%
            // scaling.
            double scale = GetScale(newPoint, uiapp); //масштаб окна ревит. используется для корректного отображения отступов и позиционирования при использовании кастомного масштаба и разных мониторов
            Point scaledRevitPoint = ScalePoint(newPoint, scale);
            // The ribbon height and the fixed offset are logical units, so they are multiplied by
            // the scale. At a ribbon of 100 and a scale of 1.5 this gives (100 + 34) * 1.5 = 201
            // pixels.
            double verticalOffset = (GetRibbonHeight() + _vert_offset) * scale;
            Point newWindowPoint = new Point(newPoint.X + (int) (_hor_offset * scale), newPoint.Y + (int) verticalOffset);
            // Dividing by the scale turns physical pixels back into logical units. At a scale of
            // 1.5, the point (1500, 300) becomes (1000, 200).
            var scaledNewWindowPoint = ScalePoint(newWindowPoint, scale);
            // Checks whether the proposed point would land on an open view. If it does, the window
            // falls back to the Revit corner.
            bool is_clear = IsPointInsideDrawingArea(uiapp, scaledNewWindowPoint, scale);
            Point returning;
            switch (is_clear)
            {
                case false: // если координаты не попадают в область рисования, то возвращать такие координаты
                    returning = scaledNewWindowPoint;
                    break;
                case true:
                    returning = scaledRevitPoint; // иначе вернуть левый верхний угол окна ревит
                    break;
            }
            return returning;
        }


        /// <summary>
        /// Устанавливает родителем окна окно ревит.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="uiapp"></param>
        public void SetRevitAsFather(System.Windows.Window view, UIApplication uiapp)
        {
            var windowInt = new System.Windows.Interop.WindowInteropHelper(view);
            windowInt.Owner = uiapp.MainWindowHandle;
            return;
        }


        /// <summary>
        /// Получить масштаб окна ревит.
        /// </summary>
        /// <param name="point">левый верхний угол окна ревит, с которого производятся все вычисления</param>
        /// <param name="uiapp">uiApplication необходим для получения размеров окна ревит</param>
        /// <returns></returns>
        private double GetScale(Point point, UIApplication uiapp)
        {
            System.Windows.Forms.Screen screen = GetScreen(uiapp);
            Rectangle bounds = screen.Bounds;
            // The bounds are grown by one pixel on each side, so a corner lying exactly on the
            // screen edge still counts as inside.
            bounds.Inflate(1, 1);
            if (IsPointInside(bounds, point))
            {
                return screen.GetScale(); 
            }

            // When the Revit corner is off this screen, for example on a maximized window with
            // negative coordinates, the angular DPI is used instead of the effective DPI.
            return screen.GetAngScale(); // если попали за границы экрана, то вычислить масштаб по углу экрана
        }
            

        /// <summary>
        /// Получить экран для цели.
        /// </summary>
        /// <param name="uiapp"></param>
        /// <returns></returns>
        private System.Windows.Forms.Screen GetScreen(UIApplication uiapp)
        {
            return GetScreenMet(uiapp);
        }

        private System.Windows.Forms.Screen GetScreenMet(UIApplication uiapp)
        {
            // Uses the monitor that holds the largest part of the Revit main window, not
            // necessarily the primary monitor.
            return System.Windows.Forms.Screen.FromHandle(uiapp.MainWindowHandle);
        }


        /// <summary>
        /// Масштабирует координату. нужна для правильной ориентации во времени отображения окна на круглом изображении. (Например, Point получает координату 1305;13, в то время как окно ревит начинается с координаты 1245;0)
        /// </summary>
        /// <param name="newPoint"></param>
        /// <param name="scale"></param>
        /// <returns></returns>
        private Point ScalePoint(Point newPoint, double scale)
        {
            return new System.Drawing.Point((int) (newPoint.X / scale), (int) (newPoint.Y / scale));
        }


        /// <summary>
        /// Попадает ли координата в видимую часть рисования
        /// </summary>
        /// <param name="uiapp"></param>
        /// <param name="testPoint"></param>
        /// <returns></returns>
        private bool IsPointInsideDrawingArea(UIApplication uiapp, Point testPoint, double scale)
        {
            foreach (Autodesk.Revit.DB.Rectangle rec in uiapp.ActiveUIDocument.GetOpenUIViews().Select(s => s.GetWindowRectangle()))
            {
                // View rectangles come in physical pixels and are divided by the scale, so they
                // use the same units as the test point.
                Rectangle rectangle = new Rectangle((int) (rec.Left / scale), (int) (rec.Top / scale), (int) ((rec.Right - rec.Left) / scale), (int) ((rec.Bottom - rec.Top) / scale));
                // A margin of one pixel times the scale catches points that lie on a view border.
                rectangle.Inflate((int) (1 * scale), (int) (1 * scale));
                if (rectangle.Contains(testPoint))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Высота ленты ревит. диалоговое окно будет располагаться под ней.
        /// </summary>
        /// <returns></returns>
        private double GetRibbonHeight()
        {
            // The ribbon height is read live, so it changes with the ribbon state at the moment of
            // the call. It is a WPF logical size.
            return Autodesk.Windows.ComponentManager.Ribbon.ActiveTab.RibbonControl.ActualHeight;
        }


        /// <summary>
        /// Получить координату левого верхнего угла видимого окна ревит. Возвращается в пикселях точки.
        /// </summary>
        /// <returns></returns>
        private Point GetRevitLeftTopPoint(UIApplication uiapp)
        {
            Autodesk.Revit.DB.Rectangle windowsRectangle = uiapp.MainWindowExtents;
            double top = windowsRectangle.Top;
            return new Point(windowsRectangle.Left, (int) top);
        }


        /// <summary>
        /// Попадает ли точка в область прямоугольника
        /// </summary>
        /// <param name="rectangle"></param>
        /// <param name="locPoint"></param>
        /// <returns></returns>
        private bool IsPointInside(Rectangle rectangle, Point locPoint)
        {
            return rectangle.Contains(locPoint);
        }


        /// <summary>
        /// A debug helper that opens an empty modal form at the computed location.
        /// </summary>
        public void ShowTestWindow(UIApplication uiapp)
        {
            var form = new System.Windows.Forms.Form();
            form.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            Point newLocation = GetLocationPoint(uiapp);
            // The point is assigned as form pixels without scaling it back up, so on scaled
            // screens this shows the logical position.
            form.Left = newLocation.X;
            form.Top = newLocation.Y;
            form.ShowDialog();
        }

    }

    public static class ScreenExtensions
    {
        [DllImport("User32.dll", EntryPoint = "MonitorFromPoint")]
        static extern IntPtr MonitorFromPoint([In] System.Drawing.Point pt, [In] uint dwFlags); // первый способ получения разрешения получается череc DLLImport

        [DllImport("Shcore.dll", EntryPoint = "GetDpiForMonitor")]
        static extern IntPtr GetDpiForMonitor([In] IntPtr hmonitor, [In] DpiType dpiType, out uint dpiX, out uint dpiY);


        /// <summary>
        /// Получить разрешение основного экрана через вызов API.
        /// </summary>
        /// <param name="uiApp">UIapplication ревит</param>
        /// <returns></returns>
        public static uint GetEffectiveDpi(UIApplication uiApp)
        {
            uint dpiX, dpiY;
            // Despite the variable name, this is the screen under the Revit window, not
            // necessarily the primary screen.
            System.Windows.Forms.Screen primaryScreen = System.Windows.Forms.Screen.FromHandle(uiApp.MainWindowHandle);
            GetDpi(primaryScreen, DpiType.Effective, out dpiX, out dpiY);
            // Only the horizontal DPI is returned, and dpiY is ignored.
            return dpiX;
        }


        /// <summary>
        /// Получить разрешение по dpiType для определённого экрана
        /// </summary>
        /// <param name="screen">целевой экран</param>
        /// <param name="dpiType">тип разрешения</param>
        /// <param name="dpiX">разрешение по 10(X)</param>
        /// <param name="dpiY">разрешение по 01(Y)</param>
        public static void GetDpi(this System.Windows.Forms.Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY)
        {
            // Samples one pixel inside the top-left corner, so the point falls on this monitor and
            // not on a neighbouring one.
            var pnt = new System.Drawing.Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1);
            var mon = MonitorFromPoint(pnt, 2/*MONITOR_DEFAULTTONEAREST*/);
            // The returned result code is ignored. If the call fails, dpiX and dpiY may not hold a
            // valid DPI.
            GetDpiForMonitor(mon, dpiType, out dpiX, out dpiY);
            return;
        }


        /// <summary>
        /// Получить масштаб для экрана
        /// </summary>
        /// <param name="screen"></param>
        /// <returns></returns>
        public static double GetScale(this System.Windows.Forms.Screen screen)
        {
            uint dpiX, dpiY;
            GetDpi(screen, DpiType.Effective, out dpiX, out dpiY);
            // 96 DPI is the 100% baseline, so 120 DPI gives a scale of 1.25.
            return dpiX / 96.0;
        }
        

        /// <summary>
        /// Получить угловой масштаб для экрана
        /// </summary>
        /// <param name="screen"></param>
        /// <returns></returns>
        public static double GetAngScale(this System.Windows.Forms.Screen screen)
        {
            uint angDpiX, angDpiY;
            GetDpi(screen, DpiType.Angular, out angDpiX, out angDpiY);
            return angDpiX / 96.0;
        }
    }
}
