namespace AssemblyContentParameterSettings.Handlers
{
    using System.Threading;

    /// <summary>
    /// The Request class is used to prevent concurrent calls to Revit API from different threads.
    /// </summary>
    public class Request
    {
        private int request = 0;

        /// <summary>
        /// "Takes" back a new request state the original state: None.
        /// </summary>
        /// <returns>Type return parameter. Return current request.</returns>
        public RequestId Take()
        {
            // The swap reads and clears in one atomic step, so a request raised once runs at most
            // once. The value 0 is read back as RequestId.None, going by the case Execute skips.
            return (RequestId)Interlocked.Exchange(ref this.request, 0);
        }

        /// <summary>
        /// Adds a new <see cref="RequestId"/> to the request.
        /// </summary>
        /// <param name="request">Type parameter. The request value.</param>
        public void Make(RequestId request)
        {
            // A newer request overwrites one not yet taken. Only the latest request survives, with
            // no queue.
            Interlocked.Exchange(ref this.request, (int)request);
        }
    }
}
