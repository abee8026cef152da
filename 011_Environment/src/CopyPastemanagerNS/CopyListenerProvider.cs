using CopyPastemanagerNS.Entities.CopyPasteListenerNS;

namespace CopyPastemanagerNS.ProviderNS
{
    /// <summary>
    /// The one copy listener of the session, which the copy-paste manager's application starts and
    /// the curve tools read.
    /// </summary>
    internal static class CopyListenerProvider
    {
        private static readonly CopyPasteListener Listener = new CopyPasteListener();

        public static ICopyPasteListener Get() => Listener;

        internal static CopyPasteListener GetListener() => Listener;
    }
}
