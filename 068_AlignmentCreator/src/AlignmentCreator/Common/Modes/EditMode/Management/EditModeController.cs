using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Data.Entities.CurveSettingsData;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.Core;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;
using AlignmentCreator.MVVM.ViewModels.EditModeViewModels;
using AlignmentCreator.MVVM.Views.UserControls.Panels;
using AlignmentCreator.MVVM.Views.UserControls.Windows;

namespace AlignmentCreator.Common.Modes.EditMode.Management
{
    /// <summary>
    /// Manages the state and behavior of the alignment editing process within the Edit mode.
    /// Provides methods to attach events, update properties, and handle selection events related to
    /// vertical points, control points, and segments for an alignment system.
    /// </summary>
    public class EditModeController
    {


        #region DECLARE FIELD
        
        private Document _document;
        private EditMode _editMode;

        public VertexPoint _vertexPointInstance;
        public ControlPoint _controlPointInstance;
        public AlignmentSegment _segmentInstance;
        private DirectShape _selectedDirectShape;
        
        public List<IAlignmentElement> ElementsWherePassesFilter = new List<IAlignmentElement>();
        public List<IAlignmentElement> ElementsAfterSelection = new List<IAlignmentElement>();
        public List<IAlignmentElement> MultiSelectedElements = new List<IAlignmentElement>();

        
        private double _elevation = 0, _radius = 0, _station = 0;
        private double _arcRadius = 0;
        private double _controlPointElevation = 0;
        
        private double _slope = 0;
        
        
        private List<IAlignmentElement> _filterElements = new List<IAlignmentElement>();
    
        #endregion

        #region CONSTRUCTORS
        
        /// <summary>
        /// Initializes a new instance of the EditModeController class, setting up the controller
        /// with the provided document and edit mode.
        /// </summary>
        /// <param name="doc">The document to be managed by this controller.</param>
        /// <param name="editMode">The mode used for editing the alignment.</param>
        public EditModeController(Document doc, EditMode editMode)
        {
            _document = doc;
            _editMode = editMode;
        }
        
        #endregion
        
    
        #region PROPERTIES
        
        /// <summary>
        /// Gets or sets the elevation value of the selected vertex element.
        /// Updates the UI and geometry if the value changes,
        /// ensuring synchronization across all vertices at the same position.
        /// </summary>
        /// <remarks>
        /// Rounding is applied for precision control.
        /// Updates are only performed if `_vertexPointInstance` is not null.
        /// Also updates the corresponding vertex in the alignment structure.
        /// </remarks>
        public double VertexElevation
        {
            get => _elevation;
            set
            {
                if (_vertexPointInstance == null) return;
                // Values are compared at 6 decimal places, so an assignment that differs only
                // beyond that precision is ignored and triggers no panel refresh or geometry
                // update.
                if (Math.Round(_elevation, 6).Equals(Math.Round(value, 6))) return;
                _elevation = value;

                // The panel field is refreshed before the geometry check, so it still updates when
                // _updateFieldAndGeometry is false, as it is while a selection is being loaded.
                _editMode?._selectedVertexPanel?.UpdateVertexElevationField(value);

                if (_editMode._updateFieldAndGeometry)
                {
                    // All edits go to a clone of the alignment, and the clone is handed to
                    // _editMode.Update; the alignment returned by GetEnvAlignment is not changed
                    // directly here.
                    var alignment = _editMode?.GetEnvAlignment().Clone();
                    var allPoints = alignment.Structure.GetAllVertexPoints();
                    // The selected instance is re-resolved by Guid inside the clone, so the edits
                    // below act on the cloned objects and not on the ones held before the clone.
                    _vertexPointInstance = allPoints.FirstOrDefault(IsVertexPointEquals);

                    // Update all vertices with the same position
                    var samePositionVertex = allPoints
                        .Where(IsNearVertexPointEquals)
                        .GroupBy(x => x.Guid).Select(s => s.First());
                    foreach (var vp in samePositionVertex)
                    {
                        vp.SetElevation(_elevation);
                    }

                    // A transaction is only started when the document is not already modifiable,
                    // so this setter also works inside an enclosing transaction. HasStarted below
                    // then commits only the transaction opened here.
                    var transaction = new Transaction(_document);
                    if (!_document.IsModifiable)
                        transaction.Start(FilterTables.Filters["EditModeController"]);

                    // The current instance is added to the multi-selection and duplicates are
                    // removed by Guid. Ordering by station makes the last element, which drives the
                    // geometry rebuild, the vertex furthest along.
                    var orderedAlignmentElements = ElementsAfterSelection.OfType<VertexPoint>().ToList();
                    orderedAlignmentElements.Add(_vertexPointInstance);

                    orderedAlignmentElements = orderedAlignmentElements.GroupBy(g => g.Guid).Select(s => s.First()).OrderBy(o => o.Station).ToList();

                    for (int i = 0; i < orderedAlignmentElements.Count; i++)
                    {
                        var vp = allPoints.FirstOrDefault(g => g.Guid.Equals(orderedAlignmentElements[i].Guid));
                        if (vp == null) continue;

                        // Only the last element gets SetVertexElevation; every earlier one only has
                        // its elevation set. This way the geometry is rebuilt once, after all
                        // vertices carry the new value.
                        AddElevationVertex(alignment, vp,
                            i.Equals(orderedAlignmentElements.Count - 1)
                                ? AlignmentGeometryOperations.SetVertexElevation
                                : AlignmentGeometryOperations.None);
                    }

                    if (transaction.HasStarted())
                        transaction.Commit();
                    _editMode?.OverlayController?.RefreshUndoRedoControl();
                }
            }
        }

        /// <summary>
        /// Recalculates and updates the dependent elevation data for the provided vertex point in the alignment structure,
        /// accounting for vertical transitions and geometry associations.
        /// </summary>
        /// <param name="alignment">The alignment structure containing the geometry and elevation data.</param>
        /// <param name="vertexPoint">The vertex point whose dependent elevation data needs to be updated.</param>
        /// <param name="operation">The operation to be performed during the update, such as geometry creation or segment setting.</param>
        private void AddElevationVertex(EnvAlignment alignment, VertexPoint vertexPoint, AlignmentGeometryOperations operation)
        {
            #region Set VPI Elevation

            // A base vertex is also stored in its control point's BaseVertexPoints. That copy is
            // updated as well, but only while its position still matches the given vertex.
            if (vertexPoint.IsBaseVertex)
            {
                var controlPoint = alignment.Structure.ControlPoints.FirstOrDefault(c => c.BaseVertexPoints.Select(p => p.Guid).Contains(vertexPoint.Guid));

                // controlPoint is used without a null check here, unlike RunTransitionGeometry,
                // which returns when no control point owns the vertex.
                var vpi = controlPoint.BaseVertexPoints.FirstOrDefault(g => g.Guid.Equals(vertexPoint.Guid));
                if (vpi.Position.IsAlmostEqualTo(vertexPoint.Position))
                    vpi?.SetElevation(_elevation);
            }

            vertexPoint?.SetElevation(_elevation);

            #endregion

            #region update Model Curve

            // With None, the vertex values are changed in the clone but no Update call is made.
            if (!operation.Equals(AlignmentGeometryOperations.None))
                _editMode?.Update(alignment, vertexPoint.Position, vertexPoint, operation);

            #endregion
        }

        /// <summary>
        /// Gets or sets the radius value of the selected vertex element. Updates the UI and geometry 
        /// if the value changes, ensuring synchronization across all selected vertices.
        /// </summary>
        /// <remarks>
        /// Rounding is applied for precision control. Updates are only performed if `_vertexPointInstance` is not null. 
        /// Also updates the corresponding vertex in the alignment structure.
        /// </remarks>
        public double VertexArcRadius
        {
            get => _arcRadius;
            set
            {
                if (_vertexPointInstance == null) return;
                // The radius is stored as an absolute value, so -50 and 50 count as the same value
                // and the second assignment is ignored.
                if (Math.Round(_arcRadius, 6).Equals(Math.Round(Math.Abs(value), 6))) return;
                _arcRadius = Math.Abs(value);

                _editMode?._selectedVertexPanel?.UpdateVerticalArcRadiusField(_arcRadius);

                if (_editMode._updateFieldAndGeometry)
                {
                    var alignment = _editMode?.GetEnvAlignment()?.Clone();
                    var allPoints = alignment.Structure.GetAllVertexPoints();

                    var transaction = new Transaction(_document);
                    if (!_document.IsModifiable)
                        transaction.Start(FilterTables.Filters["EditModeController"]);

                    var orderedAlignmentElements = ElementsAfterSelection.OfType<VertexPoint>().ToList();
                    orderedAlignmentElements.Add(_vertexPointInstance);

                    orderedAlignmentElements = orderedAlignmentElements.GroupBy(g => g.Guid)
                        .Select(s => s.First()).OrderBy(o => o.Station).ToList();

                    for (int i = 0; i < orderedAlignmentElements.Count; i++)
                    {
                        var vp = allPoints.FirstOrDefault(g => g.Guid.Equals(orderedAlignmentElements[i].Guid));
                        if (vp == null) continue;

                        // Same ordering rule as for elevation: only the highest-index vertex
                        // triggers SetVertexArcRadius, after all radii have been set.
                        RunTransitionGeometry(alignment, vp,
                            i.Equals(orderedAlignmentElements.Count - 1)
                                ? AlignmentGeometryOperations.SetVertexArcRadius
                                : AlignmentGeometryOperations.None);
                    }

                    if (transaction.HasStarted())
                        transaction.Commit();
                    _editMode?.OverlayController?.RefreshUndoRedoControl();
                }
            }
        }

        
        /// <summary>
        /// Processes transitions geometry for a given vertex point within an alignment environment.
        /// Handles updates related to both base vertices and generic vertex points.
        /// </summary>
        /// <param name="alignment">The environment alignment containing the relevant structure of control points and vertices.</param>
        /// <param name="vertexPoint">The vertex point whose geometry is being processed.</param>
        /// <param name="operation">The specific alignment geometry operation to be performed.</param>
        private void RunTransitionGeometry(EnvAlignment alignment, VertexPoint vertexPoint,
            AlignmentGeometryOperations operation)
        {
            if (vertexPoint.IsBaseVertex)
            {
                var controlPoint = alignment.Structure.ControlPoints.FirstOrDefault(c =>
                    c.BaseVertexPoints.Select(p => p.Guid).Contains(vertexPoint.Guid));
                if (controlPoint == null) return;

                var vpi = controlPoint.BaseVertexPoints.FirstOrDefault(g => g.Guid.Equals(vertexPoint.Guid));
                // The copy of the base vertex in the control point only gets the new radius while
                // its position still matches the given vertex.
                if (vpi.Position.IsAlmostEqualTo(vertexPoint.Position))
                    vpi.CurveParameters.TransitionCreationOptions =
                        TriangleMeshCache.WithRadius(vpi.CurveParameters.TransitionCreationOptions, _arcRadius);
            }

            // WithRadius returns options that are assigned back to CurveParameters, so the radius
            // change only takes effect through this assignment.
            vertexPoint.CurveParameters.TransitionCreationOptions =
                TriangleMeshCache.WithRadius(vertexPoint.CurveParameters.TransitionCreationOptions, _arcRadius);
            
            if (!operation.Equals(AlignmentGeometryOperations.None))
                _editMode?.Update(alignment, vertexPoint.Position, vertexPoint, operation);
        }

        /// <summary>
        /// Gets or sets the station value of the selected vertex element.
        /// Updates the UI and geometry if the value changes, ensuring synchronization
        /// across all boundary vertices and handling proper station assignment within the alignment structure.
        /// </summary>
        /// <remarks>
        /// Rounding is applied for precision control.
        /// Updates are only processed if `_vertexPointInstance` is not null.
        /// Handles station calculations and ensures alignment geometry updates accordingly.
        /// </remarks>
        public double VertexStation
        {
            get => _station;
            set
            {
                if (_vertexPointInstance == null) return;
                // The station is stored as an absolute value, in the same way as the radius.
                if (Math.Round(_station, 6).Equals(Math.Round(Math.Abs(value), 6))) return;
                _station = Math.Abs(value);

                // The station box is disabled for base vertices. This runs before the
                // null-conditional calls, so _selectedVertexPanel is required to exist here.
                _editMode._selectedVertexPanel.stationTextBox.IsEnabled = !_vertexPointInstance.IsBaseVertex;
                _editMode?._selectedVertexPanel?.UpdateStationField(_station);

                if (_editMode._updateFieldAndGeometry)
                {
                    var alignment = _editMode?.GetEnvAlignment().Clone();

                    // Unlike elevation and radius, a station edit applies only to the single
                    // selected vertex. It does not open its own transaction and always calls
                    // Update with SetVertexStation.
                    _vertexPointInstance = alignment.Structure.GetAllVertexPoints().FirstOrDefault(IsVertexPointEqualsMono);

                    alignment.Structure.SetNewStation(_vertexPointInstance, _station);
                    _editMode?.Update(alignment, _vertexPointInstance.Position, _vertexPointInstance,
                        AlignmentGeometryOperations.SetVertexStation);

                    _editMode?.OverlayController?.RefreshUndoRedoControl();
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the arc radius value of the selected control point.
        /// Updates the UI and geometry if the value changes, ensuring synchronization
        /// between multiple selected control points and associated alignment elements.
        /// </summary>
        /// <remarks>
        /// Rounding is applied for precision control.
        /// Updates are only processed if `_controlPointInstance` is not null.
        /// Synchronizes radius values across all relevant control points and ensures
        /// alignment geometry recalculation.
        /// </remarks>
        public double ControlPointArcRadius
        {
            get => _radius;
            set
            {
                if (_controlPointInstance == null) return;
                if (Math.Round(_radius, 6).Equals(Math.Round(Math.Abs(value), 6))) return;
                _radius = Math.Abs(value);

                _editMode?._selectedControlPointPanel?.UpdateArcRadiusField(_radius);

                if (_editMode._updateFieldAndGeometry)
                {
                    var alignment = _editMode?.GetEnvAlignment().Clone();

                    var transaction = new Transaction(_document);
                    if (!_document.IsModifiable)
                        transaction.Start(FilterTables.Filters["EditModeController"]);

                    var orderedAlignmentElements = ElementsAfterSelection.OfType<ControlPoint>().ToList();
                    orderedAlignmentElements.Add(_controlPointInstance);
                    orderedAlignmentElements = orderedAlignmentElements.GroupBy(g => g.Guid).Select(s => s.First())
                        .OrderBy(o => o.Index).ToList();

                    for (int i = 0; i < orderedAlignmentElements.Count; i++)
                    {
                        // If any selected control point is missing from the clone, the setter
                        // returns at once. Any transaction already opened here is then left
                        // without a commit, and the undo or redo control is not refreshed.
                        var curve = alignment.Structure.ControlPoints.FirstOrDefault(g =>
                            g.Guid.Equals(orderedAlignmentElements[i].Guid));
                        if (curve == null)
                            return;

                        // Only the highest-index control point passes SetControlPointRadius.
                        // Earlier ones pass None, which SetRadiusCurve still forwards to Update.
                        SetRadiusCurve(alignment, curve,
                            i.Equals(orderedAlignmentElements.Count - 1)
                                ? AlignmentGeometryOperations.SetControlPointRadius
                                : AlignmentGeometryOperations.None);
                    }

                    if (transaction.HasStarted())
                        transaction.Commit();
                    _editMode?.OverlayController?.RefreshUndoRedoControl();
                }
            }
        }


        /// <summary>
        /// Sets a new radius for the specified control point and updates the alignment's geometry accordingly.
        /// </summary>
        /// <param name="alignment">The environment alignment containing the control point whose radius is being modified.</param>
        /// <param name="trajectoryControlPoint">The control point for which the new radius is to be set.</param>
        /// <param name="operation">The operation related to the alignment geometry update.</param>
        private void SetRadiusCurve(EnvAlignment alignment, ControlPoint trajectoryControlPoint, AlignmentGeometryOperations operation)
        {
            #region Set ETE Radius Curve

            trajectoryControlPoint.CurveParameters.TransitionCreationOptions =
                TriangleMeshCache.WithRadius(trajectoryControlPoint.CurveParameters.TransitionCreationOptions, _radius);
            
            #endregion
            
            #region update Model Curve

            // Update is called for every control point, including those with None, and with
            // explicit boolean flags that differ from the other callers.
            _editMode?.Update(alignment, trajectoryControlPoint.Position, trajectoryControlPoint, operation,
                false, false, false, true);

            #endregion
        }

        /// <summary>
        /// Gets or sets the elevation value of the selected control point.
        /// Updates the UI and geometry if the value changes, ensuring synchronization
        /// across all boundary vertices and handling proper elevation assignment within the alignment structure.
        /// </summary>
        /// <remarks>
        /// Rounding is applied for precision control.
        /// Updates are only processed if `_controlPointInstance` is not null.
        /// Handles updates to boundary vertices and ensures alignment geometry recalculation.
        /// </remarks>
        public double ControlPointElevation
        {
            get => _controlPointElevation;
            set
            {
                if (_controlPointInstance == null) return;
                if (Math.Round(_controlPointElevation, 6).Equals(Math.Round(value, 6))) return;
                _controlPointElevation = value;

                _editMode?._selectedControlPointPanel?.UpdateControlPointElevationField(_controlPointElevation);

                if (_editMode._updateFieldAndGeometry)
                {
                    var alignment = _editMode?.GetEnvAlignment()?.Clone();

                    var transaction = new Transaction(_document);
                    if (!_document.IsModifiable)
                        transaction.Start(FilterTables.Filters["EditModeController"]);

                    var orderedAlignmentElements = ElementsAfterSelection.OfType<ControlPoint>().ToList();
                    orderedAlignmentElements.Add(_controlPointInstance);
                    orderedAlignmentElements = orderedAlignmentElements.GroupBy(g => g.Guid).Select(s => s.First())
                        .OrderBy(o => o.Index).ToList();

                    for (int i = 0; i < orderedAlignmentElements.Count; i++)
                    {
                        var curve = alignment.Structure.ControlPoints.FirstOrDefault(g =>
                            g.Guid.Equals(orderedAlignmentElements[i].Guid));
                        if (curve == null)
                            return;

                        AddElevationControlPoint(alignment, curve,
                            i.Equals(orderedAlignmentElements.Count - 1)
                                ? AlignmentGeometryOperations.SetControlPointRadius
                                : AlignmentGeometryOperations.None);
                    }

                    if (transaction.HasStarted())
                        transaction.Commit();
                    _editMode?.OverlayController?.RefreshUndoRedoControl();
                }
            }
        }


        /// <summary>
        /// Moves the control point's base vertices, and the user vertices lying between them, by
        /// the same vertical offset that takes the control point to _controlPointElevation.
        /// </summary>
        private void AddElevationControlPoint(EnvAlignment alignment, ControlPoint trajectoryControlPoint,
            AlignmentGeometryOperations operation)
        {
            #region Set Boundary Vertex Elevation

            var vertexPoints = new List<VertexPoint>();
            // The user vertices between the bases and the bases themselves are gathered and
            // de-duplicated by Guid, so no vertex is shifted twice.
            vertexPoints.AddRange(alignment.Structure.GetUserVertexPointsBetweenBase(trajectoryControlPoint.BaseVertexPoints));
            vertexPoints.AddRange(trajectoryControlPoint.BaseVertexPoints);
            vertexPoints = vertexPoints.GroupBy(g => g.Guid)
                .Select(s => s.First()).ToList();

            foreach (var boundaryVertexPoint in vertexPoints)
            {
                // The offset is relative: a vertex at Z 12 with the control point element at Z 10
                // and a new elevation of 15 moves to 12 + 15 - 10 = 17, so the relative profile is
                // kept.
                var offsetZ =
                    boundaryVertexPoint.Position.Z + _controlPointElevation - (trajectoryControlPoint.Element).GetPoint().Coord.Z;

                boundaryVertexPoint.SetElevation(offsetZ);
            }

            #endregion


            #region update Model Curve

            if (!operation.Equals(AlignmentGeometryOperations.None))
                _editMode?.Update(alignment, trajectoryControlPoint.Position, trajectoryControlPoint, operation);

            #endregion
        }
        
        /// <summary>
        /// Gets or sets the slope value for the currently selected alignment segment.
        /// Updates the UI and geometry dynamically if the value changes, ensuring synchronization
        /// across all selected alignment segments and handling proper slope adjustments within the alignment structure.
        /// </summary>
        /// <remarks>
        /// Rounding is applied for precision control.
        /// Updates are only processed if `_segmentInstance` is not null and the segment's DirectShape is valid.
        /// Handles geometry recalculations and visual updates related to slope adjustments for dependent segments.
        /// </remarks>
        public double SegmentSlope
        {
            get => _slope;
            set
            {
                var directShape = _editMode?.GetSegmentDirectShape();
                // The setter requires both a selected segment and a valid segment DirectShape;
                // otherwise the assignment is ignored and _slope is left unchanged.
                if (_segmentInstance == null || directShape?.IsValidObject != true) return;
                if (Math.Round(_slope, 6).Equals(Math.Round(value, 6))) return;
                _slope = value;

                _editMode?._selectedSegmentPanel?.UpdateSegmentSlopeField(value);

                if (_editMode._updateFieldAndGeometry)
                {
                    var alignment = _editMode?.GetEnvAlignment()?.Clone();

                    var transaction = new Transaction(_document);
                    if (!_document.IsModifiable)
                        transaction.Start(FilterTables.Filters["EditModeController"]);

                    var orderedAlignmentElements = ElementsAfterSelection.OfType<AlignmentSegment>().ToList();
                    orderedAlignmentElements.Add(_segmentInstance);
                    orderedAlignmentElements = orderedAlignmentElements.GroupBy(g => g.Guid).Select(s => s.First())
                        .OrderBy(o => o.Index).ToList();

                    for (int i = 0; i < orderedAlignmentElements.Count; i++)
                    {
                        var segment = alignment.Structure.Segments.FirstOrDefault(g =>
                            g.Guid.Equals(orderedAlignmentElements[i].Guid));
                        if (segment == null)
                            return;

                        AddSlope(alignment, segment,
                            i.Equals(orderedAlignmentElements.Count - 1)
                                ? AlignmentGeometryOperations.SetAlignmentSegmentSlope
                                : AlignmentGeometryOperations.None);
                    }

                    if (transaction.HasStarted())
                        transaction.Commit();
                    // The arrows are redrawn after the commit, so they take their position from
                    // the updated geometry.
                    _editMode?.Arrows?.Update(_segmentInstance?.GetCenter(), this, _editMode._currentSelectedElements, isSegment: true);
                    _editMode?.OverlayController?.RefreshUndoRedoControl();

                }
            }
        }


        /// <summary>
        /// Sets the end base vertex of a segment so that its rise from the start base vertex equals
        /// the slope times the segment's tessellated length.
        /// </summary>
        private void AddSlope(EnvAlignment alignment, AlignmentSegment segment, AlignmentGeometryOperations operation)
        {
            var transitionPoints = segment.BaseGuids.Select(alignment.Structure.GetVertexPointByGuid).ToList();
            // The length is the sum of chords between tessellated points. This follows the drawn
            // curve, not the straight distance between the ends.
            var curves = segment.Element?.GetCurves().SelectMany(a => a.Tessellate()).ToList();

            var distance = 0.0;
            for (int i = 0; i < curves.Count - 1; i++)
            {
                distance += curves[i].DistanceTo(curves[i + 1]);
            }

            // For example, a length of 40 with a slope of 0.02 gives an offset of 0.8, so the last
            // base vertex lands 0.8 above the first. Only the end vertex moves; the start keeps
            // its elevation.
            var offsetZ = distance * _slope;
            
            transitionPoints.Last().SetElevation(transitionPoints.First().Position.Z + offsetZ);
            segment.Slope = _slope;

            if (!operation.Equals(AlignmentGeometryOperations.None))
                _editMode?.Update(alignment, transitionPoints.Last().Position, transitionPoints.Last(),
                    operation);
        }

        /// <summary>
        /// Gets or sets the currently selected DirectShape element.
        /// Allows modification of the selected DirectShape and updates the associated properties
        /// such as elevation, arc radius, station, and control point data for alignment.
        /// </summary>
        /// <remarks>
        /// Handles validation of vertices, arcs, and control points to ensure proper alignment and synchronization.
        /// Updates multiple UI elements when a new DirectShape is selected.
        /// </remarks>
        public DirectShape SelectedDirectShape
        {
            get => _selectedDirectShape;
            set
            {
                // The main window stays disabled while the selection is processed and is
                // re-enabled at the end, after the commit.
                UIControlHandler.Window?.Disable();

                var transaction = new Transaction(_document);
                if (!_document.IsModifiable)
                    transaction.Start(FilterTables.Filters["EditModeController"]);

                _selectedDirectShape = value;
                // Assigning null clears every selected instance, removes the vertex and arrow
                // handles, removes all highlighting, and returns to the main edit panel.
                if (_selectedDirectShape == null)
                {
                    _segmentInstance = null;
                    _vertexPointInstance = null;
                    _controlPointInstance = null;
                    _editMode.Vertices?.Delete();
                    _editMode.Arrows?.Delete();
                    _editMode?._styler?.UnhighlightElements(_editMode?.GetEnvAlignment().Structure.GetAllElements());
                    _editMode?.SetUIPanel(_editMode._editModePanel);   
                    _editMode?.OverlayController?.RefreshUndoRedoControl();
                    
                }
                else
                {
                    var isAlignmentSegment = _editMode.GetEnvAlignment().Structure.Segments
                        .Where(s => s.IsValid()).Any(s => s.Element.Id.Equals(value.Id));

                    if (isAlignmentSegment) // ISegment
                    {
                        _vertexPointInstance = null;
                        _controlPointInstance = null;

                        // The segment's element Guids are read from the instance comments
                        // parameter as a list separated by semicolons. Guid.Parse throws if any
                        // entry does not parse.
                        var guids = _selectedDirectShape.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?.AsValueString().Split(';')
                            .Select(Guid.Parse).ToList();

                        _segmentInstance = _editMode?.GetEnvAlignment().Structure.Segments
                            .FirstOrDefault(g => guids?.Contains(g.Guid) == true);

                        _editMode.Vertices?.Delete();
                        if (_editMode.Arrows != null)
                            _editMode?.Arrows?.Update(_selectedDirectShape?.GetCenter(), _editMode?._controller, _editMode._currentSelectedElements, isSegment: false);

                        // _updateFieldAndGeometry is turned off so that assigning the stored slope
                        // only fills the panel and does not rebuild geometry. It must be turned
                        // back on afterwards, or later edits would stop changing the model.
                        _editMode._updateFieldAndGeometry = false;
                        var directShape = _editMode.GetSegmentDirectShape();
                        var curves = directShape?.GetCurves();
                        SegmentSlope = _editMode.GetEnvAlignment().Structure.CalculateSlope(curves);
                        _editMode._updateFieldAndGeometry = true;
                        // The single-segment panel is only set up when nothing else is selected. A
                        // multi-selection is handled later by SetMultiSection.
                        if (!ElementsAfterSelection.Any())
                        {
                            var segment = _editMode?.GetEnvAlignment().Structure.Segments
                                .FirstOrDefault(g => guids?.Contains(g.Guid) == true);

                            if (segment != null)
                            {
                                var trajectoryCurve = _editMode.GetEnvAlignment().Structure.TrajectoryCurves
                                    .FirstOrDefault(g => g.Guid.Equals(segment.TrajectoryCurveGuid));

                                var designAssociatedCurveType = AssociatedSpiralType.Arc;

                                _editMode._selectedSegmentPanel.viewModel.CurveShapeIsLine =
                                    trajectoryCurve?.Curve is Line;
                                _editMode._selectedSegmentPanel.viewModel.IsAllowChangeCurveShape =
                                    !(trajectoryCurve?.Curve is Line);

                                var controlPoint = _editMode.GetEnvAlignment().Structure.ControlPoints
                                    .FirstOrDefault(g =>
                                        g.BaseVertexPoints.Select(x => x.Guid).Contains(segment.BaseGuids.First()) &&
                                        g.BaseVertexPoints.Select(x => x.Guid).Contains(segment.BaseGuids.Last()));

                                // This overwrites the line-based value set just above: changing
                                // the curve shape is allowed only when one control point owns both
                                // end bases of the segment.
                                _editMode._selectedSegmentPanel.viewModel.IsAllowChangeCurveShape = controlPoint != null;
                                // SuppressNotifications is turned off while the panel is
                                // filled, so setting the selected type does not count as a user
                                // change. It is turned back on after the value is set.
                                _editMode._selectedSegmentPanel.viewModel.SuppressNotifications = false;

                                double currentRadius = 0;
                                if (controlPoint?.CurveParameters != null)
                                {
                                    designAssociatedCurveType = controlPoint.CurveParameters.CurveType;
                                    currentRadius = controlPoint.CurveParameters.TransitionCreationOptions.Radius;
                                }
                                else
                                {
                                    // When no control point owns both ends, the first control
                                    // point whose base and in-between vertices contain all bound
                                    // vertices of the trajectory curve supplies the curve type and
                                    // radius.
                                    foreach (var vpi in _editMode.GetEnvAlignment().Structure.ControlPoints)
                                    {
                                        var vertices = _editMode.GetEnvAlignment().Structure.GetUserVertexPointsBetweenBase(vpi.BaseVertexPoints).ToList();
                                        vertices.AddRange(vpi.BaseVertexPoints);
                                        if (trajectoryCurve != null && trajectoryCurve.BoundVertexPoints.All(vertices.Contains))
                                        {
                                            designAssociatedCurveType = vpi.CurveParameters.CurveType;
                                            currentRadius = vpi.CurveParameters.TransitionCreationOptions.Radius;
                                            break;
                                        }
                                    }
                                }
                                
                                _editMode._selectedSegmentPanel.viewModel.SelectedAssociatedCurveType =
                                    _editMode._selectedSegmentPanel.viewModel.AssociatedCurveTypes
                                        .FirstOrDefault(g => g.CurveType.Equals(designAssociatedCurveType));

                                _editMode._selectedSegmentPanel.viewModel.SuppressNotifications = true;
                                _editMode?._selectedSegmentPanel?.UpdateArcRadiusField(currentRadius);
                            }

                            _editMode?.SetUIPanel(_editMode._selectedSegmentPanel);
                        }
                    }
                    else // IVertexPoint
                    {
                        _segmentInstance = null;
                        _vertexPointInstance = _editMode?.GetEnvAlignment().Structure.GetAllVertexPoints()
                            .Where(g => g.IsValid()).FirstOrDefault(g => g.Element.Id.Equals(value.Id));

                        if (_vertexPointInstance != null)
                        {
                            _controlPointInstance = null;
                            _editMode.Arrows?.Delete();
                            
                            if (!ElementsAfterSelection.Any())
                                _editMode.Vertices?.Update(_vertexPointInstance,
                                    this._editMode._currentSelectedElements);
                            else
                                _editMode.Vertices?.Delete();
                            
                            _editMode._selectedVertexPanel.viewModel.UpdateAssociatedCurveType = false;
                            var designAssociatedCurveType = _vertexPointInstance.CurveParameters.CurveType;
                            if (designAssociatedCurveType.Equals(AssociatedSpiralType.Arc))
                                _editMode._selectedVertexPanel.viewModel.SelectedAssociatedCurveType = _editMode?._selectedVertexPanel?.viewModel?.AssociatedCurveTypes?
                                    .FirstOrDefault(g => g.CurveType.Equals(AssociatedSpiralType.Arc));
                            else
                                _editMode._selectedVertexPanel.viewModel.SelectedAssociatedCurveType = _editMode?._selectedVertexPanel?.viewModel?.AssociatedCurveTypes?
                                    .FirstOrDefault(g => g.CurveType.Equals(designAssociatedCurveType));
                            _editMode._selectedVertexPanel.viewModel.UpdateAssociatedCurveType = true;

                            // Geometry updates are turned off while the vertex values are loaded.
                            // The values are rounded to 9 decimals before being assigned; the
                            // setters compare at 6.
                            _editMode._updateFieldAndGeometry = false;
                            VertexElevation = Math.Round(_vertexPointInstance.Position.Z, 9);
                            VertexArcRadius = Math.Round(_vertexPointInstance.CurveParameters.TransitionCreationOptions.Radius, 9);
                            VertexStation = Math.Round(_vertexPointInstance.Station, 9);
                            _editMode._updateFieldAndGeometry = true;

                            // The single-vertex panel is shown only when nothing is
                            // multi-selected.
                            if (!ElementsAfterSelection.Any())
                                _editMode?.SetUIPanel(_editMode._selectedVertexPanel);
                        }
                        else // IControlPoint
                        {
                            _controlPointInstance = _editMode?.GetEnvAlignment().Structure.ControlPoints
                                .Where(g => g.IsValid()).FirstOrDefault(g => g.Element.Id.Equals(value.Id));

                            if (_controlPointInstance != null)
                            {
                                _vertexPointInstance = null;

                                _editMode.Vertices?.Delete();
                                _editMode.Arrows?.Update(_controlPointInstance.GetCenter(), this._editMode._controller, this._editMode._currentSelectedElements);

                                if (!ElementsAfterSelection.Any())
                                {
                                    _editMode._selectedControlPointPanel.ViewModel.isInitializing = false;
                                    var designAssociatedCurveType = _controlPointInstance.CurveParameters.CurveType;
                                    if (designAssociatedCurveType.Equals(AssociatedSpiralType.Arc))
                                        _editMode._selectedControlPointPanel.ViewModel.SelectedAssociatedCurveType = _editMode?._selectedControlPointPanel?.ViewModel?.AssociatedCurveTypes?
                                            .FirstOrDefault(g => g.CurveType.Equals(AssociatedSpiralType.Arc));
                                    else
                                        _editMode._selectedControlPointPanel.ViewModel.SelectedAssociatedCurveType = _editMode?._selectedControlPointPanel?.ViewModel?.AssociatedCurveTypes?
                                            .FirstOrDefault(g => g.CurveType.Equals(designAssociatedCurveType));
                                    _editMode._selectedControlPointPanel.ViewModel.IsBoundaryControlPoint = _controlPointInstance.IsBoundary;
                                    _editMode._selectedControlPointPanel.ViewModel.isInitializing = true;
                                }

                                // The same guard as for vertices lets the loaded radius and
                                // elevation fill the panel without rebuilding geometry.
                                _editMode._updateFieldAndGeometry = false;
                                ControlPointArcRadius = Math.Round(_controlPointInstance.CurveParameters.TransitionCreationOptions.Radius, 9);

                                // The elevation is loaded only when the control point's model
                                // element is still valid.
                                if (_controlPointInstance.Element?.IsValidObject == true)
                                    ControlPointElevation = Math.Round(_controlPointInstance.GetCenter().Z, 9);
                                _editMode._updateFieldAndGeometry = true;

                                if (!ElementsAfterSelection.Any())
                                    _editMode?.SetUIPanel(_editMode._selectedControlPointPanel);
                            }
                        }
                    }
                }

                // ElementsAfterSelection is rebuilt (the structure's elements of the same Guids)
                // after the instance branches run. Those branches therefore see the previous selection list when they check
                // ElementsAfterSelection.Any().
                ElementsAfterSelection = _editMode?.GetEnvAlignment().Structure.GetAllElements()
                    .Where(a => ElementsAfterSelection.Any(b => b.GetGuid().Equals(a.GetGuid()))).ToList();

                if (ElementsAfterSelection.Any())
                    SetMultiSection();

                if (transaction.HasStarted())
                    transaction.Commit();

                UIControlHandler.Window?.Enable();
            }
        }

        #endregion

        #region MULTI SELECT SECTION

        /// <summary>
        /// Processes and analyzes the provided collection of alignment elements to determine their uniformity and show the filter panel as necessary.
        /// </summary>
        /// <param name="elements">An enumerable list of elements implementing the IAlignmentElement interface to be evaluated for multi-selection.</param>
        /// <returns>True if the elements are all of the same type and no changes to element filtering are required; otherwise, false.</returns>
        public bool MultiSelection(IEnumerable<IAlignmentElement> elements)
        {
            bool result = false;
            
            // A mixed selection is stored for ShowFilter, and the filter panel is shown. It
            // returns true only when all elements are of one kind.
            if (elements.IsDifferentTypes())
            {
                _filterElements = elements.ToList();
                _editMode?._editModeFilterPanel?.SetSelectedElementsCount(elements.Count());
                _editMode?.SetUIPanel(_editMode._editModeFilterPanel);
            }
            else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Displays the filter dialog for selecting alignment elements and determines if the selection process is confirmed.
        /// </summary>
        /// <returns>A boolean value indicating whether the user confirmed the filter selection dialog.</returns>
        public bool ShowFilter()
        {
            UIControlHandler.Window?.Disable();
            var filterWindow = new FilterWindow(new UIDocument(_document).Application);
            filterWindow.SetData(
                _filterElements.Where(f => f.IsVertex()).Count(),
                _filterElements.Where(f => f.IsControlPoint()).Count(),
                _filterElements.Where(f => f.IsSegment()).Count());

            filterWindow.ShowDialog();

            // ElementsWherePassesFilter is replaced only when the dialog is confirmed. On cancel
            // it keeps its previous contents.
            if (filterWindow.IsOk)
            {
                ElementsWherePassesFilter = _filterElements
                    .Where(a => a.IsVertex() && filterWindow.SelectedType == AlignmentElementType.Vertex ||
                                a.IsControlPoint() && filterWindow.SelectedType == AlignmentElementType.ControlPoint ||
                                a.IsSegment() && filterWindow.SelectedType == AlignmentElementType.Segment).ToList();
            }

            UIControlHandler.Window?.Enable();

            return filterWindow.IsOk;
        }

        /// <summary>
        /// Configures the UI for a multiple selection when all selected elements are of the same kind
        /// (segments, vertices or control points).
        /// </summary>
        public void SetMultiSection()
        {
            if (ElementsAfterSelection.All(e => e.IsSegment()))
            {
                SetMultiSegments();
            }
            else if (ElementsAfterSelection.All(e => e.IsVertex()))
            {
                SetMultiVertices();
            }
            else if (ElementsAfterSelection.All(e => e.IsControlPoint()))
            {
                SetMultiControlPoints();
            }
        }

        /// <summary>
        /// Configures and displays the user interface for multi-control-point selection.
        /// Initializes UI components, sets control properties, and synchronizes data across selected control points.
        /// </summary>
        private void SetMultiControlPoints()
        {
            var controlPoints = ElementsAfterSelection.OfType<ControlPoint>().ToList();

            _editMode._editModeMultiControlPointPanel.viewModel.IsBoundaryControlPoint =
                controlPoints.Any(a => a.IsBoundary);

            _editMode._editModeMultiControlPointPanel.viewModel.IsReady = false;

            // An all-arc selection and a mixed selection both disable curve settings. Only a
            // selection that shares one non-arc type allows editing them. A mixed selection shows
            // Various as a placeholder.
            if (controlPoints.All(g => g.CurveParameters.CurveType.Equals(AssociatedSpiralType.Arc)))
            {
                _editMode._editModeMultiControlPointPanel.viewModel.SelectedAssociatedCurveType =
                    AllAssociatedCurveTypes.CurveTypes.FirstOrDefault(g =>
                        g.CurveType.Equals(AssociatedSpiralType.Arc));
                _editMode._editModeMultiControlPointPanel.viewModel.IsEnabledCurveSettings = false;
            }
            else if (controlPoints.All(a => a.CurveParameters.CurveType.Equals(controlPoints.First().CurveParameters.CurveType)))
            {
                _editMode._editModeMultiControlPointPanel.viewModel.SelectedAssociatedCurveType =
                    AllAssociatedCurveTypes.CurveTypes.FirstOrDefault(g =>
                        g.CurveType.Equals(controlPoints.First().CurveParameters.CurveType));
                
                _editMode._editModeMultiControlPointPanel.viewModel.IsEnabledCurveSettings = true;
            }
            else
            {
                _editMode._editModeMultiControlPointPanel.viewModel.SelectedAssociatedCurveType = 
                    AllAssociatedCurveTypes.CurveTypes.FirstOrDefault(g =>
                        g.CurveType.Equals(AssociatedSpiralType.Various));
                _editMode._editModeMultiControlPointPanel.viewModel.IsEnabledCurveSettings = false;
            }
                

            _editMode._editModeMultiControlPointPanel.viewModel.IsReady = true;

            UpdateArcRadiusFieldValue(controlPoints);

            // A shared elevation is shown only when every element is valid and the Z values are
            // exactly equal. Otherwise the placeholder label is shown.
            if (controlPoints.All(a => a.Element?.IsValidObject == true &&
                                       a.Element.GetPoint().Coord.Z.Equals(controlPoints.First().Element.GetPoint().Coord.Z)))
            {
                _editMode._editModeMultiControlPointPanel?.UpdateElevationField(
                    controlPoints.First().Element.GetPoint().Coord.Z.ToString(), false);
            }
            else
            {
                _editMode._editModeMultiControlPointPanel?.UpdateElevationField(AlignmentSetup.StatusTextPrimary, false);
            }


            _editMode?._editModeMultiControlPointPanel?.SetSelectedControlPointsCount(controlPoints.Count);
            _editMode?.SetUIPanel(_editMode._editModeMultiControlPointPanel);
        }
        
        /// <summary>
        /// Configures and displays the multiple vertices editing panel by synchronizing properties of selected vertices.
        /// </summary>
        private void SetMultiVertices()
        {
            var vertexPoints = ElementsAfterSelection.OfType<VertexPoint>().ToList();

            _editMode._editModeMultiVertexPanel.ViewModel.ApplyCurveTypeOnSelection = false;

            if (vertexPoints.All(a => a.CurveParameters.CurveType.Equals(AssociatedSpiralType.Arc)))
            {
                _editMode._editModeMultiVertexPanel.ViewModel.SelectedAssociatedCurveType =
                    AllAssociatedCurveTypes.CurveTypes.FirstOrDefault(g =>
                        g.CurveType.Equals(AssociatedSpiralType.Arc));
                _editMode._editModeMultiVertexPanel.ViewModel.IsEnabledCurveSettings = false;
            }
            else if (vertexPoints.All(a => a.CurveParameters.CurveType.Equals(vertexPoints.First().CurveParameters.CurveType)))
            {
                _editMode._editModeMultiVertexPanel.ViewModel.SelectedAssociatedCurveType =
                    AllAssociatedCurveTypes.CurveTypes.FirstOrDefault(g =>
                        g.CurveType.Equals(vertexPoints.First().CurveParameters.CurveType));
                _editMode._editModeMultiVertexPanel.ViewModel.IsEnabledCurveSettings = true;
            }
            else
            {
                _editMode._editModeMultiVertexPanel.ViewModel.SelectedAssociatedCurveType =
                    AllAssociatedCurveTypes.CurveTypes.FirstOrDefault(g =>
                        g.CurveType.Equals(AssociatedSpiralType.Various));
                _editMode._editModeMultiVertexPanel.ViewModel.IsEnabledCurveSettings = false;
            }

            _editMode._editModeMultiVertexPanel.ViewModel.ApplyCurveTypeOnSelection = true;

            // The shared radius is shown only when all radii are positive and all vertices share
            // exactly the same Z. The radius values are not compared with each other here.
            if (vertexPoints.All(vp => vp.CurveParameters.TransitionCreationOptions.Radius > 0))
            {
                if (vertexPoints.All(a => vertexPoints.First().Position.Z.Equals(a.Position.Z)))
                    _editMode._editModeMultiVertexPanel?.UpdateArcRadiusField(vertexPoints.First().CurveParameters.TransitionCreationOptions.Radius.ToString(), false);
                else
                    _editMode._editModeMultiVertexPanel?.UpdateArcRadiusField(AlignmentSetup.StatusTextPrimary, false);
            }
            else
            {
                _editMode._editModeMultiVertexPanel?.UpdateArcRadiusField(AlignmentSetup.StatusTextPrimary, true);
            }

            if (vertexPoints.All(a => a.Element?.IsValidObject == true &&
                                      a.Element.GetPoint().Coord.Z.Equals(vertexPoints.First().Element.GetPoint().Coord.Z)))
            {
                _editMode._editModeMultiVertexPanel?.UpdateElevationField(
                    vertexPoints.First().Element.GetPoint().Coord.Z.ToString(), false);
            }
            else
            {
                _editMode._editModeMultiVertexPanel?.UpdateElevationField(AlignmentSetup.StatusTextPrimary, false);
            }

            _editMode?._editModeMultiVertexPanel?.SetSelectedVerticesCount(vertexPoints.Count);
            // Sequence actions need at least three vertices whose indices pass IsSubsequence
            // against all vertex indices.
            _editMode._editModeMultiVertexPanel.InterpolateButton.IsEnabled = vertexPoints.Count >= 3 && IsSequential(vertexPoints);
            _editMode?.SetUIPanel(_editMode._editModeMultiVertexPanel);
        }

        /// <summary>
        /// Adjusts the UI elements and synchronizes data across selected multiple segments in the environment alignment structure.
        /// Updates panel fields such as slope and segment count, considering proper sequencing and uniformity of data.
        /// </summary>
        private void SetMultiSegments()
        {
            var alignmentSegments = ElementsAfterSelection.OfType<AlignmentSegment>().OrderBy(a => a.Index).ToList();

            if (alignmentSegments.All(g => g.Slope.Equals(alignmentSegments.First().Slope)))
                _editMode._editModeMultiSegmentPanel?.UpdateSegmentSlopeField(alignmentSegments.First().Slope.ToString());
            else
                _editMode._editModeMultiSegmentPanel?.UpdateSegmentSlopeField(AlignmentSetup.StatusTextPrimary);

            _editMode?._editModeMultiSegmentPanel?.SetSelectedSegmentsCount(alignmentSegments.Count);

            // For segments, only the ordered indices are checked with IsSequential; there is no
            // minimum count.
            _editMode._editModeMultiSegmentPanel.InterpolateSegmentsButton.IsEnabled = alignmentSegments.Select(g => g.Index)
                .IsSequential();

            _editMode?.SetUIPanel(_editMode._editModeMultiSegmentPanel);
        }


        /// <summary>
        /// Updates the arc radius field in the UI panel by evaluating the radius values of the specified control point collection.
        /// The method determines if all control points are of a specific associated curve type and updates the UI based on the uniformity or range of the arc radius.
        /// </summary>
        /// <param name="controlPoints">A list of control points to evaluate and update the arc radius field.</param>
        public void UpdateArcRadiusFieldValue(List<ControlPoint> controlPoints)
        {
            if (controlPoints.All(g => g.CurveParameters.CurveType.Equals(AssociatedSpiralType.Arc)) && controlPoints.All(a => a.CurveParameters.TransitionCreationOptions.Radius > 0))
            {
                // The shared radius is shown only when all control points coincide in position.
                // Otherwise the placeholder is shown, with the field enabled.
                if (controlPoints.All(a => controlPoints.First().Element.GetPoint().Coord.IsAlmostEqualTo(a.Element.GetPoint().Coord)))
                    _editMode._editModeMultiControlPointPanel?.UpdateArcRadiusField(controlPoints.First().CurveParameters.TransitionCreationOptions.Radius.ToString(), false);
                else
                    _editMode._editModeMultiControlPointPanel?.UpdateArcRadiusField(AlignmentSetup.StatusTextPrimary, false);
            }
            else
            {
                // If any control point is not an arc or has a radius of zero or less, the
                // placeholder is shown and the second argument is true.
                _editMode._editModeMultiControlPointPanel?.UpdateArcRadiusField(AlignmentSetup.StatusTextPrimary, true);
            }
        }

        /// <summary>
        /// Determines if the IAlignmentElement objects provided are sequential with respect to each other.
        /// Sequential status is evaluated by checking that all elements are vertices and that their ordered positions
        /// form a subsequence of the ordered positions of all vertices in the alignment.
        /// </summary>
        /// <param name="elements">A collection of IAlignmentElement objects to be checked for sequential ordering.</param>
        /// <returns>True if the IAlignmentElement objects are sequential with respect to each other; otherwise, false.</returns>
        public bool IsSequential(IEnumerable<IAlignmentElement> elements)
        {
            // Returns false whenever the collection contains any element that is not a vertex.
            return elements.All(element => element.IsVertex()) && (_editMode?.GetEnvAlignment().Structure
                .GetAllVertexPoints().Select(px => px.Station).OrderBy(or => or).ToList()).IsSubsequence(
                    elements.Cast<VertexPoint>().Select(s => s.Station).OrderBy(or => or).ToList());
        }

        #endregion
        #region METHODS

        /// <summary>
        /// Determines whether the given vertex point matches the current vertex point instance
        /// by comparing their unique identifiers.
        /// </summary>
        /// <param name="a">The vertex point instance to compare with the current vertex point.</param>
        /// <returns>True if the unique identifiers of the two vertex points are equal; otherwise, false.</returns>
        private bool IsVertexPointEquals(VertexPoint a)
        {
            return a.Guid.Equals(_vertexPointInstance.Guid);
        }

        /// <summary>
        /// Determines whether the given vertex point is a different vertex lying at the same plan position
        /// as the current vertex point instance, within a specified tolerance.
        /// </summary>
        /// <param name="a">The vertex point instance to compare with the current vertex point.</param>
        /// <returns>True if the vertices have different unique identifiers and the distance between their flattened positions is within the predefined tolerance;
        /// otherwise, false.</returns>
        private bool IsNearVertexPointEquals(VertexPoint a)
        {
            // The distance is measured on flattened positions, so vertices that differ only in
            // elevation still count as the same position.
            return !a.Guid.Equals(_vertexPointInstance.Guid) && _vertexPointInstance.Position.Flat()
                .DistanceTo(a.Position.Flat()) <= GeometrySettings.SamePositionTolerance;
        }

        /// <summary>
        /// Determines whether the given VertexPoint matches the current VertexPointInstance.
        /// </summary>
        /// <param name="a">The VertexPoint to be compared with the current VertexPointInstance.</param>
        /// <returns>True if the VertexPoint is equal to the VertexPointInstance; otherwise, false.</returns>
        private bool IsVertexPointEqualsMono(VertexPoint a)
        {
            return a.Guid.Equals(_vertexPointInstance.Guid);
        }

        #endregion
    }
}
