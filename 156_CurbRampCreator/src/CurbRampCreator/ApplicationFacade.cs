using CurbRampCreator.Handlers;
using CurbRampCreator.PressKeyNS;
using Autodesk.Revit.UI;

namespace CurbRampCreator
{
    /// <summary>
    /// Revit application that manages all
    /// </summary>
    public static class ApplicationFacade
    {
        #region Fields

        static RequestHandler m_handler;
        static ExternalEvent m_exEvent;

        #endregion

        #region Dynamic model methods

        /// <summary>
        /// Start one process
        /// </summary>
        public static void Start(UIApplication uiapp)
        {
            // The process-wide window handle and all settings are reset first, so every start
            // begins from a clean state.
            WindowHandler.ResetWin32Window();

            ApplicationSettings.ResetAllSettings();
            m_handler = new RequestHandler();
            m_exEvent = ExternalEvent.Create(m_handler);

            // The first request is taken from the freshly reset settings, so a new run always
            // begins in the default state.
            MakeRequestWithoutForm(ApplicationSettings.CurrentState);
        }

        public static void MakeRequestWithoutForm(RequestId request)
        {
            // If m_handler is null, that means a document-level event (e.g. closing the document)
            // occurred while the command was running. In that case a new handler is created.
            if (m_handler == null)
            {
                m_handler = new RequestHandler();
            }
            // A fresh external event is created for every request, so any earlier event object is
            // replaced here.
            m_exEvent = ExternalEvent.Create(m_handler);

            m_handler.Request.Make(request);
            // Raise only queues the request; the handler runs later, when Revit grants API access.
            m_exEvent.Raise();
        }

        public static void CloseHandlers()
        {
            // Clearing the handler makes the next request build a new one.
            m_handler = null;

            if (m_exEvent != null)
            {
                m_exEvent.Dispose();
                m_exEvent = null;
            }
        }

        public static ExternalEvent GetExternalEvent()
        {
            // This local hides the static field, so the event returned here is new and separate
            // from the one kept by the class.
            ExternalEvent m_exEvent = null;

            if (m_handler == null)
            {
                m_handler = new RequestHandler();
            }

            m_exEvent = ExternalEvent.Create(m_handler);

            return m_exEvent;
        }

        #endregion Dynamic model methods
    }
}
