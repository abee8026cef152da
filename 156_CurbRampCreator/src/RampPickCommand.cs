/*
 * Runs an interactive ramp pick in the active Revit document and returns the data gathered from
 * it. PickRampData sets up the document, provider and selection filter, then repeats
 * ProcessSelection until a pass reports completion or four points have been collected. Each pass
 * prompts one pick, acts on it according to the filter's current mode, then advances the mode from
 * any to edge and from edge to face. Once four points exist, their order may be adjusted and, if
 * configured, a second pick chooses a target host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurbRampCreator.Entities;
using CurbRampCreator.Handlers;
using CurbRampCreator.Main.Selection;
using CurbRampCreator.Main.Selection.ManualSelection.Entities.FiltersFactory.SelectionFilters;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

internal sealed class RampPickCommand : ISelectionStore
{
    public RampPickCommand( SelectionFilterBase selectionFilterBase, RampDataProvider rampDataProvider, IHostService selectionContext, IGraphicsService graphicsService )
    {
        _selectionFilterBase = selectionFilterBase;
        _rampDataProvider = rampDataProvider;
        _selectionContext = selectionContext;
        _graphicsService = graphicsService;
    }

    public DataFromSelection PickRampData( UIApplication uiApp, SelectionManager selectionManager )
    {
        Init( uiApp );

        while( !ProcessSelection( selectionManager )
            && CurveLoop.Points.Count < 4 );

        return CurveLoop;
    }

    /// <summary>
    /// Reads the provider's current data, but yields null whenever the shared status is anything
    /// other than None; ProcessSelection resets the status to None before each pick.
    /// </summary>
    private DataFromSelection CurveLoop => _selectionContext.Status != PickStatus.None
        ? null
        : _rampDataProvider.ReceiveDataFromSelection();

    private RampSelectionFilter RampFilter => (RampSelectionFilter) _singleFilter;

    private bool ProcessSelection( SelectionManager selectionManager )
    {
        try
        {
            _selectionContext.Status = PickStatus.None;
            Reference pickedRef = null;

            pickedRef = _uiDoc.Selection.PickObject( ObjectType.PointOnElement, _singleFilter, Localizer.Translate( "Selection main text" ) );

            if( pickedRef != null )
            {
                // Any mode hands the raw reference to the provider. Edge mode copies the filter's
                // temp data into the current data and builds the ramp. Every other mode applies
                // the temp data, marks that a first point exists and turns off corner snapping
                // after a single use.
                if( RampFilter.GetAnyMode() )
                {
                    _rampDataProvider.SetSelection( selectionManager, pickedRef );
                }
                else if( RampFilter.GetEdgeMode() )
                {
                    _rampDataProvider.ReceiveDataFromSelection().UpdateDataFromTemp( RampFilter.GetTempData() );
                    _rampDataProvider.BuildRamp();
                }
                else
                {
                    RampFilter.SetFirstPointFlag( true );
                    _rampDataProvider.ApplyTempData( RampFilter.GetTempData() );

                    if( RampFilter.GetSnapToCorners() )
                    {
                        RampFilter.SetSnapToCorners( false );
                    }
                }
            }

            // The mode advances after the pick has been handled, so the next pass prompts for the
            // following stage.
            if( RampFilter.GetAnyMode() )
            {
                RampFilter.SetEdgeMode( true );
            }
            else if( RampFilter.GetEdgeMode() )
            {
                RampFilter.SetFaceMode( true );
            }

            var dataFromSelection = CurveLoop;

            if( dataFromSelection.Points.Count == 4 )
            {
                // When the provider's solid data asks for it, the last two points swap: picked A,
                // B, C, D become A, B, D, C.
                if( _rampDataProvider.ReceiveDataFromSelection().DirectShapeSolidData.NeedToSwapPointsAfterPickObject )
                {
                    var newOrderPoints = new List<XYZ>();
                    newOrderPoints.AddRange( dataFromSelection.Points.Take( 2 ) );
                    newOrderPoints.Add( dataFromSelection.Points[3] );
                    newOrderPoints.Add( dataFromSelection.Points[2] );
                    dataFromSelection.Points = newOrderPoints;
                }

                if( ApplicationSettings.CurbRampViewModel.SpecifyRampTarget )
                {
                    var targetElementSelectionFilter = new CurbHostFilterTarget(dataFromSelection.PickedHostElement);

                    // A failure or cancel of this second pick is swallowed, leaving pickedHostRef
                    // null so the four points stand without a target. The TargetPick flag is reset
                    // either way.
                    Reference pickedHostRef = null;
                    try
                    {
                        ApplicationSettings.TargetPick = TargetElementPick.TargetPick;
                        pickedHostRef = _uiDoc.Selection.PickObject( ObjectType.PointOnElement, targetElementSelectionFilter, Localizer.Translate( "Select-Ramp-Target" ) );
                    }
                    catch( Exception )
                    {
                    }
                    ApplicationSettings.TargetPick = TargetElementPick.None;

                    if( pickedHostRef != null )
                        dataFromSelection.GetSolidForTarget( _doc, pickedHostRef );
                }
            }

            // The pass result comes from a shared static flag set outside this class; false lets
            // the loop in PickRampData run another pass.
            return SelectionBridge.PickFailed;
        }
        catch( Exception )
        {
            // Any exception, including a cancelled main pick, returns true and so ends the loop in
            // PickRampData.
            return true;
        }
    }

    #region Init

    /// <summary>
    /// The provider is initialized before the filter is created, because the filter factory
    /// receives the provider.
    /// </summary>
    private void Init( UIApplication uiApp )
    {
        _rampDataProvider.Initialize( uiApp );
        _doc = uiApp.ActiveUIDocument.Document;
        _singleFilter = _selectionFilterBase.CreateSelectionFilter( uiApp.ActiveUIDocument, _rampDataProvider );
        _uiDoc = uiApp.ActiveUIDocument;
    }

    #endregion

    #region Fields

    private readonly SelectionFilterBase _selectionFilterBase;
    private readonly RampDataProvider _rampDataProvider;
    private readonly IHostService _selectionContext;
    private readonly IGraphicsService _graphicsService;
    private Document _doc;
    private ISelectionFilter _singleFilter;
    private UIDocument _uiDoc;

    #endregion
}
