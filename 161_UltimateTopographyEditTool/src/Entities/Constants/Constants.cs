namespace UltimateTopographyEditTool
{
    /// <summary>
    /// The lengths (in feet) the toposolid tools compare points and elevations with.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// Points and elevations closer than this are the same.
        /// </summary>
        public const double Epsilon = Common.Values.Tolerance.MicroscopicLength;

        /// <summary>
        /// One millimetre: a point this close to the reference surface already lies on it.
        /// </summary>
        public const double Tolerance = Common.Values.Tolerance.RevitModelMillimetreTolerance;

        /// <summary>
        /// The folder the tool's debug dumps go to, as its logger's: the desktop.
        /// </summary>
        public static readonly string ENVIRONMENT_PATH = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
    }
}
