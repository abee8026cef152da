/*
 * Reads Revit's selection color settings and creates appearance asset elements. Each new element
 * copies an application appearance asset, gets a name that is unique among the document's assets,
 * and has its generic diffuse color, bitmap path and transparency set to the given values inside
 * an AppearanceAssetEditScope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;

namespace NordeZa.InterfaceTools.HighlightSettingsNS
{
  public class HighlightSettings : IHighlightSettings
  {
    public (Autodesk.Revit.DB.Color, bool) Get()
    {
      var colorOptions = ColorOptions.GetColorOptions();
      // Returns the selection color together with whether selection is drawn semitransparent, both
      // taken from the application-wide color options.
      return (colorOptions.SelectionColor, colorOptions.SelectionSemitransparent);
    }

    public ElementId CreateNewAppearanceAssetElement(Document doc, Autodesk.Revit.DB.Color color,
      double transparency)
    {
      // Any exception in the steps below, such as a missing asset or property, is swallowed and
      // InvalidElementId is returned.
      try
      {
        // Only assets whose generic diffuse property has a connected asset qualify, because the
        // edit below reads the bitmap property from that connected asset.
        var ass = doc.Application.GetAssets(AssetType.Appearance).FirstOrDefault(x =>
          x.FindByName(Generic.GenericDiffuse)?.GetSingleConnectedAsset() != null);
        var exsistedAppearanceNames = new FilteredElementCollector(doc).OfClass(typeof(AppearanceAssetElement))
          .Cast<AppearanceAssetElement>().Select(s => s.Name).ToList();
        var newAppearanceAssetElement =
          AppearanceAssetElement.Create(doc, GetUniqueName("CompleteFloorAppearance", exsistedAppearanceNames),
            ass);
        using (var editScope = new AppearanceAssetEditScope(newAppearanceAssetElement.Document))
        {
          // The properties are read and changed on the editable copy returned by Start; they are
          // stored only when Commit runs.
          var editableAsset = editScope.Start(newAppearanceAssetElement.Id);
          var curveParameter = editableAsset.FindByName(Generic.GenericDiffuse) as AssetPropertyDoubleArray4d;
          var curvePropertyAsset = curveParameter.GetSingleConnectedAsset();
          var textureParameter =
            curvePropertyAsset.FindByName(UnifiedBitmap.UnifiedbitmapBitmap) as AssetPropertyString;
          var transparencyParameter = editableAsset.FindByName(Generic.GenericTransparency) as AssetPropertyDouble;
          curveParameter.SetValueAsColor(color);
          textureParameter.Value = string.Empty;
          transparencyParameter.Value = transparency;
          editScope.Commit(true);
        }

        return newAppearanceAssetElement.Id;
      }
      catch
      {
        return ElementId.InvalidElementId;
      }
    }

    private static string GetUniqueName(string baseName, List<string> exsistedNames)
    {
      // Names are compared ignoring case, so an existing "completefloorappearance" already blocks
      // the base name.
      if (!exsistedNames.Any(x => x.Equals(baseName, StringComparison.InvariantCultureIgnoreCase)))
        return baseName;

      // Picks the smallest suffix from 0 upward that is not taken. For example, if the base name
      // and base0 exist, it returns base1.
      var uniqPostFix = Enumerable.Range(0, int.MaxValue).FirstOrDefault(post =>
        !exsistedNames.Any(existString =>
          existString.Equals(baseName + post, StringComparison.InvariantCultureIgnoreCase)));

      return baseName + uniqPostFix;
    }
  }
}
