/*
 * Marker exception derived from ResultingException, with no added members.
 */
namespace ResultingSurfaceIoC.ExceptionsNS
{
    public class InfiniteQueueException : ResultingException
    {
        public InfiniteQueueException()
        {
        }
    }
}
