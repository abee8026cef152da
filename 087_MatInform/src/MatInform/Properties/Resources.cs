namespace MatInform.Properties
{
    /// <summary>
    /// The ids of the failure definitions that ClErrorMessage registers and posts.
    /// </summary>
    internal static class Resources
    {
        internal const string fdDimensions = "6f3c2a1e-8b4d-4e5f-9a7b-1c2d3e4f5a60";

        internal const string fdSomeWalls = "0d9e8f7a-6b5c-4d3e-8f1a-2b3c4d5e6f70";
    }
}
