/*
 * Runs the interactive rotate session in Revit's external-event context. Execute opens a
 * TransactionGroup and loops on the static CurrentStep, which is set from outside. Pick keeps
 * running the element picker, while Rotate, Undo and Redo each apply rotations in a transaction
 * inside the group and then fall back to Pick. Accept commits the whole group and Reject rolls it
 * back, and both end the loop and close the window. RotateElements records each batch in the view
 * model's StatesManager as a RotationState, and UndoRotation and RedoRotation replay those
 * records. PendingEvent is disposed when the session ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RotateElement.Properties;
using WizardPickObjects.MultiPickObject;
using RotateElement.Commands;
using Element = Autodesk.Revit.DB.Element;
using RotateElement.Common.States;
using RotateElement.UI.View;
using RotateElement.Common;

internal sealed class RotateElementHandler : IExternalEventHandler
{
	public static ExternalEvent PendingEvent;

	/// <summary>
	/// Makes the window show and the capture of the starting selection happen only on the first
	/// Execute.
	/// </summary>
	private bool isInitialized = false;

	private Document document;

	private UIDocument uiDocument;

	/// <summary>
	/// The working set of elements. It is handed back to the picker as preselection and rotated by
	/// RotateElements.
	/// </summary>
	private List<Element> elements = new List<Element>();

	private RotateElementViewModel viewModel;

	private RotateElement.Common.ElementSelectionFilter filter;

	public static PickProcessor ActivePicker;

	/// <summary>
	/// Steers the Execute loop. The one-shot actions reset it to Pick, and PickElements stops
	/// repeating once it changes.
	/// </summary>
	public static RotationAction CurrentStep;

	public static int Progress;

	public RotateElementHandler(Document revitDocument, RotateElementViewModel model)
	{
		document = revitDocument;
		uiDocument = new UIDocument(revitDocument);
		filter = new RotateElement.Common.ElementSelectionFilter();
		viewModel = model;
		Progress = 0;
	}

	string IExternalEventHandler.GetName()
	{
		return StringTable.ba(-1552261226);
	}

	public void Execute(UIApplication application)
	{
		if (!isInitialized)
		{
			try
			{
				viewModel?.Window?.Show();
			}
			catch (Exception)
			{
			}
			isInitialized = true;
			// Starts from the user's current Revit selection, keeping only the elements that
			// ElementSelectionFilter accepts.
			elements = uiDocument?.Selection?.GetElementIds().Select(GetElement).Where(IsAllowed).ToList();
		}
		// Every transaction started by Rotate, Undo or Redo inside the loop belongs to this group,
		// so Accept keeps all of them and Reject discards all of them together.
		using (TransactionGroup transactionGroup = new TransactionGroup(document))
		{
			transactionGroup.Start(Localizer.Translate(StringTable.ba(-1552261191)));
			bool flag = false;
			// Repeats until Accept, Reject or an exception sets flag.
			do
			{
				UIFrameworkServices.QuickAccessToolBarService.collectUndoRedoItems(true).ToList();
				UIFrameworkServices.QuickAccessToolBarService.collectUndoRedoItems(false).ToList();
				try
				{
					WizardPickObjects.ViewState viewStateSaver = new WizardPickObjects.ViewState();
					switch (CurrentStep)
					{
					case RotationAction.Pick:
						PickElements();
						break;
					case RotationAction.Undo:
						UndoRotation();
						CurrentStep = RotationAction.Pick;
						break;
					case RotationAction.Redo:
						RedoRotation();
						CurrentStep = RotationAction.Pick;
						break;
					case RotationAction.Rotate:
						RotateElements();
						CurrentStep = RotationAction.Pick;
						break;
					case RotationAction.Reject:
						flag = true;
						viewStateSaver = new WizardPickObjects.ViewState();
						viewStateSaver.SetActiveView(uiDocument, uiDocument.ActiveView);
						transactionGroup.RollBack();
						viewStateSaver.SetActiveView();
						ReleaseExternalEvent();
						try
						{
							viewModel?.Window?.Close();
						}
						catch (Exception)
						{
						}
						break;
					case RotationAction.Accept:
						flag = true;
						transactionGroup.Commit();
						ReleaseExternalEvent();
						try
						{
							viewModel?.Window?.Close();
						}
						catch (Exception)
						{
						}
						break;
					}
				}
				catch (Exception)
				{
					// Any exception ends the session, and the group may still be open at that
					// point.
					flag = true;
					ReleaseExternalEvent();
				}
			}
			while (!flag);
			// Assimilate merges whatever the still-open group holds into one transaction instead
			// of leaving it unended.
			if (!transactionGroup.HasEnded())
			{
				transactionGroup.Assimilate();
			}
		}
		ReleaseExternalEvent();
		// Allows the command to be started again.
		RotateElementCommand.IsStarted = false;
	}

	public static void ReleaseExternalEvent()
	{
		PendingEvent?.Dispose();
		PendingEvent = null;
	}

	private void PickElements()
	{
		PickProcessorOptions pickProcessorOptions = new PickProcessorOptions();
		pickProcessorOptions.CloseAfterPickObjectSelection = default(PickProcessorOptions.ActionAfterSelection);
		pickProcessorOptions.CloseAfterRectangleSelection = default(PickProcessorOptions.ActionAfterSelection);
		pickProcessorOptions.ObjectType = ObjectType.Element;
		// The same filter gates both single picks and rectangle picks.
		pickProcessorOptions.PickObjectSelectionFilter = viewModel.SelectionFilter;
		pickProcessorOptions.RectangleSelectionFilter = viewModel.SelectionFilter;
		pickProcessorOptions.PromptPickObject = Localizer.Translate(StringTable.ba(-1552261326));
		pickProcessorOptions.PromptPickRectangle = Localizer.Translate(StringTable.ba(-1552261326));
		pickProcessorOptions.UsePickObjectToRectangleSwitch = true;
		pickProcessorOptions.IteratingOverElementsByTab = true;
		pickProcessorOptions.UseLinks = false;
		// Each pass restarts the picker with the current elements preselected and takes its result
		// as the new set. This repeats while CurrentStep is Pick and
		// RotateElementCommand.IsStarted is still true.
		do
		{
			// Null entries are dropped before preselection references are built from the elements.
			elements = (from w in elements
				where w != null
				select w).ToList();
			PickProcessor pickProcessor = new PickProcessor(document, pickProcessorOptions, default(WizardPickObjects.MultiPickObject.Entities.SelectionMode));
			pickProcessor.SelectionChanged += OnSelectionChanged;
			if (pickProcessor != null)
			{
				pickProcessor.Start((from w in elements
					select new Reference(w)).ToList());
			}
			elements = pickProcessor?.GetSelectedElements().Select(GetReferencedElement).ToList();
		}
		while (CurrentStep.Equals(RotationAction.Pick) && RotateElementCommand.IsStarted);
	}

	private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		// Sends the number of references in the new selection to the view model, whose
		// IsApplyButtonEnabled turns true when that number is above zero.
		UpdateTargetCount(e.References.Select(IsValidReference).Count());
	}

	private void UpdateTargetCount(int cnt)
	{
		if (viewModel != null)
		{
			viewModel.CountTargetElements = cnt;
		}
	}

	/// <summary>
	/// Rotates each element about a vertical axis and stores the whole batch as one RotationState
	/// for undo and redo. An empty element set returns before any transaction or state is created.
	/// </summary>
	private void RotateElements()
	{
		viewModel.States.ElementRotations = viewModel.States.ElementRotations.Where(w => w != null).ToList();
		elements = elements.Where(w => w != null).ToList();
		if (!CollectionChecks.HasElements(elements))
		{
			return;
		}
		if (viewModel?.Window != null)
		{
			// The window is disabled while the batch runs and enabled again at the end.
			viewModel.Window.IsEnabled = false;
		}
		Random random = new Random();
		Transaction transaction = new Transaction(document);
		// A transaction is started only when none is open, and committed only if this method
		// started it, so the method also works inside an already open transaction. Undo and redo
		// follow the same rule.
		if (!document.IsModifiable)
		{
			transaction.Start(Localizer.Translate(StringTable.ba(-1552261191)));
		}
		// Creates fresh records, one per instance the view model tracks. Only the records of
		// elements rotated below get an Angle and an Axis.
		List<ElementRotation> list = viewModel.States.ElementRotations.Select(er => new ElementRotation(er.FamilyInstance)).ToList();
		foreach (Element item in elements)
		{
			// The cast depends on the filters having admitted only family instances.
			FamilyInstance familyInstance = (FamilyInstance)item;
			// An error on one element is swallowed so that the rest of the batch still rotates.
			try
			{
				ElementRotation elementRotation = list.FirstOrDefault((ElementRotation er) => er != null && er.FamilyInstance != null && er.FamilyInstance.Id == familyInstance.Id);
				XYZ point = XYZ.Zero;
				// Mode 1, and any in-place family, turns about the midpoint of the bounding box's
				// transformed Min and Max. For example, (0,0,0) and (4,2,3) give (2,1,1.5) before
				// WithZ(…, 0). Mode 0 uses the LocationPoint instead, and any other mode leaves
				// the point at the origin.
				if (viewModel.RotationBaseMode.Equals(1) || familyInstance.Symbol.Family.IsInPlace)
				{
					BoundingBoxXYZ boundingBoxXYZ = familyInstance.get_BoundingBox(null);
					point = GeometryExtensions.WithZ(boundingBoxXYZ.Transform.OfPoint(boundingBoxXYZ.Min).Add(boundingBoxXYZ.Transform.OfPoint(boundingBoxXYZ.Max)).Multiply(0.5), 0.0);
				}
				else if (viewModel.RotationBaseMode.Equals(0))
				{
					point = GeometryExtensions.WithZ((familyInstance.Location as LocationPoint).Point, 0.0);
				}
				// An unbound line along BasisZ gives a vertical axis through that point.
				Line line = Line.CreateUnbound(point, XYZ.BasisZ);
				double num = 0.0;
				// Random.Next excludes its upper bound, so MaximumAngle 360 yields 1..359, and
				// MaximumAngle 1 always yields 1. The drawn value is passed through ToRadians,
				// while fixed mode uses RotationAngle as it is.
				if (viewModel.IsRandomRotation)
				{
					num = GeometryExtensions.ToRadians(random.Next(1, viewModel.MaximumAngle));
				}
				else
				{
					num = viewModel.RotationAngle;
				}
				// A zero angle leaves both the element and its record untouched.
				if (!num.Equals(0.0))
				{
					ElementTransformUtils.RotateElement(document, familyInstance.Id, line, num);
					elementRotation.Angle = num;
					elementRotation.Axis = line;
				}
			}
			catch (Exception)
			{
			}
		}
		// Builds the history label from the translated name and the count of every element in the
		// batch, rotated or not, set between two fixed fragments.
		string propertyValue = Localizer.Translate(StringTable.ba(-1552261191)) + StringTable.ba(-1552261127) + elements.Count + StringTable.ba(-1552261145);
		RotationState rotationState = new RotationState(propertyValue);
		rotationState.ElementRotations = list;
		viewModel?.States?.Add(rotationState);
		if (transaction.HasStarted())
		{
			transaction.Commit();
		}
		if (viewModel?.Window != null)
		{
			viewModel.Window.IsEnabled = true;
		}
	}

	/// <summary>
	/// Walks every record in States.CurrentStates and turns each element by the stored angle about
	/// the reversed axis. Turning about the reversed direction is the opposite turn, so the
	/// rotation is undone. Records whose element is no longer valid, or whose angle is zero, are
	/// skipped.
	/// </summary>
	private void UndoRotation()
	{
		Transaction transaction = new Transaction(document);
		if (!document.IsModifiable)
		{
			transaction.Start(Localizer.Translate(StringTable.ba(-1552261191)));
		}
		foreach (RotationState currentState in viewModel.States.CurrentStates)
		{
			foreach (ElementRotation elementRotation in currentState.ElementRotations)
			{
				if (elementRotation.FamilyInstance?.IsValidObject != true || elementRotation.Angle.Equals(0.0))
				{
					continue;
				}
				Curve axis = elementRotation.Axis;
				// CreateReversed returns a Curve, and the pattern match accepts it only when it is
				// a Line.
				if (axis.CreateReversed() is Line line && line != null)
				{
					ElementTransformUtils.RotateElement(document, elementRotation.FamilyInstance.Id, line, elementRotation.Angle);
				}
			}
		}
		if (transaction.HasStarted())
		{
			transaction.Commit();
		}
	}

	/// <summary>
	/// Reapplies each recorded rotation about its stored axis, with the same skips as UndoRotation
	/// plus records that have no axis.
	/// </summary>
	private void RedoRotation()
	{
		Transaction transaction = new Transaction(document);
		if (!document.IsModifiable)
		{
			transaction.Start(Localizer.Translate(StringTable.ba(-1552261191)));
		}
		foreach (RotationState currentState in viewModel.States.CurrentStates)
		{
			foreach (ElementRotation elementRotation in currentState.ElementRotations)
			{
				if (elementRotation.FamilyInstance?.IsValidObject != true || elementRotation.Angle.Equals(0.0))
				{
					continue;
				}
				if (elementRotation.Axis != null)
				{
					ElementTransformUtils.RotateElement(document, elementRotation.FamilyInstance.Id, elementRotation.Axis, elementRotation.Angle);
				}
			}
		}
		if (transaction.HasStarted())
		{
			transaction.Commit();
		}
	}

	private Element GetElement(ElementId elementId)
	{
		return document.GetElement(elementId);
	}

	private bool IsAllowed(Element element)
	{
		return filter?.AllowElement(element) == true;
	}

	private Element GetReferencedElement(Reference reference)
	{
		return document.GetElement(reference);
	}

	/// <summary>
	/// True only when the reference resolves to a valid element of the document.
	/// </summary>
	private bool IsValidReference(Reference reference)
	{
		return document?.GetElement(reference)?.IsValidObject == true;
	}
}
