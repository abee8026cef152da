/*
 * Whether a comment is not set, has a single value, or varies.
 */
namespace InsertCivilData.Common
{
    internal enum CommentStatus
    {
        NotSet,
        Single,
        Varies
    }
}
