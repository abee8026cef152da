/*
 * Two merge modes: Replace is 0 and the default, Combine is 1.
 */
namespace Controls;

internal enum MergeMode
{
    Replace = 0,
    Combine = 1,
}
