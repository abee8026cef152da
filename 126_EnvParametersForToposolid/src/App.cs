/*
 * A Revit external application that wires up document lifecycle handling at startup. It first
 * initializes the multilanguage file path, then attaches the static RvtEvents handlers to document
 * open, create and central-synchronization events, and finally registers a warning-level failure
 * definition. Shutdown only reports success.
 */
namespace EnvParametersForToposolid {
	using System;
	using Autodesk.Revit.UI;

	public class App : IExternalApplication {
		public Autodesk.Revit.UI.Result OnStartup(Autodesk.Revit.UI.UIControlledApplication a) {
			EnvParametersForToposolid.Settings.ApplicationSettings.InitializeMultilangFilePath();
			a.ControlledApplication.DocumentSynchronizedWithCentral+=
				new EventHandler<Autodesk.Revit.DB.Events.DocumentSynchronizedWithCentralEventArgs>(EnvParametersForToposolid.Events.RvtEvents.OnDocumentSynchronizedWithCentral);
			a.ControlledApplication.DocumentSynchronizingWithCentral+=
				new EventHandler<Autodesk.Revit.DB.Events.DocumentSynchronizingWithCentralEventArgs>(EnvParametersForToposolid.Events.RvtEvents.OnDocumentSynchronizingWithCentral);
			a.ControlledApplication.DocumentOpened+=
				new EventHandler<Autodesk.Revit.DB.Events.DocumentOpenedEventArgs>(EnvParametersForToposolid.Events.RvtEvents.OnDocumentOpened);
			a.ControlledApplication.DocumentCreated+=
				new EventHandler<Autodesk.Revit.DB.Events.DocumentCreatedEventArgs>(EnvParametersForToposolid.Events.RvtEvents.OnDocumentCreated);
			// The failure definition's GUID and message come from ResourceLoader entries. Any
			// exception here, such as a string that cannot parse as a GUID, is caught and
			// discarded, so startup still returns Succeeded.
			try {
				var contorlledApplicationId = new Guid(ResourceLoader.GetEntry(17564));
				var failureDefId = new Autodesk.Revit.DB.FailureDefinitionId(contorlledApplicationId);
				Autodesk.Revit.DB.FailureDefinition faildef = Autodesk.Revit.DB.FailureDefinition.CreateFailureDefinition(failureDefId,
					Autodesk.Revit.DB.FailureSeverity.Warning,
					ResourceLoader.GetEntry(17657));
			} 
			catch (Exception) {
			}
			return Autodesk.Revit.UI.Result.Succeeded;
		}

		/// <summary>
		/// Does no teardown and always reports success.
		/// </summary>
		public Result OnShutdown(UIControlledApplication a) {
			Result res = default(Result);
			res = Result.Succeeded;
			return res;
		}
	}
}
