/*
 * Computes one rectangle that encloses every connected monitor. It takes each display's position
 * and pixel size from its current mode, as reported by the Win32 EnumDisplaySettings call. Init
 * walks Screen.AllScreens, fills a DEVMODE for each device and widens four nullable edge fields.
 * GetCommonRectangle then turns those edges into a Rectangle, so Init must run first.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ScreenManagerNS;

internal class ScreenManager : IScreenManager
{
    #region Fields

    /// <summary>
    /// Mode index passed to EnumDisplaySettings to ask for the settings in use now rather than a
    /// numbered stored mode.
    /// </summary>
    private const Int32 ENUM_CURRENT_SETTINGS = -1;

    /// <summary>
    /// The edges start as null so the first monitor seen sets them outright, and later monitors can
    /// only push them outward.
    /// </summary>
    private Int32? _left;

    private Int32? _right;

    private Int32? _top;

    private Int32? _bottom;

    #endregion

    #region Public Methods

    public void Init()
    {
        ResetValues();

        var displays = Screen.AllScreens;

        for (var j = 0; j < displays.Length; j++) {
            var monitor = displays[j];

            var deviceMode = new DEVMODE();

            // dmSize must hold the structure's byte size so the API knows which layout it is
            // filling.
            deviceMode.dmSize = (Int16) Marshal.SizeOf(typeof(DEVMODE));

            EnumDisplaySettings(monitor.DeviceName, ENUM_CURRENT_SETTINGS, ref deviceMode);

            // Example: a 1920x1080 monitor at (0,0) and a 1280x1024 one at (1920,-200) give top
            // -200, left 0, bottom 1080 and right 3200.
            var top = deviceMode.dmPositionY;
            var left = deviceMode.dmPositionX;
            var bottom = deviceMode.dmPositionY + deviceMode.dmPelsHeight;
            var right = deviceMode.dmPositionX + deviceMode.dmPelsWidth;

            if (_top is null || top < _top.Value) {
                _top = top;
            }

            if (_left is null || left < _left.Value) {
                _left = left;
            }

            if (_bottom is null || bottom > _bottom.Value) {
                _bottom = bottom;
            }

            if (_right is null || right > _right.Value) {
                _right = right;
            }
        }
    }

    /// <summary>
    /// Throws InvalidOperationException if Init has not filled the edges, which includes the case
    /// where no screens were found. With the example in Init it returns (0, -200, 3200, 1280).
    /// </summary>
    public Rectangle GetCommonRectangle()
    {
        return new Rectangle(_left!.Value, _top!.Value, _right!.Value - _left.Value, _bottom!.Value - _top.Value);
    }

    #endregion

    #region Non-Public Methods

    [DllImport("user32.dll")]
    private static extern Boolean EnumDisplaySettings(String lpszDeviceName, Int32 iModeNum, ref DEVMODE lpDevMode);

    /// <summary>
    /// Clearing the edges makes each Init recompute from scratch instead of widening extents left
    /// over from an earlier call.
    /// </summary>
    private void ResetValues()
    {
        _left = null;
        _right = null;
        _top = null;
        _bottom = null;
    }

    #endregion



    #region Nested Classes

    /// <summary>
    /// Managed mirror of the Win32 DEVMODE structure, with fields laid out in sequence in the
    /// native order and the two name strings as fixed 32-character buffers.
    /// </summary>
    public struct DEVMODE
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public String dmDeviceName;

        public Int16 dmSpecVersion;

        public Int16 dmDriverVersion;

        public Int16 dmSize;

        public Int16 dmDriverExtra;

        public Int32 dmFields;

        public Int32 dmPositionX;

        public Int32 dmPositionY;

        public ScreenOrientation dmDisplayOrientation;

        public Int32 dmDisplayFixedOutput;

        public Int16 dmColor;

        public Int16 dmDuplex;

        public Int16 dmYResolution;

        public Int16 dmTTOption;

        public Int16 dmCollate;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public String dmFormName;

        public Int16 dmLogPixels;

        public Int32 dmBitsPerPel;

        public Int32 dmPelsWidth;

        public Int32 dmPelsHeight;

        public Int32 dmDisplayFlags;

        public Int32 dmDisplayFrequency;

        public Int32 dmICMMethod;

        public Int32 dmICMIntent;

        public Int32 dmMediaType;

        public Int32 dmDitherType;

        public Int32 dmReserved1;

        public Int32 dmReserved2;

        public Int32 dmPanningWidth;

        public Int32 dmPanningHeight;
    }

    #endregion
}
