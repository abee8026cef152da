/*
 * Computes the smallest rectangle that covers every connected display in desktop coordinates,
 * using each display's current mode as reported by the Win32 EnumDisplaySettings call. Init clears
 * the four stored edges and then widens them screen by screen, and GetCommonRectangle turns those
 * edges into a Rectangle, so Init must run first.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ScreenManagerNS
{
    internal class ScreenManager : IScreenManager
    {
        /// <summary>
        /// Passed as the mode number, this asks for the display's current settings rather than an
        /// entry from its list of supported modes.
        /// </summary>
        const int ENUM_CURRENT_SETTINGS = -1;

        /// <summary>
        /// The edges stay null until the first screen is seen, so the first screen sets them and
        /// later screens can only extend them.
        /// </summary>
        int? _left = null;
        int? _right = null;
        int? _top = null;
        int? _bottom = null;

        [DllImport("user32.dll")]
        static extern bool EnumDisplaySettings(
           string lpszDeviceName, int iModeNum, ref DEVMODE lpDevMode);

        public void Init()
        {
            ResetValues();

            // Перебираем каждый экран.
            foreach (var screen in Screen.AllScreens)
            {
                DEVMODE dm = new DEVMODE();
                // The API reads dmSize to learn how large the passed structure is, so it must be
                // set before the call.
                dm.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));

                EnumDisplaySettings(screen.DeviceName, ENUM_CURRENT_SETTINGS, ref dm);

                // Обновляем объект.
                int top = dm.dmPositionY;
                if (_top == null || top < _top.Value) _top = top;

                var left = dm.dmPositionX;
                if (_left == null || left < _left.Value) _left = left;

                // The bottom and right edges are exclusive, computed as position plus pixel size.
                var bottom = dm.dmPositionY + dm.dmPelsHeight;
                if (_bottom == null || bottom > _bottom.Value) _bottom = bottom;

                var right = dm.dmPositionX + dm.dmPelsWidth;
                if (_right == null || right > _right.Value) _right = right;
            }
        }

        private void ResetValues()
        {
            _right = null;
            _left = null;
            _top = null;
            _bottom = null;
        }

        /// <summary>
        /// Результирующий прямоугольник. 
        /// По этому прямоугольнику мы получаем итоговый размер окна, которое будет запускаться.
        /// </summary>
        public Rectangle GetCommonRectangle()
        {
            // Throws if Init has not run or found no screens, because the edges are still null.
            // Example: screens at (0,0) 1920x1080 and (1920,-200) 1280x1024 give left 0, top -200,
            // right 3200 and bottom 1080, which yields Rectangle(0, -200, 3200, 1280).
            return new Rectangle(_left.Value, _top.Value, _right.Value - _left.Value, _bottom.Value - _top.Value);
        }

        /// <summary>
        /// Managed copy of the Win32 display mode structure; its field order and sizes fix where
        /// the API writes each value, and Init reads only the position and pixel size fields.
        /// </summary>
        public struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public ScreenOrientation dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        }
    }
}
