/*
 * Marker exception derived from ResultingException, with no fields or message.
 */
namespace ResultingSurfaceIoC.ExceptionsNS
{
    public class InvalidTriangulationException : ResultingException
    {
        public InvalidTriangulationException()
        {
        }
    }
}
