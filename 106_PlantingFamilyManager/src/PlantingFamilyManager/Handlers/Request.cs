/*
 * Holds one pending RequestId that is swapped atomically. Make overwrites any request not yet
 * taken, and Take returns it while resetting to None, so each request is consumed once.
 */
using System.Threading;

namespace PlantingFamilyManager.Handlers
{
    public class Request
    {
        private int _request = (int) RequestId.None;
        
        public RequestId Take()
        {
            RequestId request = (RequestId) Interlocked.Exchange(ref _request, (int) RequestId.None);
            return request;
        }
        public void Make(RequestId request)
        {
            Interlocked.Exchange(ref _request, (int) request);
        }
    }
}
