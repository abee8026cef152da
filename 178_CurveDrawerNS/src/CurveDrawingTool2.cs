/*
 * Runs the second pick of an inscribed curve. Starting from a picked curve endpoint, it takes a
 * remote point and then a second point, which the user picks while a live preview follows the
 * mouse. From these it builds a remote line offset in the view plane. AllowSelection drives the
 * whole sequence through the private helpers, which pick, preview, offset and trim.
 * GetGeneratedCurve then assembles a CurveDraftState, which is handed to AlignmentToolsController
 * as control points. The fields written by AllowSelection are read back through GetCurves,
 * GetEndpoint and GetCurveSettings, so those getters reflect the last call to AllowSelection.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
///     Get Remote <see cref="Autodesk.Revit.DB.Curve"/>  from the line. It make the 2nd part of the vertical shifting line.
/// </summary>
internal sealed partial class CurveDrawingTool2 : IElementSelectionFilter {
    /// <summary>
    /// Takes the document and the selection from the application and the services from the
    /// drawer's container.
    /// </summary>
    public CurveDrawingTool2(UIApplication uiApplication)
    {
        this._selection = uiApplication.ActiveUIDocument.Selection;
        this._document = uiApplication.ActiveUIDocument.Document;
        this._uiApplication = uiApplication;
        this._uIController = ServiceLocator.Get<ICurveTypeSelector>();
        this._viewProjector = ServiceLocator.Get<IViewProjector>();
        this._appsetting = ServiceLocator.Get<IPluginHost>();
        this._transactions = ServiceLocator.Get<IDirectShapeManager>();
        this._pointConverter = ServiceLocator.Get<IPointConverter>();
        this._taskUserInput = ServiceLocator.Get<ILocalizedStrings>();
        this._mouseHookService = ServiceLocator.Get<MouseHookService>();
        this._changeNotifier = ServiceLocator.Get<ChangeNotifier>();
    }

    /// <summary>
    /// Result of the last successful AllowSelection: the offset line, further trimmed by
    /// GetRemoteLine when the offset is not near zero. GetGeneratedCurve and GetCurves read it.
    /// </summary>
    private Line _remoteLine;
    private readonly Selection _selection;
    private readonly Document _document;
    private readonly UIApplication _uiApplication;
    private readonly ICurveTypeSelector _uIController;
    /// <summary>
    /// Holds the endpoint passed to AllowSelection. After success it is replaced by a CurveEndpoint
    /// wrapping _remoteLine, which GetEndpoint returns.
    /// </summary>
    private CurveEndpoint _curveEndpoint;
    private readonly IViewProjector _viewProjector;
    private readonly IPluginHost _appsetting;
    /// <summary>
    /// First curve of the generated draft state, or null when generation gave no state.
    /// </summary>
    private Curve _prevRemoteLine;
    private readonly IDirectShapeManager _transactions;
    private readonly IPointConverter _pointConverter;
    private readonly ILocalizedStrings _taskUserInput;
    private readonly MouseHookService _mouseHookService;
    private readonly ChangeNotifier _changeNotifier;
    /// <summary>
    /// Clone of the current settings taken in AllowSelection, or default settings when none are
    /// current. GetCurveSettings returns it.
    /// </summary>
    private CurveDrawerNS.Entities.Data.CurveSettings _remoteCurveSettings;

    /// <summary>
    /// Get the remote <see cref="Autodesk.Revit.DB.Line"/> of the curve based on its properties.
    /// </summary>
    /// <param name="curveOffset">The picked curve endpoint.</param>
    /// <returns>True if it the <see cref="Autodesk.Revit.DB.Line"/> is valid, otherwise false like the issues cases </returns>
    public bool AllowSelection( CurveEndpoint curveOffset ) {
        // The alignment tools panel is enabled for the remote-point pick and disabled again once a
        // point exists.
        AlignmentPanelViewModel appSettingViewModel = (AlignmentPanelViewModel) _appsetting?.Configure( (Document) null , Plugin.Ultimate ) ;
        // Without the alignment tools view model nothing can be configured, so the step fails
        // before any picking.
        if ( appSettingViewModel?.AlignmentToolsViewModel == null ) { return false ; }
        appSettingViewModel.AlignmentToolsViewModel.IsEnabled = true ;
        _curveEndpoint = curveOffset ;

        // Pick Remote Point
        XYZ pickedPointRemote = curveOffset.GetEndPoint() ?? PickPointMouse() ;
        // The endpoint's own point is used when present. Only otherwise is the user asked to pick,
        // and a cancelled pick yields null and ends the step.
        if ( pickedPointRemote == null ) { return false ; }
        appSettingViewModel.AlignmentToolsViewModel.IsEnabled = false ;

        // Pick Curve Hoz Point
        XYZ pickedPointCurveHoz = GetpickedPointCurveHoz( pickedPointRemote , GetCurveReferenceElement( curveOffset ) ) ;
        // The second point comes from the interactive preview pick. While chaining is active, the
        // endpoint's element is also drawn into that preview.
        if ( pickedPointCurveHoz == null ) { return false ; }

        // Both points are projected before the distance check, so the direction line is built
        // between projected points rather than the raw picks.
        XYZ projectedPointRemote = _viewProjector.Project2( pickedPointRemote ) ;
        XYZ projectedPointCurveHoz = _viewProjector.Project2( pickedPointCurveHoz ) ;
        // Coincident or nearly coincident points cannot form a bound line, so the step stops here
        // instead.
        if ( ! IsFarEnough( projectedPointRemote , projectedPointCurveHoz ) ) { return false ; }

        Line remoteDirectionLine = CreateDirectionLine( projectedPointRemote , projectedPointCurveHoz ) ;

        // A missing offset counts as zero. The line is offset along the BasisZ of the Project8
        // transform, and a failed offset ends the step.
        double offset = _appsetting.GetOffsetValue().GetValueOrDefault() ;
        Line revoutPut = GetOffsetLine_React2DrawingPlane( remoteDirectionLine , offset , _viewProjector.Project8().BasisZ ) ;
        if ( revoutPut == null ) { return false ; }

        _remoteLine = revoutPut ;
        // With an offset of magnitude at most 0.00001, the offset line is kept as is. Otherwise it
        // is trimmed against the picked line, which returns null when the kept part would be too
        // short.
        if ( Math.Abs( offset ) > 0.00001 ) {
            _remoteLine = GetRemoteLine( _remoteLine ,
                curveOffset.GetCurve() as Line ,
                curveOffset.GetElement() ) ;
            if ( _remoteLine == null ) { return false ; }
        }

        // The clone serves GetCurveSettings, while GetGeneratedCurve receives the live
        // CurrentCurveSettings and clones them into the draft state itself.
        _remoteCurveSettings = appSettingViewModel?.AlignmentToolsViewModel?.CurrentCurveSettings?.Clone() ?? new CurveDrawerNS.Entities.Data.CurveSettings() ; //copy
        CurveDraftState remoteCurveState = GetGeneratedCurve( curveOffset , appSettingViewModel?.AlignmentToolsViewModel?.CurrentCurveSettings ) ;
        // Generation may return null; the step still succeeds, only without control points.
        _prevRemoteLine = remoteCurveState?.curves?.FirstOrDefault() ;

        // After success the endpoint refers to the new remote line, so whatever reads GetEndpoint
        // next starts from it.
        _curveEndpoint = new CurveEndpoint( _remoteLine ) ;
        if ( remoteCurveState != null ) {
            AlignmentToolsController.Instance?.AddControlPoints( EnvCurveType.InscribedCurve , new List<CurveDraftState>() { remoteCurveState } ) ;
        }
        return true ;
    }

    /// <summary>
    /// Picks the second point while a preview follows the cursor from the base point; null when the
    /// pick is cancelled. A set offset moves the picked point along the previewed line.
    /// </summary>
    private XYZ GetpickedPointCurveHoz( XYZ basePoint , Element referenceElement ) {
        // A preview shape is activated together with the mouse hook. Each mouse move calls
        // UpdatePreview with the base point, transform and reference element captured by the
        // lambda.
        CurveShape curveShape = ServiceLocator.Get<CurveDrawerFactory>().Create( _uiApplication , EnvCurveType.InscribedCurve ) ;
        Transform transform = _viewProjector.Project8() ;
        Action<System.Drawing.Point> onMouseMove = point => UpdatePreview( point , curveShape , basePoint , transform , referenceElement ) ;
        try {
            _mouseHookService.Activate() ;
            _mouseHookService.PointChanged += onMouseMove ;
            curveShape.Activate() ;
            XYZ picked = PickPointMouse() ;
            if ( picked == null ) { return null ; }
            // When the preview holds a distance and a line, the pick is moved along that line;
            // otherwise the raw pick is returned.
            return GetOffsetPoint( curveShape , picked ) ?? picked ;
        } finally {
            // Runs on every path, including a cancelled pick or an exception, so the handler is
            // removed and hook and shape are deactivated once picking ends.
            _mouseHookService.PointChanged -= onMouseMove ;
            _mouseHookService.Deactivate() ;
            curveShape.Deactivate() ;
        }
    }

    /// <summary>
    /// Returns the endpoint's element only while chaining is active, otherwise null, which keeps
    /// the reference curve out of the preview.
    /// </summary>
    private Element GetCurveReferenceElement( CurveEndpoint curveOffset ) {
        Element curveReferenceElement = null ;
        if ( _appsetting.IsChainActive() ) {
            curveReferenceElement = curveOffset.GetElement() ;
        }

        return curveReferenceElement ;
    }

    /// <summary>
    /// Generate the curve and the 2 Lines that make the vertical shifting.
    /// </summary>
    private CurveDraftState GetGeneratedCurve( CurveEndpoint curveOffset , CurveDrawerNS.Entities.Data.CurveSettings curveSettings ) {
        try {
            // Needs a line as reference curve, its element and settings. Any missing piece, or any
            // exception below, yields null.
            var curveHoz = curveOffset.GetCurve() as Line ;
            if ( curveHoz == null || curveOffset.GetElement() == null || curveSettings == null ) {
                return null ;
            }

            // The curve passes through three points: both ends of the reference line and the end
            // of the remote line.
            var RefernceEndpoints = new List<XYZ>() { curveHoz.GetEndPoint( 0 ) , curveHoz.GetEndPoint( 1 ) , _remoteLine.GetEndPoint( 1 ) } ;
            var orginalCurve_From_Ref_to_Remote = CurveBuilder.BuildCurve( RefernceEndpoints , curveSettings ) ;

            if ( orginalCurve_From_Ref_to_Remote != null ) {
                var output = new CurveDraftState() { settings = curveSettings?.Clone() } ;
                output.curves = new List<Curve>() { orginalCurve_From_Ref_to_Remote } ;

                // 1st Line: from the start of the reference line to the projection of the curve start.
                output.thirdLine = curveHoz.Clone() as Line ;
                // Project finds the point on the reference line nearest the curve start. firstLine
                // runs from the reference start to that point and is made only when at least the
                // document's short curve tolerance long, so CreateBound gets a valid length.
                IntersectionResult projection = output.thirdLine.Project( orginalCurve_From_Ref_to_Remote.GetEndPoint( 0 ) ) ;
                if ( projection != null && output.thirdLine.GetEndPoint( 0 ).DistanceTo( projection.XYZPoint ) >= _document.Application.ShortCurveTolerance ) {
                    output.firstLine = Line.CreateBound( output.thirdLine.GetEndPoint( 0 ) , projection.XYZPoint ) ;

                    // 2nd Line: from the projection of the curve end to the end of the remote line.
                    output.fourthLine = _remoteLine.Clone() as Line ;
                    projection = output.fourthLine.Project( orginalCurve_From_Ref_to_Remote.GetEndPoint( 1 ) ) ;
                    // Likewise, secondLine runs from the curve end's projection on the remote line
                    // to the remote end, and is made only when long enough.
                    if ( projection != null && projection.XYZPoint.DistanceTo( output.fourthLine.GetEndPoint( 1 ) ) >= _document.Application.ShortCurveTolerance ) {
                        output.secondLine = Line.CreateBound( projection.XYZPoint , output.fourthLine.GetEndPoint( 1 ) ) ;
                        // basePoint is the first intersection of the reference line and the remote
                        // line; without one, the whole state is dropped.
                        XYZ _2nd_Intersection_Point = CurveIntersector.GetIntersections( output.thirdLine , output.fourthLine ).FirstOrDefault() ;
                        if ( _2nd_Intersection_Point != null ) {
                            output.basePoint = _2nd_Intersection_Point ;
                            return output ;
                        }
                    }
                }
            }
        } catch ( Exception ) { }
        return null ;
    }

    /// <summary>
    /// Trim the remote <see cref="Line"/> at its intersection with the picked line and update the reference shape.
    /// </summary>
    /// <returns></returns>
    private Line GetRemoteLine( Line line_Hoz , Line line_pickedRemote , Element curveOffset_ReferenceCurve ) {
        // Without a picked line or element, the offset line is returned untrimmed.
        if ( line_pickedRemote == null || curveOffset_ReferenceCurve == null ) return line_Hoz ;

        // Both lines are extended to unbound lines so they intersect even when their bound
        // segments do not reach each other.
        var unbound_line_Hoz = Line.CreateUnbound( line_Hoz.Origin , line_Hoz.Direction ) ;
        var unbound_line_PickedRemote = Line.CreateUnbound( line_pickedRemote.Origin , line_pickedRemote.Direction ) ;

        XYZ pickedPointRemote = CurveIntersector.GetIntersections( unbound_line_Hoz , unbound_line_PickedRemote ).FirstOrDefault() ;
        // Lines with no intersection, such as parallel ones, leave the offset line unchanged.
        if ( pickedPointRemote == null ) return line_Hoz ;
        // An intersection within the threshold of the offset line's end would leave too short a
        // line, so null tells AllowSelection to fail.
        if ( line_Hoz.GetEndPoint( 1 ).DistanceTo( pickedPointRemote ) < 0.0032808398950131233 ) return null ;

        // Keeps the part from the intersection to the offset line's end. Example: an offset line
        // from (0,0,0) to (10,0,0) crossed at (3,0,0) gives a line from (3,0,0) to (10,0,0).
        Line revoutPut = Line.CreateBound( pickedPointRemote , line_Hoz.GetEndPoint( 1 ) ) ;
        // When the picked line already starts at the intersection, its element is not reshaped.
        if ( line_pickedRemote.GetEndPoint( 0 ).DistanceTo( pickedPointRemote ) < 0.0032808398950131233 ) return revoutPut ;  // too small line

        // The picked line's element is reshaped, in its own transaction, to run from its start to
        // the intersection. The transaction is disposed whether or not the update succeeds.
        var randomLine = Line.CreateBound( line_pickedRemote.GetEndPoint( 0 ) , pickedPointRemote ) ;
        Transaction transaction = new Transaction( _document ) ;
        try {
            transaction.Start( StringCache.Get( 1629212331 ) ) ;
            _transactions.UpdateShape( curveOffset_ReferenceCurve as DirectShape , randomLine ) ;
            transaction.Commit() ;
        } finally {
            transaction.Dispose() ;
        }

        return revoutPut ;
    }

    /// <summary>
    /// Get the  remote <see cref="Autodesk.Revit.DB.Line"/> of the curve with the offset (D1).
    /// </summary>
    /// <returns></returns>
    private Line GetOffsetLine_React2DrawingPlane( Line line , double offset , XYZ viewDirection ) {
        // Any exception from CreateOffset becomes null, which AllowSelection treats as failure.
        try {
            return line.CreateOffset( offset , viewDirection ) as Line ;
        } catch {
            return null ;
        }
    }

    private bool IsFarEnough( XYZ firstPoint , XYZ secondPoint ) {
        if ( firstPoint == null || secondPoint == null ) { return false ; }
        // Null points count as too close; the distance must be strictly greater than the
        // threshold.
        return firstPoint.DistanceTo( secondPoint ) > 0.0032808398950131233 ;
    }

    private Line CreateDirectionLine( XYZ startPoint , XYZ endPoint ) {
        return Line.CreateBound( startPoint , endPoint ) ;
    }

    private void UpdatePreview( System.Drawing.Point mousePosition , CurveShape curveShape , XYZ basePoint , Transform transform , Element referenceElement ) {
        // When Configure with the mouse position returns true, this move leaves the preview
        // unchanged.
        if ( _appsetting.Configure( mousePosition ) ) { return ; }

        XYZ mousePoint = _pointConverter.ConvertPoint( mousePosition ) ;
        if ( mousePoint == null ) { return ; }

        // The mouse point is cast along the view direction and projected by Project5. A null
        // result, or a point within the threshold of the base point, skips this move and keeps the
        // previous preview.
        Line viewLine = Line.CreateUnbound( mousePoint , _uiApplication.ActiveUIDocument.ActiveGraphicalView.ViewDirection ) ;
        XYZ projectedPoint = _viewProjector.Project5( viewLine ) ;
        if ( projectedPoint == null ) { return ; }
        if ( basePoint != null && projectedPoint.DistanceTo( basePoint ) < 0.0032808398950131233 ) { return ; }

        double? offset = _appsetting.GetOffsetValue() ;
        // Preview curves are built from the base and mouse points, dropping null points, with the
        // current offset and radius. Null curves are then filtered out.
        IList<Curve> createdCurves = new EnvironmentCurveFactory( new List<XYZ>() { basePoint , projectedPoint }.Where( x => x != null ).ToList() , EnvCurveType.InscribedCurve , transform , offset , _appsetting.GetRadiusValue() ).CreateCurves() ;
        List<Curve> curves = createdCurves.Where( x => x != null ).ToList() ;

        AlignmentPanelViewModel appSettingViewModel = _appsetting?.Configure( (Document) null , Plugin.Ultimate ) as AlignmentPanelViewModel ;
        // With a valid reference element and current settings, a curve through the reference
        // curve's start, the base point and the mouse point is added to the preview.
        if ( ( referenceElement?.IsValidObject ).GetValueOrDefault() && appSettingViewModel?.AlignmentToolsViewModel?.CurrentCurveSettings != null ) {
            Curve referenceCurve = _transactions.FindCurve( new Reference( referenceElement ) ) ;
            if ( referenceCurve != null ) {
                var points = new List<XYZ>() { referenceCurve.GetEndPoint( 0 ) , basePoint , projectedPoint } ;
                Curve curve = CurveBuilder.BuildCurve( points , appSettingViewModel.AlignmentToolsViewModel.CurrentCurveSettings ) ;
                if ( curve != null ) {
                    curves.Add( curve ) ;
                }
            }
        }

        // Each move regenerates the shape and notifies listeners with the same curve list.
        curveShape.Regenerate( curves , offset ) ;
        _changeNotifier.RaiseCurvesChanged( curves ) ;
    }

    private XYZ GetOffsetPoint( CurveShape curveShape , XYZ point ) {
        // The first item of the view state is a distance applied along the first previewed line.
        // Example: distance 2 and a line along +X move (1,1,0) to (3,1,0).
        double? distance = curveShape.GetViewState().Item1 ;
        if ( ! distance.HasValue ) { return null ; }

        Line line = curveShape.GetCurves().FirstOrDefault( x => x is Line ) as Line ;
        if ( line == null ) { return null ; }

        return point + line.Direction.Normalize() * distance.Value ;
    }

    private XYZ PickPointMouse() {
        // User input is reset before each pick and cleared after it in the finally block. Any
        // exception from PickPoint, such as a cancel, returns null. While inscribed curves are
        // being drawn, it also switches back to curve selection.
        _taskUserInput.Reset() ;
        try {
            return _selection.PickPoint() ;
        } catch {
            if ( _uIController.GetModifyMode().Equals( ModifyMode.DrawCurve ) && _uIController.CurveType.Equals( CurveDrawerNS.Misc.EnvCurveType.InscribedCurve ) ) {
                _uIController.Apply( ModifyMode.CurveSelection ) ;
            }
            return null ;
        } finally {
            _taskUserInput.Clear() ;
        }
    }

    /// <summary>
    /// Get the Remote <see cref="Autodesk.Revit.DB.Curve"/>.
    /// </summary>
    /// <returns></returns>
    public IList<Curve> GetCurves() {
        // Empty while no remote line exists, otherwise a one-element list.
        return new Curve[] { _remoteLine }.Where( x => x != null ).ToList() ;
    }

    public CurveEndpoint GetEndpoint() {
        return _curveEndpoint ;
    }

    public CurveTypeCapabilities GetCapabilities() {
        return new CurveTypeCapabilities( EnvCurveType.InscribedCurve ) ;
    }

    public CurveDrawerNS.Entities.Data.CurveSettings GetCurveSettings() {
        return _remoteCurveSettings ;
    }
}
