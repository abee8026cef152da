using System;

namespace PluginLib.Utils
{
    /// <summary>
    /// Stops a run that reached a case its code does not handle.
    /// </summary>
    public static class StateGuard
    {
        public static void ThrowInvalidState() => throw new InvalidOperationException("The value is not one that the code handles.");
    }
}
