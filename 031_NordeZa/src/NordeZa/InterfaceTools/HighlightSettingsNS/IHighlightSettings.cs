/*
 * Declares a contract that returns a color paired with a flag, and creates an appearance asset
 * element in a document from a color and a transparency.
 */
using Autodesk.Revit.DB;

namespace NordeZa.InterfaceTools.HighlightSettingsNS;

public interface IHighlightSettings {
    (Color, bool) Get();
    ElementId CreateNewAppearanceAssetElement(Document doc, Color color, double transparency);
}
