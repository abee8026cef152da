namespace TreeAreaOutline.Handlers.ApplicationHandlers
{
    using System.Threading;

    /// <summary>
    /// The request waiting for the handler; a newer one replaces one not yet taken.
    /// </summary>
    public class Request
    {
        private int request = (int)RequestId.None;

        /// <summary>
        /// Takes the waiting request and leaves None in its place.
        /// </summary>
        public RequestId Take()
        {
            return (RequestId)Interlocked.Exchange(ref this.request, (int)RequestId.None);
        }

        public void Make(RequestId request)
        {
            Interlocked.Exchange(ref this.request, (int)request);
        }
    }
}
