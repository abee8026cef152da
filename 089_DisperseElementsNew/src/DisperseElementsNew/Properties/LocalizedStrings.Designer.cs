using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace DisperseElementsNew.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode]
    public class LocalizedStrings
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal LocalizedStrings()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager(ConstantPool.adp(469148497), typeof(LocalizedStrings).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string btnAddElement
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148506), resourceCulture); }
        }

        public static string btnApply
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148494), resourceCulture); }
        }

        public static string btnApplySelectionText
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469150533), resourceCulture); }
        }

        public static string btnCalculatePreview
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148543), resourceCulture); }
        }

        public static string btnCancel
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148441), resourceCulture); }
        }

        public static string btnCreateNew
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148425), resourceCulture); }
        }

        public static string btnEditArea
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469150654), resourceCulture); }
        }

        public static string btnEditAssembly
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148474), resourceCulture); }
        }

        public static string btnGetFrom
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147856), resourceCulture); }
        }

        public static string btnNext
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147843), resourceCulture); }
        }

        public static string btnOk
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147889), resourceCulture); }
        }

        public static string btnPickOnScreen
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147901), resourceCulture); }
        }

        public static string btnRemove
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147795), resourceCulture); }
        }

        public static string btnResetList
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147779), resourceCulture); }
        }

        public static string btnResetPlantingGroup
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147828), resourceCulture); }
        }

        public static string btnSelectPlantingGroup
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469151543), resourceCulture); }
        }

        public static string btnTryAgain
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147728), resourceCulture); }
        }

        public static string captionAreaScatter
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469155473), resourceCulture); }
        }

        public static string captionScatterMultilpleFamilies
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469150818), resourceCulture); }
        }

        public static string cbAllowVerticalFaces
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147714), resourceCulture); }
        }

        public static string cbAltogether
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147775), resourceCulture); }
        }

        public static string cbDense
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469149868), resourceCulture); }
        }

        public static string cbFromGridSettings
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147664), resourceCulture); }
        }

        public static string cbHighlight
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147659), resourceCulture); }
        }

        public static string cbRandom
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469149786), resourceCulture); }
        }

        public static string cbRectangular
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469149831), resourceCulture); }
        }

        public static string cbTriangular
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469149883), resourceCulture); }
        }

        public static string ChangeAreaText
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147709), resourceCulture); }
        }

        public static string cmbPlantingArea
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469149640), resourceCulture); }
        }

        public static string dgtcCoverage
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148112), resourceCulture); }
        }

        public static string dgtcNoOverlap
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148101), resourceCulture); }
        }

        public static string dgtcRatio
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148153), resourceCulture); }
        }

        public static string dgtcSelectElementToScatter
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148137), resourceCulture); }
        }

        public static string fdCantCreateAssembly
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148621), resourceCulture); }
        }

        public static string fdCantSelect
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469153719), resourceCulture); }
        }

        public static string fdCaptionCombineAnyway
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148646), resourceCulture); }
        }

        public static string fdSelectedLevelWasDeleted
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469153781), resourceCulture); }
        }

        public static string fdSelectedScatterWasDeleted
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469153685), resourceCulture); }
        }

        public static string filterSelectAdvanced
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469151282), resourceCulture); }
        }

        public static string filterSelectFamilyInstance
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148746), resourceCulture); }
        }

        public static string gbLevel
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148040), resourceCulture); }
        }

        public static string gbPlantingGroup
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148086), resourceCulture); }
        }

        public static string gbScatterHostSelection
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148076), resourceCulture); }
        }

        public static string gbScatterSelection
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147979), resourceCulture); }
        }

        public static string gbScatterSettings
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148002), resourceCulture); }
        }

        public static string lbAdvancedSelection
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148381), resourceCulture); }
        }

        public static string lbAreaScatterGroup
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147930), resourceCulture); }
        }

        public static string lbCancel
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147957), resourceCulture); }
        }

        public static string lbCombineElements
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147938), resourceCulture); }
        }

        public static string lbFindMyHost
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147354), resourceCulture); }
        }

        public static string lbFinishScatter
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147343), resourceCulture); }
        }

        public static string lbIrregularMethod
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147365), resourceCulture); }
        }

        public static string lbLengthDistance
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147293), resourceCulture); }
        }

        public static string lbNumberOfElements
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147314), resourceCulture); }
        }

        public static string lbOffsetFromLevel
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147309), resourceCulture); }
        }

        public static string lbOffsetInsideBoundary
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147205), resourceCulture); }
        }

        public static string lbPatternAngle
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147232), resourceCulture); }
        }

        public static string lbPickOnScreen
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147159), resourceCulture); }
        }

        public static string lbPlacementLevel
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147146), resourceCulture); }
        }

        public static string lbPlaceOnBoundary
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147171), resourceCulture); }
        }

        public static string lbRandomizing
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147611), resourceCulture); }
        }

        public static string lbRandomRotation
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147599), resourceCulture); }
        }

        public static string lbSetAngle
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147620), resourceCulture); }
        }

        public static string lbTriangleGrid
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147543), resourceCulture); }
        }

        public static string lbViewRangeElevation
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147530), resourceCulture); }
        }

        public static string lbWidthDistance
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147559), resourceCulture); }
        }

        public static string mainTextSelectSurface
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469153932), resourceCulture); }
        }

        public static string msgAllHostsOfSelectedGroupDoesntExist
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469153286), resourceCulture); }
        }

        public static string msgCurrentDocumentDoesNotContainMatchingFamiliesForAreaScatter
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469155464), resourceCulture); }
        }

        public static string msgSelectedGroupWasChanged
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469153746), resourceCulture); }
        }

        public static string msgSomeHostsOfSelectedGroupDoesntExist
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469153403), resourceCulture); }
        }

        public static string msgSomeSelectedHostsHavePlantingAreaSettings
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148781), resourceCulture); }
        }

        public static string msgTheDocumentDoesNotContainAreaScatterGroups
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469150313), resourceCulture); }
        }

        public static string msgTheDocumentDoesNotContainLevels
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469155407), resourceCulture); }
        }

        public static string msgThereAreUnappliedChanges
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148734), resourceCulture); }
        }

        public static string randomModeMessage
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148922), resourceCulture); }
        }

        public static string rbSelectScatterGroup
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469154575), resourceCulture); }
        }

        public static string rbSelectSurface
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147485), resourceCulture); }
        }

        public static string SurfaceElevationText
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148946), resourceCulture); }
        }

        public static string tbAssociatedPlantingGroup
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147507), resourceCulture); }
        }

        public static string tbAutomaticallyRebuildScatter
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147411), resourceCulture); }
        }

        public static string tbEstimatedNumber
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147447), resourceCulture); }
        }

        public static string tbItems
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469149051), resourceCulture); }
        }

        public static string tbMainText
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469154600), resourceCulture); }
        }

        public static string tbMixList
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469147439), resourceCulture); }
        }

        public static string tbNoOverlap
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469146847), resourceCulture); }
        }

        public static string tbPlacementMethod
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469146865), resourceCulture); }
        }

        public static string tbPreview
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469149014), resourceCulture); }
        }

        public static string tbPreviewHistory
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469146857), resourceCulture); }
        }

        public static string tbSelectFamily
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148759), resourceCulture); }
        }

        public static string tdAddAllFamiliesFromAssemblyToList
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469151639), resourceCulture); }
        }

        public static string tdAddSelectedFamilyToList
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469151735), resourceCulture); }
        }

        public static string tdCaptionError
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469151995), resourceCulture); }
        }

        public static string tdException
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469151982), resourceCulture); }
        }

        public static string tdInstanceIsMemberExistingScatter
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469151279), resourceCulture); }
        }

        public static string tdReplaceListWithFamiliesFromAssembly
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469151678), resourceCulture); }
        }

        public static string tdTheDocumentDoesNotContainPlantingGroups
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469151330), resourceCulture); }
        }

        public static string textDoNotShowMessageAgain
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469148855), resourceCulture); }
        }

        public static string titleEnvironment
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469146782), resourceCulture); }
        }

        public static string tooltipPickOnScreen
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469146807), resourceCulture); }
        }

        public static string transactAlignToSurface
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469146705), resourceCulture); }
        }

        public static string transactGrAreaScatter
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469146700), resourceCulture); }
        }

        public static string transactGrCalculateNumberOfPoints
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469146728), resourceCulture); }
        }

        public static string transactGrSelectHost
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469153939), resourceCulture); }
        }

        public static string txbNone
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469151447), resourceCulture); }
        }

        public static string txGroupUpdateAreaScatterGroups
        {
            get { return ResourceManager.GetString(ConstantPool.adp(469155661), resourceCulture); }
        }
    }
}
