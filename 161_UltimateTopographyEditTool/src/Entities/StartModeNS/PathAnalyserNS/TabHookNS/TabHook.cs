using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.SimpleKeyboardHookNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS.PreliminaryPathBuilderNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS.TabHookNS
{
    /// <summary>
    /// While the second border point is picked, Tab switches the path between the two routes
    /// around the loop (shortest, longest) and redraws the preliminary path.
    /// </summary>
    internal class TabHook : ITabHook
    {
        private readonly ICurrentState _currentState;
        private readonly IPreliminaryPathBuilder _preliminaryPathBuilder;
        private KeyboardHook _keyboardHook;

        public TabHook(ICurrentState currentState, IPreliminaryPathBuilder preliminaryPathBuilder)
        {
            _currentState = currentState;
            _preliminaryPathBuilder = preliminaryPathBuilder;
        }

        public void Register(UIApplication uiApplication)
        {
            Unregister();
            _keyboardHook = new KeyboardHook([KeyboardHookButtons.Tab], uiApplication.MainWindowHandle.ToInt64());
            _keyboardHook.ButtonPressedAndReleased += SwitchPath;
            _keyboardHook.Register();
            _keyboardHook.Activate();
        }

        public void Unregister()
        {
            if (_keyboardHook is null)
                return;
            _keyboardHook.ButtonPressedAndReleased -= SwitchPath;
            _keyboardHook.Disactivate();
            _keyboardHook.Unregister();
            _keyboardHook = null;
        }

        internal void SwitchPath()
        {
            _currentState.PreliminaryPath = _currentState.PreliminaryPath == PreliminaryPath.Longest
                ? PreliminaryPath.Shortest
                : PreliminaryPath.Longest;
            _preliminaryPathBuilder.RebuildLast();
        }
    }
}
