/*
 * Reads the isogypsum tool options stored in the document through ClDataStorage: a layer name
 * (default empty), a check colour (default black) and the check-elevation flag (default false).
 */
using Autodesk.Revit.DB;
using Environment;
using ML.Entities;
using Storage;
using System;

namespace ML.Services.Implementation;

public class RevitIsogypsumToolsOptionsStorage : IIsogypsumToolsOptionsStorage {
	public IsogypsumToolsOptions LoadOptions(Document document) {
		var tmpStr = string.Empty;
		var color = new Color(0, 0, 0);
		var createCheckElevations = false;
		var clDataStorage = new ClDataStorage(document);
		tmpStr = clDataStorage.ReadField(State.LayerName, string.Empty);
		// The colour is stored as a decimal ARGB integer string. The default black gives ToArgb
		// -16777216, which becomes R=G=B=0. A non-numeric stored value makes Convert.ToInt32
		// throw.
		var str = clDataStorage.ReadField("isogypsumsElevationCheckColor", System.Drawing.Color.Black.ToArgb().ToString());
		System.Drawing.Color color2 = System.Drawing.Color.FromArgb(Convert.ToInt32(str));
		// The alpha channel is dropped because the Revit Color has only R, G and B.
		color = new Color(color2.R, color2.G, color2.B);
		createCheckElevations = clDataStorage.ReadBoolField("isogypsumsWithElevationCheck", false);
		var isogypsumToolsOptions = new IsogypsumToolsOptions(tmpStr, color, createCheckElevations);
		return isogypsumToolsOptions;
	}
}
