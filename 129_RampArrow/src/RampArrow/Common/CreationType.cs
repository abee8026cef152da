using System;

namespace RampArrow.Common
{
    /// <summary>
    /// Creation Type of Arrow
    /// </summary>
    public enum CreationType
    {
        /// <summary>
        /// Tells the arrow builder which kind of change triggered the build.
        /// </summary>
        CreateNew,
        ModifyRamp,
        ModifyDirectShape,
        Default,
    }
}
