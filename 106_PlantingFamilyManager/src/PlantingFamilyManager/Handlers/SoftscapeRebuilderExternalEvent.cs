/*
 * Re-runs the softscape updater for the elements named in a pending request. Execute takes the
 * string stored by Make, splits it on '|', and calls UpdateInstances for each id inside one
 * transaction group.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PlantingFamilyManager.Handlers
{
    public class SoftscapeRebuilderExternalEvent : IExternalEventHandler
    {
        #region Init Fields Properties
        public SoftscapeRebuilderExternalEvent() { }

        private RequestString _request = new RequestString();
        public RequestString Request
        {
            get { return _request; }
        }

        /// <summary>
        /// String version of Request: empty means nothing is pending, Make replaces any string not
        /// yet taken, and Take returns it while resetting it to empty.
        /// </summary>
        public class RequestString
        {
            private string _request = string.Empty;

            public string Take()
            {
                string request = System.Threading.Interlocked.Exchange(ref _request, string.Empty);
                return request;
            }
            public void Make(string request)
            {
                System.Threading.Interlocked.Exchange(ref _request, request);
            }
        }
        #endregion


        #region Execute
        public void Execute(UIApplication app)
        {
            // When the updater is null, Take is not called, so the pending string stays for a
            // later run.
            bool isCreated = ApplicationFacade.SoftscapeUpdater != null;
            if (isCreated)
            {
                string request = this.Request.Take();
                if (!string.IsNullOrEmpty(request))
                {
                    // A request "12|34" yields the ids "12" and "34", which are passed on as
                    // strings.
                    var elementIds = request.Split('|').ToList();

                    // Do all updates in transaction group
                    using (TransactionGroup trans = new TransactionGroup(app.ActiveUIDocument.Document))
                    {
                        trans.Start(LocalizationHelper.Localize("SpacingTransGroup"));
                    
                        foreach (var id in elementIds)
                        {
                            // Elements may already be deleted when the request is processed, so errors are ignored
                            try
                            {
                                ApplicationFacade.SoftscapeUpdater.UpdateInstances(app.ActiveUIDocument.Document, id);    
                            }
                            catch (Exception)
                            {
                            }
                        }
                    
                        // Assimilate merges the updates into one undo step, even when some ids
                        // failed.
                        trans.Assimilate();
                    }
                }
            }
        }
        #endregion

        #region GetName
        public string GetName()
        {
            return "RebuildByParameter";
        }

        #endregion
    }
}
