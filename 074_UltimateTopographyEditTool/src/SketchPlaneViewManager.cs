/*
 * Keeps one sketch plane factory per view and uses it to place and show a sketch plane in the
 * active view at a given level. ApplyOptions(UIApplication) must run first: it caches the active
 * UI document and document, and it creates the factory dictionary that the other ApplyOptions
 * overloads read. ApplyOptions(double) finds or creates the factory for the active graphical view.
 * On first use it hides, activates and overrides work-plane settings, each step in its own
 * transaction. It then resets view settings on every call. ApplyOptions() resets every cached
 * factory. The view-activated handler reinitialises the tool when a drawing command is current.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System;
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.SketchPlaneFactoriesNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class 
	SketchPlaneViewManager : 
	IToolEventHandler
{
	private readonly 
		IEditorContext 
		editorContext;

	private readonly 
		IToolLifecycle 
		toolLifecycle;

	private 
		UIDocument 
		uiDocument;

	private 
		Document 
		document;

	/// <summary>
	/// Keyed by view Id. A value can be null for views that are not 3D, plan or section views. Such
	/// a lookup yields null, so creation is retried and the entry is overwritten on each call.
	/// </summary>
	private 
		Dictionary<ElementId, ISketchPlaneFactory> 
		sketchPlaneFactories;

	public SketchPlaneViewManager(IEditorContext editorContext, IToolLifecycle toolLifecycle)
	{
		this.editorContext = editorContext;
		this.toolLifecycle = toolLifecycle;
	}

	/// <summary>
	/// Replaces the dictionary, dropping factories from any earlier call without resetting them.
	/// Until this runs, the dictionary is null and both other overloads throw.
	/// </summary>
	public void 
		ApplyOptions(
		UIApplication 
		uia)
	{
		this 
			.CacheDocument(uia);
		this 
			.sketchPlaneFactories 
			= new Dictionary<ElementId, ISketchPlaneFactory>();
	}

	private void 
		CacheDocument(
		UIApplication 
		uia)
	{
		this.uiDocument = uia.ActiveUIDocument;
		this.document = uia.ActiveUIDocument.Document;
	}

	/// <summary>
	/// Acts only while the display settings hold one of the three commands checked below. It
	/// switches them to Draw before reinitialising the tool, so the next activation no longer
	/// matches.
	/// </summary>
	private void OnViewActivated(object sender, ViewActivatedEventArgs viewActivatedArgs)
	{
		if ( ! this.IsDrawingCommandActive())
		{
			return;
		}
		this.editorContext
			.SetDisplaySettings
			(CommandId.Draw);
		this.toolLifecycle.InitializeTool();
	}

	private bool IsDrawingCommandActive()
	{
		return
			this
				.editorContext
				.GetDisplaySettings()
				.Equals(CommandId.TextViewDraw)
			||
				this
					.editorContext
					.GetDisplaySettings()
					.Equals(CommandId.CreateFullTin)
			||
				this
					.editorContext
					.GetDisplaySettings()
					.Equals(CommandId.CreateTybtWithTis);
	}

	/// <summary>
	/// Checks View3D, then ViewPlan, then ViewSection, and picks the matching factory type. Any
	/// other view type gets null, which callers treat as "nothing to do".
	/// </summary>
	private ISketchPlaneFactory 
		CreateSketchPlaneFactory(
		View 
		view)
	{
		var 
			view3D 
			= view as View3D;

		if (view3D != null)
		{
			return 
				new TopographySketchPlaneFactory(view3D);
		}

		var 
			viewPlan 
			= view as ViewPlan;

		if (viewPlan != null)
		{
			return 
				new ViewPlanSketchPlaneFactory(viewPlan);
		}

		var 
			viewSection 
			= view as ViewSection;

		if (viewSection != null)
		{
			return 
				new SectionSketchPlaneFactory(viewSection);
		}

		return 
			null;
	}

	public void ApplyOptions(double sketchPlaneLevel)
	{
		var 
			sketchPlaneFactory
				= this.GetOrCreateSketchPlaneFactory(
		uiDocument
		.ActiveGraphicalView);

		if (sketchPlaneFactory == null)
		{
			return;
		}

		// Hiding, activating at the level and overriding work-plane settings run only while the
		// factory reports it is not activated, so repeated calls with a new level skip them.
		// ResetViewSettings runs on every call.
		if ( ! sketchPlaneFactory.IsActivated)
		{
			this.HideSketchPlane(sketchPlaneFactory);
			this.ActivateSketchPlane(
				sketchPlaneFactory, 
				sketchPlaneLevel);
			this.OverrideSettingsForWorkPlane(sketchPlaneFactory);
		}

		this.ResetViewSettings(sketchPlaneFactory);
	}

	private void HideSketchPlane(
		ISketchPlaneFactory 
		sketchPlaneFactory)
	{
		using (var 
			transaction 
			= new Transaction(
				this.document))
		{
			transaction.Start(ResourceCache.GetString(2099181287));
			sketchPlaneFactory.Hide();
			transaction.Commit();
		}
	}

	private void ResetViewSettings(
		ISketchPlaneFactory 
		sketchPlaneFactory)
	{
		using (var 
			transaction 
			= new Transaction(
				this.document))
		{
			transaction.Start(ResourceCache.GetString(2099181299));
			sketchPlaneFactory.ResetViewSettings();
			transaction.Commit();
		}
	}

	private ISketchPlaneFactory 
		GetOrCreateSketchPlaneFactory(
		View 
		view)
	{
		return
			this.GetCachedSketchPlaneFactory(
				view)
					??
					this.CreateAndCacheSketchPlaneFactory(
		view);
		
	}

	private ISketchPlaneFactory 
		CreateAndCacheSketchPlaneFactory(
		View 
		view)
	{
		var 
			sketchPlaneFactory 
			= this.CreateSketchPlaneFactory(
		view);

		// An existing entry is reached only when its stored value was null, because
		// GetCachedSketchPlaneFactory returned nothing. The entry is overwritten with the new
		// result.
		if ( ! this.sketchPlaneFactories.ContainsKey(view.Id))
		{
			this.sketchPlaneFactories.Add(
				view.Id, 
				sketchPlaneFactory);
		}
		else
		{
			this.sketchPlaneFactories[view.Id] 
				= sketchPlaneFactory;
		}

		return 
			sketchPlaneFactory;
	}

	private ISketchPlaneFactory 
		GetCachedSketchPlaneFactory(
		View 
		view)
	{

		if ( ! this.sketchPlaneFactories.ContainsKey(view.Id))
		{
			return 
				null;
		}

		return 
			this.sketchPlaneFactories[view.Id];
	}

	private void OverrideSettingsForWorkPlane(
		ISketchPlaneFactory 
		sketchPlaneFactory)
	{
		using (var 
			transaction 
			= new Transaction(
				this.document))
		{
			transaction.Start(ResourceCache.GetString(2099181074));
			sketchPlaneFactory.OverrideSettingsForWorkPlane();
			transaction.Commit();
		}
	}

	private void ActivateSketchPlane(
		ISketchPlaneFactory 
		sketchPlaneFactory,
		double 
		sketchPlaneLevel)
	{
		using (var 
			transaction 
			= new Transaction(
				this.document))
		{
			transaction.Start(ResourceCache.GetString(2099181074));
			sketchPlaneFactory.Activate(sketchPlaneLevel);
			transaction.Commit();
		}
	}

	public void ApplyOptions()
	{
		foreach (
			var sketchPlaneFactory
			in
			this.sketchPlaneFactories.Values)
		{
			// The null check is needed because entries for unsupported view types hold null.
			sketchPlaneFactory?.Reset();
		}
	}

	public void AttachViewActivatedEvents(UIApplication uia)
	{
		uia
			.ViewActivated
			+=
			this.OnViewActivated;
	}

	public void OnDeactivate(UIApplication uia)
	{
		uia
			.ViewActivated
			-=
			this.OnViewActivated;
	}
}
