namespace CutFillCalculation.Entities
{
    /// <summary>
    /// The error codes a failed calculation reports; the toposolid parameters part turns each code
    /// into the text it writes to the warning parameter.
    /// </summary>
    public static class ErrorDescriptionHolder
    {
        /// <summary>A boolean or extrusion of the earthwork solids failed.</summary>
        public const string CreationNewGeometryException = "ErrorCalculationSplitMassLine";

        /// <summary>The cut could not be computed.</summary>
        public const string GenerallyCalculationException = "ErrorCalculationMassEmpty";

        /// <summary>More than one existing toposolid lies under the new one.</summary>
        public const string IntersectedTopoElementsCountException = "ErrorCalculationMassAreaMass";

        /// <summary>No existing toposolid lies under the new one.</summary>
        public const string IntersectedTopoElementsNotFoundException = "ErrorCalculationMassArea";

        /// <summary>The new toposolid has no parameter naming its existing toposolid.</summary>
        public const string NoContrastParameterCodeException = "ErrorCalculationMassArea";
    }
}
