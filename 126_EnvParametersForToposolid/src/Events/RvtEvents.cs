/*
 * Runs the add-in's document setup through a Revit external event. Opening or creating a project
 * document (not a family) queues a request. When Revit executes the handler, it makes sure the
 * shared parameters exist, creating them if they are missing, and then constructs four updater
 * objects with the parameter value found. A static flag set during synchronize-with-central makes
 * the handler return early. A separate helper brings the Revit main window to the foreground.
 */
using Autodesk.Revit.DB.Events;
using EnvParametersForToposolid.Updaters;
using System;
using System.Linq;
using Autodesk.Revit.UI;
using System.Security.Principal;
using EnvParametersForToposolid.ParameterUtils;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;

namespace EnvParametersForToposolid.Events
{
    public static class RvtEvents
    {
		/// <summary>
		/// True from the synchronizing event until the synchronized event, and the handler does
		/// nothing while it is set.
		/// </summary>
		private static bool isSuspended;
		private static ToposolidParametersExternalEvent reqHandler;
		private static ExternalEvent exEv; 

		public static bool IsSuspended
		{
			get
			{
				return isSuspended;
			}
			set
			{
				isSuspended = value;
			}
		}

		public static void OnDocumentSynchronizingWithCentral(object sender, DocumentSynchronizingWithCentralEventArgs e)
		{
			isSuspended = true;
		}

		public static void OnDocumentSynchronizedWithCentral(object sender, DocumentSynchronizedWithCentralEventArgs e)
		{
			isSuspended = false;  
		}

		public static void OnDocumentCreated(object sender, DocumentCreatedEventArgs e)
		{
			if (e.Document.IsFamilyDocument == false)
			{
                // The request is made and raised before these fields are replaced, so the raised
                // event uses the handler that existed at that moment.
                MakeRequestWithoutForm(RequestId.none);  
                reqHandler = new ToposolidParametersExternalEvent(); 
                exEv = ExternalEvent.Create(reqHandler);
            }
        }

		public static void OnDocumentOpened(object sender, DocumentOpenedEventArgs e)
		{
			if (e.Document.IsFamilyDocument == false)
			{
				MakeRequestWithoutForm(RequestId.none);
				reqHandler = new ToposolidParametersExternalEvent();
				 exEv = ExternalEvent.Create(reqHandler);
			}
        }

		/// <summary>
		/// Creates the handler lazily but a new ExternalEvent on every call. Raise only queues the
		/// event, and Revit calls Execute later in a valid API context.
		/// </summary>
		public static void MakeRequestWithoutForm(RequestId request)
		{
			if (reqHandler == null)
				reqHandler = new ToposolidParametersExternalEvent();

            exEv = ExternalEvent.Create(reqHandler); 
			reqHandler.Request.Make(request);
			exEv.Raise();
        }

	}

    public class ToposolidParametersExternalEvent : IExternalEventHandler
    {
		private Request m_request = new Request();
		public Request Request
		{
			get { return m_request; }
		}

		void IExternalEventHandler.Execute(UIApplication app)
		{
			try
			{
				RequestId request = Request.Take();
				Autodesk.Revit.DB.Document doc = app.ActiveUIDocument.Document;
				if (RvtEvents.IsSuspended == true)
				{
					return;
				}

				long paramValue;
                // If the check fails, an unbound leftover parameter is deleted and the parameters
                // are created. The second check then decides whether to go on, and it supplies the
                // paramValue passed to the first updater.
                if (ParametersBL.CheckIfParameterExist(doc, out paramValue) == false)
                {
					ParametersBL.DeleteExistingParameterIfExistsButWithoutBinding(doc);
                    ParametersBL.CreateParameters(doc);
				}
				if (ParametersBL.CheckIfParameterExist(doc, out paramValue) == false)
				{
					return;
				}

				var newElementsUpdater = new ToposolidSharedParameterValueChanges(app.ActiveAddInId, paramValue);
				var elementModifiedUpdater = new ToposolidChangeGeometryUpdater(app.ActiveAddInId);
				var addOrDeleteUpdater = new ToposolidAdditionOrDeletionUpdater(app.ActiveAddInId);
				var addUpdater = new ToposolidChangeCreatedPhaseUpdater(app.ActiveAddInId);
			}

			catch (Exception ex)
			{
				
			}
		}

		
		String IExternalEventHandler.GetName()
		{
			return "";
		}
	}

	/// <summary>
	/// SetFocusToRevit passes the Revit main window handle from ComponentManager.ApplicationWindow
	/// to the Win32 SetForegroundWindow call.
	/// </summary>
	public static class WindowsEvents
    {
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);
		public static void SetFocusToRevit()
		{
			IntPtr revitWindowHandle = Autodesk.Windows.ComponentManager.ApplicationWindow;
			SetForegroundWindow(revitWindowHandle);
		}

	}


}
