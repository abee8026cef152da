/*
 * Three boundary kinds valued 0 to 2: Single, Bounded, Unbounded.
 */
namespace Controls;

internal enum BoundaryKind
{
    Single = 0,
    Bounded = 1,
    Unbounded = 2,
}
