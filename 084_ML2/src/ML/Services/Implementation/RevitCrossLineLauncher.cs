/*
 * Lets the user draw one reference plane and then act on it. Launch registers this object as a
 * one-shot updater triggered by added OST_CLines elements, hooks Idling and DocumentChanged, and
 * posts the built-in Reference Plane command. When a plane is added, Execute gives it to the
 * subclass's ProcessCrossLine, deletes it, sends Escape and posts the subclass's follow-up
 * command. DoPostLaunchActions is the shared teardown: it detaches both handlers and unregisters
 * the updater. It runs at the start of every Launch and on the second Idling event.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ML.Services.Implementation;

public abstract partial class RevitCrossLineLauncher : IUpdater {
	/// <summary>
	/// Set by Launch and read by the event handlers and Execute; these three fields are valid only
	/// after Launch.
	/// </summary>
	UIApplication _uiapp;
	UpdaterId _updaterId;
	/// <summary>
	/// Counts Idling events since the last Launch; teardown waits for the second one.
	/// </summary>
	int _idlingCount;

	public abstract string GetUpdaterName();

	public abstract string GetAdditionalInformation();

	protected abstract Guid GetUpdaterGuid();

	protected abstract string GetCommandId();

	protected abstract void ProcessCrossLine(ReferencePlane crossLine);

	public void Launch(UIApplication uiapp) {
		// Resetting the counter means a relaunch gets its own two-idle window.
		this._idlingCount = 0;
		this._uiapp = uiapp;
		this._updaterId = new UpdaterId(this._uiapp.ActiveAddInId, GetUpdaterGuid());
		// Clears handlers and registration left over from an earlier launch before registering
		// again.
		this.DoPostLaunchActions();
		UpdaterRegistry.RegisterUpdater(this, this._uiapp.ActiveUIDocument.Document, true);
		// Only additions in the OST_CLines category fire Execute.
		UpdaterRegistry.AddTrigger(this._updaterId, new ElementCategoryFilter(BuiltInCategory.OST_CLines), Element.GetChangeTypeElementAddition());
		this._uiapp.Idling += new EventHandler<IdlingEventArgs>(this.interval_for_run_updater_one_when_change_revit_document);
		this._uiapp.Application.DocumentChanged += new EventHandler<DocumentChangedEventArgs>(this.trast);
		RevitCommandId postableCommandId = RevitCommandId.LookupPostableCommandId(PostableCommand.ReferencePlane);
		this._uiapp.PostCommand(postableCommandId);
	}

	/// <summary>
	/// Runs inside Revit's updater pass for the document change. Only the first added
	/// ReferencePlane is processed, and it is deleted afterwards, so the helper line does not stay
	/// in the model.
	/// </summary>
	public void Execute(UpdaterData data) {
		Document document = data.GetDocument();
		ReferencePlane crossLine = data.GetAddedElementIds().Select(document.GetElement).OfType<ReferencePlane>().First();
		ProcessCrossLine(crossLine);
		document.Delete(crossLine.Id);
		KeyboardInput.PressKey(Keys.Escape);
		// GetCommandId is resolved by name; when Revit has no command with that id, nothing is
		// posted.
		RevitCommandId revitCommandId = RevitCommandId.LookupCommandId(this.GetCommandId());
		if (revitCommandId != null) {
			this._uiapp.PostCommand(revitCommandId);
		}
	}

	public UpdaterId GetUpdaterId() {
		return this._updaterId;
	}

	public ChangePriority GetChangePriority() {
		return ChangePriority.GridsLevelsReferencePlanes;
	}

	/// <summary>
	/// Detaches itself on its first call, so only the first document change after Launch triggers
	/// PressKey.
	/// </summary>
	private void trast(object sender, DocumentChangedEventArgs e) {
		this._uiapp.Application.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(this.trast);
		KeyboardInput.PressKey(Keys.Escape);
	}

	/// <summary>
	/// Example: the first Idling event raises the count to 1 and returns; the second raises it to 2
	/// and tears down.
	/// </summary>
	private void interval_for_run_updater_one_when_change_revit_document(object sender, IdlingEventArgs e) {
		this._idlingCount++;
		if (this._idlingCount < 2) {
			return;
		}
		this.DoPostLaunchActions();
	}

	private void DoPostLaunchActions() {
		// Removing a freshly created delegate works because delegates compare equal by target and
		// method.
		this._uiapp.Idling -= new EventHandler<IdlingEventArgs>(this.interval_for_run_updater_one_when_change_revit_document);
		this._uiapp.Application.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(this.trast);
		Document document = this._uiapp.ActiveUIDocument.Document;
		// Returns early when nothing is registered for the active document, so teardown can safely
		// run twice.
		if (!UpdaterRegistry.IsUpdaterRegistered(this._updaterId, document)) {
			return;
		}
		UpdaterRegistry.RemoveAllTriggers(this._updaterId);
		UpdaterRegistry.UnregisterUpdater(this._updaterId, document);
	}

	private static partial class KeyboardInput {
		/// <summary>
		/// Declares the Win32 keybd_event import from user32.dll for the KeyboardInput helper.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
		private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, nuint dwExtraInfo);
	}
}
