/*
 * Reads the isogypsum tool options from a ClDataStorage bound to the document and returns them as
 * one object. Each field falls back to a default when it has not been stored: an empty prefix,
 * black, and check elevations switched off.
 */
using Autodesk.Revit.DB;
using ML.Services;
using Storage;
using ML.Entities;

namespace ML.Services.Implementation
{
    /// <inheritdoc />
    public class RevitIsogypsumToolsOptionsStorage : IIsogypsumToolsOptionsStorage
    {
        /// <inheritdoc />
        public ML.Entities.IsogypsumToolsOptions LoadOptions(Document document)
        {
            var dataStorage = new ClDataStorage(document);
            var prefix = string.Empty;
            var revitColor = new Color(System.Drawing.Color.Black.R, System.Drawing.Color.Black.G, System.Drawing.Color.Black.B);
            var createCheckElevations = false;
            
            
            #region Prefix
            // The prefix is stored as a plain string, and an empty string is used when the field
            // is missing.
            prefix = dataStorage.ReadField(RevitIsogypsumToolsOptionsStorageStringConstants.PREFIX_DATA_STORAGE, 
                string.Empty);
            #endregion

            #region Color
            // The color is stored as a signed ARGB integer in decimal text. The default is black,
            // whose ToArgb value is -16777216.
            var colorData = dataStorage.ReadField(RevitIsogypsumToolsOptionsStorageStringConstants.COLOR_DATA_STORAGE, 
                System.Drawing.Color.Black.ToArgb().ToString());
            // Example: "-16777216" becomes 0xFF000000, which gives R, G and B all equal to 0. Text
            // that is not a decimal integer makes Convert.ToInt32 throw.
            var color = System.Drawing.Color.FromArgb(System.Convert.ToInt32(colorData));
            // Revit's Color holds only RGB, so the alpha channel is dropped.
            revitColor = new Color(color.R, color.G, color.B);
            #endregion
            
            #region CreateCheckElevations
            createCheckElevations = dataStorage.ReadBoolField(RevitIsogypsumToolsOptionsStorageStringConstants
                .CHECK_ELEVATIONS_DATA_STORAGE, false);
            #endregion
            
            return new ML.Entities.IsogypsumToolsOptions(prefix, revitColor, createCheckElevations);
        }
    }
}
