namespace RevitFloorHoleCaps
{
    /// <summary>
    /// How a trial of profiles as floors ended.
    /// </summary>
    internal enum SplitResult
    {
        /// <summary>The invalid floors were deleted; the profiles that survived go on.</summary>
        Delete,

        /// <summary>The user cancelled.</summary>
        Cancel,

        /// <summary>No profile could be changed.</summary>
        ProfileNotChanged
    }
}
