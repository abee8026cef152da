namespace PasteCurb.Utils.RevitUtilsNS
{
    /// <summary>
    /// Values of the host's yes/no parameters.
    /// </summary>
    public static class RevitConstants
    {
        public const int Checked = 1;
    }
}
