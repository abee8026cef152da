/*
 * Undo/redo snapshot for drawing mode: an EnvAlignment tagged with the CurveType of a drawing
 * step. The Operation setter writes a translated label into the inherited StateName.
 */
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Data.Enums;

namespace AlignmentCreator.Common.States.DrawerStates
{
    public class DrawerState : State
    {
        private EnvAlignment envAlignment;
        private CurveType operation;

        /// <summary>
        /// Assigns through Operation so StateName is set during construction.
        /// </summary>
        public DrawerState(EnvAlignment envAlignment, CurveType operation)
        {
            EnvAlignment = envAlignment;
            Operation = operation;
        }

        public EnvAlignment EnvAlignment { get => envAlignment; set => envAlignment = value; }
        public CurveType Operation
        {
            get => operation;
            set
            {
                operation = value;
                StateName = GetOperationName(value);
            }
        }

        /// <summary>
        /// Only Line, ArcWithFixedRadius and TangentArc have labels; any other CurveType leaves
        /// StateName empty.
        /// </summary>
        private string GetOperationName(CurveType operation)
        {
            string operationName = string.Empty;

            switch (operation)
            {
                case CurveType.Line:
                    operationName = LocalizationHelper.Translate("Line");
                    break;

                case CurveType.ArcWithFixedRadius:
                    operationName = LocalizationHelper.Translate("Arc (Fixed Radius)");
                    break;

                case CurveType.TangentArc:
                    operationName = LocalizationHelper.Translate("Tangent Arc");
                    break;

                default:
                    break;
            }

            return operationName;
        }
    }
}
