/*
 * Holds the starting state of a view: whether it is bound, the railing type, the selected Option
 * and whether binding is active.
 */
using Autodesk.Revit.DB;
using PasteCurb.Common.Enumerations;

namespace PasteCurb.Common.DTOClasses
{
    public class ViewInitialOptions
    {
        private bool _isBound;
        private readonly ElementId _railingTypeId;
        private readonly Option _option;
        private bool _isBoundActive;

        public ViewInitialOptions(bool isBound, ElementId railingTypeId, Option option, bool isBoundActive)
        {
            // IsBound is set before IsBoundActive, so passing isBoundActive as false overrides
            // isBound to false.
            SetIsBound(isBound);
            _railingTypeId = railingTypeId;
            _option = option;
            IsBoundActive = isBoundActive;
        }

        public bool IsBound => _isBound;

        private void SetIsBound(bool isBound)
        {
            _isBound = isBound;
        }

        public ElementId RailingTypeId => _railingTypeId;

        public Option Option => _option;

        public bool IsBoundActive
        {
            get => _isBoundActive;
            set
            {
                _isBoundActive = value;
                // Turning binding off also clears IsBound; turning it back on leaves IsBound
                // unchanged.
                if (!value)
                {
                    SetIsBound(false);
                }
            }
        }

        /// <summary>
        /// Builds a new instance on every read: unbound, no railing type, Option.Edge, binding
        /// active.
        /// </summary>
        public static ViewInitialOptions Default => new ViewInitialOptions(false, ElementId.InvalidElementId, Option.Edge, true);
    }
}
