namespace AssemblyContentParameterSettings
{
    /// <summary>
    /// The maker's sentence keys: the separator options and the filter names of the parameter
    /// lists. Their texts are not shipped, so each key is its own text.
    /// </summary>
    public static class MultiLanSentences
    {
        public const string YPXUPLW = "YPXUPLW";
        public const string YPXUPUW = "YPXUPUW";
        public const string YPXUP3X = "YPXUP3X";
        public const string YPXUP3J = "YPXUP3J";
        public const string YPXUP3K = "YPXUP3K";
        public const string YPXUP3H = "YPXUP3H";
        public const string YPXUP3I = "YPXUP3I";
        public const string YPXUP3F = "YPXUP3F";
        public const string YPXUP3G = "YPXUP3G";
    }
}
