/*
 * Runs an edit session on an existing scatter element inside one transaction group. First it shows
 * the edit panel. It then loads the selected element's stored options into the view model and
 * draws the preview. After that it repeats a pick prompt until the window side sets IsBusy or
 * IsPending. On the cancelled path it deletes highlights, the preview shape and the style element,
 * then assimilates the group. Otherwise it rolls the group back and keeps the view. State is
 * shared through the static WindowEventHandler and AppState members and through this class's own
 * statics.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using LineScatterIoC.Entities.RevitWindowNS.MVVM.UserControls.Panels.EditMode;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class EditModeController : CommandBase
{
	private Document _doc;

	/// <summary>
	/// Static copies used by the static pick and event methods; each new controller overwrites
	/// them, so they follow the latest document.
	/// </summary>
	private static Document _document;

	private static UIDocument _udoc;

	private ScatterViewModel _model;

	private EditModePanel _editModePanel;

	private SketchViewModel _settingsChangerViewModel;

	public static Action ReselectAction;

	public EditModeController(Document doc, ScatterViewModel model)
	{
		_doc = doc;
		_document = doc;
		_udoc = new UIDocument(doc);
		_model = model;
		// The static action is rebound to RequestPick by every new controller.
		ReselectAction = RequestPick;
		_editModePanel = new EditModePanel();
		_settingsChangerViewModel = new SketchViewModel(_doc, model);
		_editModePanel.DataContext = _settingsChangerViewModel;
	}

	/// <summary>
	/// Static list shared by all instances, filled by the document-changed handler.
	/// </summary>
	private static List<Element> _elementsCreatedDuringTransaction = new List<Element>();

	public override CommandResult Mode()
	{
		return CommandResult.Succeeded;
	}

	public override void ShowControl(UserControl panel)
	{
		WindowEventHandler.ViewModel?.SetSelectionPanel(panel);
	}

	public override void Execute()
	{
		SetPanel();
		TransactionGroup val = new TransactionGroup(_doc);
		try
		{
			val.IsFailureHandlingForcedModal = false;
			val.Start(Localizer.Translate(StringResolver.Resolve(-865795200)));
			if (WindowEventHandler.SelectedReference != null)
			{
				Element element = _doc.GetElement(WindowEventHandler.SelectedReference);
				_model.RelatedElementsIds = new List<ElementId>
				{
					element.Id
				};
				ArrayOptions value = RevitElementHelper.GetElementData(element);
				// The pending flag is passed negated and then cleared, so it only affects the
				// first settings load after it is set.
				_model?.ApplySettings(value, !_model.pendingFlagOne);
				if (_model.pendingFlagOne)
				{
					_model.pendingFlagOne = false;
				}
				_model.initialized = true;
				_model.IsCalculatePreviewEnabled = true;
			}
			_model?.UpdatePreviewShape(_model?.TrajectoryCurveLoop);
			WindowEventHandler.IsBusy = false;
			// Each prompt blocks until a pick ends. Exceptions from the pick, such as when it is
			// cancelled, are swallowed and the loop prompts again.
			while (!WindowEventHandler.IsBusy)
			{
				if (WindowEventHandler.IsPending)
				{
					// Leaving here exits Execute entirely, so the state reset after the group is
					// skipped.
					return;
				}
				try
				{
					ReselectAction?.Invoke();
				}
				catch (Exception)
				{
				}
			}
			WindowEventHandler.IsBusy = false;
			if (WindowEventHandler.IsCancelled)
			{
				_model?.relatedElements?.DeleteHighlights();
				if (_model?.previewShape?.IsValidObject == true)
				{
					Transaction val2 = new Transaction(_doc);
					// Inside the group the document is only modifiable while a transaction is
					// open. A transaction is therefore started only when needed and committed only
					// if it started.
					if (!_doc.IsModifiable)
					{
						val2.Start(StringResolver.Resolve(-865791916));
					}
					_doc.Delete(_model.previewShape.Id);
					if (val2.HasStarted())
					{
						val2.Commit();
					}
				}
				if (AppState.ColorAndStyle.Item2?.IsValidObject == true)
				{
					Transaction val3 = new Transaction(_doc);
					if (!_doc.IsModifiable)
					{
						val3.Start(StringResolver.Resolve(-865791882));
					}
					_doc.Delete(AppState.ColorAndStyle.Item2.Id);
					if (val3.HasStarted())
					{
						val3.Commit();
					}
				}
				val.Assimilate();
			}
			else
			{
				// The active view state is saved before the rollback and restored after it.
				ViewState val6 = new ViewState();
				val6.Save(_udoc);
				val.RollBack();
				val6.Restore();
			}
		}
		finally
		{
			((IDisposable)val).Dispose();
		}
		// The shared state is reset only when the window reports success.
		if (WindowEventHandler.State.Equals(CommandResult.Succeeded))
		{
			AppState.ResetState();
		}
	}

	public override void CloseHost()
	{
		WindowEventHandler.IsBusy = false;
	}

	private void SetPanel()
	{
		ShowControl(_editModePanel);
		_model.IsOkEnabled = false;
		_model.IsCancelEnabled = true;
		_model.AreMainControlsEnabled = true;
		_model.MainTextVisibility = System.Windows.Visibility.Hidden;
		_model.FamilyAndTypePanelVisibilty = System.Windows.Visibility.Visible;
	}

	public static void RequestPick()
	{
		_udoc?.Selection?.PickObject(ObjectType.Nothing);
	}

	private static void Application_DocumentChanged(object sender, DocumentChangedEventArgs e)
	{
		// Only committed transactions add elements; ids that no longer resolve to valid elements
		// are skipped.
		bool? val = e?.Operation.Equals(UndoOperation.TransactionCommitted);
		if (val == true)
		{
			IEnumerable<Element> newElements = from newElement in e.GetAddedElementIds().Select(id => _document.GetElement(id))
				where newElement?.IsValidObject == true
				select newElement;
			_elementsCreatedDuringTransaction?.AddRange(newElements);
		}
	}

	/// <summary>
	/// True only when options are present and the element's member count equals the stored assembly
	/// index.
	/// </summary>
	private bool ElementRequiresChanging(Element newElements, ArrayOptions a)
	{
		if (a == null)
		{
			return false;
		}
		if (ElementIdsCounter(newElements) != a.GetAssemblyIndex())
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Counts members of a group or an assembly instance; null, invalid or other elements give 0.
	/// </summary>
	private int ElementIdsCounter(Element newelement)
	{
		if (newelement?.IsValidObject != true)
		{
			return 0;
		}
		int result = 0;
		Group val = newelement as Group;
		if (val != null)
		{
			result = val.GetMemberIds().Count;
		}
		else
		{
			if (newelement is AssemblyInstance val2)
			{
				result = val2.GetMemberIds().Count;
			}
		}
		return result;
	}
}
