namespace PasteCurb.Common.Enumerations
{
    /// <summary>
    /// The side of the profile's axis the curb profile lies on. Stored as its number on profiles and curbs.
    /// </summary>
    public enum ProfileSide
    {
        Positive,
        Negative
    }
}
