using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace AlignmentCreator.Common.Modes.EditMode.Data.Trajectory
{
    /// <summary>
    /// Составная кривая, содержит кривые из Json файла
    /// </summary>
    public class MultiJSONCurve
    {
        #region Шелуха
        /// <summary>
        /// Признак составной кривой из клотоид
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _isCompoundSpiral = false;

        /// <summary>
        /// Набор кривых в json файле
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        List<JSONCurve> _jsonCurves = [];
        #endregion

        #region Свойства
        /// <summary>
        /// Признак составной кривой из клотоид
        /// </summary>
        public bool IsCompoundSpiral
        {
            get => _isCompoundSpiral;
            set => _isCompoundSpiral = value;
        }

        /// <summary>
        /// Набор кривых в json файле
        /// </summary>
        public List<JSONCurve> JSONCurves
        {
            get => _jsonCurves;
            set => _jsonCurves = value;
        }

        #endregion

        /// <summary>
        /// jsonCurves is enumerated twice, once by Any and once by ToList, so a one-pass sequence
        /// would be empty the second time. A null argument throws.
        /// </summary>
        public MultiJSONCurve(IEnumerable<JSONCurve> jsonCurves)
        {            
            // True when any curve in the set is a spiral, even a single one among lines and
            // circles. ControlPoint uses this to choose the spiral-based settings.
            IsCompoundSpiral = jsonCurves.Any(jsonCurve => jsonCurve is JSONSpiral);
            // Keeps its own list copy, so later changes to the source collection do not show here.
            JSONCurves = jsonCurves.ToList();
        }
    }
}
