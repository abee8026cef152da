namespace AI.RevitFloorIsogypsumGenerator
{
    /// <summary>
    /// Fields the contour collector reads from the source schema.
    /// </summary>
    public static class FieldNames
    {
        /// <summary>The floor a contour was made from.</summary>
        public const string ParentIdFieldName = IsogypsumSchemaFieldsName.ElementIdName;
    }
}
