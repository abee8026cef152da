namespace PasteCurb.Common.Constants
{
    /// <summary>
    /// Values of the curb railing types and their profiles: the one rail sits at height 0 with no offset,
    /// a profile family with several types is read under its type "0", lengths within SmallLengthInFeet count as equal.
    /// </summary>
    public static class RC
    {
        public const double SmallLengthInFeet = 0.00001;

        public const string ProfileTypeName = "0";

        public const string ProfileNode = "";

        public const double ProfileHeightInFeet = 0;

        public const double ProfileStartOffsetInFeet = 0;

        public const string ProfileCrossSectionPlaneName = "Profile cross section";

        public const string ReferencePlaneInProfileDataFamilyCreatingName = "Profile data";

        public const string ActuallyCreateNewRailingTypeWithUserInputName = "New curb type";
    }
}
