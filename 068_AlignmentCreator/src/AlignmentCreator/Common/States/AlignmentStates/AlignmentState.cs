/*
 * Defines one undo/redo snapshot for alignment editing: an EnvAlignment tagged with an
 * AlignmentGeometryOperation. Setting Operation also refreshes the inherited StateName with a
 * translated label for that operation. Each instance receives its own Guid in the constructor, so
 * two states holding the same alignment and the same operation can still be told apart.
 */
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Data.Enums;
using System;

namespace AlignmentCreator.Common.States.AlignmentStates
{
    public class AlignmentState : State
    {
        private Guid guid;
        private EnvAlignment envAlignment;
        private AlignmentGeometryOperations operation;


        /// <summary>
        /// Assigns through the properties rather than the fields, so the Operation setter runs and
        /// StateName is filled at construction. The alignment reference is stored exactly as
        /// passed; no copy is made here.
        /// </summary>
        public AlignmentState(EnvAlignment envAlignment, AlignmentGeometryOperations operation)
        {
            Guid = Guid.NewGuid();
            EnvAlignment = envAlignment;
            Operation = operation;
        }

        /// <summary>
        /// Settable, so a caller can replace the identifier generated in the constructor.
        /// </summary>
        public Guid Guid { get => guid; set => guid = value; }
        public EnvAlignment EnvAlignment { get => envAlignment; set => envAlignment = value; }
        public AlignmentGeometryOperations Operation
        {
            get => operation;
            // StateName is recomputed on each assignment; for example, setting Flip stores the
            // translated form of "Flip".
            set
            {
                operation = value;
                StateName = GetOperationName(value);
            }
        }

        /// <summary>
        /// Maps each operation to an English label and passes that label, not the enum name, to
        /// LocalizationHelper.Translate. For example, ControlPointMove is looked up as "Move
        /// Control Point" and SetControlPointRadius as "Set Control Point Radius".
        /// </summary>
        private string GetOperationName(AlignmentGeometryOperations operation)
        {
            string operationName = string.Empty;

            switch (operation)
            {
                case AlignmentGeometryOperations.Flip:
                    operationName = LocalizationHelper.Translate("Flip");
                    break;

                case AlignmentGeometryOperations.Interpolate:
                    operationName = LocalizationHelper.Translate("Interpolate");
                    break;

                case AlignmentGeometryOperations.Drape:
                    operationName = LocalizationHelper.Translate("Drape");
                    break;

                case AlignmentGeometryOperations.AddVertexPoint:
                    operationName = LocalizationHelper.Translate("Add Vertex Point");
                    break;

                case AlignmentGeometryOperations.RemoveVertexPoint:
                    operationName = LocalizationHelper.Translate("Remove Vertex Point");
                    break;

                case AlignmentGeometryOperations.AddControlPoint:
                    operationName = LocalizationHelper.Translate("Add Control Point");
                    break;

                case AlignmentGeometryOperations.RemoveControlPoint:
                    operationName = LocalizationHelper.Translate("Remove Control Point");
                    break;

                case AlignmentGeometryOperations.SetVertexElevation:
                    operationName = LocalizationHelper.Translate("Set Vertex Elevation");
                    break;

                case AlignmentGeometryOperations.SetVertexArcRadius:
                    operationName = LocalizationHelper.Translate("Set Vertex Arc Radius");
                    break;

                case AlignmentGeometryOperations.SetVertexStation:
                    operationName = LocalizationHelper.Translate("Set Vertex Station");
                    break;

                case AlignmentGeometryOperations.SetControlPointElevation:
                    operationName = LocalizationHelper.Translate("Set Control Point Elevation");
                    break;

                case AlignmentGeometryOperations.SetControlPointRadius:
                    operationName = LocalizationHelper.Translate("Set Control Point Radius");
                    break;

                case AlignmentGeometryOperations.ControlPointMove:
                    operationName = LocalizationHelper.Translate("Move Control Point");
                    break;

                case AlignmentGeometryOperations.MoveAlignmentSegment:
                    operationName = LocalizationHelper.Translate("Move Alignment Segment");
                    break;

                case AlignmentGeometryOperations.SetAlignmentSegmentSlope:
                    operationName = LocalizationHelper.Translate("Set Alignment Segment Slope");
                    break;

                case AlignmentGeometryOperations.InterpolateSegments:
                    operationName = LocalizationHelper.Translate("Interpolate Segments");
                    break;

                case AlignmentGeometryOperations.InterpolateVertices:
                    operationName = LocalizationHelper.Translate("Interpolate Vertices");
                    break;

                // Cross-section operations use the same pattern, one fixed English label per case.
                case AlignmentGeometryOperations.AddNewCrossSection:
                    operationName = LocalizationHelper.Translate("Add New Cross Section");
                    break;

                case AlignmentGeometryOperations.RemoveCrossSection:
                    operationName = LocalizationHelper.Translate("Remove Cross Section");
                    break;

                case AlignmentGeometryOperations.SetCrossSectionStation:
                    operationName = LocalizationHelper.Translate("Set Cross Section Station");
                    break;

                case AlignmentGeometryOperations.SetCrossSectionWidth:
                    operationName = LocalizationHelper.Translate("Set Cross Section Width");
                    break;

                case AlignmentGeometryOperations.SetCrossSectionSlope:
                    operationName = LocalizationHelper.Translate("Set Cross Section Slope");
                    break;

                case AlignmentGeometryOperations.SetCrossSectionProfile:
                    operationName = LocalizationHelper.Translate("Set Cross Section Profile");
                    break;

                case AlignmentGeometryOperations.EditCrossSectionProfile:
                    operationName = LocalizationHelper.Translate("Edit Cross Section Profile");
                    break;

                case AlignmentGeometryOperations.ChangeAssociatedCurve:
                    operationName = LocalizationHelper.Translate("Change Associated Curve");
                    break;

                case AlignmentGeometryOperations.EditSketch:
                    operationName = LocalizationHelper.Translate("Edit Sketch");
                    break;

                // An operation with no case keeps the empty string, so its state gets an empty
                // StateName.
                default:
                    break;
            }

            return operationName;
        }
    }
}
