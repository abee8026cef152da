namespace DWGRCS.MVVM.VM
{
    /// <summary>
    /// The keys of the adjust window's row styles.
    /// </summary>
    public static class StylesOfAdjust
    {
        public const string FirstStyle = "FirstStyle";
    }
}
