/*
 * Keeps a transparent WPF window over the active Revit view. Start shows the window and sets the
 * Win32 WS_EX_TRANSPARENT extended style, so mouse input passes through to the window beneath.
 * UpdateWindowPosition is meant to be called repeatedly to match the window to the active view's
 * rectangle. Stop closes it. For sheets, schedules, table views, perspective 3D views or an
 * invalid view, the window is left where it was instead of being hidden.
 */
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitWPFConnector.Common.Extensions;
using RevitWPFConnector.Common.UITools;
using RevitWPFConnector.IntermediateModel.UI.Windows;


namespace RevitWPFConnector.Model.Interaction.TransparentMode
{
    public class TransparentModeManager
    {
        private UIDocument m_uidoc;
        private TransparentWindow m_intermediateWindow;

        public TransparentModeManager(UIDocument uidoc)
        {
            m_uidoc = uidoc;

            // The window is created in the constructor but not shown until Start.
            m_intermediateWindow = new TransparentWindow(uidoc.Application);
        }

        public void Start()
        {
            m_intermediateWindow?.Show();

            m_intermediateWindow?.SetWS_EX_Transparent(true);
        }

        public void Stop()
        {
            // Exceptions from Close are swallowed, so Stop can run when the window is already
            // closed.
            try
            {
                m_intermediateWindow?.Close();
            }
            catch
            {
            }
        }

        public void UpdateWindowPosition()
        {
            if (m_intermediateWindow == null)
                return;

            if (m_uidoc?.ActiveGraphicalView?.IsValidObject != true)
            {
                return;
            }

            if (m_uidoc.ActiveGraphicalView is ViewSheet || m_uidoc.ActiveGraphicalView is ViewSchedule || m_uidoc.ActiveGraphicalView is TableView || (m_uidoc.ActiveGraphicalView is View3D view3D && view3D.IsPerspective))
            {
                return;
            }

            var uiView3D = m_uidoc.GetOpenUIViews().FirstOrDefault(uiView => uiView.ViewId.Equals(m_uidoc.ActiveGraphicalView.Id));

            if (uiView3D?.IsValidObject != true)
            {
                return;
            }

            // ToRect is called with true, unlike the snap manager's false, so the two managers may
            // convert the same view rectangle differently.
            var rectangleOfUIView3D = uiView3D.GetWindowRectangle().ToRect(true);
            {
                // Each property is assigned only when its value differs, so an unchanged view does
                // not reassign the window's position or size.
                if (!m_intermediateWindow.Left.Equals(rectangleOfUIView3D.Left))
                    m_intermediateWindow.Left = rectangleOfUIView3D.Left;

                if (!m_intermediateWindow.Top.Equals(rectangleOfUIView3D.Top))
                    m_intermediateWindow.Top = rectangleOfUIView3D.Top;

                if (!m_intermediateWindow.Width.Equals(rectangleOfUIView3D.Width))
                    m_intermediateWindow.Width = rectangleOfUIView3D.Width;

                if (!m_intermediateWindow.Height.Equals(rectangleOfUIView3D.Height))
                    m_intermediateWindow.Height = rectangleOfUIView3D.Height;
            }
        }
    }
}
