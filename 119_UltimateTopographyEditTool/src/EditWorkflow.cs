/*
 * Runs one edit pass over the elements returned by the element id provider, with license manager
 * calls around it. SetApplication must store the application, UI document and document first,
 * because every later step reads those fields. RunWorkflow initializes the injected services,
 * refreshes state and previews the selection inside a rolled-back transaction group. Only when the
 * tool context then reports Confirm does it call the license manager's Run, pick points and call
 * Finish. ResetState shuts down the lifecycle handler, resets the stored index and optimizes the
 * segment manager.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using EnvironmentTextBox;
using LicenseManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.AddExtraPointsForContoursViewNS.MultipleContoursExternalEventNS.MVVM.ViewModel;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.ComplementalTopographyCreatorViewNS.MVVM.ViewModel;
using UltimateTopographyEditTool.StaticClasses.AutomaticCopyLinksProviderNS;
using UltimateTopographyEditTool.StaticClasses.ContourFaceProviderNS;
using UltimateTopographyEditTool.StaticClasses.ContourFunctionProviderNS;
using UltimateTopographyEditTool.StaticClasses.ContourPointProviderNS;
using UltimateTopographyEditTool.StaticClasses.EnvParamManagerNS;
using UltimateTopographyEditTool.StaticClasses.MainServiceProviderNS;
using UltimateTopographyEditTool.StaticClasses.MeshPatcherProviderNS;
using UltimateTopographyEditTool.StaticClasses.ReferenceManagerNS;
using UltimateTopographyEditTool.StaticClasses.TopographyBuilderProviderNS;
using UltimateTopographyEditTool.StaticClasses.TopographyDrawerProviderNS;
using UltimateTopographyEditTool.StaticClasses.UnitManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class EditWorkflow : IStartupHook
{
	private readonly IElementIdProvider elementIdProvider;

	private readonly IStateRefresher stateRefresher;

	private readonly IPairValidator pairValidator;

	private readonly IUnitFormatter unitFormatter;

	private readonly ISettingsStore settingsStore;

	private readonly IElementListProvider elementListProvider;

	private readonly IToolContext toolContext;

	private readonly IProfileBuilder profileBuilder;

	private readonly IInterfaceManager interfaceManager;

	private readonly IGeometryHost geometryHost;

	private readonly IViewNavigator viewNavigator;

	private readonly ISelectionHandler2 selectionHandler;

	private readonly ITopographySource topographySource;

	private readonly IPointPicker pointPicker;

	private readonly IToleranceSettings toleranceSettings;

	private readonly IToposolidEditor toposolidEditor;

	private readonly ISegmentManager segmentManager;

	private readonly ILifecycleHandler lifecycleHandler;

	private readonly IElementEditor elementEditor;

	private readonly IImageTypeProvider imageTypeProvider;

	private readonly IOptionsHolder optionsHolder;

	private UIApplication application;

	private UIDocument uiDocument;

	private Document document;

	public EditWorkflow(IElementIdProvider elementIdProvider, IStateRefresher stateRefresher, IPairValidator pairValidator, IUnitFormatter unitFormatter, ISettingsStore settingsStore, IElementListProvider elementListProvider, IToolContext toolContext, IProfileBuilder profileBuilder, IInterfaceManager interfaceManager, IGeometryHost geometryHost, IViewNavigator viewNavigator, ISelectionHandler2 selectionHandler, ITopographySource topographySource, IPointPicker pointPicker, IToleranceSettings toleranceSettings, IToposolidEditor toposolidEditor, ISegmentManager segmentManager, ILifecycleHandler lifecycleHandler, IElementEditor elementEditor, IImageTypeProvider imageTypeProvider, IOptionsHolder optionsHolder)
	{
		this.elementIdProvider = elementIdProvider;
		this.stateRefresher = stateRefresher;
		this.pairValidator = pairValidator;
		this.unitFormatter = unitFormatter;
		this.settingsStore = settingsStore;
		this.elementListProvider = elementListProvider;
		this.toolContext = toolContext;
		this.profileBuilder = profileBuilder;
		this.interfaceManager = interfaceManager;
		this.geometryHost = geometryHost;
		this.viewNavigator = viewNavigator;
		this.selectionHandler = selectionHandler;
		this.topographySource = topographySource;
		this.pointPicker = pointPicker;
		this.toleranceSettings = toleranceSettings;
		this.toposolidEditor = toposolidEditor;
		this.segmentManager = segmentManager;
		this.lifecycleHandler = lifecycleHandler;
		this.elementEditor = elementEditor;
		this.imageTypeProvider = imageTypeProvider;
		this.optionsHolder = optionsHolder;
	}

	private void ResetState()
	{
		lifecycleHandler.Shutdown();
		settingsStore.ResetIndex();
		segmentManager.Optimize();
	}

	private void RunWorkflow()
	{
		IList<ElementId> elementIds = GetSelectedElementIds();
		// With nothing selected, the license session is cancelled and no service is initialized.
		if (!elementIds.Any())
		{
			EnvLicenseManagerProvider.GetInstance().Cancel(application, Assembly.GetExecutingAssembly().Location);
			return;
		}
		InitializeServices();
		RefreshState();
		PreviewSelection(elementIds);
		// Confirmation is read from the tool context after the preview; any state other than
		// Confirm, including the Preview state set earlier, ends the run through Cancel without
		// editing.
		if (!IsConfirmed())
		{
			EnvLicenseManagerProvider.GetInstance().Cancel(application, Assembly.GetExecutingAssembly().Location);
			return;
		}
		// Run and Finish bracket the edit; Finish is reached only when ExecuteEdit returns without
		// throwing.
		EnvLicenseManagerProvider.GetInstance().Run(application, Assembly.GetExecutingAssembly().Location);
		ExecuteEdit(elementIds);
		EnvLicenseManagerProvider.GetInstance().Finish(application, Assembly.GetExecutingAssembly().Location);
	}

	private void ExecuteEdit(IList<ElementId> elementIds)
	{
		// Only the first point of each pair from the validator is passed on.
		List<XYZ> points = (from point in pairValidator.GetPoints(false)
			select point.Item1).ToList();
		UltimateTopographyEditTool.Common.EnumsNS.MatchReferenceSurfaceType mergeMode = settingsStore.GetMergeMode();
		// The using block disposes the injected point picker as soon as PickPoints returns or
		// throws.
		using (pointPicker)
		{
			pointPicker.PickPoints(application, elementIds, points, mergeMode);
		}
	}

	private bool IsConfirmed()
	{
		return toolContext.GetState().Equals(CommandId.Confirm);
	}

	/// <summary>
	/// Each call relies on the fields set by SetApplication. The tool context receives three states
	/// in turn (individual matching, the open views, then BoolFlag.True), and its Document is
	/// assigned before the open views are applied.
	/// </summary>
	private void InitializeServices()
	{
		optionsHolder.Clear();
		imageTypeProvider.Initialize();
		toolContext.ApplyState(ReferenceMatchMode.MatchReferenceSurfaceIndividualy);
		unitFormatter.SetUnits(application.ActiveUIDocument.Document.GetUnits());
		elementListProvider.Initialize(uiDocument.Document);
		settingsStore.LoadSettings(application);
		profileBuilder.Initialise(uiDocument.Document);
		geometryHost.SetDocument(uiDocument.Document);
		geometryHost.SetTargetElementId(new ElementId((BuiltInCategory)(-2001079)));
		topographySource.Initialize(uiDocument.Document);
		selectionHandler.ClearSelection();
		toolContext.Document = document;
		toolContext.ApplyState(GetOpenViews(application));
		// Tolerances: the scale is 1.0, the smoothing comes from the application's short-curve
		// tolerance, and the minimum distance is fixed.
		toleranceSettings.SetScaleFactor(1.0);
		toleranceSettings.SetSmoothingFactor(application.Application.ShortCurveTolerance);
		toleranceSettings.SetMinimumDistance(0.0032808398950131233);
		toposolidEditor.Initialize(application);
		segmentManager.Initialize(application);
		lifecycleHandler.Initialize(application);
		toolContext.ApplyState(BoolFlag.True);
		elementEditor.Initialize(application);
	}

	private IList<View> GetOpenViews(UIApplication uiApplication)
	{
		// Resolves each open UI view's ViewId to its element and keeps only View instances; ids
		// that resolve to anything else are dropped.
		return (from element in uiApplication.ActiveUIDocument.GetOpenUIViews().Select((UIView view) => view.ViewId).Select(uiApplication.ActiveUIDocument.Document.GetElement)
			where element is View
			select element).Cast<View>().ToList();
	}

	/// <summary>
	/// Everything done here is discarded. The highlight transaction and whatever
	/// pairValidator.Execute writes sit in a group that is rolled back. The view state is saved
	/// before the rollback and restored after it, so the current view survives the undo.
	/// </summary>
	private void PreviewSelection(IList<ElementId> elementIds)
	{
		toolContext.ApplyState(CommandId.Preview);
		TransactionGroup transactionGroup = new TransactionGroup(uiDocument.Document);
		try
		{
			transactionGroup.Start(StringResolver.Lookup2(-1193634717));
			HighlightInTransaction(elementIds);
			pairValidator.Execute(application, elementIds);
			viewNavigator.Save(uiDocument);
			transactionGroup.RollBack();
			viewNavigator.Restore();
		}
		finally
		{
			((IDisposable)transactionGroup)?.Dispose();
		}
	}

	private void HighlightInTransaction(IList<ElementId> elementIds)
	{
		Transaction transaction = new Transaction(uiDocument.Document);
		try
		{
			transaction.Start(StringResolver.Lookup2(-1193634742));
			// The interface manager is initialized inside the transaction, with a null second
			// argument, before any highlighting.
			interfaceManager.Init(application, null);
			HighlightElements(elementIds);
			transaction.Commit();
		}
		finally
		{
			((IDisposable)transaction)?.Dispose();
		}
	}

	private void HighlightElements(IList<ElementId> elementIds)
	{
		// Each id is resolved against the document field and turned into a Reference for the
		// selection handler.
		List<Reference> references = (from element in elementIds.Select(document.GetElement)
			select element.GetReference()).ToList();
		// The current highlight color is saved, a fixed color is set only for the HandleSelection
		// call, and the saved color is then restored.
		Color previousColor = interfaceManager.GetHighlightColor();
		interfaceManager.SetHighlightColor(new Color((byte)243, (byte)207, (byte)198));
		selectionHandler.HandleSelection((IList<Reference>)references, HighlightMode.HighlightNew);
		interfaceManager.SetHighlightColor(previousColor);
	}

	private void RefreshState()
	{
		stateRefresher.Refresh(application);
	}

	private IList<ElementId> GetSelectedElementIds()
	{
		return elementIdProvider.GetElementIds(uiDocument);
	}

	private void SetApplication(UIApplication uiApplication)
	{
		application = uiApplication;
		uiDocument = uiApplication.ActiveUIDocument;
		document = uiApplication.ActiveUIDocument.Document;
		// Reading the static property triggers EnvTextBox's type initialization if it has not run
		// yet; the value itself is discarded.
		_ = EnvTextBox.UnitTypeProperty;
	}
}
