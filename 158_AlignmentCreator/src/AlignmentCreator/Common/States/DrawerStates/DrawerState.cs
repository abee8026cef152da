/*
 * One entry of the drawing-mode undo history: the alignment being sketched plus the curve type
 * that was added. Setting Operation also sets StateName to a localized label, and the constructor
 * assigns through the property so the label exists from creation.
 */
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.DrawingMode.Management;
using AlignmentCreator.Common.Modes.DrawingMode.UI.Panels;

namespace AlignmentCreator.Common.States.DrawerStates
{
    public class DrawerState : State
    {
        #region Public Properties
        public EnvAlignment EnvAlignment { get; set; }
        public CurveType Operation 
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
        /// Backing field; assign through Operation so StateName follows.
        /// </summary>
        CurveType _operation;
        #region Constructor
        public DrawerState(
            EnvAlignment envAlignment, 
            CurveType operation
            ) 
        {
            EnvAlignment = envAlignment;
            Operation = operation;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Set the human-given name for the state
        /// </summary>
        private string GetStateName(CurveType operation)
        {
            // Only Line, ArcWithFixedRadius and TangentArc have labels; any other curve type
            // leaves StateName empty.
            string result = string.Empty;

            switch (operation)
            {
                case CurveType.Line:
                    result = Localizer.GetLocalizedText("Add Line");
                    break;

                // ArcWithFixedRadius is labelled "Add Simple Arc".
                case CurveType.ArcWithFixedRadius:
                    result = Localizer.GetLocalizedText("Add Simple Arc");
                    break;

                case CurveType.TangentArc:
                    result = Localizer.GetLocalizedText("Add Tangent Arc");
                    break;
            }

            return result;
        }
        #endregion
    }
}
