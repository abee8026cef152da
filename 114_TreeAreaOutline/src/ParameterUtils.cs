using Autodesk.Revit.DB;

namespace TreeAreaOutline
{
    /// <summary>
    /// The plants' parameters the outlines are built from.
    /// </summary>
    public static class ParameterUtils
    {
        /// <summary>
        /// The plant's trunk diameter (the parameter the outline tool reads it from); a plant without
        /// it counts none.
        /// </summary>
        public static double GetTrunkDiameterValue(Document doc, Element element)
        {
            return element.get_Parameter(BuiltInParameter.LIGHT_STREAM_DIAMETER)?.AsDouble() ?? 0;
        }
    }
}
