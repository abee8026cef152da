/*
 * Turns edits made in the edit-mode panels into changes on an alignment, and keeps those panels in
 * step with the current pick. Setting SelectedDirectShape works out whether a segment, vertex
 * point or control point was picked and stores that instance. It then fills the panel fields by
 * assigning the numeric properties while the edit mode's _updateFieldAndGeometry flag is off. With
 * that flag on, a property setter clones the alignment and applies the value to the current
 * instance and, for elevation, radius and slope, to the selected elements of the same type. It
 * then has the edit mode rebuild geometry, inside a transaction it starts only when the document
 * is not already modifiable. Mixed multi-selections go through MultiSelection and ShowFilter, and
 * single-type ones through SetMultiSection.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Entities.Transaction;
using AlignmentCreator.Common.Modes.Core.EventHandlers;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Extensions;
using AlignmentCreator.MVVM.Views.UserControls.Panels;
using AlignmentCreator.MVVM.Views.UserControls.Windows;
using Autodesk.Revit.UI;
using AlignmentCreator.Common.Data.Entities.CurveSettingsData;
using System.Linq;
using System.Windows.Controls;
using Autodesk.Revit.UI.Selection;
using AlignmentCreator.Common.AlignmentCreation;
using Autodesk.Revit.DB.Electrical;
using AlignmentCreator.Common.Modes.Core;
using AlignmentCreator.Common.Modes.Core.Handles;
using AlignmentCreator.MVVM.Models;
using AlignmentCreator.Common.Modes.EditMode.Data.Platform;
using AlignmentCreator.Common.EventHandlers;
using static AlignmentCreator.Extensions.GeneralExtensions;
using static AlignmentCreator.Geometry.GeometrySettings;

namespace AlignmentCreator.Common.Modes.EditMode.Management
{
    public class EditModeController
    {

        #region Service Fields and Properties

        /// <summary>
        /// Document used to create every transaction this controller starts.
        /// </summary>
        private Document _doc;

        /// <summary>
        /// Owning edit mode; it supplies the alignment, the panels and the Update call that
        /// rebuilds geometry.
        /// </summary>
        private EditMode _editMode;

        /// <summary>
        /// Last elevation accepted by VertexElevation; the setter compares against this cached
        /// value to skip repeated assignments.
        /// </summary>
        private double _vertexElevation = 0;

        private double _vertexArcRadius = 0;

        private double _vertexStation = 0;

        private double _controlPointArcRadius = 0;

        private double _controlPointElevation = 0;

        private double _segmentSlope = 0;

        private DirectShape _selectedDirectShape;

        public VertexPoint _vertexPointInstance;

        public ControlPoint _controlPointInstance;

        public AlignmentSegment _segmentInstance;

        /// <summary>
        /// Elements of the type picked in the filter dialog, filled by ShowFilter from
        /// _lastAllElements.
        /// </summary>
        public List<IAlignmentElement> ElementsWherePassesFilter = new List<IAlignmentElement>();

        /// <summary>
        /// Current multi-selection; the property setters apply their value to the elements of the
        /// matching type in this list as well as to the single instance.
        /// </summary>
        public List<IAlignmentElement> ElementsAfterSelection = new List<IAlignmentElement>();

        public List<IAlignmentElement> MultiSelectedElements = new List<IAlignmentElement>();

        /// <summary>
        /// Last mixed-type selection, kept so ShowFilter can count and filter it.
        /// </summary>
        private List<IAlignmentElement> _lastAllElements = new List<IAlignmentElement>();

        #endregion

        public EditModeController(Document doc, EditMode editMode)
        {
            _doc = doc;
            _editMode = editMode;
        }

        #region Vertex Point Properties

        /// <summary>
        /// Holds the elevation of the selected vertex point; assigning it pushes the value to the
        /// panel and, while geometry updates are enabled, to the vertex and the multi-selected
        /// vertices.
        /// </summary>
        public double VertexElevation
        {
            get => _vertexElevation;
            set
            {
                // Without a selected vertex there is nothing to apply, so the value is not even
                // cached.
                if (_vertexPointInstance is null)
                {
                    return;
                }

                // Values equal to six decimals count as unchanged, which stops a panel refresh
                // from feeding the same value back as a new edit.
                if (Math.Round(_vertexElevation, 6).Equals(Math.Round(value, 6)))
                {
                    return;
                }

                _vertexElevation = value;

                _editMode?._selectedVertexPanel?.UpdateVertexElevationField(value);

                // When SelectedDirectShape fills the fields it clears this flag, so only the
                // cached value and the panel change.
                if (!_editMode._updateFieldAndGeometry)
                {
                    return;
                }
                
                IEnumerable<VertexPoint> vertexPoints;
                // Edits go to a clone of the alignment, which is then handed to the edit mode's
                // Update.
                var alignment = _editMode?.GetEnvAlignment().Clone();
                var vertexPointResult = alignment.Structure.GetAllVertexPoints();
                // The instance is swapped for its counterpart in the clone, found by Guid, so
                // later changes touch the cloned structure.
                _vertexPointInstance = vertexPointResult.FirstOrDefault(FlatCompare);

                // Collects other vertex points, by Guid, lying within SamePositionTolerance of the
                // selected one in plan, so coincident vertices take the new elevation too.
                vertexPoints = vertexPointResult
                      .Where(IsDifferentCoorinates)
                      .GroupBy(a => a.Guid)
                      .Select(a => a.FirstOrDefault());

                foreach (var b in vertexPoints)
                {
                    b.SetElevation(_vertexElevation);
                }

                var t = new Transaction(_doc);
                
                // A transaction is opened only when none is running; otherwise the changes join
                // the one already open.
                if (!_doc.IsModifiable)
                {
                    t.Start(AlignmentCreatorLang.LineSlopeEtc);
                }

                // The selected vertex joins the multi-selection if missing; duplicates by Guid are
                // dropped and the list is sorted by station.
                var elementsAfterSelection = ElementsAfterSelection.OfType<VertexPoint>().ToList();

                if (!elementsAfterSelection.Select(a => a.Guid).Contains(_vertexPointInstance.Guid))
                {
                    elementsAfterSelection.Add(_vertexPointInstance);
                }

                elementsAfterSelection = elementsAfterSelection
                    .GroupBy(a => a.Guid)
                    .Select(a => a.FirstOrDefault())
                    .OrderBy(a => a.Station)
                    .ToList();

                // Only the last element in station order gets SetVertexElevation; the others get
                // None, so the geometry is rebuilt once after all elevations are set. For example,
                // stations 30, 10 and 20 run in the order 10, 20, 30, and only the vertex at 30
                // triggers the rebuild.
                for (int i = 0; i < elementsAfterSelection.Count; i++)
                {
                    // Each selected vertex is looked up in the clone by Guid; one missing from the
                    // clone is skipped.
                    var b = vertexPointResult.FirstOrDefault(a => a.Guid.Equals(elementsAfterSelection[i].Guid));
                    if (b is null) { continue; }

                    Update(alignment,
                           b,
                           i.Equals(elementsAfterSelection.Count - 1) ?
                           AlignmentGeometryOperations.SetVertexElevation :
                           AlignmentGeometryOperations.None);
                }

                // Commits only a transaction this setter started.
                if (t.HasStarted())
                    t.Commit();
                
                _editMode?._chairComponent?.UpdateAlignmentsListItem();
            }
        }

        /// <summary>
        /// Sets the cached elevation on one cloned vertex point and, when the operation is not
        /// None, asks the edit mode to rebuild from that vertex. A base vertex also moves the other
        /// base vertex of its control point when the two share a position.
        /// </summary>
        private void Update(EnvAlignment alignment,
                            VertexPoint newVertexPoint,
                            AlignmentGeometryOperations preferredOperation)
        {
            if (newVertexPoint.IsBaseVertex)
            {
                var controlPoint = alignment.Structure.ControlPoints
                    .FirstOrDefault(a => a.BaseVertexPoints.Any(b => b.Guid.Equals(newVertexPoint.Guid)));
                var sameBase = controlPoint.BaseVertexPoints
                    .FirstOrDefault(a => !a.Guid.Equals(newVertexPoint.Guid));

                if (sameBase.Position.IsAlmostEqualTo(newVertexPoint.Position))
                {
                    sameBase?.SetElevation(_vertexElevation);
                }
            }

            newVertexPoint?.SetElevation(_vertexElevation);

            if (!preferredOperation.Equals(AlignmentGeometryOperations.None))
            {
                _editMode?.Update(alignment,
                                  newVertexPoint.Position,
                                  newVertexPoint,
                                  preferredOperation,
                                  false,
                                  false,
                                  true,
                                  true);
            }
        }

        /// <summary>
        /// Holds the transition radius of the selected vertex point as a non-negative value; it is
        /// stored and compared as Math.Abs, so -50 and 50 are the same radius.
        /// </summary>
        public double VertexArcRadius
        {
            get => _vertexArcRadius;
            set
            {
                if (_vertexPointInstance is null)
                {
                    return;
                }

                if (Math.Round(_vertexArcRadius, 6).Equals(Math.Round(Math.Abs(value), 6)))
                {
                    return;
                }

                _vertexArcRadius = Math.Abs(value);

                _editMode?._selectedVertexPanel?.UpdateVerticalArcRadiusField(_vertexArcRadius);

                if (!_editMode._updateFieldAndGeometry)
                {
                    return;
                }

                var alignment = _editMode?
                    .GetEnvAlignment()?
                    .Clone();

                var vertexPoints = alignment.Structure.GetAllVertexPoints();

                // Same pattern as VertexElevation: a transaction only if none is open, the
                // selection plus the current vertex deduplicated by Guid and sorted by station,
                // and a rebuild requested only for the last one.
                var t = new Transaction(_doc);
                
                if (!_doc.IsModifiable)
                {
                    t.Start(AlignmentCreatorLang.LineSlopeEtc);
                }

                var elementsAfterSelection = ElementsAfterSelection.OfType<VertexPoint>().ToList();
                if (!elementsAfterSelection.Select(a => a.Guid).Contains(_vertexPointInstance.Guid))
                {
                    elementsAfterSelection.Add(_vertexPointInstance);
                }

                elementsAfterSelection = elementsAfterSelection
                    .GroupBy(a => a.Guid)
                    .Select(a => a.FirstOrDefault())
                    .OrderBy(a => a.Station)
                    .ToList();

                for (int i = 0; i < elementsAfterSelection.Count; i++)
                {
                    var vertexPoint = vertexPoints.FirstOrDefault(a => a.Guid.Equals(elementsAfterSelection[i].Guid));
                    if (vertexPoint is null) 
                    { 
                        continue; 
                    }

                    CalculateArcRadius(alignment,
                        vertexPoint,
                           i.Equals(elementsAfterSelection.Count - 1) ?
                           AlignmentGeometryOperations.SetVertexArcRadius :
                           AlignmentGeometryOperations.None);
                }

                if (t.HasStarted())
                    t.Commit();

                _editMode?._chairComponent?.UpdateAlignmentsListItem();
            }
        }

        /// <summary>
        /// Replaces the transition options of one cloned vertex with a copy carrying
        /// VertexArcRadius, and rebuilds geometry when the operation is not None.
        /// </summary>
        private void CalculateArcRadius(EnvAlignment alignment,
                            VertexPoint newVertexPoint,
                            AlignmentGeometryOperations preferredOperation)
        {
            if (newVertexPoint.IsBaseVertex)
            {
                var controlPoint = alignment.Structure.ControlPoints
                    .FirstOrDefault(a => a.BaseVertexPoints.Any(b => b.Guid.Equals(newVertexPoint.Guid)));

                // A base vertex that no control point claims is left untouched, with no rebuild.
                if (controlPoint is null)
                {
                    return;
                }

                var sameBase = controlPoint.BaseVertexPoints
                    .FirstOrDefault(a => !a.Guid.Equals(newVertexPoint.Guid));

                // The other base vertex of the same control point gets the radius too, but only
                // when it sits at the same position.
                if (sameBase.Position.IsAlmostEqualTo(newVertexPoint.Position))
                {
                    sameBase.CurveParameters.TransitionCreationOptions = sameBase.CurveParameters.TransitionCreationOptions.CreateWith(VertexArcRadius);
                }
            }

            newVertexPoint.CurveParameters.TransitionCreationOptions = newVertexPoint.CurveParameters.TransitionCreationOptions.CreateWith(VertexArcRadius);

            if (!preferredOperation.Equals(AlignmentGeometryOperations.None))
            {
                _editMode?.Update(alignment,
                                  newVertexPoint.Position,
                                  newVertexPoint,
                                  preferredOperation,
                                  false,
                                  false,
                                  true,
                                  true);
            }
        }

        /// <summary>
        /// Holds the station of the selected vertex point as a non-negative value. Unlike the
        /// elevation and radius, it is applied only to the single selected vertex and not to the
        /// multi-selection.
        /// </summary>
        public double VertexStation
        {
            get => _vertexStation;
            set
            {
                if (_vertexPointInstance is null)
                {
                    return;
                }

                if (Math.Round(_vertexStation, 6).Equals(Math.Round(Math.Abs(value), 6)))
                {
                    return;
                }

                _vertexStation = Math.Abs(value);

                // Base vertices cannot have their station edited, so the station text box is
                // disabled for them.
                _editMode._selectedVertexPanel.StationTextBox.IsEnabled = !_vertexPointInstance.IsBaseVertex;
                _editMode?._selectedVertexPanel?.UpdateStationField(_vertexStation);

                if (!_editMode._updateFieldAndGeometry)
                {
                    return;
                }

                var alignment = _editMode?
                    .GetEnvAlignment()
                    .Clone();

                // Finds the selected vertex in the clone by Guid before moving it along the
                // alignment.
                _vertexPointInstance = alignment.Structure.GetAllVertexPoints().FirstOrDefault(IsEqual);
            
                alignment.Structure.SetNewStation(_vertexPointInstance, _vertexStation);

                // No transaction is opened here; the rebuild is asked for directly with
                // SetVertexStation.
                _editMode?.Update(alignment,
                                  _vertexPointInstance.Position,
                                  _vertexPointInstance,
                                  AlignmentGeometryOperations.SetVertexStation,
                                  false,
                                  false,
                                  true,
                                  true);

                _editMode?._chairComponent?.UpdateAlignmentsListItem();
            }
        }

        #endregion

        #region Control Point Properties

        /// <summary>
        /// Holds the arc radius of the selected control point as a non-negative value, and applies
        /// it to the selected control points in order of Length.
        /// </summary>
        public double ControlPointArcRadius
        {
            get => _controlPointArcRadius;
            set
            {
                if (_controlPointInstance is null)
                {
                    return;
                }

                if (Math.Round(_controlPointArcRadius, 6).Equals(Math.Round(Math.Abs(value), 6)))
                {
                    return;
                }

                _controlPointArcRadius = Math.Abs(value);

                _editMode?._selectedControlPointPanel?.UpdateArcRadiusField(_controlPointArcRadius);

                if (!_editMode._updateFieldAndGeometry)
                {
                    return;
                }

                var aligmnent = _editMode?.GetEnvAlignment().Clone();

                var transaction = new Transaction(_doc);

                if (!_doc.IsModifiable)
                {
                    transaction.Start(AlignmentCreatorLang.CurveHeadSlopeValue);
                }

                var elementsAfterSelection = ElementsAfterSelection.OfType<ControlPoint>().ToList();

                if (!elementsAfterSelection.Select(a => a.Guid).Contains(_controlPointInstance.Guid))
                {
                    elementsAfterSelection.Add(_controlPointInstance);
                }

                elementsAfterSelection = elementsAfterSelection
                    .GroupBy(a => a.Guid)
                    .Select(a => a.FirstOrDefault())
                    .OrderBy(a => a.Length)
                    .ToList();

                // A selected control point missing from the clone ends the loop with a return,
                // which skips the commit and the list refresh below.
                for (int i = 0; i < elementsAfterSelection.Count; i++)
                {
                    var b = aligmnent.Structure.ControlPoints
                    .FirstOrDefault(a =>
                        a.Guid.Equals(elementsAfterSelection[i].Guid));

                    if (b is null)
                    {
                        return;
                    }

                    Update(aligmnent,
                           b,
                           i.Equals(elementsAfterSelection.Count - 1) ?
                           AlignmentGeometryOperations.SetControlPointArcRadius :
                           AlignmentGeometryOperations.None);
                }

                if (transaction.HasStarted())
                    transaction.Commit();
                
                _editMode?._chairComponent?.UpdateAlignmentsListItem();
            }
        }

        /// <summary>
        /// Replaces the transition options of one cloned control point with a copy carrying the
        /// cached radius and asks for a rebuild. Unlike the vertex helpers, it always calls the
        /// edit mode's Update, even when the operation is None.
        /// </summary>
        private void Update(EnvAlignment envAlignment,
                            ControlPoint newControlPoint,
                            AlignmentGeometryOperations preferredOperation)
        {
            newControlPoint.CurveParameters
                .TransitionCreationOptions = newControlPoint.CurveParameters
                .TransitionCreationOptions.CreateWith(_controlPointArcRadius);

            _editMode?.Update(envAlignment,
                              newControlPoint.Position,
                              newControlPoint,
                              preferredOperation,
                              false,
                              false,
                              false,
                              true);
        }

        /// <summary>
        /// Holds the elevation of the selected control point; setting it shifts the vertices that
        /// the control point governs by the same amount.
        /// </summary>
        public double ControlPointElevation
        {
            get => _controlPointElevation;
            set
            {
                if (_controlPointInstance is null)
                {
                    return;
                }

                if (Math.Round(_controlPointElevation, 6).Equals(Math.Round(value, 6)))
                {
                    return;
                }

                _controlPointElevation = value;

                _editMode?._selectedControlPointPanel?.UpdateControlPointElevationField(_controlPointElevation);

                if (!_editMode._updateFieldAndGeometry)
                {
                    return;
                }

                var aligmnent = _editMode?.GetEnvAlignment()?.Clone();

                var transaction = new Transaction(_doc);

                if (!_doc.IsModifiable)
                {
                    transaction.Start(AlignmentCreatorLang.CurveHeadSlopeValue);
                }

                var elementsAfterSelection = ElementsAfterSelection.OfType<ControlPoint>().ToList();

                if (!elementsAfterSelection.Select(a => a.Guid).Contains(_controlPointInstance.Guid))
                {
                    elementsAfterSelection.Add(_controlPointInstance);
                }

                elementsAfterSelection = elementsAfterSelection
                    .GroupBy(a => a.Guid)
                    .Select(a => a.FirstOrDefault())
                    .OrderBy(a => a.Length)
                    .ToList();

                for (int i = 0; i < elementsAfterSelection.Count; i++)
                {
                    var b = aligmnent.Structure.ControlPoints
                    .FirstOrDefault(a =>
                    a.Guid.Equals(elementsAfterSelection[i].Guid));

                    if (b is null)
                    {
                        return;
                    }

                    // Each control point is handled by ApplyControlPointElevation, and only the
                    // last in Length order is given a geometry operation.
                    ApplyControlPointElevation(aligmnent,
                        b,
                           i.Equals(elementsAfterSelection.Count - 1) ?
                           AlignmentGeometryOperations.SetControlPointArcRadius :
                           AlignmentGeometryOperations.None);
                }

                if (transaction.HasStarted())
                    transaction.Commit();
                
                _editMode?._chairComponent?.UpdateAlignmentsListItem();
            }
        }

        /// <summary>
        /// Moves the base vertices of a control point and the user vertices between them by the
        /// difference between the new elevation and the control point's current Z. For example,
        /// with the control point at Z 10 and a new elevation of 12, a vertex at 9.5 goes to 11.5.
        /// </summary>
        private void ApplyControlPointElevation(EnvAlignment envAlignment,
                                          ControlPoint newControlPoint,
                                          AlignmentGeometryOperations preferredOperation)
        {
            var subject = new List<VertexPoint>();
            subject.AddRange(envAlignment.Structure
                .GetUserVertexPointsBetweenBase(newControlPoint.BaseVertexPoints));

            subject.AddRange(newControlPoint.BaseVertexPoints);

            // A vertex found both between the bases and among them is kept once, so it is not
            // shifted twice.
            subject = subject.GroupBy(a => a.Guid).Select(a => a.FirstOrDefault()).ToList();

            foreach (var a in subject)
            {
                // The control point's Z is read again for each vertex; it comes from the element,
                // not from the vertices being changed, so the offset stays the same across the
                // loop.
                a.SetElevation(a.Position.Z + _controlPointElevation - newControlPoint.Element.GetPoint().Coord.Z);
            }

            if (!preferredOperation.Equals(AlignmentGeometryOperations.None))
            {
                _editMode?.Update(envAlignment,
                              newControlPoint.Position,
                              newControlPoint,
                              preferredOperation,
                              false,
                              false,
                              true,
                              true);
            }
        }

        #endregion

        #region Segment Properties

        /// <summary>
        /// Holds the slope of the selected segment; it is applied only while the segment's direct
        /// shape is still a valid object.
        /// </summary>
        public double SegmentSlope
        {
            get => _segmentSlope;
            set
            {
                var directShape = _editMode?.GetSegmentDirectShape();

                if (_segmentInstance is null || directShape?.IsValidObject != true)
                {
                    return;
                }

                if (Math.Round(_segmentSlope, 6).Equals(Math.Round(value, 6)))
                {
                    return;
                }

                _segmentSlope = value;

                _editMode?._selectedSegmentPanel?.UpdateSegmentSlopeField(value);

                if (!_editMode._updateFieldAndGeometry)
                {
                    return;
                }

                var aligmnent = _editMode?.GetEnvAlignment()?.Clone();

                var transaction = new Transaction(_doc);

                if (!_doc.IsModifiable)
                {
                    transaction.Start(AlignmentCreatorLang.CurveHeadSlopeValue);
                }

                var elementsAfterSelection = ElementsAfterSelection.OfType<AlignmentSegment>().ToList();

                if (!elementsAfterSelection.Select(a => a.Guid).Contains(_segmentInstance.Guid))
                {
                    elementsAfterSelection.Add(_segmentInstance);
                }

                elementsAfterSelection = elementsAfterSelection
                    .GroupBy(a => a.Guid)
                    .Select(a => a.FirstOrDefault())
                    .OrderBy(a => a.Length)
                    .ToList();

                for (int i = 0; i < elementsAfterSelection.Count; i++)
                {
                    // Segments are matched by their sequence of base Guids rather than by their
                    // own Guid.
                    var b = aligmnent.Structure.Segments
                    .FirstOrDefault(a =>
                        a.BaseGuids.AreSequenceEqual(elementsAfterSelection[i].BaseGuids));

                    if (b is null)
                    {
                        return;
                    }

                    ApplySegmentSlope(aligmnent,
                        b,
                           i.Equals(elementsAfterSelection.Count - 1) ?
                           AlignmentGeometryOperations.SetSegmentSlope :
                           AlignmentGeometryOperations.None);
                }

                if (transaction.HasStarted())
                    transaction.Commit();

                // Once the slope is committed, bvi is refreshed at the centre of the selected
                // segment.
                _editMode?.bvi?.Update(_segmentInstance?.GetCenter(), this, _editMode._currentSelectedElements, false, false);
                _editMode?._chairComponent?.UpdateAlignmentsListItem();
            }
        }

        /// <summary>
        /// Sets a segment's slope by raising or lowering its last base vertex relative to the
        /// first. The rise is the segment's length, summed from the tessellated curve points, times
        /// the slope. For example, a 50 long segment at slope 0.02 starting at Z 100 puts the last
        /// vertex at Z 101.
        /// </summary>
        private void ApplySegmentSlope(EnvAlignment envAlignment,
                                          AlignmentSegment newSegment,
                                          AlignmentGeometryOperations preferredOperation)
        {
            var vertexPoints = newSegment.BaseGuids
                .Select(guid => envAlignment.Structure.GetAllVertexPoints().FirstOrDefault(a => a.Guid.Equals(guid)))
                .ToList();

            var points = newSegment.Element?
                .GetCurves()
                .SelectMany(a => a.Tessellate())
                .ToList();

            double length = 0;
            // Adds up the straight distances between consecutive tessellation points, so a curved
            // segment counts its arc length rather than its chord.
            for (int i = 0; i < points.Count - 1; i++)
            {
                length += points[i].DistanceTo(points[i + 1]);
            }

            // The property getter is read here, so the value is the one the setter just cached.
            var slopeCurrent = length * SegmentSlope;

            newSegment.Slope = SegmentSlope;

            vertexPoints.Last().SetElevation(vertexPoints.First().Position.Z +
                                                                        slopeCurrent);

            if (!preferredOperation.Equals(AlignmentGeometryOperations.None))
            {
                _editMode?.Update(envAlignment,
                              vertexPoints.Last().Position,
                              vertexPoints.Last(),
                              preferredOperation,
                              false,
                              false,
                              true,
                              true);
            }
        }

        #endregion

        /// <summary>
        /// Records the picked direct shape and rebuilds the selection state from it. A null value
        /// clears everything. A shape that belongs to a segment selects that segment. Any other
        /// shape is looked up first among vertex points and then among control points. The main
        /// window is disabled while this runs and enabled again at the end.
        /// </summary>
        public DirectShape SelectedDirectShape
        {
            get => _selectedDirectShape;
            set
            {
                UIControlHandler.Window?.Disable();

                var transaction = new Transaction(_doc);

                if (!_doc.IsModifiable)
                {
                    transaction.Start("Selection");
                }

                _selectedDirectShape = value;

                // Clearing the selection drops all three instances, removes both on-screen
                // helpers, unhighlights every element and returns to the plain edit-mode panel.
                if (_selectedDirectShape is null)
                {
                    _segmentInstance = null;
                    _vertexPointInstance = null;
                    _controlPointInstance = null;

                    _editMode.bvj?.Delete();

                    _editMode.bvi?.Delete();

                    _editMode?._styler?.UnhighlightElements(_editMode?.GetEnvAlignment().Structure.GetAllElements());

                    _editMode?.SetUIPanel(_editMode._editModePanel);
                    _editMode?._chairComponent?.UpdateAlignmentsListItem();
                }
                else if (_editMode.GetEnvAlignment().Structure.Segments
                    .Where(a => a.Element.IsValid())
                    .Any(a => ((Element)a.Element).Id.Equals(value.Id)))
                {
                    _vertexPointInstance = null;
                    _controlPointInstance = null;

                    // The segment's base Guids are read from its comments parameter as a
                    // semicolon-separated list; text that is not a valid Guid makes the Guid
                    // constructor throw.
                    var baseGuids = value.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?
                        .AsValueString().Split(';').Select(a => new Guid(a)).ToList();

                    _segmentInstance = _editMode?.GetEnvAlignment().Structure.Segments
                        .FirstOrDefault(a => a.BaseGuids.AreSequenceEqual(baseGuids));

                    _editMode.bvj?.Delete();

                    _editMode.bvi?.Update(value?.GetCenter(), _editMode._controller, _editMode._currentSelectedElements,
                        true, false);

                    // The flag is cleared so that assigning SegmentSlope below only fills the
                    // panel field and does not change geometry.
                    _editMode._updateFieldAndGeometry = false;

                    var curves = _editMode.GetSegmentDirectShape()?.GetCurves();
                    SegmentSlope = _editMode.GetEnvAlignment()
                    .Structure.CalculateSlope(curves);

                    _editMode._updateFieldAndGeometry = true;

                    // The single-segment panel is set up only when no multi-selection exists;
                    // otherwise SetMultiSection at the end picks the panel.
                    if (!CollectionUtilities.AnyItems(ElementsAfterSelection))
                    {
                        var instance = _editMode?.GetEnvAlignment()
                           .Structure.Segments.FirstOrDefault(a => a.BaseGuids.AreSequenceEqual(baseGuids));

                        if (instance != null)
                        {
                            var trajectoryCurve = _editMode.GetEnvAlignment()
                                .Structure.TrajectoryCurves.FirstOrDefault(a => a.Guid.Equals(instance.TrajectoryCurveGuid));

                            // The curve-shape settings start from whether the segment's trajectory
                            // curve is a Line. The later assignment from the control-point lookup
                            // then decides whether the shape may be changed.
                            _editMode._selectedSegmentPanel.seveParams.CurveShapeIsLine = trajectoryCurve?.Curve is Line;
                            _editMode._selectedSegmentPanel.seveParams.IsAllowChangeCurveShape = trajectoryCurve?.Curve is not Line;

                            // A control point whose base vertices match the segment's base Guids
                            // in sequence supplies the curve type and radius shown for the
                            // segment.
                            var controlPoint = _editMode.GetEnvAlignment()
                                .Structure.ControlPoints.FirstOrDefault(a =>
                                    instance.BaseGuids.AreSequenceEqual(a.BaseVertexPoints.Select(b => b.Guid)));

                            _editMode._selectedSegmentPanel.seveParams.IsAllowChangeCurveShape = controlPoint is not null;

                            // UpdateChoosen is switched off while the curve type is set and back
                            // on afterwards, so picking it from code is not taken as a user edit.
                            _editMode._selectedSegmentPanel.seveParams.UpdateChoosen = false;

                            double radius = 0;

                            var curveShape = AssociatedSpiralType.Arc;

                            if(controlPoint?.CurveParameters is not null)
                            {
                                curveShape = controlPoint.CurveParameters.CurveType;
                                radius = controlPoint.CurveParameters.TransitionCreationOptions.Radius;                            
                            }
                            else 
                            {
                                // Without such a control point, the first control point whose base
                                // vertices and in-between user vertices include all the trajectory
                                // curve's bound vertices supplies them. If none does, the panel
                                // shows Arc with radius 0.
                                foreach(var controlPoint1 in _editMode.GetEnvAlignment().Structure.ControlPoints)
                                {
                                    var vertexPoints = _editMode.GetEnvAlignment()
                                        .Structure.GetUserVertexPointsBetweenBase(controlPoint1.BaseVertexPoints).ToList();

                                    vertexPoints.AddRange(controlPoint1.BaseVertexPoints);

                                    if (trajectoryCurve != null && trajectoryCurve.BoundVertexPoints.All(a => vertexPoints.Contains(a)))
                                    {
                                        curveShape =  controlPoint1.CurveParameters.CurveType;
                                        radius = controlPoint1.CurveParameters.TransitionCreationOptions.Radius;   
                                        break;
                                    }
                                }
                            }

                            _editMode._selectedSegmentPanel.seveParams.SelectedAssociatedCurveType =
                                _editMode._selectedSegmentPanel.seveParams.AssociatedCurveTypes.FirstOrDefault(a =>
                                    a.CurveType.Equals(curveShape));

                            _editMode._selectedSegmentPanel.seveParams.UpdateChoosen = true;

                            _editMode?._selectedSegmentPanel?.UpdateArcRadiusField(radius);
                        }

                        _editMode?.SetUIPanel(_editMode._selectedSegmentPanel);
                    }
                }
                else
                {
                    _segmentInstance = null;

                    _vertexPointInstance = _editMode?.GetEnvAlignment().Structure.GetAllVertexPoints()
                        .Where(a => a.Element.IsValid())
                        .FirstOrDefault(a => ((Element)a.Element).Id.Equals(_selectedDirectShape.Id));

                    if (_vertexPointInstance is not null)
                    {
                        _controlPointInstance = null;

                        // A vertex pick removes bvi; bvj follows the vertex only when nothing is
                        // multi-selected.
                        _editMode.bvi?.Delete();

                        if (!CollectionUtilities.AnyItems(ElementsAfterSelection))
                        {
                            _editMode.bvj?.Update(_vertexPointInstance, _editMode._currentSelectedElements);
                        }
                        else
                        {
                            _editMode.bvj?.Delete();
                        }

                        _editMode._selectedVertexPanel.ViewModel.UpdateAssociatedCurveType = false;

                        // Arc is matched directly. Other curve types are matched by comparing the
                        // integer value of the spiral type with that of each curve type, which
                        // relies on both enums sharing numeric values.
                        if(_vertexPointInstance.CurveParameters.CurveType.Equals(AssociatedSpiralType.Arc))
                        {
                            _editMode._selectedVertexPanel.ViewModel.SelectedAssociatedCurveType =
                                _editMode?._selectedVertexPanel?.ViewModel?.AssociatedCurveTypes?
                                    .FirstOrDefault(a => a.CurveType.Equals(AssociatedSpiralType.Arc));
                        }
                        else
                        {
                            _editMode._selectedVertexPanel.ViewModel.SelectedAssociatedCurveType =
                                _editMode?._selectedVertexPanel?.ViewModel?.AssociatedCurveTypes?
                                    .FirstOrDefault(a => (int)a.CurveType ==
                                    (int)_vertexPointInstance.CurveParameters.TransitionCreationOptions.SpiralType);
                        }

                        _editMode._selectedVertexPanel.ViewModel.UpdateAssociatedCurveType = true;


                        // With geometry updates off, these assignments only cache the values and
                        // refresh the fields. They are rounded to nine decimals and still pass the
                        // six-decimal check in each setter.
                        _editMode._updateFieldAndGeometry = false;

                        VertexElevation = Math.Round(_vertexPointInstance.Position.Z, 9);
                        VertexArcRadius = Math.Round(_vertexPointInstance.CurveParameters.TransitionCreationOptions.Radius, 9);
                        VertexStation = Math.Round(_vertexPointInstance.Station, 9);

                        _editMode._updateFieldAndGeometry = true;

                        if (!CollectionUtilities.AnyItems(ElementsAfterSelection))
                        {
                            _editMode?.SetUIPanel(_editMode._selectedVertexPanel);
                        }
                    }
                    else
                    {
                        _controlPointInstance = _editMode?.GetEnvAlignment().Structure.ControlPoints
                            .Where(a => a.Element.IsValid())
                            .FirstOrDefault(a => ((Element)a.Element).Id.Equals(_selectedDirectShape.Id));

                        if (_controlPointInstance is not null)
                        {
                            _vertexPointInstance = null;

                            _editMode.bvj?.Delete();

                            _editMode.bvi?.Update(_controlPointInstance.GetCenter(), _editMode._controller, _editMode._currentSelectedElements, false, false);

                            if (!CollectionUtilities.AnyItems(ElementsAfterSelection))
                            {
                                // IsUpdatingSelection is off while the panel's curve type and
                                // boundary flag are set from the control point, and back on
                                // afterwards.
                                _editMode._selectedControlPointPanel.ViewModel.IsUpdatingSelection = false;

                                if(_controlPointInstance.CurveParameters.CurveType.Equals(AssociatedSpiralType.Arc))
                                {
                                    _editMode._selectedControlPointPanel.ViewModel.SelectedAssociatedCurveType =
                                    _editMode?._selectedControlPointPanel?.ViewModel?.AssociatedCurveTypes?
                                        .FirstOrDefault(a => a.CurveType.Equals(AssociatedSpiralType.Arc));
                                }
                                else
                                {
                                    _editMode._selectedControlPointPanel.ViewModel.SelectedAssociatedCurveType =
                                    _editMode?._selectedControlPointPanel?.ViewModel?.AssociatedCurveTypes?
                                        .FirstOrDefault(a => (int)a.CurveType ==
                                        (int)_controlPointInstance.CurveParameters.TransitionCreationOptions.SpiralType);
                                }

                                _editMode._selectedControlPointPanel.ViewModel
                                    .IsBoundaryControlPoint = _controlPointInstance.IsBoundary;

                                _editMode._selectedControlPointPanel.ViewModel.IsUpdatingSelection = true;
                            }

                            _editMode._updateFieldAndGeometry = false;

                            ControlPointArcRadius = Math.Round(_controlPointInstance.CurveParameters.TransitionCreationOptions.Radius, 9);

                            // The elevation field is filled only while the control point's element
                            // is still a valid object.
                            if (_controlPointInstance.Element?.IsValidObject == true)
                            {
                                ControlPointElevation = Math.Round(_controlPointInstance.GetCenter().Z, 9);
                            }

                            _editMode._updateFieldAndGeometry = true;

                            if (!CollectionUtilities.AnyItems(ElementsAfterSelection))
                            {
                                _editMode?.SetUIPanel(_editMode._selectedControlPointPanel);
                            }
                        }
                    }
                }

                // The multi-selection is rebuilt from the current alignment's elements with
                // matching Guids, which replaces any instances held from an earlier alignment and
                // drops elements that no longer exist.
                ElementsAfterSelection = _editMode?.GetEnvAlignment().Structure.GetAllElements()
                    .Where(a => ElementsAfterSelection.Any(b => b.GetGuid().Equals(a.GetGuid())))
                    .ToList();

                // A non-empty multi-selection overrides any single-element panel chosen above.
                if (CollectionUtilities.AnyItems(ElementsAfterSelection))
                {
                    SetMultiSection();
                }

                if (transaction.HasStarted())
                    transaction.Commit();

                UIControlHandler.Window?.Enable();
            }
        }

        /// <summary>
        /// Returns true when the elements are all of one type, leaving the caller to handle them.
        /// For a mixed set it stores the elements for ShowFilter, shows their count in the filter
        /// panel, switches to that panel and returns false.
        /// </summary>
        public bool MultiSelection(IEnumerable<IAlignmentElement> elements)
        {
            bool isSelectedElementTypes = false;
            if (elements.IsDifferentTypes())
            {
                _lastAllElements = elements.ToList();

                _editMode?._editModeFilterPanel?.SetSelectedElementsCount(elements.Count());

                _editMode?.SetUIPanel(_editMode._editModeFilterPanel);
            }
            else
            {
                isSelectedElementTypes = true;
            }

            return isSelectedElementTypes;
        }

        /// <summary>
        /// Shows the filter dialog modally with the counts of vertex points, segments and control
        /// points in the last mixed selection, and returns whether the user confirmed.
        /// </summary>
        public bool ShowFilter()
        {
            UIControlHandler.Window?.Disable();

            var filterWindow = new FilterWindow(new UIDocument(_doc).Application);

            filterWindow.SetData(_lastAllElements.Where(a => a is VertexPoint).Count(),
                _lastAllElements.Where(a => a is AlignmentSegment).Count(),
                _lastAllElements.Where(a => a is ControlPoint).Count());

            filterWindow.ShowDialog();

            if (filterWindow.IsOk)
            {
                // Keeps only the elements whose runtime type equals the chosen type exactly; on
                // cancel the previous filter result is left as it was.
                ElementsWherePassesFilter = _lastAllElements.Where(a =>
                a.GetType().Equals(filterWindow.SelectedType)).ToList();
            }

            UIControlHandler.Window?.Enable();

            return filterWindow.IsOk;
        }

        /// <summary>
        /// Picks the multi-edit panel for the selected type in the order vertex, control point,
        /// segment; a mixed list matches none and nothing changes. All is true for an empty list,
        /// so the vertex branch would be taken, but SelectedDirectShape calls this only when the
        /// list has items.
        /// </summary>
        public void SetMultiSection()
        {
            if (ElementsAfterSelection.All(a => a is VertexPoint))
            {
                SetMultiVertexPanel();

                return;
            }

            if (ElementsAfterSelection.All(a => a is ControlPoint))
            {
                SetMultiControlPointPanel();

                return;
            }

            if (ElementsAfterSelection.All(a => a is AlignmentSegment))
            {
                SetMultiSegmentPanel();

                return;
            }
        }

        /// <summary>
        /// Fills the multi control point panel. The curve type is Line and locked when all points
        /// are Line, the shared type and editable when all curve parameters are equal, and
        /// otherwise Arc and locked. It also sets the boundary flag, radius, elevation and count.
        /// </summary>
        private void SetMultiControlPointPanel()
        {
            var controlPoints = ElementsAfterSelection.OfType<ControlPoint>().ToList();

            _editMode._editModeMultiControlPointPanel.dnx.IsBoundaryControlPoint =
                    controlPoints.Any(a => a.IsBoundary == true);

            // Temp-data updates are off while the curve type is set from code and back on before
            // the radius field is filled.
            _editMode._editModeMultiControlPointPanel.dnx.UpdateRadiusAndTypeTempData = false;

            if(controlPoints.All(a => a.CurveParameters.CurveType.Equals(AssociatedSpiralType.Line)))
            {
                _editMode._editModeMultiControlPointPanel.dnx.SelectedAssociatedCurveType =
                    AllAssociatedCurveTypes.CurveTypes.FirstOrDefault(a => 
                        a.CurveType.Equals(AssociatedSpiralType.Line));
                
                _editMode._editModeMultiControlPointPanel.dnx.IsEnabledCurveSettings = false;
            }
            else
            {
                 if(controlPoints.All(a => a.CurveParameters.Equals(controlPoints.First().CurveParameters)))
                {
                    _editMode._editModeMultiControlPointPanel.dnx.SelectedAssociatedCurveType =
                        AllAssociatedCurveTypes.CurveTypes.FirstOrDefault(a => 
                        a.CurveType.Equals(controlPoints.First().CurveParameters.CurveType));

                    _editMode._editModeMultiControlPointPanel.dnx.IsEnabledCurveSettings = true;
                }
                else
                {
                    _editMode._editModeMultiControlPointPanel.dnx.SelectedAssociatedCurveType =
                        AllAssociatedCurveTypes.CurveTypes.FirstOrDefault(a => 
                            a.CurveType.Equals(AssociatedSpiralType.Arc));

                    _editMode._editModeMultiControlPointPanel.dnx.IsEnabledCurveSettings = false;
                }

            }

            _editMode._editModeMultiControlPointPanel.dnx.UpdateRadiusAndTypeTempData = true;

            UpdateArcRadiusFieldValue(controlPoints);

            // Elevations that agree to six decimals show the first value; differing ones show the
            // StatusTextPrimary placeholder.
            if(controlPoints.All(a => 
                Math.Round(a.Element.GetPoint().Coord.Z, 6).Equals(Math.Round(controlPoints.First().Element.GetPoint().Coord.Z, 6))))
            {
                _editMode._editModeMultiControlPointPanel?.UpdateElevationField(controlPoints.First().Element.GetPoint().Coord.Z.ToString());
            }
            else
            {
                _editMode._editModeMultiControlPointPanel?.UpdateElevationField(AlignmentSetup.StatusTextPrimary);
            }

            _editMode._editModeMultiControlPointPanel?.SetSelectedControlPointsCount(controlPoints.Count);

            _editMode?.SetUIPanel(_editMode._editModeMultiControlPointPanel);
        }

        /// <summary>
        /// Fills the multi vertex panel the same way as the control point panel for curve type and
        /// elevation. The radius field shows a common value only when every vertex element is a
        /// DirectShape.
        /// </summary>
        private void SetMultiVertexPanel()
        {
            var vertexPoints = ElementsAfterSelection.OfType<VertexPoint>().ToList();

            _editMode._editModeMultiVertexPanel.dos.UpdateRadiusAndTypeTempData = false;

            if(vertexPoints.All(a => a.CurveParameters.CurveType.Equals(AssociatedSpiralType.Line)))
            {
                _editMode._editModeMultiVertexPanel.dos.SelectedAssociatedCurveType =
                     AllAssociatedCurveTypes.CurveTypes.FirstOrDefault(a => 
                        a.CurveType.Equals(AssociatedSpiralType.Line));
                
                _editMode._editModeMultiVertexPanel.dos.IsEnabledCurveSettings = false;
            }
            else
            {
                 if(vertexPoints.All(a => a.CurveParameters.Equals(vertexPoints.First().CurveParameters)))
                {
                    _editMode._editModeMultiVertexPanel.dos.SelectedAssociatedCurveType =
                        AllAssociatedCurveTypes.CurveTypes.FirstOrDefault(a => 
                            a.CurveType.Equals(vertexPoints.First().CurveParameters.CurveType));

                    _editMode._editModeMultiVertexPanel.dos.IsEnabledCurveSettings = true;
                }
                else
                {
                    _editMode._editModeMultiVertexPanel.dos.SelectedAssociatedCurveType =
                        AllAssociatedCurveTypes.CurveTypes.FirstOrDefault(a => 
                            a.CurveType.Equals(AssociatedSpiralType.Arc));

                    _editMode._editModeMultiVertexPanel.dos.IsEnabledCurveSettings = false;
                }

            }

            _editMode._editModeMultiVertexPanel.dos.UpdateRadiusAndTypeTempData = true;

            if (vertexPoints.All(a => a.Element is DirectShape))
            {
                if(vertexPoints.All(a => Math.Round(a.CurveParameters.TransitionCreationOptions.Radius, 6).Equals(Math.Round(vertexPoints.First().CurveParameters.TransitionCreationOptions.Radius, 6))))
                {
                    _editMode._editModeMultiVertexPanel?.UpdateArcRadiusField(vertexPoints.First().CurveParameters.TransitionCreationOptions.Radius.ToString());
                }
                else
                {
                    _editMode._editModeMultiVertexPanel?.UpdateArcRadiusField(AlignmentSetup.StatusTextPrimary);
                }
            }
            else
            {
                _editMode._editModeMultiVertexPanel?.UpdateArcRadiusField(AlignmentSetup.StatusTextPrimary, true);
            }

            if (vertexPoints.All(a => Math.Round(a.Element.GetPoint().Coord.Z, 6)
                .Equals(Math.Round(vertexPoints.First().Element.GetPoint().Coord.Z, 6))))
            {
                _editMode._editModeMultiVertexPanel?.UpdateElevationField(vertexPoints
                    .First().Element.GetPoint().Coord.Z.ToString());
            }
            else
            {
                _editMode._editModeMultiVertexPanel?.UpdateElevationField(AlignmentSetup.StatusTextPrimary);
            }

            _editMode?._editModeMultiVertexPanel?.SetSelectedVerticesCount(vertexPoints.Count);

            // doy is enabled only for three or more vertices that pass IsSequential.
            _editMode._editModeMultiVertexPanel.doy.IsEnabled =
                vertexPoints.Count >= 3 && IsSequential(vertexPoints);

            _editMode?.SetUIPanel(_editMode._editModeMultiVertexPanel);
        }

        /// <summary>
        /// Fills the multi segment panel from the selected segments sorted by Length. Slopes are
        /// compared to three decimals, and dom is enabled when the lengths pass IsSequential.
        /// </summary>
        private void SetMultiSegmentPanel()
        {
            var segments = ElementsAfterSelection.OfType<AlignmentSegment>()
                .OrderBy(a => a.Length)
                .ToList();

            if (segments.All(a => Math.Round(a.Slope, 3).Equals(Math.Round(segments.First().Slope, 3))))
            {
                _editMode._editModeMultiSegmentPanel?.UpdateSegmentSlopeField(segments.First().Slope.ToString());
            }
            else
            {
                _editMode._editModeMultiSegmentPanel?.UpdateSegmentSlopeField(AlignmentSetup.StatusTextPrimary);
            }

            _editMode?._editModeMultiSegmentPanel?.SetSelectedSegmentsCount(segments.Count);

            _editMode._editModeMultiSegmentPanel.dom.IsEnabled =
                segments.Select(a => a.Length).IsSequential();

            _editMode?.SetUIPanel(_editMode._editModeMultiSegmentPanel);
        }

        /// <summary>
        /// Shows a common arc radius for the control points only when none is Line and none is a
        /// boundary point. Radii that differ at six decimals, or any Line or boundary point, give
        /// the placeholder, and in the latter case the extra true argument is passed.
        /// </summary>
        public void UpdateArcRadiusFieldValue(List<ControlPoint> controlPoints)
        {
            if (controlPoints.All(a => !a.CurveParameters.CurveType.Equals(AssociatedSpiralType.Line)) &&
                controlPoints.All(a => !a.IsBoundary))
            {
                if (controlPoints.All(a => Math.Round(a.CurveParameters.TransitionCreationOptions.Radius, 6)
                    .Equals(Math.Round(controlPoints.First().CurveParameters.TransitionCreationOptions.Radius, 6))))
                {
                    _editMode._editModeMultiControlPointPanel?.UpdateArcRadiusField(controlPoints.First().CurveParameters.TransitionCreationOptions.Radius.ToString());
                }
                else
                {
                    _editMode._editModeMultiControlPointPanel?.UpdateArcRadiusField(AlignmentSetup.StatusTextPrimary);
                }
            }
            else
            {
                _editMode._editModeMultiControlPointPanel?.UpdateArcRadiusField(AlignmentSetup.StatusTextPrimary, true);
            }
        }

        #region Support Methods

        /// <summary>
        /// Any element that is not a vertex point gives false. Otherwise it passes the sorted
        /// stations of all alignment vertices and the sorted stations of the given elements to
        /// IsSubsequence.
        /// </summary>
        public bool IsSequential(IEnumerable<IAlignmentElement> elements)
        {
            if (!elements.All(a => a is VertexPoint))
            {
                return false;
            }

            return IsSubsequence(_editMode?.GetEnvAlignment().Structure.GetAllVertexPoints()
                .Select(a => a.Station).OrderBy(a => a).ToList(),
                elements.Select(a => a.Station).OrderBy(a => a).ToList());
        }

        private bool FlatCompare(VertexPoint v)
        {
            return v.Guid.Equals(_vertexPointInstance.Guid);
        }

        /// <summary>
        /// Matches a different vertex point, by Guid, whose plan position lies within
        /// SamePositionTolerance of the selected vertex; elevations are ignored through Flat.
        /// </summary>
        private bool IsDifferentCoorinates(VertexPoint v)
        {
            return !v.Guid.Equals(_vertexPointInstance.Guid) &&
                   _vertexPointInstance.Position.Flat().DistanceTo(v.Position.Flat()) <= SamePositionTolerance;
        }

        private bool IsEqual(VertexPoint v)
        {
            return v.Guid.Equals(_vertexPointInstance.Guid);
        }
        #endregion
    }
}
