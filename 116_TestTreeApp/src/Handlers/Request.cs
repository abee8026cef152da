using System.Threading;

namespace TestTreeApp.Handlers
{
    /// <summary>
    /// Hands one pending request from the UI thread to the Revit handler. Only the latest request
    /// is kept, and a newer Make overwrites one that has not been taken yet.
    /// </summary>
    public class Request
    {        
        private int _request = (int)RequestId.None;

        public Request() { }

        /// <summary>
        /// Take a new request from the external thread.
        /// </summary>
        /// <returns>New request.</returns>
        public RequestId Take()
        {
            // Reading the value and resetting it in one atomic step means each request is taken
            // only once, even if Take races with Make.
            RequestId r = (RequestId)Interlocked.Exchange(ref _request, (int)RequestId.None);
            return r;
        }

        /// <summary>
        /// Make a new request.
        /// </summary>
        /// <param name="request">Request.</param>
        public void Make(RequestId request)
        {
            Interlocked.Exchange(ref _request, (int)request);
        }
    }
}
