/*
 * A CurveToolBase with the same Revit selection, document, settings, input, conversion and storage
 * services as CurveEditTool, plus a mutable list of curves and the active CurveSettings.
 * OffsetContext links the tool to one CurveShapeBase with a start and end point, and
 * ReferenceHolder keeps one Reference. CurveFilterCache offers three separate curve-filter
 * delegate slots.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal sealed class CurveSelectionTool2 : CurveToolBase
{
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

	/// <summary>
	/// Apart from endpoints, curves and activeSettings are the only fields that can change after
	/// construction.
	/// </summary>
	private List<Curve> curves;

	private CurveDrawerNS.Entities.Data.CurveSettings activeSettings;

	private sealed class OffsetContext
	{
		public CurveSelectionTool2 owner;

		public CurveShapeBase shape;

		public XYZ startPoint;

		public XYZ endPoint;
	}

	[Serializable]
	private sealed class CurveFilterCache
	{
		public static readonly CurveFilterCache Instance = new CurveFilterCache();

		public static Func<Autodesk.Revit.DB.Curve, bool> PrimaryCurveFilter;

		public static Func<Autodesk.Revit.DB.Curve, bool> SecondaryCurveFilter;

		public static Func<Autodesk.Revit.DB.Curve, bool> TertiaryCurveFilter;
	}

	private sealed class ReferenceHolder
	{
		public Reference Reference;
	}
}
