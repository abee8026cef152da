/*
 * Looks up UI text by MultiLangKey. It first asks a MultiLan manager loaded from language files
 * found near the assembly, and falls back to built-in English strings. Until Initialize runs, or
 * when a file lookup gives blank text, the built-in dictionary answers instead. A key missing from
 * both sources gives an empty string. The language folder is found by walking up from the assembly
 * folder, at most 10 levels, to a directory named SrcDir. The icon loader and the dump method are
 * independent of the lookup path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using EnvExtractSurfaceContours.Entities.MultilangManagerNS;
using static EnvExtractSurfaceContours.Configs.CommonValues;

internal sealed class TranslationProvider : ILocalizer
{
  private MultiLan _multiLanManager;

  public void Initialize()
  {
    var multiLangFilesPath = GetMultiLangFilesPath();
    // When no folder is found, the path is empty and Path.Combine returns TemplateDir alone, which
    // is a relative path.
    _multiLanManager = new MultiLan(Path.Combine(multiLangFilesPath, TemplateDir));
  }

  public ImageSource GetIconImage()
  {
    try
    {
      // Any failure while reading or loading the icon returns null instead of throwing.
      var souceImage = MultiLan.ResourceConfigurator.Icon;
      var bitmapImage = new BitmapImage();
      bitmapImage.BeginInit();
      // Only the UriSource is copied, so the new BitmapImage reloads the image from that URI.
      bitmapImage.UriSource = souceImage.UriSource;
      bitmapImage.EndInit();
      return bitmapImage;
    }
    catch
    {
      return null;
    }
  }

  private string GetMultiLangFilesPath()
  {
    var assemblyLoc = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
    // Each pass checks the current folder name, then moves to the parent. For example, with the
    // assembly in A/B/C and SrcDir equal to B, C is checked first, then B, and the result is A/B
    // combined with MultilangParentDir.
    for (var i = 0; i < 10; i++)
    {
      var srcDir = Path.GetFileName(assemblyLoc);
      // At a drive root GetFileName returns empty, so the search stops there.
      if (string.IsNullOrWhiteSpace(srcDir))
      {
        return string.Empty;
      }

      if (srcDir.Equals(SrcDir))
      {
        return Path.Combine(assemblyLoc, MultilangParentDir);
      }

      // GetParent returns null at the root; the null-conditional turns that into a null path,
      // which the check below treats as not found.
      assemblyLoc = Directory.GetParent(assemblyLoc)?.FullName;
      if (string.IsNullOrWhiteSpace(assemblyLoc))
      {
        return string.Empty;
      }
    }

    return string.Empty;
  }

  public string Translate2(MultiLangKey key)
  {
    // Before Initialize the manager is null, so txt is null and the built-in text is used.
    var txt = _multiLanManager?.Translate(key.ToString());
    return !string.IsNullOrWhiteSpace(txt) ? txt : DefaultLanguage(key);
  }

  private string DefaultLanguage(MultiLangKey key)
  {
    return !_langDict.ContainsKey(key) ? string.Empty : _langDict[key];
  }

  /// <summary>
  /// Writes one key=value line per built-in entry to DefaultLanguageFilePath, replacing that file's
  /// contents.
  /// </summary>
  public void DumpTranslations()
  {
    var sb = new StringBuilder();
    foreach (var item in _langDict)
    {
      sb.AppendLine(item.Key + @"=" + item.Value
      );
    }

    File.WriteAllText(DefaultLanguageFilePath, sb.ToString());
  }

  /// <summary>
  /// These built-in English texts are the fallback for every key; a key absent here yields an empty
  /// string unless the language files supply it.
  /// </summary>
  private readonly Dictionary<MultiLangKey, string> _langDict = new Dictionary<MultiLangKey, string>
  {
    { MultiLangKey.ViewTitle, "Extract Surface Contours" },
    { MultiLangKey.LbItemsSelected, "items selected" },
    { MultiLangKey.HdrSelectionSettings, "Select elements" },
    { MultiLangKey.RbSelectToposolidToposurface, "Toposolid/TopoSurface(s)" },
    { MultiLangKey.RbSelectToposurface, "TopoSurface(s)" },
    { MultiLangKey.RbSpecifyContours, "Line(s)" },
    { MultiLangKey.LbLineStyle, "Contour Line Style:" },
    { MultiLangKey.LbExtractMode, "Contour Extraction Mode:" },
    { MultiLangKey.LbPrimaryContoursOnly, "Contours only" },
    { MultiLangKey.BtnCancel, "Cancel" },
    { MultiLangKey.BtnOk, "Ok" },
    { MultiLangKey.TransactionName, "Add contours" },
    { MultiLangKey.ExtrModeChainOfLines, "Chain of lines" },
    { MultiLangKey.ExtrModeContinuesSpline, "Continues Spline" },
    { MultiLangKey.Error, "Error" },
    { MultiLangKey.SlTxtSelectContours, "Select the contour(s)" },
    { MultiLangKey.SlTxtSelectTopoOrToposolid, "Select a toposolid" },
    { MultiLangKey.SlTxtSelectTopo, "Select a toposurface" }
  };
}
