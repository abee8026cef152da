/*
 * Contract for a floor outline that computes its boundaries, which the facade hands to the filled
 * region generator.
 */
namespace FilledRegionMy.Entities
{
    public interface IFloor
    {
        Boundaries FindBoundaries();
    }
}
