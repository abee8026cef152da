/*
 * Computes the rectangle that encloses every connected display in virtual-screen coordinates.
 * CalculateBounds clears four nullable edges. It then asks the Win32 EnumDisplaySettings call for
 * each screen's current mode and widens the edges with that screen's position and pixel size.
 * GetBounds turns the stored edges into a Rectangle, so CalculateBounds must run first, and the
 * result stays the same until it runs again.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Менеджер окна
/// Отвечает за хранение данных о параметрах экранов
/// </summary>
internal sealed class MonitorBoundsCalculator : 
    BoundsProviderBase
{
    /// <summary>
    /// Null means no screen has been measured yet: the first screen sets each edge outright, and
    /// later screens only widen it.
    /// </summary>
    private int? left;
    private int? right;
    private int? top;
    private int? bottom;
    
    /// <summary>
    /// The native call fills this structure field by field, so the field order and sizes decide
    /// where each value lands; reordering, removing or resizing a field shifts every later value.
    /// </summary>
    public struct DevMode
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string deviceName;
        public short specVersion;
        public short driverVersion;
        public short size;
        public short driverExtra;
        public int fields;
        public int positionX;
        public int positionY;
        public ScreenOrientation displayOrientation;
        public int displayFixedOutput;
        public short paperSize;
        public short paperLength;
        public short paperWidth;
        public short scale;
        public short copies;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string formName;
        public short logPixels;
        public int bitsPerPel;
        public int pelsWidth;
        public int pelsHeight;
        public int displayFlags;
        public int displayFrequency;
        public int iCMMethod;
        public int iCMIntent;
        public int mediaType;
        public int ditherType;
        public int reserved1;
        public int reserved2;
        public int panningWidth;
        public int panningHeight;
    }
    
    [DllImport("user32.dll")]
    private static extern bool EnumDisplaySettings(string lpszDeviceName, int iModeNum, ref DevMode lpDevMode);

    public void CalculateBounds()
    {
        ResetBorders();
        foreach (var screen in Screen.AllScreens)
        {
            var dm = new DevMode();
            // The native call reads the structure's size from this field, so it must be set before
            // the call.
            dm.size = (short)Marshal.SizeOf(typeof(DevMode));
            // -1 is ENUM_CURRENT_SETTINGS, which asks for the mode in use rather than one of the
            // listed modes.
            EnumDisplaySettings(screen.DeviceName, -1, ref dm);
            var currentLeft = dm.positionX;
            if (!left.HasValue || currentLeft < left.Value)
            {
                left = currentLeft;
            }

            var currentTop = dm.positionY;
            if (!top.HasValue || currentTop < top.Value)
            {
                top = currentTop;
            }

            var currentRight = dm.positionX + dm.pelsWidth;
            if (!right.HasValue || currentRight > right.Value)
            {
                right = currentRight;
            }
            
            var currentBottom = dm.positionY + dm.pelsHeight;
            if (!bottom.HasValue || currentBottom > bottom.Value)
            {
                bottom = currentBottom;
            }
        }
    }

    private void ResetBorders()
    {
        left = null;
        right = null;
        top = null;
        bottom = null;
    }

    public Rectangle GetBounds()
    {
        // Width is right minus left and height is bottom minus top. For example, screens at (0,0)
        // 1920x1080 and (-1280,0) 1280x1024 give Rectangle(-1280, 0, 3200, 1080). Without a prior
        // CalculateBounds the edges are null and Value throws InvalidOperationException.
        return new Rectangle(left.Value, top.Value, right.Value - left.Value, bottom.Value - top.Value);
    }
}
