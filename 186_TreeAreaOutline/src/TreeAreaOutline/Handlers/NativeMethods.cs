namespace TreeAreaOutline.Handlers
{
    /// <summary>
    /// Window messages the tool sends.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>A key was pressed (WM_KEYDOWN).</summary>
        public const uint WM_KEYDOWN = 0x0100;
    }
}
