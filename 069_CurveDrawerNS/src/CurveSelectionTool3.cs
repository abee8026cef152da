/*
 * Curve tool with a line, endpoints, a selected curve and current settings as mutable state. It
 * has no placer, navigator or visibility controller, and keeps the document, selection, settings,
 * providers, point conversion, pointer input and element store as readonly fields.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.Data;
using Selection = Autodesk.Revit.UI.Selection.Selection;

internal sealed class CurveSelectionTool3 : CurveToolBase
{
	private Line _lineDC;

	private readonly Selection selection;

	private readonly Document _doc;

	private readonly UIApplication uiApplication;

	private readonly ICurveSettings curveSettings;

	private CurveEndpoints curveEndpoints;

	private readonly CurveSettingsStore settingsStore;

	private readonly CurveProvider2 curveProvider2;

	private Curve selectedCurve;

	private readonly CurveProvider curveProvider;

	private readonly IPointConverter pointConverter;

	private readonly IAppSettingsService appSettings;

	private readonly IPointerInput pointerInput;

	private readonly ICurveElementStore curveElementStore;

	/// <summary>
	/// Settings object held directly, separate from the readonly settings interface and store.
	/// </summary>
	private CurveSettings currentSettings;
}
