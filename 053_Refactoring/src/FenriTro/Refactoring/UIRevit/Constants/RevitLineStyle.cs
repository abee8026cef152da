namespace FenriTro.Refactoring.UIRevit.Constants
{
    /// <summary>
    /// Names of the host's line patterns that the line-style tools ask for by name.
    /// </summary>
    public static class RevitLineStyle
    {
        /// <summary>
        /// The solid pattern: a style asked for under this name is drawn solid.
        /// </summary>
        public const string Solid = "Solid";
    }
}
