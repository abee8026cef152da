/*
 * Supplies the surface tool's UI text. Initialize loads a MultiLan catalogue from a product folder
 * found by walking up from the executing assembly, and Translate asks that catalogue first,
 * falling back to a built-in English table when the catalogue returns blank text or was never
 * loaded. Until Initialize runs, every lookup uses the defaults. The class also builds the tool
 * icon from a resource and can write the default table to a text file.
 */
using System.Collections.Generic;
using System.IO;
using ResultingSurfaceIoC.Entities.MultilangManagerNS;

namespace ResultingSurfaceIoC; // the surface tool's own global classes, with 177's: other parts hold global classes of the same names

internal sealed class TranslationProvider : ITranslator
{
   /// <summary>
   /// Null until Initialize runs; Translate guards it with a null-conditional call.
   /// </summary>
   private MultiLan.MultiLan multiLan;

   // ReSharper disable StringLiteralTypo
   private readonly Dictionary<MultiLangKey, string> defaultTranslations = new Dictionary<MultiLangKey, string>()
   {
      {MultiLangKey.TxtPleaseSelectToposolidType, "Please select toposolid type."},
      {MultiLangKey.LbBaseLevel, "Base level"},
      {MultiLangKey.LbFamilyType, "Family Type"},
      {MultiLangKey.BtnOk, "OK"},
      {MultiLangKey.BtnCancel, "Cancel"},
      {MultiLangKey.HeaderFilterByCategory, "Filter by Category"},
      {MultiLangKey.ChkCheckAll, "Check All"},
      {MultiLangKey.HeaderFilterByLevel, "Filter by Level (Host/Parent Level):"},
      {MultiLangKey.LbTotalSelectedItems, "Total items selected"},
      {MultiLangKey.BtnApply, "Apply"},
      {MultiLangKey.LbSelectElements, "Select Elements"},
      {MultiLangKey.LbItemsSelected, "Items Selected"},
      {MultiLangKey.LbFilter, "Filter"},
      {MultiLangKey.HeaderExistingTopography, "Existing Topography"},
      {MultiLangKey.LbIgnoreExistingTopography, "Ignore Existing Topography"},
      {MultiLangKey.LbConnectToExistingTopography, "Connect to Existing Topography"},
      {MultiLangKey.LbExistingTopoelementHighlightedInPink, "Existing topoelement highlighted in pink"},
      {MultiLangKey.LbModifyExistingTopography, "Modify Existing Topography"},
      {MultiLangKey.LbSpecifyExistingTopography, "Specify Existing Topography"},
      {MultiLangKey.HeaderExcavationProfile, "Excavation Profile"},
      {MultiLangKey.LbHeightOffset, "Height Offset"},
      {MultiLangKey.LbSideOffset, "Side Offset"},
      {MultiLangKey.LbEnableSlopedConnection, "Enable Sloped Connection"},
      {MultiLangKey.LbSlopeDefinition, "Slope Definition"},
      {MultiLangKey.TxtCreateNewLevel, "Create new level"},
      {MultiLangKey.TxtReadingGeometryDataFailed, "Exception occured while reading geometry data."},
      {MultiLangKey.TxtPreparingData, "Preparing data."},
      {MultiLangKey.SlExistingTopoElement, "Existing Topoelement"},
      {MultiLangKey.TxtCreatingTopoElement, "Creating Toposolid."},
      {MultiLangKey.TxtAnalysingGeometry, "Analysing geometry."},
      {MultiLangKey.MsgFailedToCreateNewToposolid, "Failed to create new toposolid."},
      {MultiLangKey.BtnMsgFailedToCreateNewToposolid,
         "We are sorry, but we were unable to create a toposolid. Please check if you have rights to make it. Resulting surface was rolled back."},
      {MultiLangKey.MsgFailedToModifyToposolid, "The system has encountered an unexpected failure."},
      {MultiLangKey.BtnMsgFailedToModifyToposolid,
         "We are sorry, but we were unable to modify a toposolid. Please check if you have rights to modify it. "},
      {MultiLangKey.MsgInsertion, "Insertion"},
      {MultiLangKey.TxtStep, "Step"},
      {MultiLangKey.TxtCreatingTopoElements, "Creating Toposolid."},
      {MultiLangKey.TxtNone, "None"},
      {MultiLangKey.TxtHide, "Hide"},
      {MultiLangKey.TxtShow, "Show"},
      {MultiLangKey.MsgSaveDialog, "Save: Symbols|*.json"},
      {MultiLangKey.SaveMsgSaveDialog, "Save"},
      {MultiLangKey.ContinueMsgSaveDialog, "Continue?"},
      {MultiLangKey.SlElementsRectangle, "Rectangle Elements"},
      {MultiLangKey.SlElements, "Elements"},
      {MultiLangKey.TxtAnalysingResult, "Analysing results."},
      {MultiLangKey.TxtCalculationData, "Collecting calculation data."},
      {MultiLangKey.TxtDefiningElementsToAnalyse, "Analyzing Revit elements."},
      {MultiLangKey.TxtCreatingExcavationProfiles, "Creating excavation profiles."},
      {MultiLangKey.TxtAnalysingData, "Analyzing data."},
      {MultiLangKey.TxtImprovingData, "Improving data."},
      {MultiLangKey.TxtConnectingExcavationProfiles, "Connecting excavation profiles."},
      {MultiLangKey.TxtJoiningResultingAndExistingSurfaces, "Joining resulting and existing surfaces."},
      {MultiLangKey.TxtExcavationCreationIsCancelled, "Resulting Surface creation is cancelled."},
      {MultiLangKey.TxtExcavationCreationIsFinished, "Resulting Surface creation is finished."},
      {MultiLangKey.TxtMainTransactionName, "Create Resulting Surface"},
      {MultiLangKey.TltCreateExcavation, "Resulting Surface"},
      {MultiLangKey.TltFilterByCriteria, "Filter by Criteria"},
   };

   // ReSharper restore StringLiteralTypo

   public void Initialize()
   {
      // When no product folder is found the directory is empty, so the path handed to MultiLan is
      // just the bare file name.
      string multiLanDirectory = GetMultiLanDirectory();
      multiLan = new MultiLan.MultiLan(Path.Combine(multiLanDirectory, "MultiLan.xml"));
   }

   public System.Windows.Media.ImageSource GetIconImageSource()
   {
      // Any failure, including a missing resource that throws on UriSource, yields null, so
      // callers must cope with having no icon.
      try
      {
         var bitmap = MultiLan.ResourceConfigurator.Icon;

         var iconResource = new System.Windows.Media.Imaging.BitmapImage();
         // The image is only built when EndInit runs, so UriSource has to be assigned between
         // BeginInit and EndInit.
         iconResource.BeginInit();
         iconResource.UriSource = bitmap.UriSource;
         iconResource.EndInit();
         return iconResource;
      }
      catch
      {
         return null;
      }
   }

   private string GetMultiLanDirectory()
   {
      string currentPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
      // Starts at the assembly's own folder and climbs at most ten levels; the name match is exact
      // and case-sensitive.
      for (var i = 0; i < 10; i++)
      {
         string currentDirectoryName = Path.GetFileName(currentPath);
         // At a drive root GetFileName returns an empty name, which ends the search with an empty
         // result.
         if (string.IsNullOrWhiteSpace(currentDirectoryName))
         {
            return string.Empty;
         }

         if (!currentDirectoryName.Equals("PRODUCT_FOLDER_NAME"))
         {
            // GetParent returns null at the root; the null-conditional keeps that from throwing
            // and the check below returns empty.
            currentPath = Directory.GetParent(currentPath)?.FullName;
            if (string.IsNullOrWhiteSpace(currentPath))
            {
               return string.Empty;
            }

            continue;
         }

         // The catalogue sits in a fixed subfolder below the matched product folder.
         return Path.Combine(currentPath, @"MEP\200_Lib\MultiLan\");
      }

      // Reached when ten levels pass without a match: a folder nine levels above the assembly is
      // still checked, but one ten levels above is not.
      return string.Empty;
   }

   public string Translate(MultiLangKey key)
   {
      // The catalogue is queried by the enum member's name, so MultiLangKey.BtnOk looks up
      // "BtnOk"; null, empty or whitespace results count as missing.
      string text = multiLan?.Translate(key.ToString());
      return !string.IsNullOrWhiteSpace(text) ? text : GetDefaultText(key);
   }

   private string GetDefaultText(MultiLangKey key)
   {
      // A key with no default entry yields an empty string, so unlisted keys show blank text
      // rather than throwing.
      if (!defaultTranslations.ContainsKey(key))
      {
         return string.Empty;
      }

      return defaultTranslations[key];
   }

   public void DumpTranslations()
   {
      System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
      // Writes one "Key = Value" line per default entry; translations from the loaded catalogue
      // are not included.
      foreach (var pair in defaultTranslations)
      {
         stringBuilder.AppendLine(pair.Key + " = " + pair.Value);
      }

      // The output goes to a fixed path and replaces any file already there.
      System.IO.File.WriteAllText(@"C:\Temp\x.txt", stringBuilder.ToString());
   }
}
