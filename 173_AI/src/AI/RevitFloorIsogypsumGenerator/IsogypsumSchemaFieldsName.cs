namespace AI.RevitFloorIsogypsumGenerator
{
    /// <summary>
    /// Fields of the contours' source schema (RevitIsogypsumSourceSchemaBuilder): the floor a contour
    /// was made from and the step it was made with.
    /// </summary>
    public static class IsogypsumSchemaFieldsName
    {
        public const string ElementIdName = "ElementId";

        public const string StepName = "Step";
    }
}
