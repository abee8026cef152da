/*
 * Immutable outcome of the creation-options dialog. The constructor is private, so only Success
 * and Cancel create instances. Callers should check Canceled first, because a cancelled result
 * carries placeholder values instead of user choices.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Autodesk.Revit.DB;

namespace AI.RevitFloorIsogypsumGenerator.Entities
{
    public class IsogypsumsCreationOptionsDialogResult
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly bool _canceled;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly double? _step;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly ElementId _lineStyleCategory;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly string _elevationBaseId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly bool _applyToAllFloors;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly List<ElementId> _selectedElements;

        /// <summary>
        /// Private, so the two static factories are the only way to set the Canceled flag
        /// consistently with the other values.
        /// </summary>
        IsogypsumsCreationOptionsDialogResult(
            bool canceled,
            double? step,
            ElementId lineStyleCategory,
            string elevationBaseId,
            bool applyToAllFloors,
            List<ElementId> selectedElements)
        {
            _canceled = canceled;
            _step = step;
            _lineStyleCategory = lineStyleCategory;
            _elevationBaseId = elevationBaseId;
            _applyToAllFloors = applyToAllFloors;
            _selectedElements = selectedElements;
        }

        public bool Canceled => _canceled;

        /// <summary>
        /// Nullable. Cancel always sets it to null, and Success passes through whatever value it is
        /// given, including null.
        /// </summary>
        public double? Step => _step;

        public ElementId LineStyleCategory => _lineStyleCategory;

        public string SelectedElevationBaseId => _elevationBaseId;

        public bool ApplyToAllFloors => _applyToAllFloors;

        /// <summary>
        /// The list instance passed in is returned as is, not copied. After Cancel it is null.
        /// </summary>
        public List<ElementId> SelectedElements => _selectedElements;

        public static IsogypsumsCreationOptionsDialogResult Success(
            double? step,
            ElementId lineStyleCategory,
            string selectedElevationBaseId,
            bool applyToAllFloors,
            List<ElementId> selectedElements)
        {
            return new IsogypsumsCreationOptionsDialogResult(
                false,
                step,
                lineStyleCategory,
                selectedElevationBaseId,
                applyToAllFloors,
                selectedElements);
        }

        /// <summary>
        /// Fills in placeholders: a null step, InvalidElementId for the line style, an empty base
        /// id, false for applying to all floors, and a null selection.
        /// </summary>
        public static IsogypsumsCreationOptionsDialogResult Cancel()
        {
            return new IsogypsumsCreationOptionsDialogResult(
                true,
                null,
                ElementId.InvalidElementId,
                string.Empty,
                false,
                null);
        }
    }
}
