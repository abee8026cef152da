using System.Threading;

namespace EnvParametersForToposolid.Events
{
    public class Request
    {
        /// <summary>
        /// Stored as an int so that Interlocked can swap it atomically between the UI thread and
        /// the API thread.
        /// </summary>
        private int m_request = (int)RequestId.None;    // Holds a "raised event code". Initial value to none.

        // Take (read) and then clear the request for execution
        public RequestId Take()
        {
            // Reading and resetting to None in one atomic step means each request is taken only
            // once.
            return (RequestId)Interlocked.Exchange(ref m_request, (int)RequestId.None);
        }

        public void Make(RequestId request)
        {
            Interlocked.Exchange(ref m_request, (int)request);
        }
    }
}
