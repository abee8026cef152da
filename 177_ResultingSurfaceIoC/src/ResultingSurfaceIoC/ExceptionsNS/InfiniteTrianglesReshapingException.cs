/*
 * Marker exception derived from ResultingException, carrying no message or data.
 */
namespace ResultingSurfaceIoC.ExceptionsNS
{
    public class InfiniteTrianglesReshapingException : ResultingException
    {
        public InfiniteTrianglesReshapingException()
        {
        }
    }
}
