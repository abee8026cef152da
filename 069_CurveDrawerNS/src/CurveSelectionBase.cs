/*
 * An IReferenceSink that holds, in readonly fields, curve settings, a selection filter factory,
 * the Revit selection and document, curve stores and providers, app settings and a localizer.
 * ReferencePoint holds one point.
 */
using Autodesk.Revit.DB;

internal sealed class CurveSelectionBase : IReferenceSink
{
	private readonly ICurveSettings curveSettings;

	private readonly ISelectionFilterFactory selectionFilterFactory;

	private readonly Autodesk.Revit.UI.Selection.Selection selection;

	private readonly Autodesk.Revit.DB.Document document;

	private readonly CurveStore curveStore;

	private readonly CurveProvider curveProvider;

	private readonly IAppSettingsService appSettings;

	private readonly ICurveElementStore curveElementStore;

	private readonly ILocalizer localizer;

	private sealed class ReferencePoint
	{
		public XYZ point;
	}
}
