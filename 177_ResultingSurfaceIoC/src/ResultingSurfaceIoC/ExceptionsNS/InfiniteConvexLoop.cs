/*
 * Marker exception derived from ResultingException, with no message or data.
 */
namespace ResultingSurfaceIoC.ExceptionsNS
{
    public class InfiniteConvexLoop : ResultingException
    {
        public InfiniteConvexLoop()
        {
        }
    }
}
