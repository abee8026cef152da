/*
 * Turns the stored option color into graphic overrides for offset elevation curves. Options are
 * read again from the document on each call.
 */
using Autodesk.Revit.DB;
using ML.Entities;

namespace ML.Services.Implementation
{
    public class SetElevationsOptions : ISetElevationsOptions
    {
        private readonly IIsogypsumToolsOptionsStorage _optionsStorage;

        public SetElevationsOptions(IIsogypsumToolsOptionsStorage optionsStorage)
        {
            _optionsStorage = optionsStorage;
        }

        public OverrideGraphicSettings GetOffsetElevationModelCurveColor(Document document)
        {
            var color = _optionsStorage.LoadOptions(document).Color;
            var ogs = new OverrideGraphicSettings();
            // Only the projection line color is set. All other override settings keep their
            // defaults.
            ogs.SetProjectionLineColor(color);

            return ogs;
        }
    }
}
