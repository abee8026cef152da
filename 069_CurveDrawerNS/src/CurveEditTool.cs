/*
 * A CurveToolBase that keeps an edited curve and its endpoints, together with the Revit selection,
 * document and application it works against. It also holds settings sources, click and pointer
 * input, a point converter, and stores for curves and curve elements. Only editedCurve and
 * endpoints are mutable; every service field is readonly. EditContext ties the tool to one
 * CurveShapeBase with a start and end point, and SelectedReferenceHolder keeps one picked
 * Reference.
 */
using System;
using Autodesk.Revit.DB;

internal sealed class CurveEditTool : CurveToolBase
{
	private Curve editedCurve;

	private readonly Autodesk.Revit.UI.Selection.Selection selection;

	private readonly ISelectionFilterFactory selectionFilterFactory;

	private readonly Autodesk.Revit.DB.Document document;

	private readonly Autodesk.Revit.UI.UIApplication uiApplication;

	private readonly ICurveSettings curveSettings;

	private CurveEndpoints endpoints;

	private readonly CurveSettingsStore settingsStore;

	private readonly ClickPointHandler clickPointHandler;

	private readonly IPointConverter pointConverter;

	private readonly IAppSettingsService appSettings;

	private readonly CurveProvider2 curveProvider;

	private readonly IPointerInput pointerInput;

	private readonly ICurveElementStore curveElementStore;

	private sealed class EditContext
	{
		public CurveEditTool owner;

		public CurveShapeBase item;

		public XYZ startPoint;

		public XYZ endPoint;
	}

	[Serializable]
	private sealed class EditFilterCache
	{
		public static readonly EditFilterCache Instance = new EditFilterCache();

		public static Func<Autodesk.Revit.DB.Curve, bool> CurveFilter;
	}

	private sealed class SelectedReferenceHolder
	{
		public Reference reference;
	}
}
