/*
 * Lets the user pick a line in Revit by drawing a reference plane, then passes it on to a second
 * command. The external command registers this object as an updater triggered by new
 * reference-plane-category elements and posts Revit's Reference Plane tool. When a plane is added,
 * the updater turns its two ends into an iCurve, deletes the plane, stores the curve in
 * RevitCurveHelpers.NumberSet and posts a command looked up by id. An Idling counter and a
 * one-shot DocumentChanged handler remove the updater and send Escape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace prjNumberArray
{
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class ClExperiment : IExternalCommand, IUpdater
	{
		private UIApplication uiApp;

		private UIDocument uiDoc;
		public Document Doc;

		private UIApplication _uiApp;
		private int idleCount;

		private UpdaterId mainUpdaterId;

		public ClExperiment()
		{
			idleCount = 0;
		}

		public void launch(UIDocument uidoc, UIApplication uiApp)
		{
			idleCount = 0;
			_uiApp = uiApp;
			// The id pairs the running add-in with a fixed GUID, so RemoveUpdater can clear a
			// registration left by an earlier launch before registering again.
			mainUpdaterId = new UpdaterId(_uiApp.ActiveAddInId, GetUpdaterGuid());
			RemoveUpdater();
			UpdaterRegistry.RegisterUpdater(this, _uiApp.ActiveUIDocument.Document, true);
			// Only element additions in OST_CLines, the reference-plane category, fire
			// Execute(UpdaterData); edits and deletions do not.
			UpdaterRegistry.AddTrigger(mainUpdaterId, new ElementCategoryFilter(BuiltInCategory.OST_CLines), Element.GetChangeTypeElementAddition());
			_uiApp.Idling += OnIdling;
			_uiApp.Application.DocumentChanged += OnDocumentChanged;
			RevitCommandId id = RevitCommandId.LookupPostableCommandId(PostableCommand.ReferencePlane);
			// A posted command runs only after this external command returns, which is why the
			// rest of the flow is driven by the updater and events.
			_uiApp.PostCommand(id);
		}

		private void OnDocumentChanged(object sender, DocumentChangedEventArgs e)
		{
			// Unsubscribing first means only the first document change sends Escape.
			_uiApp.Application.DocumentChanged -= OnDocumentChanged;
			Native.PressKey(Keys.Escape);
		}

		private void OnIdling(object sender, IdlingEventArgs e)
		{
			idleCount = checked(idleCount + 1);
			// On the second Idling event the updater and both handlers are removed.
			if (!(idleCount < 2))
			{
				RemoveUpdater();
			}
		}

		private void RemoveUpdater()
		{
			_uiApp.Idling -= OnIdling;
			_uiApp.Application.DocumentChanged -= OnDocumentChanged;
			Document document = _uiApp.ActiveUIDocument.Document;
			// Guarded because RemoveUpdater also runs at launch, before any registration exists.
			if (UpdaterRegistry.IsUpdaterRegistered(mainUpdaterId, document))
			{
				UpdaterRegistry.RemoveAllTriggers(mainUpdaterId);
				UpdaterRegistry.UnregisterUpdater(mainUpdaterId, document);
			}
		}

		public void Execute(UpdaterData data)
		{
			Document doc = data.GetDocument();
			// Only the first added element is used; First throws if none exist and Cast throws if
			// it is not a ReferencePlane.
			ReferencePlane referencePlane = data.GetAddedElementIds().Select((ElementId e) => doc.GetElement(e)).Cast<ReferencePlane>().First();
			iCurve crossCurve = ProcessCrossLine(referencePlane);
			// The plane only supplies two points, so it is removed in the same updater pass that
			// saw it created.
			doc.Delete(referencePlane.Id);
			RevitCurveHelpers.NumberSet.ic = crossCurve;
			Native.PressKey(Keys.Escape);
			RevitCurveHelpers.NumberSet.isShowForm = false;
			RevitCommandId commandId = RevitCommandId.LookupCommandId(GetCommandId());
			// If the id is not found, the curve stays stored but no follow-up command is posted.
			if (!Microsoft.VisualBasic.Information.IsNothing(commandId))
			{
				_uiApp.PostCommand(commandId);
			}
		}

		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			uiApp = commandData.Application;
			_ = uiApp.Application;
			uiDoc = uiApp.ActiveUIDocument;
			Doc = uiApp.ActiveUIDocument.Document;
			launch(uiDoc, uiApp);
			return Result.Succeeded;
		}

		public string GetUpdaterName()
		{
			string result = default(string);
			return result;
		}

		public string GetAdditionalInformation()
		{
			string result = default(string);
			return result;
		}

		protected Guid GetUpdaterGuid()
		{
			Guid result = new Guid("{1986ADFA-BF5E-4611-BCF7-18DC3DEA76F7}");
			return result;
		}

		protected string GetCommandId()
		{
			string result = StringResolver.dj(1772142239) + MultiLan.ResourceConfigurator.Title + StringResolver.dj(1772142334);
			return result;
		}

		protected iCurve ProcessCrossLine(ReferencePlane crossLine)
		{
			XYZ bubbleEnd = crossLine.BubbleEnd;
			bubbleEnd = new XYZ(bubbleEnd.X, bubbleEnd.Y, bubbleEnd.Z);
			XYZ freeEnd = crossLine.FreeEnd;
			freeEnd = new XYZ(freeEnd.X, freeEnd.Y, freeEnd.Z);
			iCurve result = new iCurve(bubbleEnd, freeEnd, (Document)null, 0.0001);
			return result;
		}

		public Dictionary<ElementId, OverrideGraphicSettings> SelectLine(Document doc, UIApplication uiApp, Curve crv, Color col)
		{
			clNumberArray clNumberArray = new clNumberArray();
			clNumberArray.Doc = doc;
			clNumberArray.uiApp = uiApp;
			clNumberArray.Info = new clNumberArrayInfo();
			clNumberArray.Info.SelectElementType = RevitCurveHelpers.NumberSet.SelectElementType;
			clNumberArray.Info.EditableParameter = RevitCurveHelpers.NumberSet.EditableParameter;
			clNumberArray.Info.Increment = RuntimeHelpers.GetObjectValue(RevitCurveHelpers.NumberSet.Increment);
			clNumberArray.Info.Prefix = RevitCurveHelpers.NumberSet.Prefix;
			clNumberArray.Info.Suffix = RevitCurveHelpers.NumberSet.Suffix;
			clNumberArray.Info.PreStartValue = RevitCurveHelpers.NumberSet.PreStartValue;
			clNumberArray.Info.StartValue = RevitCurveHelpers.NumberSet.StartValue;
			clNumberArray.Info.Format = RevitCurveHelpers.NumberSet.Format;
			clNumberArray.additionalLine = RevitCurveHelpers.NumberSet.additionalLine;
			clNumberArray.stringadditionalLine = RevitCurveHelpers.NumberSet.stringadditionalLine;
			clNumberArray.SetnewelsByCrv(crv);
			GraphicsOverrides.CreateSolidOverride(doc, col);
			// Overrides are captured after SetnewelsByCrv but before changeLine, so the returned
			// dictionary holds the elements' view overrides from before the change.
			List<ElementId> list = (from e in clNumberArray.newels
			select e.Id).ToList();
			Dictionary<ElementId, OverrideGraphicSettings> elementInfoList = GraphicsOverrides.GetOverrides(doc, list);
			clNumberArray.changeLine();
			// Copying these back lets the next call start from the state this one left.
			RevitCurveHelpers.NumberSet.additionalLine = clNumberArray.additionalLine;
			RevitCurveHelpers.NumberSet.stringadditionalLine = clNumberArray.stringadditionalLine;
			doc.Regenerate();
			return elementInfoList;
		}

		public UpdaterId GetUpdaterId()
		{
			UpdaterId result = mainUpdaterId;
			return result;
		}

		public ChangePriority GetChangePriority()
		{
			ChangePriority result = (ChangePriority)16;
			return result;
		}

		public class Native
		{
			[DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
			internal static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

			public static void PressKey(Keys key)
			{
				PressKey(key, up: false);
				PressKey(key, up: true);
			}

			public static void PressKey(Keys key, bool up)
			{
				if (up)
				{
					// Flag 3 is an extended-key release and flag 1 an extended-key press; the
					// checked cast throws OverflowException for any Keys value above 255, such as
					// one carrying modifier bits.
					keybd_event(checked((byte)key), 69, 3u, UIntPtr.Zero);
				}
				else
				{
					keybd_event(checked((byte)key), 69, 1u, UIntPtr.Zero);
				}
			}
		}
	}
}
