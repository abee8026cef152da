/*
 * Idle mode tied to UIModes.None. Start shows the default panel and keeps Revit in a pick that
 * selects nothing until EscSentProgrammatically is set, then clears the flag for the next mode.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using PointCloudAnalyzer.PointCloudToTopography.Entities.Settings.Enums;
using PointCloudAnalyzer.PointCloudToTopography.Handlers;
using PointCloudAnalyzer.UI.Panels;

namespace PointCloudAnalyzer.Modes
{
    public class DefaultMode:UIMode
    {
       #region Private
        private Document _doc;
        private UIDocument _uidoc;
        private DefaultModePanel _panel;
        #endregion

        public DefaultMode(Document doc)
        {
            _doc = doc;
            _uidoc = new UIDocument(doc);
            _panel = new DefaultModePanel();
        }

        public UIModes GetUIModeDefinition()
        {
            return UIModes.None;
        }

        public void SetUIPanel()
        {
            UIControlHandler.ViewModel?.SetModePanel(_panel);
        }

        public void Start()
        {
            // A closing window skips both the panel and the pick loop.
            if (UIControlHandler.IsClosing)
                return;

            SetUIPanel();

            // *** file and selection manager ***
            UIControlHandler.EscSentProgrammatically = false;
            // The flag is checked only between picks, so each pick ending in an exception, such as
            // a cancel, starts another round.
            while (!UIControlHandler.EscSentProgrammatically)
                FileAndSelectionManager();
            UIControlHandler.EscSentProgrammatically = false;
        }

        private void FileAndSelectionManager()
        {
            if (_uidoc != null)
                GeometryExtensions.EnsureActiveView(_uidoc);
            // Exceptions from the pick are swallowed so the loop in Start can continue.
            try
            { _uidoc?.Selection?.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Nothing); }
            catch (Exception) { }
        }

        public void Stop()
        {
            UIControlHandler.EscSentProgrammatically = false;
        } 
    }
}
