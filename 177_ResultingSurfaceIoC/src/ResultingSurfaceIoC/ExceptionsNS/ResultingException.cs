/*
 * Common base of the exception types shown here, so one catch handles them all.
 */
using System;

namespace ResultingSurfaceIoC.ExceptionsNS
{
    public class ResultingException : Exception
    {
        public ResultingException()
        {
        }
    }
}
