/*
 * Represents one entry of the alignment undo history: an EnvAlignment paired with the geometry
 * operation that produced it, plus a unique Guid. Setting Operation also sets the inherited
 * StateName by mapping the operation to a localized label. The constructor assigns through that
 * property, so every new state carries its label from the start.
 */
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Data.Enums;
using System;

namespace AlignmentCreator.Common.States.AlignmentStates
{
    public class AlignmentState : State
    {
        #region Public Properties
        /// <summary>
        /// Fresh for each instance, so two states with the same alignment and operation still
        /// differ by Guid.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// AlignmentStatesManager passes this to ShowEnvAlignment when the state is added and
        /// rebuilds its cross-section geometry on undo or redo when a refresh is requested.
        /// </summary>
        public EnvAlignment EnvAlignment { get; set; }
        /// <summary>
        /// Keeps StateName in step with the operation: every assignment, including the
        /// constructor's, recomputes the label.
        /// </summary>
        public AlignmentGeometryOperations Operation 
        { 
            get
            {
                return _operation;
            }
            set
            {
                _operation = value;
                StateName = GetStateName(value);
            }
        }
        #endregion
        /// <summary>
        /// Backing field; assign through Operation, because writing this field directly leaves
        /// StateName stale.
        /// </summary>
        AlignmentGeometryOperations _operation;
        #region Constructor
        public AlignmentState(
            EnvAlignment envAlignment, 
            AlignmentGeometryOperations operation
            ) 
        {
            // A new Guid is generated on every construction, never reused from another state.
            Guid = Guid.NewGuid();
            EnvAlignment = envAlignment;
            // Goes through the property rather than the field so StateName is set; for example
            // Flip gives the localized text for "Flip".
            Operation = operation;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Set the human-given name for the state
        /// </summary>
        private string GetStateName(AlignmentGeometryOperations operation)
        {
            // Starting empty means any operation without a case below yields an empty StateName.
            string result = string.Empty;

            // Each case looks up a fixed English key in the localizer, usually the enum name
            // spelled with spaces; for example SetVertexArcRadius uses "Set Vertex Arc Radius".
            switch (operation)
            {
                case AlignmentGeometryOperations.Flip:
                    result = Localizer.GetLocalizedText("Flip");
                    break;

                case AlignmentGeometryOperations.Interpolate:
                    result = Localizer.GetLocalizedText("Interpolate");
                    break;

                case AlignmentGeometryOperations.Drape:
                    result = Localizer.GetLocalizedText("Drape");
                    break;

                case AlignmentGeometryOperations.AddVertexPoint:
                    result = Localizer.GetLocalizedText("Add Vertex");
                    break;

                case AlignmentGeometryOperations.RemoveVertexPoint:
                    result = Localizer.GetLocalizedText("Remove Vertex");
                    break;

                // Control point operations are labelled with "Control Vertex" rather than "Control
                // Point".
                case AlignmentGeometryOperations.AddControlPoint:
                    result = Localizer.GetLocalizedText("Add Control Vertex");
                    break;

                case AlignmentGeometryOperations.RemoveControlPoint:
                    result = Localizer.GetLocalizedText("Remove Control Vertex");
                    break;

                case AlignmentGeometryOperations.SetVertexElevation:
                    result = Localizer.GetLocalizedText("Set Vertex Elevation");
                    break;

                case AlignmentGeometryOperations.SetVertexArcRadius:
                    result = Localizer.GetLocalizedText("Set Vertex Arc Radius");
                    break;

                case AlignmentGeometryOperations.SetVertexStation:
                    result = Localizer.GetLocalizedText("Set Vertex Station");
                    break;

                case AlignmentGeometryOperations.SetControlPointElevation:
                    result = Localizer.GetLocalizedText("Set Control Vertex Elevation");
                    break;

                case AlignmentGeometryOperations.SetControlPointRadius:
                    result = Localizer.GetLocalizedText("Set Control Vertex Radius");
                    break;

                case AlignmentGeometryOperations.ControlPointMove:
                    result = Localizer.GetLocalizedText("Control Vertex Move");
                    break;

                case AlignmentGeometryOperations.MoveAlignmentSegment:
                    result = Localizer.GetLocalizedText("Move Alignment Segment");
                    break;

                case AlignmentGeometryOperations.SetAlignmentSegmentSlope:
                    result = Localizer.GetLocalizedText("Set Alignment Segment Slope");
                    break;

                case AlignmentGeometryOperations.InterpolateSegments:
                    result = Localizer.GetLocalizedText("Interpolate Segments");
                    break;

                case AlignmentGeometryOperations.InterpolateVertices:
                    result = Localizer.GetLocalizedText("Interpolate Vertices");
                    break;

                // AddNewCrossSection drops the word New from its label: "Add Cross Section".
                case AlignmentGeometryOperations.AddNewCrossSection:
                    result = Localizer.GetLocalizedText("Add Cross Section");
                    break;

                case AlignmentGeometryOperations.RemoveCrossSection:
                    result = Localizer.GetLocalizedText("Remove Cross Section");
                    break;

                case AlignmentGeometryOperations.SetCrossSectionStation:
                    result = Localizer.GetLocalizedText("Set Cross Section Station");
                    break;

                case AlignmentGeometryOperations.SetCrossSectionWidth:
                    result = Localizer.GetLocalizedText("Set Cross Section Width");
                    break;

                case AlignmentGeometryOperations.SetCrossSectionSlope:
                    result = Localizer.GetLocalizedText("Set Cross Section Slope");
                    break;

                case AlignmentGeometryOperations.SetCrossSectionProfile:
                    result = Localizer.GetLocalizedText("Set Cross Section Profile");
                    break;

                case AlignmentGeometryOperations.EditCrossSectionProfile:
                    result = Localizer.GetLocalizedText("Edit Cross Section Profile");
                    break;

                case AlignmentGeometryOperations.ChangeAssociatedCurve:
                    result = Localizer.GetLocalizedText("Change Associated Curve");
                    break;

                // EditSketch is the one case whose label does not follow its name; it is shown as
                // "Edit Base Curve".
                case AlignmentGeometryOperations.EditSketch:
                    result = Localizer.GetLocalizedText("Edit Base Curve");
                    break;
            }

            return result;
        }
        #endregion
    }
}
