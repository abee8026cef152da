/*
 * Turns a requested modify type into a command object and runs it, and implements the trim/extend
 * command as a repeated pick loop. ModifyReferences(UIApplication) must be called first, because
 * every command is built from the stored application. The second overload switches the curve-type
 * selector to curve selection, registers a ModifyFlags for the type with the plugin host, then
 * hands the references to the chosen command. TrimExtendCommand takes its services from
 * ServiceLocator when constructed. In each round it picks a line and a boundary, then writes new
 * curves into the picked DirectShapes inside one transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using CurveDrawerNS.Entities.MultilangManagerNS;
using CurveDrawerNS.Entities.SelectionProviderNS;
using CurveDrawerNS.Misc;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveModifyController : IReferenceModifier
{
	private readonly ICurveTypeSelector _viewAssistantUI;
	private readonly IPluginHost _unityContainer;
	private Autodesk.Revit.DB.Document _doc;
	private Autodesk.Revit.UI.UIApplication _uiApp;

	public CurveModifyController(ICurveTypeSelector viewAssistantUI, IPluginHost unityContainer)
	{
		_viewAssistantUI = viewAssistantUI;
		_unityContainer = unityContainer;
	}

	#region Interface Method(s)

	/// <summary>
	/// Only stores the document and application; nothing is picked or changed here.
	/// </summary>
	public void ModifyReferences(UIApplication uiApp)
	{
		_doc = uiApp.ActiveUIDocument.Document;
		_uiApp = uiApp;
	}

	public void ModifyReferences(IList<Reference> refs, ModifyType type)
	{
		_viewAssistantUI.Apply(ModifyMode.CurveSelection);
		AddContinuousMode(type);
		IReferenceConsumer chain = CreateModifyChain(type);
		chain.Consume(refs);
	}

	/// <summary>
	/// The flags are registered with the plugin host before the command is created and run.
	/// </summary>
	private void AddContinuousMode(ModifyType type)
	{
		ModifyFlags continuousMode = new ModifyFlags(type);
		_unityContainer.Configure(continuousMode);
	}

	/// <summary>
	/// Mirror by drawing and mirror by picking share one CurveReflectionCommand that keeps the
	/// type. Move and Copy share CurveDrawCommand and differ only in its flag, and TrimExtend and
	/// TrimExtendBoth pass false and true. A type with no case yields null.
	/// </summary>
	private IReferenceConsumer CreateModifyChain(ModifyType type)
	{
		IReferenceConsumer chain;
		switch (type)
		{
			case ModifyType.Delete:
				chain = new CurveDrawingCommand(_uiApp);
				break;
			case ModifyType.Split:
				chain = new CurveSplitTool(_uiApp);
				break;
			case ModifyType.Move:
				chain = new CurveDrawCommand(_uiApp, false);
				break;
			case ModifyType.Copy:
				chain = new CurveDrawCommand(_uiApp, true);
				break;
			case ModifyType.MirrorByDrawing:
			case ModifyType.MirrorByPicking:
				chain = new CurveReflectionCommand(_uiApp, type);
				break;
			case ModifyType.Offset:
				chain = new CurveOffsetController(_uiApp);
				break;
			case ModifyType.TrimExtend:
				chain = new TrimExtendCommand(_uiApp, false);
				break;
			case ModifyType.TrimExtendBoth:
				chain = new TrimExtendCommand(_uiApp, true);
				break;
			case ModifyType.Paste:
				chain = new PasteCurvesCommand(_uiApp, ModifyType.Paste);
				break;
			case ModifyType.PasteToSamePlace:
				chain = new PasteCurvesCommand(_uiApp, ModifyType.PasteToSamePlace);
				break;
			case ModifyType.CutToClipboard:
				chain = new RevitCurveBuilder(_uiApp);
				break;
			case ModifyType.Rotate:
				chain = new CurveSketchCommand(_uiApp);
				break;
			case ModifyType.Align:
				chain = new CurveAlignCommand(_uiApp);
				break;
			default:
				chain = null;
				break;
		}
		return chain;
	}

	#endregion
}

internal sealed class TrimExtendCommand : IReferenceConsumer
{
    /// <summary>
    /// Takes the document and the selection from the application and the services from the
    /// drawer's container.
    /// </summary>
    public TrimExtendCommand(Autodesk.Revit.UI.UIApplication uiApplication, bool trim)
    {
        this._uiApp = uiApplication;
        this._trim = trim;
        this._selection = uiApplication.ActiveUIDocument.Selection;
        this._refAcceptFilterFactory = ServiceLocator.Get<SelectionFilterFactory>();
        this._doc = uiApplication.ActiveUIDocument.Document;
        this._stopModifyChain = ServiceLocator.Get<IToolConfigurator>();
        this._processor = ServiceLocator.Get<IDirectShapeManager>();
        this._progressBarOperation = ServiceLocator.Get<ILocalizedStrings>();
        this._viewNavigator = ServiceLocator.Get<IViewNavigator>();
        this._deleteDirectShape = ServiceLocator.Get<ILineDrawer>();
        this._offsetTrimManager = ServiceLocator.Get<ChangeNotifier>();
        this._multilangMng = ServiceLocator.Get<IMultiLangTranslator>();
    }

	private readonly Autodesk.Revit.UI.UIApplication _uiApp;
	private readonly bool _trim;
	private readonly Selection _selection;
	private readonly SelectionFilterFactory _refAcceptFilterFactory;
	private readonly Autodesk.Revit.DB.Document _doc;
	private readonly IToolConfigurator _stopModifyChain;
	private readonly IDirectShapeManager _processor;
	private readonly ILocalizedStrings _progressBarOperation;
	private readonly IViewNavigator _viewNavigator;
	private readonly ILineDrawer _deleteDirectShape;
	private readonly ChangeNotifier _offsetTrimManager;
	private readonly IMultiLangTranslator _multilangMng;
	#region Interface Method(s)

	/// <summary>
	/// The incoming references are emptied and not used. The command gathers its own picks, one
	/// trim/extend per round, until either pick returns null.
	/// </summary>
	public void Consume(IList<Reference> refs)
	{
		refs.Clear();
		while (true)
		{
			bool success = StartTrimExtendPart();
			if (!success)
				break;
		}
	}

	private bool StartTrimExtendPart()
	{
		var selectedLine = SelectLine();
		if (selectedLine == null) return false;
		var boundaryLine = SelectBoundaryLine(selectedLine);
		if (boundaryLine == null) return false;
		TrimExtendPair(selectedLine, boundaryLine);
		return true;
	}

	/// <summary>
	/// The selected element's shape is drawn and regenerated inside a transaction only to show it
	/// while the user picks the boundary; the rollback undoes that drawing. The view state is saved
	/// before the rollback and restored after it.
	/// </summary>
	private Reference SelectBoundaryLine(Reference selectedLine)
	{
		using var tx = new Transaction(_doc);
		tx.Start(_multilangMng.Translate2(MultiLangKey.MsgCancelSketchThenRestore));
		UpdateSelectionCurves(new List<Element> { _doc.GetElement(selectedLine) });
		var boundaryLine = WaitForBoundarySelection(selectedLine);
		_viewNavigator.Save(_uiApp.ActiveUIDocument);
		tx.RollBack();
		_viewNavigator.Restore();
		return boundaryLine;
	}

	private void UpdateSelectionCurves(IList<Element> elems)
	{
		foreach (var el in elems)
			_deleteDirectShape.Draw(el as DirectShape);

		_doc.Regenerate();
	}

	public void TrimExtendPair(Reference selectedLine, Reference boundaryLine)
	{
		if (_trim)
			TrimExtendBoth(selectedLine, boundaryLine);
		else
			TrimExtendOne(selectedLine, boundaryLine);
	}

	/// <summary>
	/// Trims the curve of the first pick against the boundary reference and applies that result to
	/// the boundary shape. It then trims that result against the first pick's reference and applies
	/// it to the selected shape. A null from either trim returns before any transaction, and
	/// Complete is then not called.
	/// </summary>
	private void TrimExtendBoth(Reference selectedLine, Reference boundaryLine)
	{
		Curve boundaryCurve = new CurveTrimmer(_doc, _processor.FindCurve(selectedLine)).TrimToReference(boundaryLine);
		if (boundaryCurve == null) return;
		Curve selectedCurve = new CurveTrimmer(_doc, boundaryCurve).TrimToReference(selectedLine);
		if (selectedCurve == null) return;
		using (var tx = new Transaction(_doc))
		{
			tx.Start(_multilangMng.Translate2(MultiLangKey.MsgSelectLineToTrimExtend));
			// The old curves are read before UpdateSelectionCurve changes the shapes, so each
			// change event pairs the prior curve with the new one.
			var changedArgs = new List<CurvesChangedArgs>
			{
				new CurvesChangedArgs(_processor.FindElement(selectedLine),
					_processor.FindCurve(selectedLine), selectedCurve),
				new CurvesChangedArgs(_processor.FindElement(boundaryLine),
					_processor.FindCurve(boundaryLine), boundaryCurve)
			};
			UpdateSelectionCurve(selectedLine, selectedCurve);
			UpdateSelectionCurve(boundaryLine, boundaryCurve);
			_offsetTrimManager.RaiseCurvesChanged(changedArgs);
			tx.Commit();
		}
		_stopModifyChain.Complete();
	}

	/// <summary>
	/// Uses the same first trim as TrimExtendBoth, but only the boundary shape is updated and
	/// reported.
	/// </summary>
	private void TrimExtendOne(Reference selectedLine, Reference boundaryLine)
	{
		Curve boundaryCurve = new CurveTrimmer(_doc, _processor.FindCurve(selectedLine)).TrimToReference(boundaryLine);
		if (boundaryCurve == null) return;
		using (var tx = new Transaction(_doc))
		{
			tx.Start(_multilangMng.Translate2(MultiLangKey.MsgSelectLineToTrimExtend));
			var changedArgs = new List<CurvesChangedArgs>
			{
				new CurvesChangedArgs(_processor.FindElement(boundaryLine),
					_processor.FindCurve(boundaryLine), boundaryCurve)
			};
			UpdateSelectionCurve(boundaryLine, boundaryCurve);
			_offsetTrimManager.RaiseCurvesChanged(changedArgs);
			tx.Commit();
		}
		_stopModifyChain.Complete();
	}

	private void UpdateSelectionCurve(Reference selectedLine, Curve curve)
	{
		var ds = _doc.GetElement(selectedLine) as DirectShape;
		_processor.UpdateShape(ds, curve);
	}

	/// <summary>
	/// Shows a CurveShape in the dimension line style while the user picks a point on an element,
	/// and the filter's curve changes make that shape regenerate. Any exception, including a
	/// cancelled pick, gives null. The finally block clears the localized-strings state and
	/// deactivates the shape whatever the outcome.
	/// </summary>
	private Reference WaitForBoundarySelection(Reference selectedLine)
	{
		var curveShape = new CurveShape(_uiApp);
		try
		{
			_progressBarOperation.Reset();
			curveShape.ApplyLineStyle(LineStyle.Dimension, true);
			curveShape.Activate();

			string msgReference = _trim
				? _multilangMng.Translate2(MultiLangKey.MsgSelectSecondLineToTrimExtend)
				: _multilangMng.Translate2(MultiLangKey.MsgSelectLineToTrimExtend);
			CurveSelectionFilter6 smartSelectFilter =
				_refAcceptFilterFactory.CreateReferenceCurveFilter(_uiApp, selectedLine, _trim);
			smartSelectFilter.AddCurvesChanged(curveShape.Regenerate);
			return _selection.PickObject(ObjectType.PointOnElement, smartSelectFilter, msgReference);
		}
		catch
		{
			return null;
		}
		finally
		{
			_progressBarOperation.Clear();
			curveShape.Deactivate();
		}
	}

	/// <summary>
	/// Performs an element pick with a filter built for the current mode; the prompt differs
	/// between trimming both and trimming one. Any exception gives null, which ends the loop in
	/// Consume.
	/// </summary>
	private Reference SelectLine()
	{
		_progressBarOperation.Reset();
		try
		{
			string msgReference = _trim
				? _multilangMng.Translate2(MultiLangKey.MsgSelectFirstLineToTrimExtend)
				: _multilangMng.Translate2(MultiLangKey.MsgSelectReferenceToTrimExtend);
			return _selection.PickObject(ObjectType.Element,
				_refAcceptFilterFactory.CreateElementFilter(_uiApp, _trim), msgReference);
		}
		catch
		{
			return null;
		}
		finally
		{
			_progressBarOperation.Clear();
		}
	}

	#endregion
}
