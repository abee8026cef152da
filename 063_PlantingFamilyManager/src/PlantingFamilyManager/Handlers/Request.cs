/*
 * Holds one pending request code shared across threads. Make overwrites it atomically, and Take
 * returns it while resetting it to zero, so each request is taken only once.
 */
using System.Threading;

namespace PlantingFamilyManager.Handlers
{
    public class Request {

        int m_request = 0; // no request at start
        public Request() {
        }

        public RequestId Take() {
            return (RequestId)Interlocked.Exchange(ref m_request, 0);
        }

        public void Make(RequestId request) {
            Interlocked.Exchange(ref m_request, (int)request);
        }
    }
}
