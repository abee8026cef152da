/*
 * Declares a floor abstraction that can report its boundaries.
 */
namespace CreateFilledRegionFromSurface_2018.Entities
{
   public interface IFloor
   {
      Boundaries FindBoundaries();
   }
}
