using System.Windows.Media;

namespace WizardPickObjects.DirectContext.Forms
{
    /// <summary>
    /// The session's own window, which the Tab hook counts as a window of the host.
    /// </summary>
    internal static class Windows
    {
        public static Visual efm;
    }
}
