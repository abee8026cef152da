/*
 * Runs a two-phase interactive edit of the curves held by DirectShape elements. Execute resets the
 * session and lets subclasses react to the selection. It then picks a point inside a transaction
 * that is always rolled back, so hiding the referenced elements and any temporary preview changes
 * are undone once the point is chosen. While picking, a mouse hook feeds cursor positions through
 * a screen-to-model conversion into the overridable TransformCurves, and the drawer regenerates
 * the preview. If a point comes back, a second transaction recomputes the curves with that point,
 * writes them into the shapes and raises a change notification.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using CurveDrawerNS.Entities.SelectionProviderNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal class CurveDrawingTool3
{
	readonly SessionManager2 sessionManager;
	readonly IDirectShapeManager directShapeManager;
	readonly ILocalizedStrings localizedStrings;
	readonly MouseHookService mouseHookService;
	readonly IPluginHost pluginHost;
	readonly IPointConverter pointConverter;
	readonly IViewProjector viewProjector;
	readonly IToolConfigurator toolConfigurator;
	readonly IWorkflow workflow;
	protected Autodesk.Revit.UI.UIApplication uiApplication;
	Selection selection;
	protected Document document;
	UIDocument uiDocument;
	/// <summary>
	/// When true, PickPoint connects the drawer's model events to the string, hook and toggle
	/// services, and refreshes the drawer view on exit; when false both steps are skipped.
	/// </summary>
	protected bool previewEnabled = false;
	protected readonly IElementSplitter drawingSettings;
	readonly ChangeNotifier changeNotifier;
	readonly IToggleState toggleState;
	readonly ICurveTypeSelector curveTypeSelector;
	readonly IViewNavigator viewNavigator;
	protected readonly DocumentPointWriter drawingContext;

	/// <summary>
	/// Requires an active UI document; selection, document and uiDocument are all taken from it and
	/// used by every later step of Execute.
	/// </summary>
	private void SetApplication( Autodesk.Revit.UI.UIApplication application )
	{
		uiApplication = application;
		selection = uiApplication.ActiveUIDocument.Selection;
		document = uiApplication.ActiveUIDocument.Document;
		uiDocument = application.ActiveUIDocument;
	}

	/// <summary>
	/// Returns without touching the model when the pick yields no point, so only a successful pick
	/// opens the committing "Edit Curves" transaction.
	/// </summary>
	public void Execute(
		Autodesk.Revit.UI.UIApplication application ,
		IList<Reference> references ,
		XYZ basePoint ,
		DrawOptions options )
	{
		SetApplication( application );
		ResetSession();

		OnReferencesSelected( references );
		XYZ point = PickStartPoint( references ,
									basePoint ,
									options );

		// A null point means the pick produced nothing usable, including a cancelled pick with no
		// view state to fall back on.
		if( point == null ) return;

		ApplyChanges( references ,
					  basePoint ,
					  options ,
					  point );
	}

	protected virtual void OnReferencesSelected( IList<Reference> references )
	{
	}

	private XYZ PickStartPoint( IList<Reference> references ,
								XYZ basePoint ,
								DrawOptions options )
	{
		using( Transaction transaction = new Transaction( document ) )
		{
			transaction.Start( "Select start point" );

			// Hiding runs inside the rolled-back transaction, so the references are hidden only
			// while the user is picking.
			HideReferences( references );
			OnApplying( references ,
						basePoint ,
						options );


			XYZ point = PickPoint( references ,
								   basePoint ,
								   options );

			// The view state is saved before the rollback and reapplied after it, so navigation
			// done during the pick is kept while the model changes are discarded.
			viewNavigator.Save( uiDocument );
			transaction.RollBack();
			viewNavigator.Restore();
			return point;
		}
	}

	protected virtual void OnApplying( IList<Reference> references ,
									   XYZ basePoint ,
									   DrawOptions options )
	{
	}

	private void HideReferences( IList<Reference> references )
	{
		// An empty selection skips hiding, regeneration and the view refresh.
		if( !references.Any() ) return;

		uiDocument.ActiveGraphicalView.HideElements( references.Select( y => y.ElementId ).ToList() );
		document.Regenerate();
		uiDocument.RefreshActiveView();
	}

	private void ApplyChanges( IList<Reference> references ,
							   XYZ basePoint ,
							   DrawOptions options ,
							   XYZ point )
	{
		using( Transaction transaction = new Transaction( document ) )
		{
			transaction.Start( "Edit Curves" );

			UpdateShapes( references ,
						  basePoint ,
						  options ,
						  point );

			transaction.Commit();
		}

		toolConfigurator.Complete();
	}

	private void UpdateShapes( IList<Reference> references ,
							   XYZ basePoint ,
							   DrawOptions options ,
							   XYZ point )
	{
		List<CurvesChangedArgs> changes = new List<CurvesChangedArgs>();

		// Non-direct-shape elements are dropped from shapes and curves alike, so newCurves is
		// indexed by shape position.
		List<DirectShape> shapes = references.Select( document.GetElement ).OfType<DirectShape>().ToList();
		// The curves are read before any update, so TransformCurves works from the shapes' current
		// geometry.
		List<Curve> curves = shapes.Select( ds => directShapeManager.GetCurve( ds.Id ) ).ToList();

		Transform transform = viewProjector.Project8();

		IList<Curve> newCurves = TransformCurves( curves ,
												  basePoint ,
												  point ,
												  options ,
												  transform );

		// When the transformation gives nothing, each shape is updated with a null curve instead
		// of being skipped.
		if( newCurves == null || !newCurves.Any() )
		{
			newCurves = Enumerable.Range( 0 ,
										  references.Count ).Select( _ => (object) null ).Cast<Curve>().ToList();
		}

		// For each shape, the change record holds the element found for it, the curve the manager
		// reports after the update, and the computed curve.
		for( int i = 0 ; i < shapes.Count ; i++ )
		{
			DirectShape ds = shapes[i];
			directShapeManager.UpdateShape( ds ,
											newCurves[i] );

			changes.Add( new CurvesChangedArgs( directShapeManager.FindElement( new Reference( ds ) ) ,
												directShapeManager.GetCurve( ds.Id ) ,
												newCurves[i] ) );
		}

		// The notification is raised only when at least one DirectShape was processed.
		if( ListHelper.HasAny( changes ) )
			changeNotifier.RaiseCurvesChanged( changes );
	}

	/// <summary>
	/// Builds the drawer and the source curves, starts live preview through the mouse hook, and
	/// runs the Revit pick loop. The finally block undoes the hook and toggle wiring on every path,
	/// including failure.
	/// </summary>
	private XYZ PickPoint( IList<Reference> references ,
						   XYZ basePoint ,
						   DrawOptions options )
	{
		OnBeforePick( options );
		CurveShape drawer = CreateDrawer( options );
		IList<Curve> curves = GetCurves( references );

		void OnMouseMove( System.Drawing.Point screenPoint )
		{
			Preview( screenPoint ,
					 drawer ,
					 curves ,
					 basePoint ,
					 options );
		}

		// The handler is stored in a variable so that the same delegate instance can be detached
		// in the finally block.
		Action<System.Drawing.Point> moveHandler = OnMouseMove;

		try
		{
			drawer.Activate();

			if( previewEnabled )
			{
				drawer.ApplyToUi();
				drawer.AddModelChanged( localizedStrings.Clear );
				drawer.AddModelAdded( new Action<bool>( localizedStrings.Load ) );
				drawer.AddModelChanged( mouseHookService.Release );
				drawer.AddModelAdded( mouseHookService.Update );
				drawer.AddModelAdded( OnDrawerToggled );
				drawer.AddModelChanged( toggleState.Refresh );
				drawer.AddModelAdded( new Action<bool>( toggleState.SetEnabled ) );
			}

			localizedStrings.Reset();
			mouseHookService.Activate();
			mouseHookService.PointChanged +=  moveHandler ;

			// Draws one preview at the current cursor position, so the preview appears before the
			// mouse first moves.
			Preview( System.Windows.Forms.Cursor.Position ,
					 drawer ,
					 curves ,
					 basePoint ,
					 options );

			toggleState.SetEnabled( uiApplication ,
									true );

			return PickLoop( drawer ,
							 curves ,
							 basePoint ,
							 options );
		}
		catch
		{
			(double? scale, CurveModifyOptions modifyOptions) = drawer.GetViewState();

			if( !scale.HasValue ) return null;

			return ComputePoint( drawer ,
								 scale.Value ,
								 modifyOptions ,
								 options ,
								 basePoint );
		}
		finally
		{
			toggleState.SetEnabled();
			drawer.RemoveModelChanged( toggleState.Refresh );
			drawer.RemoveModelAdded( new Action<bool>( toggleState.SetEnabled ) );
			mouseHookService.PointChanged -=  moveHandler ;
			mouseHookService.Release();
			localizedStrings.Clear();

			if( previewEnabled )
				drawer.RefreshView();

			drawer.Deactivate();
		}
	}

	/// <summary>
	/// Each pick whose status is Enter only updates the preview at the picked point and asks again.
	/// Any other status ends the loop and returns that point.
	/// </summary>
	private XYZ PickLoop( CurveShape drawer ,
						  IList<Curve> curves ,
						  XYZ basePoint ,
						  DrawOptions options )
	{
		while( true )
		{
			// The status is reset to None before each pick, so the status read afterwards reflects
			// only that pick.
			curveTypeSelector.Apply( PickStatus.None );
			XYZ point = selection.PickPoint();
			PickStatus status = curveTypeSelector.GetPickStatus();

			if( !status.Equals( PickStatus.Enter ) ) return point;

			UpdatePreview( point ,
						   drawer ,
						   curves ,
						   basePoint ,
						   options );
		}
	}

	protected virtual void OnBeforePick( DrawOptions options )
	{
	}

	/// <summary>
	/// Subclasses supply the drawer; this base returns null, as ComputePoint and TransformCurves
	/// do.
	/// </summary>
	protected virtual CurveShape CreateDrawer( DrawOptions options )
	{
		return null;
	}

	protected virtual XYZ ComputePoint( CurveShape drawer ,
										double scale ,
										CurveModifyOptions modifyOptions ,
										DrawOptions options ,
										XYZ basePoint )
	{
		return null;
	}

	/// <summary>
	/// Only switching the drawer off starts the workflow; switching it on does nothing.
	/// </summary>
	private void OnDrawerToggled( bool isOn )
	{
		if( isOn ) return;

		workflow.Start();
	}

	private void Preview( System.Drawing.Point screenPoint ,
						  CurveShape drawer ,
						  IList<Curve> curves ,
						  XYZ basePoint ,
						  DrawOptions options )
	{
		XYZ point = GetModelPoint( screenPoint );

		if( point == null ) return;

		UpdatePreview( point ,
					   drawer ,
					   curves ,
					   basePoint ,
					   options );
	}

	private void UpdatePreview( XYZ point ,
								CurveShape drawer ,
								IList<Curve> curves ,
								XYZ basePoint ,
								DrawOptions options )
	{
		Transform transform = viewProjector.Project8();

		IList<Curve> newCurves = TransformCurves( curves ,
												  basePoint ,
												  point ,
												  options ,
												  transform );

		if( newCurves == null ) return;

		drawer.Regenerate( newCurves ,
						   null );
	}

	public virtual IList<Curve> TransformCurves( IList<Curve> curves ,
												 XYZ basePoint ,
												 XYZ point ,
												 DrawOptions options ,
												 Transform transform )
	{
		return null;
	}

	/// <summary>
	/// Returns null when pluginHost.Configure accepts the screen point or when conversion fails.
	/// Otherwise the converted point is swept along the view direction as an unbound line, and
	/// Project5 turns that line into the model point.
	/// </summary>
	private XYZ GetModelPoint( System.Drawing.Point screenPoint )
	{
		if( pluginHost.Configure( screenPoint ) )
			return null;

		XYZ modelPoint = pointConverter.ConvertPoint( screenPoint );

		if( modelPoint == null )
			return null;

		Line line = Line.CreateUnbound( modelPoint ,
										uiApplication.ActiveUIDocument.ActiveGraphicalView.ViewDirection );

		return viewProjector.Project5( line );
	}

	protected IList<Curve> GetCurves( IList<Reference> references )
	{
		return references.Select( GetCurve ).ToList();
	}

	private void ResetSession()
	{
		sessionManager.Initialize();
		sessionManager.Update();
	}

	/// <summary>
	/// True for a closed curve or for one without bounds.
	/// </summary>
	protected bool IsInvalidCurve( Curve curve )
	{
		return CurveExtensions.IsClosedCurve( curve ) || !curve.IsBound;
	}

	private Curve GetCurve( Reference reference )
	{
		return directShapeManager.FindCurve( reference );
	}
}
