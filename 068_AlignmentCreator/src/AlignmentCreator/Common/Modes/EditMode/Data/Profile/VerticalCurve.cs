using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using Autodesk.Revit.DB;
using System;

namespace AlignmentCreator.Common.Modes.EditMode.Data.Profile
{
    /// <summary>
    /// Represents a vertical curve element in an alignment profile.
    /// </summary>
    public class VerticalCurve
    {
        /// <summary>
        /// Unique identifier for the vertical curve.
        /// </summary>
        public System.Guid Guid { get; set; }


        /// <summary>
        /// The multi-JSON curve that contains this vertical curve element.
        /// </summary>
        public MultiJSONCurve MultiJSONCurve { get; set; }


        /// <summary>
        /// Basic geometric element corresponding to this vertical curve representation.
        /// </summary>
        public Curve Curve { get; set; }


        /// <summary>
        /// Default constructor.
        /// </summary>
        public VerticalCurve() { }


        /// <summary>
        /// Initializes a new instance of the VerticalCurve class.
        /// </summary>
        /// <param name="curve">The underlying geometric curve.</param>
        /// <param name="multiJSONCurve">The associated multi-JSON curve.</param>
        public VerticalCurve(Curve curve, MultiJSONCurve multiJSONCurve = null)
        {
            // A fresh Guid is given only by this constructor; the parameterless one leaves Guid
            // empty, and that one is used where the properties are set afterwards.
            Guid = System.Guid.NewGuid();
            Curve = curve;
            MultiJSONCurve = multiJSONCurve;
        }
    }
}
