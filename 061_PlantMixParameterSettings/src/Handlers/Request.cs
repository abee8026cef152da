/*
 * Holds one pending request id. Take atomically returns it and resets the slot to None, so each
 * request is handled once, and a later Make overwrites one not yet taken.
 */
using System.Threading;

namespace PlantMixParameterSettings.Handlers
{

    public class Request
    {
        private int _request= (int)RequestId.None;

        public Request()
        {
        }

        public RequestId Take()
        {
            return (RequestId)Interlocked.Exchange(ref _request, (int)RequestId.None);
        }

        public void Make(RequestId request)
        {
            Interlocked.Exchange(ref _request, (int) request);
        }
    }
}
