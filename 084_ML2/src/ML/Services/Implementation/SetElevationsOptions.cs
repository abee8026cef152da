/*
 * Turns the stored check colour into graphic overrides for model curves whose elevation was
 * offset.
 */
using Autodesk.Revit.DB;
using ML.Entities;

namespace ML.Services.Implementation;

public class SetElevationsOptions : ISetElevationsOptions {
	private readonly IIsogypsumToolsOptionsStorage optionsStorage;

	public SetElevationsOptions(IIsogypsumToolsOptionsStorage optionsStorage) {
		this.optionsStorage = optionsStorage;
	}

	/// <summary>
	/// Loads the options on every call, so a colour change applies at once. Only the projection
	/// line colour is set; all other override settings keep their defaults.
	/// </summary>
	public OverrideGraphicSettings GetOffsetElevationModelCurveColor(Document document) {
		var selectedColor = this.optionsStorage.LoadOptions(document).Color;

		return new OverrideGraphicSettings().SetProjectionLineColor(selectedColor);
	}
}
