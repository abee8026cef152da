/*
 * Supplies localized UI text and an icon through the ILocalizer members. Initialize first walks up
 * from the running assembly's folder to find the settings file, then creates the MultiLan
 * translator from it. Translate2 asks that translator for a key's text and falls back to the
 * built-in English table when it has nothing usable. The multiLan field is the only state set
 * after construction, so any call made before Initialize simply gets the fallback text.
 * ExportFallbackTexts dumps the same table to a text file, one key=value per line.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MultiLan;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToolsMainWindowNS;
using File = System.IO.File;
using Path = System.IO.Path;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Uses the name of each MultiLangKey value as the lookup key for the external translator. The
/// fallbackTexts table is used whenever that lookup yields nothing usable, so it is the text users
/// see when settings or translations are missing.
/// </summary>
internal sealed class TranslationProvider : ILocalizer
{
    #region Variables

    /// <summary>
    /// Null from construction until Initialize assigns it. Translate2 reads it through a
    /// null-conditional call, so a missing instance means fallback text rather than an exception.
    /// </summary>
    private MultiLan.MultiLan multiLan;

    /// <summary>
    /// Filled by a collection initializer, which calls Add for each pair, so every key may appear
    /// only once; a repeated key would throw while the instance is being constructed. Some values
    /// hold an inline &lt;LineBreak/&gt; tag, a leading or embedded underscore before a letter, or
    /// a {0} placeholder to be filled by a format call. Those values must keep that markup so they
    /// read the same as any translated text for that key. Keys not listed here resolve to an empty
    /// string in GetFallbackText.
    /// </summary>
    private readonly Dictionary<MultiLangKey, string> fallbackTexts = new Dictionary<MultiLangKey, string>
    {
        { MultiLangKey.TitleMainWindow                                   , @"Ultimate Topography Edit WsTools" },
        { MultiLangKey.BtnPlacePoint                                     , @"Place Point" },
        { MultiLangKey.BtnAddLine                                        , @"Add Line" },
        { MultiLangKey.BtnFromEdge                                       , @"From Edge" },
        { MultiLangKey.BtnPickFace                                       , @"Pick Face" },
        { MultiLangKey.BtnInsertMidPoints                                , @"Insert<LineBreak/>Mid Points" },
        { MultiLangKey.BtnSlopePath                                      , @"Slope Path" },
        { MultiLangKey.BtnCancel                                         , @"_Cancel" },
        { MultiLangKey.BtnFinish                                         , @"_Finish" },
        { MultiLangKey.BtnInsertPoints                                   , @"Insert<LineBreak/>Points" },
        { MultiLangKey.LbAccuracy                                        , @"Accuracy:" },
        { MultiLangKey.RbWholeFace                                       , @"This face" },
        { MultiLangKey.RbSpecifyMesh                                     , @"Specify mesh" },
        { MultiLangKey.LbHeightOffset                                    , @"Height offset:" },
        { MultiLangKey.BtnAddLines                                       , @"_Add Lines" },
        { MultiLangKey.LbCadSource                                       , @"CAD source:" },
        { MultiLangKey.LbSelectCadSource                                 , @"Select CAD source..." },
        { MultiLangKey.LbLinesSelected                                   , @"Lines selected: " },
        { MultiLangKey.LbPoints                                          , @"Points:" },
        { MultiLangKey.RbSmartPoint                                      , @"Smart Point" },
        { MultiLangKey.RbCustomSettings                                  , @"Custom Settings" },
        { MultiLangKey.LbDensity                                         , @"Density:" },
        { MultiLangKey.LbArc                                             , @"Arc:" },
        { MultiLangKey.LbPointsOnBoundary                                , @"Points on the boundary" },
        { MultiLangKey.LbGetConnectedPoints                              , @"Get all connected points" },
        { MultiLangKey.LbElevation                                       , @"Elevation" },
        { MultiLangKey.LbChangeElevation                                 , @"Change elevation:" },
        { MultiLangKey.LbPointsSelected                                  , @"Points selected: " },
        { MultiLangKey.BtnInterpolate                                    , @"Interpolat_e" },
        { MultiLangKey.ChkMultiple                                       , @"Multiple" },
        { MultiLangKey.LbVerticalAlign                                   , @"Vertical Align" },
        { MultiLangKey.RbElevation                                       , @"Elevation" },
        { MultiLangKey.RbSlope                                           , @"Slope" },
        { MultiLangKey.LbStart                                           , @"Start" },
        { MultiLangKey.LbEnd                                             , @"End" },
        { MultiLangKey.LbSlope                                           , @"Slope" },
        { MultiLangKey.RbWholeEdge                                       , @"Whole edge" },
        { MultiLangKey.RbOnePoint                                        , @"One point" },
        { MultiLangKey.ChkChain                                          , @"Chain" },
        { MultiLangKey.ChkContours                                       , @"Elevation intervals" },
        { MultiLangKey.BtnCheckAll                                       , @"Check _all" },
        { MultiLangKey.BtnCheckNone                                      , @"Check _none" },
        { MultiLangKey.BtnInvert                                         , @"_Invert" },
        { MultiLangKey.BtnOk                                             , @"_Ok" },
        { MultiLangKey.MsgTopoLessThanThreePoints                        , @"Topo has less than three points" },
        { MultiLangKey.MsgOutsideRevitBoundaries                         , @"Points outside Revit built-in boundaries" },
        { MultiLangKey.MsgPointNotInTopoBoundary                         , @"Points lie outside topographic surface boundaries" },
        { MultiLangKey.BtnPointNotInTopoBoundary                         , @"Points lie outside topographic surface boundaries" },
        { MultiLangKey.TransactionCaption                                , @"Topo Point Info" },
        { MultiLangKey.GroupBoundaryPoints                               , @"Boundary points" },
        { MultiLangKey.GroupInternalPoints                               , @"Internal points" },
        { MultiLangKey.SlCadImport                                       , @"Select CAD import..." },
        { MultiLangKey.TxbThereAreNoCadImport                            , @"There are no CAD imports in the model. Please import at least one geometry into your Revit model." },
        { MultiLangKey.TxbInsertHighlightPoints                          , @"Insert points along highlighted CAD geometry" },
        { MultiLangKey.SlFirstTopoSurfPoint                              , @"Select up slope side of first toposurface and then down slope side of second..." },
        { MultiLangKey.SlSecondTopoSurfPoint                             , @"Select down slope side of first toposurface and then up slope side of second..." },
        { MultiLangKey.SlSelectFaceOrTopo                                , @"Select Face or Topo..." },
        { MultiLangKey.SlClickToAddPoint                                 , @"Click to add point ..." },
        { MultiLangKey.SlSecondBorderTopoSurfPoint                       , @"Select point on the opposite side of the toposurface boundary..." },
        { MultiLangKey.SlFirstBorderTopoSurfPoint                        , @"Select a point on the toposurface boundary..." },
        { MultiLangKey.SlSelectFace                                      , @"Select Face..." },
        { MultiLangKey.SlFirstPoint                                      , @"Select first Point..." },
        { MultiLangKey.SlSecondPoint                                     , @"Select second Point..." },
        { MultiLangKey.SlTopographySurfPoints                            , @"Select topography surface point..." },
        { MultiLangKey.SlSpecifyPoint                                    , @"Specify point..." },
        { MultiLangKey.DstBetweenPoints                                  , @"Select the distance between points of the split line" },
        { MultiLangKey.DivideLineIntoSegments                            , @"Mark the split lines into which the topographic surface sliding" },
        { MultiLangKey.LbApplySelectionRegion                            , @"Specify surface start...<LineBreak/>Apply selection region" },
        { MultiLangKey.LbDrawSelectionRegion                             , @"Specify surface start...<LineBreak/>Draw selection region" },
        { MultiLangKey.LbVaries                                          , @"Varies" },
        { MultiLangKey.TxbThereAreNoSuitableElementsInsideCad            , @"There are not bidirectional slopes inside imported CAD, please change the CAD source!" },
        { MultiLangKey.GroupInternalOrigin                               , @"Internal origin" },
        { MultiLangKey.GroupProjectBasePoint                             , @"Project base point" },
        { MultiLangKey.GroupRelativeSurface                              , @"Relative surface" },
        { MultiLangKey.GroupSurveyPoint                                  , @"Survey point [Available only in shared coordinates system mode]" },
        { MultiLangKey.BtnMatchReferenceSurface                          , @"Match Reference Surface" },
        { MultiLangKey.LbDrawSplitLine                                   , @"Draw Split<LineBreak/>Line" },
        { MultiLangKey.LbSimplify                                        , @"Simplif_y" },
        { MultiLangKey.SwitchToposurface                                 , @"Switch to<LineBreak />toposurface" },
        { MultiLangKey.SwitchToposolid                                   , @"Switch to<LineBreak />toposolid" },
        { MultiLangKey.BtnMainProperties                                 , @"Main Properties" },
        { MultiLangKey.BtnEditSketch                                     , @"Edit Sketch" },
        { MultiLangKey.BtnResetSketch                                    , @"Reset Sketch" },
        { MultiLangKey.LbCategory                                        , @"Category" },
        { MultiLangKey.LbCount                                           , @"Count" },
        { MultiLangKey.BtnApply                                          , @"Apply" },
        { MultiLangKey.LbTotalSelectedItems                              , @"Total selected items" },
        { MultiLangKey.LbGetFromCadSymbol                                , @"Get:" },
        { MultiLangKey.ChkInsertAsSplitLines                             , @"Insert as split lines" },
        { MultiLangKey.LbPointElevation                                  , @"Point elevation:" },
        { MultiLangKey.RbReplaceAllPoints                                , @"Replace" },
        { MultiLangKey.RbCombineWithExistingRefSurface                   , @"Combine" },
        { MultiLangKey.LbPointsInSelectedRefSurface                      , @"Reference toposurface (toposolid) is selected. There are {0} points among inside the toposurface (toposolid) you have selected" },
        { MultiLangKey.BtnSimplify                                       , @"Simplif_y" },
        { MultiLangKey.LbInternalPointsDefineTopoElement                 , @"Internal points define the toposurface (toposolid). It has {0} points" },
        { MultiLangKey.LbPointsToKeep                                    , @"You can choose to keep either a rough or detailed version of the topographic surface: the rough version has fewer points, while the detailed version has more. Alternatively, you can maintain the current level of detail" },
        { MultiLangKey.LbSimplifiedTopoElementWillUseApproximately       , @"The simplified toposurface will utilize {0} internal points and 4 boundary points. Additionally, two split lines will be placed along the boundary. Some high points may be overlooked" },
        { MultiLangKey.LbInsertSplitLines                                , @"Insert split lines" },
        { MultiLangKey.LbAlongSurface                                    , @"Along surface" },
        { MultiLangKey.LbAbsolute                                        , @"Absolute" },
        { MultiLangKey.LbOffsetFromSurface                               , @"Offset from surface" },
        { MultiLangKey.LbElevationBase                                   , @"Elevation base" },
        { MultiLangKey.LbSelectTheToolYouNeed                            , @"Select the tool you need" },
        { MultiLangKey.BtnEditType                                       , @"Edit Type" },
        { MultiLangKey.LbConstraints                                     , @"Constraints" },
        { MultiLangKey.LbLevel                                           , @"Level" },
        { MultiLangKey.LbHeightOffsetFromLevel                           , @"Height offset from level" },
        { MultiLangKey.LbSlabShapeEdit                                   , @"Slab Shape Edit" },
        { MultiLangKey.LbCurvedEdgeCondition                             , @"Curved edge condition" },
        { MultiLangKey.LbIdentityData                                    , @"Identity data" },
        { MultiLangKey.LbComments                                        , @"Comments" },
        { MultiLangKey.LbMark                                            , @"Mark" },
        { MultiLangKey.LbPhasing                                         , @"Phasing" },
        { MultiLangKey.LbPhaseCreated                                    , @"Phase Created" },
        { MultiLangKey.LbPhaseDemolished                                 , @"Phase Demolished" },
        { MultiLangKey.MainTransactionName                               , @"Merge toposurfaces" },
        { MultiLangKey.GroupSplitLines                                   , @"Split lines" },
        { MultiLangKey.MainMsgModifyOrCreateNewToposolid                 , @"Modify current toposolid or create a new one with user defined types?" },
        { MultiLangKey.ModifyMsgModifyOrCreateNewToposolid               , @"Modify current toposolid" },
        { MultiLangKey.CreateMsgModifyOrCreateNewToposolid               , @"Create a new toposolid" },
        { MultiLangKey.TxbInsertPreliminarySplitLines                    , @"Insert preliminary split lines" },
        { MultiLangKey.MsgInPlaceVoidCuts                                , @"Unable to update current toposurface due to system in-place void cuts" },
        { MultiLangKey.MsgPublicPointsAligner                            , @"Unable to move points boundary" },
        { MultiLangKey.BtnMsgPublicPointsAligner                         , @"Unable to move points boundary" },
        { MultiLangKey.MsgCanNotRebuildOpenings                          , @"Unable to recreate openings" },
        { MultiLangKey.BtnMsgCanNotRebuildOpenings                       , @"Unable to recreate openings" },
        { MultiLangKey.MsgCreasesWillBeDeleted                           , @"All creases will be deleted by alignment" },
        { MultiLangKey.BtnMsgCreasesWillBeDeleted                        , @"All creases will be deleted by alignment" },
        { MultiLangKey.MsgCreationFailed                                 , @"The creation failed" },
        { MultiLangKey.MsgMatchReferenceSurfaceExtrapolation             , @"Reference surface type cannot be toposolid"},
        { MultiLangKey.BtnMsgMatchReferenceSurfaceExtrapolation          , @"Reference surface type cannot be toposolid"},
        { MultiLangKey.MsgTopoToolsExtrapolatePoints                     , @"Topo Edit Tools have been embedded in the Extrapolate Toposurface Sections tool"},
        { MultiLangKey.AutomaticallyChangeTopoToolsExtrapolatePoints     , @"Automatically change points toposurface sections"},
        { MultiLangKey.ExtrapolateReferenceTopoToolsExtrapolatePoints    , @"Extrapolate reference toposurface sections"},
        { MultiLangKey.ExtrapolateSlopesTopoToolsExtrapolatePoints       , @"Extrapolate slope toposurface sections"},
        { MultiLangKey.ContinueEditingTopoToolsExtrapolatePoints         , @"Continue editing the toposurface sections"},
        { MultiLangKey.MsgAttemptToModifyToposolidSketch                 , @"Unable to update the toposolid sketch"},
        { MultiLangKey.BtnMsgAttemptToModifyToposolidSketch              , @"Unable to update the toposolid sketch"},
        { MultiLangKey.MsgToposolidNoPointsInReferenceSurface            , @"Reference toposolid doesn't have internal points"},
        { MultiLangKey.MsgTopographyNoPointsInReferenceSurface           , @"Reference toposurface doesn't have internal points" },
        { MultiLangKey.MsgNotValidSketchCurves                           , @"The Sketch cannot be converted to topography. Please re-draw the sketch."},
        { MultiLangKey.BtnMsgNotValidSketchCurves                        , @"The Sketch cannot be converted to topography. Please re-draw the sketch."},
        { MultiLangKey.MsgFailedToConvert                                , @"Failed to convert toposolid to toposurface" },
        { MultiLangKey.MsgRebuildSketch                                  , @"Rebuild and update sketch for elements within the group?" },
        { MultiLangKey.RebuildMsgRebuildSketch                           , @"Rebuild" },
        { MultiLangKey.ExcludeMsgRebuildSketch                           , @"Exclude the selected elements and rebuild sketch" },
        { MultiLangKey.MsgSlabShapeEditorFailed                          , @"Slab Shape Editor unable to apply the types, use the tool for each isolated element separately" },
        { MultiLangKey.MsgTheOperationWasCancelled                       , @"The operation was cancelled, continue by re-drawing the sketch or apply Conform Sketch to Curve option" },
        {MultiLangKey.MsgCantCreateOverlappingSplitLines, @"Сan't create overlapping split lines." },
        { MultiLangKey.MsgToposolidNewPointsWillBeAdded                  , @"A dialog window will open where new points will be listed individually for each insert. To include all previous points, check the “Insert as SplitLines” box in the next window" },
        { MultiLangKey.MsgThereIsNotEnoughDataToCreateElement            , @"There is not enough data to create toposolid"},
        { MultiLangKey.SlSelectElements                                  , @"Select elements ..."},
        { MultiLangKey.TransNameMatchReferenceSurface                    , @"Match Reference Surface"},
        { MultiLangKey.LbMatchRefSurface                                 , @"Match Reference Surface"},
        { MultiLangKey.LbSelectReference                                 , @"Select reference ..."},
        { MultiLangKey.RbCombinePoints                                   , @"Combine"},
        { MultiLangKey.SlSelectReferenceToposolid                        , @"Select reference toposolid..."},
        { MultiLangKey.TxtConformToCurve                                 , @"Conform to sketch"},
        { MultiLangKey.TxtProjectToSide                                  , @"Project To Side"},
        { MultiLangKey.MsgInvalidOrderOfPhases                           , @"Invalid order of phases"},
        { MultiLangKey.TxtSeriousErrorOccurred                           , @"A serious error occurred"},
        { MultiLangKey.TxtProgress                                       , @"Progress"},
        { MultiLangKey.BtnAddPointsImportList,            @"_Add"},
        { MultiLangKey.ChkColorAnalysis,                  @"Color Analysis (force refresh to update colors)"},
        { MultiLangKey.LbColorAnalysisScheme,             @"Color Analysis Scheme:"},
        { MultiLangKey.TltElevationAnalysis,              @"Elevation Analysis"},
        { MultiLangKey.TltSlopeAnalysis,                  @"Slope Analysis"},
        { MultiLangKey.MsgDoNotModifyElementInGroup,      @"Please do not modify or remove elements from the group, instead create a new one."},
        { MultiLangKey.SpecifySurfaceStartLabel,          @"Specify surface start...<LineBreak/>Draw selection region"},
        { MultiLangKey.ApplySurfaceStartLabel,            @"Specify surface start...<LineBreak/>Apply selection region"},
    };
    
    #endregion
    
    #region Initialization

    /// <summary>
    /// Does no work: the translator is only built in Initialize, so an instance is usable at once
    /// but answers only from the fallback table until then.
    /// </summary>
    public TranslationProvider()
    {
    }
    
    /// <summary>
    /// Returns a fresh BitmapImage that reads from the same URI as the icon exposed by MultiLan's
    /// ResourceConfigurator, or null when any step fails.
    /// </summary>
    public ImageSource GetIcon()
    {
        // Any exception is swallowed, so a missing configurator icon, a null URI or an unreadable
        // image gives a null icon instead of an error.
        try
        {
            // Only the URI is reused, not the existing image object; the image is decoded again
            // from that address below.
            var originalUri = MultiLan.ResourceConfigurator.Icon.UriSource;

            // BitmapImage needs its source set between BeginInit and EndInit; setting UriSource
            // outside that pair would not configure the load.
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = originalUri;
            // EndInit throws when no source was set, for example when the URI read above is null,
            // and that case lands in the catch.
            bitmap.EndInit();

            return bitmap;
        }
        catch
        {
            // Null tells the caller there is no icon; callers must be ready for it.
            return null;
        }
    }

    /// <summary>
    /// Finds the "_Knowledge" folder inside the nearest folder named "RevitBase", checking the
    /// assembly's own folder and then its ancestors. Returns an empty string when no such folder is
    /// found.
    /// </summary>
    private string GetKnowledgeFolder()
    {
        // The search starts from the folder holding the executing assembly's file, not from the
        // current working directory.
        var directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        // At most ten folder names are checked: the starting folder and up to nine parents. For
        // example, with the assembly in X\RevitBase\Tools\Addin, the names checked are Addin, then
        // Tools, then RevitBase, and the loop returns X\RevitBase\_Knowledge on the third pass.
        for (int i = 0; i < 10; i++)
        {
            // GetFileName of a directory path gives its last segment, which is the folder's own
            // name.
            var folderName = Path.GetFileName(directoryName);
            // A drive root has no last segment, so reaching the top of the tree without a match
            // ends the search here with an empty result.
            if (string.IsNullOrWhiteSpace(folderName))
                return string.Empty;
            // The comparison is ordinal and case-sensitive, so a folder named "revitbase" does not
            // match.
            if (!folderName.Equals("RevitBase"))
            {
                // Moves one level up; GetParent yields null at a root, and the null-conditional
                // turns that into a null path, which the next check treats as not found.
                directoryName = System.IO.Directory.GetParent(directoryName)?.FullName;
                if (string.IsNullOrWhiteSpace(directoryName))
                    return string.Empty;
                continue;
            }

            // The matched folder itself is the base, so the result sits beside the RevitBase
            // folder's other contents, not inside the assembly's folder.
            return Path.Combine(directoryName, "_Knowledge");
        }
        
        // Reached when ten levels were checked without a match, so deeper layouts are treated the
        // same as having no RevitBase folder.
        return string.Empty;
    }
    
    /// <summary>
    /// Must run before Translate2 can return translated text; calling it again replaces the
    /// translator with a new one built from the same path.
    /// </summary>
    public void Initialize()
    {
        // May be empty when the search fails; nothing here checks for that.
        var path = GetKnowledgeFolder();
        // Path.Combine with an empty first part returns the second part unchanged, so a failed
        // search makes MultiLan get the relative path MultiLanSettings\UISettings.json, resolved
        // against the process's current directory.
        this.multiLan = new MultiLan.MultiLan(Path.Combine(path, @"MultiLanSettings\UISettings.json"));
    }
    
    /// <summary>
    /// Resolves one key to display text: the translator's text if present, otherwise the built-in
    /// English text, otherwise an empty string. It never returns null, so callers can bind the
    /// result directly.
    /// </summary>
    public string Translate2(MultiLangKey id)
    {
        // The enum member's name, such as "BtnCancel", is the key the translator sees, so renaming
        // an enum member breaks its lookup in the settings data. The whole expression is null when
        // Initialize has not run.
        var newTranslation = this.multiLan?.Translate(id.ToString());
        // Null, empty and whitespace-only translations are all rejected, so a blank entry in the
        // settings still shows the English fallback.
        if (!string.IsNullOrWhiteSpace(newTranslation))
            return newTranslation;
        
        // Fallback covers both a missing translator and a translator with no usable text for this
        // key.
        return this.GetFallbackText(id);
    }

    /// <summary>
    /// Returns the table's text for the key, or an empty string when the key has no entry.
    /// </summary>
    private string GetFallbackText(MultiLangKey id)
    {
        // Checking first avoids the KeyNotFoundException the indexer throws for absent keys; the
        // result is a double lookup, which is harmless at this table size.
        if (!this.fallbackTexts.ContainsKey(id))
            return string.Empty;
        
        // Values are returned exactly as stored, markup included, so any formatting or tag
        // handling is left to the caller.
        return this.fallbackTexts[id];
    }

    /// <summary>
    /// Writes each fallback entry as Key=Value on its own line to a fixed file path, replacing any
    /// existing file. The write throws if the target folder does not exist or is not writable.
    /// </summary>
    public void ExportFallbackTexts()
    {
        // The whole text is built in memory first, so the file is written in a single call rather
        // than line by line.
        var sb = new StringBuilder();
        // Entries come out in the dictionary's enumeration order, which for a table only ever
        // filled by Add follows the initializer order.
        foreach (var kvp in this.fallbackTexts)
        {
            // Neither key nor value is escaped, so a reader of this file has to split on the first
            // '=' to recover the key.
            sb.AppendLine(kvp.Key.ToString() + "=" + kvp.Value);
        }
        // ReSharper disable once StringLiteralTypo
        File.WriteAllText(@"C:\Temp\LocalizationStringsRU-INITIAL-VALUES.txt", sb.ToString());
    }

    #endregion



}
