using System.Drawing;
using System.Windows.Forms;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsMouseHookNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.Hooks.HooksOrganiserNS
{
    /// <summary>
    /// Keeps the two screen corners of the last rectangle the user dragged: from the mouse hook
    /// when it is registered, else from the pointer position at the left-button push (set by
    /// SetLeftButtonPush) and the pointer position when the corners are read.
    /// </summary>
    internal class HooksOrganiser : IHooksOrganiser
    {
        private System.IntPtr _window = System.IntPtr.Zero;
        private TemporaryPointsMouseHook _mouseHook;
        private Point? _firstPoint;
        private Point? _secondPoint;

        public void Init(Autodesk.Revit.UI.UIApplication uiapp)
        {
            _window = uiapp.MainWindowHandle;
        }

        public void Register(bool registerMouseHook = false)
        {
            Unregister();
            if (!registerMouseHook)
                return;
            _mouseHook = new TemporaryPointsMouseHook();
            _mouseHook.Pushed += OnPushed;
            _mouseHook.PushedRectangle += OnPushedRectangle;
            _mouseHook.Register(_window);
            _mouseHook.Activate();
        }

        public void Unregister()
        {
            if (_mouseHook != null)
            {
                _mouseHook.Pushed -= OnPushed;
                _mouseHook.PushedRectangle -= OnPushedRectangle;
                _mouseHook.Unregister();
                _mouseHook = null;
            }
            _firstPoint = null;
            _secondPoint = null;
        }

        public (Point firstPoint, Point secondPont) GetRectanglePoints()
        {
            var first = _firstPoint ?? Cursor.Position;
            return (first, _secondPoint ?? Cursor.Position);
        }

        public void SetLeftButtonPush(bool value)
        {
            _firstPoint = value ? Cursor.Position : null;
            _secondPoint = null;
        }

        private void OnPushed(Point? position)
        {
            _firstPoint = position;
            _secondPoint = null;
        }

        private void OnPushedRectangle(Point? first, Point? second)
        {
            _firstPoint = first;
            _secondPoint = second;
        }
    }
}
