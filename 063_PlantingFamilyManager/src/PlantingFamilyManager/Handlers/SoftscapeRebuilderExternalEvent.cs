/*
 * External-event handler that reapplies softscape updates for a batch of options. Callers store a
 * '|'-separated string with Request.Make, and Execute takes it and splits it. It then calls
 * SoftscapeUpdater.UpdateInstances once per option inside one transaction group that is
 * assimilated into a single undo step. A failing option is skipped and the rest still run.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PlantingFamilyManager.MultiLanguage;
using System;
using System.Linq;

namespace PlantingFamilyManager.Handlers
{
    public class SoftscapeRebuilderExternalEvent : IExternalEventHandler
    {
        private RequestString _request = new RequestString();
        public SoftscapeRebuilderExternalEvent()
        {
        }

        public RequestString Request { get => _request; }

        public void Execute(UIApplication app)
        {
            // When there is no updater, the pending string is not taken, so it stays for a later
            // run.
            if(ApplicationFacade.SoftscapeUpdater != null)
            {
                string updaterOptions = Request.Take();
                if (!string.IsNullOrEmpty(updaterOptions))
                {
                    // Empty entries are kept: "a||b" yields a, an empty option and b, and each is
                    // passed to the updater.
                    var optionList = updaterOptions.Split('|').ToList();
                    using (TransactionGroup tg = new TransactionGroup(app.ActiveUIDocument.Document))
                    {
                        tg.Start(Localizer.GetName(UiStringType.SoftscapeUpdating));
                        foreach (var option in optionList)
                        {
                            try
                            {
                                ApplicationFacade.SoftscapeUpdater.UpdateInstances(app.ActiveUIDocument.Document, option);
                            }
                            catch (Exception) 
                            { }
                            
                        }
                        tg.Assimilate();
                    }
                }
            }
            
        }

        public string GetName()
        {
            return UiStringType.EventHandlerName;
        }
#pragma warning disable CA1034 // Nested types should not be visible
        public class RequestString
#pragma warning restore CA1034 // Nested types should not be visible
        {

            private string _request = string.Empty;

            public RequestString()
            {
                _request = string.Empty;
            }

            public string Take()
            {
                // Swaps in an empty string atomically, so two callers never receive the same
                // request.
                return System.Threading.Interlocked.Exchange(ref _request, string.Empty);
            }

            public void Make(string request)
            {
                // A request not yet taken is overwritten, not appended to.
                System.Threading.Interlocked.Exchange(ref _request, request);
            }
        }
    }
}
