using System.Threading;

namespace CurbRampCreator.Handlers
{
    /// <summary>
    /// The one pending request that the window and the modes hand to the external event handler.
    /// </summary>
    public class Request
    {
        private int m_request = (int)RequestId.None;

        /// <summary>
        /// Reads the pending request and clears it to None in one step, so each request runs once.
        /// </summary>
        public RequestId Take()
        {
            return (RequestId)Interlocked.Exchange(ref m_request, (int)RequestId.None);
        }

        /// <summary>
        /// Overwrites any request not yet taken.
        /// </summary>
        public void Make(RequestId request)
        {
            Interlocked.Exchange(ref m_request, (int)request);
        }
    }
}
