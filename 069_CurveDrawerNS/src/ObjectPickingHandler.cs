/*
 * Implements IReferenceSetProvider for picking curve elements. It combines a selection filter
 * factory, an action dispatcher, a preview renderer and a curve provider with per-pick state. That
 * state covers a pick processor, an optional offset, a line style, a base point, a curve type
 * kind, the active filter, the document and the picked elements. It also holds a callback for the
 * picked list and manager options.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.PublicClassesNS;
using WizardPickObjects.MultiPickObject;
using Document = Autodesk.Revit.DB.Document;
using XYZ = Autodesk.Revit.DB.XYZ;

internal sealed class ObjectPickingHandler: IReferenceSetProvider
{
	private readonly ISelectionFilterFactory _selectionFilterFactory;

	private readonly IActionDispatcher _actionDispatcher;

	private readonly IPreviewRenderer _previewRenderer;

	private readonly CurveProvider _curveProvider;

	private PickProcessor _pickProcessor;

	private double? _offset;

	private LineStyle _lineStyle;

	private XYZ _basePoint;

	private CurveTypeKind _curveTypeKind;

	private ISelectionFilter _selectionFilter;

	private Document _document;

	private IList<EnvCurveElement> _pickedElements;

	private Action<IList<EnvCurveElement>> _onPicked;

	private CurveDrawerManagerOptions _options;

	public ObjectPickingHandler(ISelectionFilterFactory selectionFilterFactory, IActionDispatcher actionDispatcher, IPreviewRenderer previewRenderer, CurveProvider curveProvider)
	{
		_selectionFilterFactory = selectionFilterFactory;
		_actionDispatcher = actionDispatcher;
		_previewRenderer = previewRenderer;
		_curveProvider = curveProvider;
		// Only the picked list is created here, so it is empty rather than null. The processor,
		// filter, document, callback, options and other per-pick fields stay at their defaults
		// after construction.
		_pickedElements = new List<EnvCurveElement>();
	}
}
