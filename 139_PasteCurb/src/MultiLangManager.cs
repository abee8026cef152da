/*
 * Supplies translated UI strings keyed by MultiLangKey. Init searches upward for an ancestor
 * directory named PasteCurb and loads Translations.csv from its Lang subfolder through MultiLan.
 * Translate2 looks up that table by the key's enum name. When the table gives nothing usable, or
 * Init has not run, Translate2 falls back to the built-in English dictionary and then to an empty
 * string. GetIcon returns a copy of the icon configured in MultiLan's ResourceConfigurator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MultiLan;
using PasteCurb.Common.MultilangManagerNS;

namespace PasteCurb.Common.MultilangManagerNS
{
    internal sealed class MultiLangManager : ILocalizationService
        {
            /// <summary>
            /// Null until Init runs; Translate2 tolerates this through its null-conditional call
            /// and then uses the fallbacks.
            /// </summary>
            private MultiLan.MultiLan _multiLan;
            /// <summary>
            /// Built-in English fallbacks. Texts containing ${...} placeholders are returned
            /// verbatim, because nothing in this class fills them in. Keys missing both here and in
            /// the table translate to an empty string.
            /// </summary>
            private Dictionary<MultiLangKey, string> _fakeTranslator = new Dictionary<MultiLangKey, string>()
            {
                { MultiLangKey.DeleteOpeningsName, @"Delete openings" },
                { MultiLangKey.cbInBoundText, @"Within the boundaries" },
                { MultiLangKey.btnCreateText, @"Create" },
                { MultiLangKey.btnApplyText , @"Apply" },
                { MultiLangKey.btnCancelText , @"Cancel" },
                { MultiLangKey.rbLoopText , @"Loop" },
                { MultiLangKey.rbEdgeText , @"Edge" },
                { MultiLangKey.rbTwoPointsText , @"Points" },
                { MultiLangKey.btnPreviewxxText , @"Preview" },
                { MultiLangKey.lbPastePickText , @"Pick/Paste additional curves" },
                { MultiLangKey.btnNewTypeText , @"New curb" },
                { MultiLangKey.btnLoadDefaultsText , @"Add default properties" },
                { MultiLangKey.fdCantCreateRailingText , @"An additional curb for the existing host type is selected but it is not possible to detemine a profile. Try adding default properties." },
                { MultiLangKey.fdCantCreateOpeningText , @"Not possible to create an eligible opening with the profile selected" },
                { MultiLangKey.cmbCurbTypeText , @"Select curb" },
                { MultiLangKey.PreventCurbName , @"Prevent recalculation" },
                { MultiLangKey.HandleChangesName , @"Update" },
                { MultiLangKey.RebuildsCurbsName , @"Update" },
                { MultiLangKey.ChangeCurbsName , @"Change Type" },
                { MultiLangKey.transactGrCurbProfilesText , @"Curb profile" },
                { MultiLangKey.fdGeometryIsTooComplexText , @"Geometry is too complex to create an opening. Please select a simpler opening or a compound of 2 vertical planes." },
                { MultiLangKey.fdCaptionConvertBoundary , @"Tessellate to line" },
                { MultiLangKey.fdSetToConformText , @"The curbs' openings was not resolved to a certain geometry type." },
                { MultiLangKey.fdUnableSetRailingHostText , @"Set to conform" },
                { MultiLangKey.transactGrSetHostText , @"Set host" },
                { MultiLangKey.fdCaptionRestoreHost , @"Retry setting host" },
                { MultiLangKey.fdCaptionSkip , @"Skip" },
                { MultiLangKey.transactGrPasteCurbText , @"Paste curb" },
                { MultiLangKey.transactGrCurbSelectionText , @"Curb selection" },
                { MultiLangKey.fdRailingsTypesBecameInvalidText , @"Some found curbs ${InvalidRailings} have missing profile and it was not possible to update them. Try using default profiles." },
                { MultiLangKey.fdRailingIsDynamicallyUpdatedText , @"Curb ${InvalidRailing} is dynamically updated. To keep it in the project, please check the dialog “Dynamically Updated Curb” the next time you type-select a curb." },
                { MultiLangKey.fdCantOffsetText , @"Not possible to create an eligible curb with the offset and profile selected from the corrupt host ${SelectedCurb}" },
                { MultiLangKey.fdCantSetHostText , @"fdCantSetHostText" },
                { MultiLangKey.exceptCantAnalyseHostText , @"It was not possible to analyze the host ${ProblematicElementId}. Consider checking indicated openings." },
                { MultiLangKey.fdCurbsHostedOnMultipleCategoryText , @"Please reposition the opening ${CorruptedElementIds}. It is hosted on multiple categories (e.g. wall and floor)." },
                { MultiLangKey.fdHostGeometryIsTooComplexText , @"Host ${ProblematicElementId} cannot be analyzed." },
                { MultiLangKey.fdCaptionDetach , @"Detach" },
                { MultiLangKey.lbNewTypeNameText , @"lbNewTypeNameText" },
                { MultiLangKey.msgSelectSomeProfile , @"Please select profile." },
                { MultiLangKey.msgSetValidNameForNewType , @"Please set valid name for new type." },
                { MultiLangKey.msgNameIsAlreadyInUse , @"The profile with this name is already registered." },
                { MultiLangKey.CaptionCreateNewType , @"Curb profile" },
                { MultiLangKey.transactGrShowMessageGroupText , @"Show message" },
                { MultiLangKey.transactGrShowMessageText , @"Curb was created" }
            };

            public MultiLangManager()
            {
            }
        
            /// <summary>
            /// Called once at startup; whatever the folder search returns is combined with the file
            /// name and passed to MultiLan.
            /// </summary>
            public void Init()
            {
                var resourceFolder = GetResourceLocation();
                _multiLan = new MultiLan.MultiLan(Path.Combine(resourceFolder, "Translations.csv"));
            }

            /// <summary>
            /// Builds a fresh BitmapImage from the configured icon's UriSource instead of returning
            /// the configured object itself. Any exception, including one caused by no icon being
            /// configured, yields null.
            /// </summary>
            public ImageSource GetIcon()
            {
                try
                {
                    var prevIcon = MultiLan.ResourceConfigurator.Icon;
                    var bitmap = new BitmapImage();
                    // BitmapImage requires properties such as UriSource to be set between
                    // BeginInit and EndInit.
                    bitmap.BeginInit();
                    bitmap.UriSource = prevIcon.UriSource;
                    bitmap.EndInit();

                    return bitmap;
                }
                catch
                {
                    return null;
                }
            }

            /// <summary>
            /// Walks up from the assembly's folder, checking at most ten levels, for a directory
            /// named exactly PasteCurb. Example: assembly in ...\Addins\PasteCurb\bin\x64. The
            /// first pass sees x64 and moves up, the second sees bin and moves up, and the third
            /// sees PasteCurb and returns ...\Addins\PasteCurb\Lang.
            /// </summary>
            private string GetResourceLocation()
            {
                var executingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var pastecurbFolder = "PasteCurb";
                var maxParentFolderDepth = 10;
                for (var i = 0; i < maxParentFolderDepth; i++)
                {
                    var folder = Path.GetFileName(executingDirectory);
                    // At a drive root GetFileName gives no name, which ends the search without a
                    // result.
                    if (string.IsNullOrWhiteSpace(folder))
                    {
                        return string.Empty;
                    }

                    // Equals without a comparer is ordinal and case-sensitive, so a folder named
                    // pastecurb does not match.
                    if (!folder.Equals(pastecurbFolder))
                    {
                        // At the root GetParent returns null, and the null-conditional turns that
                        // into a null path, which the next check catches.
                        executingDirectory = Directory.GetParent(executingDirectory)?.FullName;
                        if (string.IsNullOrWhiteSpace(executingDirectory))
                        {
                            return string.Empty;
                        }
                    }
                    else
                    {
                        return Path.Combine(executingDirectory, @"Lang");
                    }
                }

                // Reached when ten levels have been checked without finding a match.
                return string.Empty;
            }

            /// <summary>
            /// Looks up by the enum member's name, so MultiLangKey.btnCreateText asks the table for
            /// "btnCreateText". A null, empty or whitespace answer falls through to the built-in
            /// default, which here would be "Create".
            /// </summary>
            public string Translate2(MultiLangKey multiLanKey)
            {
                var translated = _multiLan?.Translate(multiLanKey.ToString());
                if (!string.IsNullOrWhiteSpace(translated))
                {
                    return translated;
                }

                return GetDefaultValue(multiLanKey);
            }
        
            private string GetDefaultValue(MultiLangKey multiLangKey)
            {
                // Unknown keys give an empty string, never null.
                if (!_fakeTranslator.ContainsKey(multiLangKey))
                {
                    return string.Empty;
                }

                return _fakeTranslator[multiLangKey];
            }
    }
}
