/*
 * Holds three read-only settings given once through the constructor: a text type name, a colour
 * and a flag for creating check elevations.
 */
namespace ML.Entities
{
    public class IsogypsumToolsOptions
    {
        public string ModelLineTextTypeName { get; }

        public Autodesk.Revit.DB.Color Color { get; }

        public bool CreateCheckElevations { get; }

        public IsogypsumToolsOptions(string modelLineTextTypeName, Autodesk.Revit.DB.Color color, bool createCheckElevations)
        {
            ModelLineTextTypeName = modelLineTextTypeName;
            Color = color;
            CreateCheckElevations = createCheckElevations;
        }

        /// <summary>
        /// Builds a new instance on each read, with an empty type name, the colour (0, 0, 0) and
        /// check elevations turned off.
        /// </summary>
        public static IsogypsumToolsOptions Default => new IsogypsumToolsOptions(string.Empty, new Autodesk.Revit.DB.Color(0, 0, 0), false);
    }
}
