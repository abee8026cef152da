/*
 * Reference sink that coordinates curve drawing in a Revit document, drawing on many readonly
 * collaborators: UI application and document, selection and filter factory, curve settings and
 * stores, point conversion, pointer input, view navigation, preview rendering, trimming,
 * dimensioning, visibility, stage control and command running. Its mutable state is the list of
 * created element ids, the current offset, a busy flag and a selected index.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using System;
using System.Collections.Generic;
using Selection = Autodesk.Revit.UI.Selection.Selection;

internal sealed class CurveDrawingController2 : IReferenceSink
{
	private readonly UIApplication uiApplication;

	private readonly CurveProvider2 curveProvider2;

	private readonly Selection selection;

	private readonly ISelectionFilterFactory selectionFilterFactory;

	private readonly ICurveSettings curveSettings;

	private readonly Document document;

	private readonly UIDocument uiDocument;

	private readonly IPickResolver pickResolver;

	private readonly CurveSettingsStore settingsStore;

	private readonly CurveStore curveStore;

	private readonly CurveProvider curveProvider;

	private readonly IPointConverter pointConverter;

	private readonly IAppSettingsService appSettings;

	private readonly IPointerInput pointerInput;

	private readonly IViewNavigator viewNavigator;

	private readonly IPreviewRenderer previewRenderer;

	private readonly CommandHelper commandHelper;

	private readonly ICurvePairTrimmer curvePairTrimmer;

	private readonly NavigationCommands navigationCommands;

	/// <summary>
	/// Ids of elements created through this controller, kept as a list that can be replaced.
	/// </summary>
	private IList<ElementId> createdElementIds;

	private double offset;

	private readonly ICurveElementStore curveElementStore;

	private readonly IVisibilityController visibilityController;

	private readonly CurveSource curveSource;

	private readonly OverlayFactory overlayFactory;

	private readonly DimensionService dimensionService;

	private bool isBusy;

	private readonly IStageController stageController;

	private readonly CommandRunner commandRunner;

	private readonly CurveElementChecker curveElementChecker;

	/// <summary>
	/// Selected index, paired with selectedIndexChanged, an Action&lt;int&gt; callback that
	/// receives the new index.
	/// </summary>
	private int selectedIndex;

	private Action<int> selectedIndexChanged;

	private readonly ILocalizer localizer;
}
