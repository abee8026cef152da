namespace SetProjectBasePoint.Handlers {
    using System.Threading;

    /// <summary>
    /// Class for creating a request handler.
    /// Этот класс будет общедоступным, чтобы мы могли создать один экземпляр
    /// для нашей команды Revit ExternalEvent.
    /// </summary>
    public class Request {
        /// <summary>
        /// Reads the pending request and clears it to None in one atomic step, so each request is
        /// handled only once even if Make runs at the same moment from another thread.
        /// </summary>
        public RequestId Take() {
            return (RequestId)Interlocked.Exchange(
                ref m_request,
                (int)RequestId.None);
        }
        /// <summary>
        /// Сделайте новый запрос, чтобы обработчик внешних событий выполнил указанную задачу.
        /// </summary>
        /// <param name="request">Запрашиваемое действие.</param>
        public void Make(RequestId request) {
            // Overwrites any request not yet taken; only the latest one survives.
            Interlocked.Exchange(ref m_request, (int)request);
        }

        private int m_request = (int)RequestId.None;
    }
}
