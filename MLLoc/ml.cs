namespace MLLoc
{
    /// <summary>
    /// The maker's text table of the isogypsum tools (ML): the tables are not shipped, so a key comes
    /// back as its text ("cm").
    /// </summary>
    public static class ml
    {
        /// <summary>The name of the elevation notes' text type.</summary>
        public static string cm() => nameof(cm);
    }
}
