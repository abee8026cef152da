namespace AlignmentCreator.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class lang
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal lang()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                bool isUninitialized = resourceMan == null;
                global::System.Resources.ResourceManager manager;
                if (isUninitialized)
                {
                    manager = new global::System.Resources.ResourceManager(StringTable.bff(-1649603788), typeof(lang).Assembly);
                    resourceMan = manager;
                }
                global::System.Resources.ResourceManager result = resourceMan;
                return result;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                global::System.Globalization.CultureInfo culture = resourceCulture;
                return culture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static string bNewCrossSection
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603821), resourceCulture);
                return text;
            }
        }

        public static string btnClothoidSettings
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604677), resourceCulture);
                return text;
            }
        }

        public static string buttonContentApplyDrape
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603830), resourceCulture);
                return text;
            }
        }

        public static string buttonContentCancel
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603736), resourceCulture);
                return text;
            }
        }

        public static string buttonContentCreateNew
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603774), resourceCulture);
                return text;
            }
        }

        public static string buttonContentDrapeOnSurface
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603673), resourceCulture);
                return text;
            }
        }

        public static string buttonContentFilter
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603711), resourceCulture);
                return text;
            }
        }

        public static string buttonContentFinish
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603589), resourceCulture);
                return text;
            }
        }

        public static string buttonContentInterpolate
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603619), resourceCulture);
                return text;
            }
        }

        public static string buttonContentOk
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604548), resourceCulture);
                return text;
            }
        }

        public static string buttonContentPreview
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604566), resourceCulture);
                return text;
            }
        }

        public static string buttonContentSettings
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604595), resourceCulture);
                return text;
            }
        }

        public static string buttonEditCrossSection
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604511), resourceCulture);
                return text;
            }
        }

        public static string cbMaintainTransitionShape
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604538), resourceCulture);
                return text;
            }
        }

        public static string cmbItemAlignToEdge
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649601868), resourceCulture);
                return text;
            }
        }

        public static string cmbItemBreakPoint
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649601949), resourceCulture);
                return text;
            }
        }

        public static string cmbItemCrossSlope
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602022), resourceCulture);
                return text;
            }
        }

        public static string complicatedProfilesFailureText
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649593716), resourceCulture);
                return text;
            }
        }

        public static string contextMenuAddControlPoint
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604442), resourceCulture);
                return text;
            }
        }

        public static string contextMenuAddVertex
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604473), resourceCulture);
                return text;
            }
        }

        public static string contextMenuRemoveControlPoint
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604358), resourceCulture);
                return text;
            }
        }

        public static string contextMenuRemoveVertex
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604410), resourceCulture);
                return text;
            }
        }

        public static string crossSectionModeCreateNewCrossSectionText
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649600340), resourceCulture);
                return text;
            }
        }

        public static string crossSectionModeDefaultMainText
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649600260), resourceCulture);
                return text;
            }
        }

        public static string labelBaseLevel
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604316), resourceCulture);
                return text;
            }
        }

        public static string labelFamilyType
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604335), resourceCulture);
                return text;
            }
        }

        public static string msgAddArc
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649596730), resourceCulture);
                return text;
            }
        }

        public static string msgAddControlPoint
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649598329), resourceCulture);
                return text;
            }
        }

        public static string msgAddCrossSection
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649597988), resourceCulture);
                return text;
            }
        }

        public static string msgAddLine
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649596715), resourceCulture);
                return text;
            }
        }

        public static string msgAddTangentArc
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649596618), resourceCulture);
                return text;
            }
        }

        public static string msgAddVertexPoint
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649598284), resourceCulture);
                return text;
            }
        }

        public static string msgAlignment
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604876), resourceCulture);
                return text;
            }
        }

        public static string msgAlignmentDoesNotContainReferenceSurface
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649593575), resourceCulture);
                return text;
            }
        }

        public static string msgAlignmentWithTheSameNameAlreadyExists
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604923), resourceCulture);
                return text;
            }
        }

        public static string msgAxisX
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649593178), resourceCulture);
                return text;
            }
        }

        public static string msgAxisY
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649593195), resourceCulture);
                return text;
            }
        }

        public static string msgAxisZ
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649593212), resourceCulture);
                return text;
            }
        }

        public static string msgBasePoint
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602157), resourceCulture);
                return text;
            }
        }

        public static string msgBaseVertex
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649593244), resourceCulture);
                return text;
            }
        }

        public static string msgCancel
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649599603), resourceCulture);
                return text;
            }
        }

        public static string msgChangeAssociatedCurve
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649596774), resourceCulture);
                return text;
            }
        }

        public static string msgClosingWithoutChanges
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649605085), resourceCulture);
                return text;
            }
        }

        public static string msgControlLine
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649591204), resourceCulture);
                return text;
            }
        }

        public static string msgControlPoint
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649593321), resourceCulture);
                return text;
            }
        }

        public static string msgControlPointAlreadyExistsAtThisLocation
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649591152), resourceCulture);
                return text;
            }
        }

        public static string msgControlPointElevation
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649598182), resourceCulture);
                return text;
            }
        }

        public static string msgControlPointRadius
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649598087), resourceCulture);
                return text;
            }
        }

        public static string msgCreationToposolidFailed
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649594965), resourceCulture);
                return text;
            }
        }

        public static string msgCrossSection
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649592142), resourceCulture);
                return text;
            }
        }

        public static string msgCrossSectionAlreadyExistsAtThisStation
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649592299), resourceCulture);
                return text;
            }
        }

        public static string msgCrossSectionCannotBeTransferred
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604337), resourceCulture);
                return text;
            }
        }

        public static string msgCrossSectionProfile
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649596860), resourceCulture);
                return text;
            }
        }

        public static string msgCrossSectionSlope
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649596831), resourceCulture);
                return text;
            }
        }

        public static string msgCrossSectionStation
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649596887), resourceCulture);
                return text;
            }
        }

        public static string msgCrossSectionWidth
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649596914), resourceCulture);
                return text;
            }
        }

        public static string msgDrape
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649598395), resourceCulture);
                return text;
            }
        }

        public static string msgEditCrossSectionProfile
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649596743), resourceCulture);
                return text;
            }
        }

        public static string msgEditSketch
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649596679), resourceCulture);
                return text;
            }
        }

        public static string msgEndpoint
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649590753), resourceCulture);
                return text;
            }
        }

        public static string msgExtractTopography
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649595136), resourceCulture);
                return text;
            }
        }

        public static string msgFailedCreateCrossProfile
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649591473), resourceCulture);
                return text;
            }
        }

        public static string msgFlipAlignment
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649598351), resourceCulture);
                return text;
            }
        }

        public static string msgInternalOrigin
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602375), resourceCulture);
                return text;
            }
        }

        public static string msgInterpolate
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649598360), resourceCulture);
                return text;
            }
        }

        public static string msgInterpolateSegments
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649598054), resourceCulture);
                return text;
            }
        }

        public static string msgInterpolateVertices
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649597953), resourceCulture);
                return text;
            }
        }

        public static string msgInvalidAlignmentName
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604889), resourceCulture);
                return text;
            }
        }

        public static string msgItIsNotPossibleToAddControlPointAtThisLocation
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649591071), resourceCulture);
                return text;
            }
        }

        public static string msgItIsNotPossibleToAddVertexPointAtThisLocation
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649590288), resourceCulture);
                return text;
            }
        }

        public static string msgLeaveTheProfilePositionWithoutChanges
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649591740), resourceCulture);
                return text;
            }
        }

        public static string msgMoveControlPoint
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649598115), resourceCulture);
                return text;
            }
        }

        public static string msgMoveControlPointToTheEdgeElevation
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649591752), resourceCulture);
                return text;
            }
        }

        public static string msgMoveEdgeProfileToTheElevationOfTheControlPoint
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649591796), resourceCulture);
                return text;
            }
        }

        public static string msgMoveSegment
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649598025), resourceCulture);
                return text;
            }
        }

        public static string msgOtherCrossSectionAlreadyExistsAtThisStation
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649601704), resourceCulture);
                return text;
            }
        }

        public static string msgRemoveControlPoint
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649598216), resourceCulture);
                return text;
            }
        }

        public static string msgRemoveCrossSection
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649596875), resourceCulture);
                return text;
            }
        }

        public static string msgRemoveVertexPoint
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649598292), resourceCulture);
                return text;
            }
        }

        public static string msgSegment
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649597716), resourceCulture);
                return text;
            }
        }

        public static string msgSegmentSlope
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649598036), resourceCulture);
                return text;
            }
        }

        public static string msgSelectAlignment
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649593568), resourceCulture);
                return text;
            }
        }

        public static string msgSelectAlignmentElements
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649592445), resourceCulture);
                return text;
            }
        }

        public static string msgSelectAlignmentEndpoint
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649590775), resourceCulture);
                return text;
            }
        }

        public static string msgSelectControlPointToRemove
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649590948), resourceCulture);
                return text;
            }
        }

        public static string msgSelectControlPointVertexOrSegment
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649592392), resourceCulture);
                return text;
            }
        }

        public static string msgSelectCrossSection
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649591445), resourceCulture);
                return text;
            }
        }

        public static string msgSelectDrawingTool
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649591845), resourceCulture);
                return text;
            }
        }

        public static string msgSelectedEdgeIsTooFarFromControlPointElevation
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649592863), resourceCulture);
                return text;
            }
        }

        public static string msgSelectEdge
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649591637), resourceCulture);
                return text;
            }
        }

        public static string msgSelectNewControlPointPosition
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649591223), resourceCulture);
                return text;
            }
        }

        public static string msgSelectNewCrossSectionPosition
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649591346), resourceCulture);
                return text;
            }
        }

        public static string msgSelectNewVertexPosition
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649590457), resourceCulture);
                return text;
            }
        }

        public static string msgSelectPoint
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649591913), resourceCulture);
                return text;
            }
        }

        public static string msgSelectTool
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649597847), resourceCulture);
                return text;
            }
        }

        public static string msgSelectTopography
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649592020), resourceCulture);
                return text;
            }
        }

        public static string msgSelectVertexToRemove
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649590321), resourceCulture);
                return text;
            }
        }

        public static string msgSurveyPoint
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602162), resourceCulture);
                return text;
            }
        }

        public static string msgTheDocumentDoesNotContainLevels
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649593633), resourceCulture);
                return text;
            }
        }

        public static string msgTheStationIsOutsideTheTrajectoryAlignment
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649601643), resourceCulture);
                return text;
            }
        }

        public static string msgUserVertex
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604272), resourceCulture);
                return text;
            }
        }

        public static string msgVarious
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649597709), resourceCulture);
                return text;
            }
        }

        public static string msgVertexElevation
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649598244), resourceCulture);
                return text;
            }
        }

        public static string msgVertexHandle
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649593044), resourceCulture);
                return text;
            }
        }

        public static string msgVertexPointAlreadyExistsAtThisLocation
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649590368), resourceCulture);
                return text;
            }
        }

        public static string msgVertexRadius
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649598155), resourceCulture);
                return text;
            }
        }

        public static string msgVertexStation
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649598173), resourceCulture);
                return text;
            }
        }

        public static string refSurfacePreviewCheckBox
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604276), resourceCulture);
                return text;
            }
        }

        public static string retriangulatedGapsFailureText
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649593696), resourceCulture);
                return text;
            }
        }

        public static string selectToposolidTypeText
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604180), resourceCulture);
                return text;
            }
        }

        public static string tbAccuracy
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604222), resourceCulture);
                return text;
            }
        }

        public static string tbAlignmentName
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604109), resourceCulture);
                return text;
            }
        }

        public static string tbAlignmentSegments
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604119), resourceCulture);
                return text;
            }
        }

        public static string tbAlignmentSegmentSlope
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604157), resourceCulture);
                return text;
            }
        }

        public static string tbAnotherVertexAlreadyExistsAtThisStation
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649606528), resourceCulture);
                return text;
            }
        }

        public static string tbArc
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649592763), resourceCulture);
                return text;
            }
        }

        public static string tbArcRadius
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603039), resourceCulture);
                return text;
            }
        }

        public static string tbAssociatedCurve
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603053), resourceCulture);
                return text;
            }
        }

        public static string tbAValue
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603061), resourceCulture);
                return text;
            }
        }

        public static string tbCategory
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602950), resourceCulture);
                return text;
            }
        }

        public static string tbContolPoint
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602965), resourceCulture);
                return text;
            }
        }

        public static string tbControlPointProperties
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603001), resourceCulture);
                return text;
            }
        }

        public static string tbControlPoints
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602906), resourceCulture);
                return text;
            }
        }

        public static string tbCount
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602916), resourceCulture);
                return text;
            }
        }

        public static string tbCurveShape
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602942), resourceCulture);
                return text;
            }
        }

        public static string tbDefaultRadius
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602819), resourceCulture);
                return text;
            }
        }

        public static string tbDragAlignmentSegmentToAdjustPosition
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602837), resourceCulture);
                return text;
            }
        }

        public static string tbDragControlPoint
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602760), resourceCulture);
                return text;
            }
        }

        public static string tbElementsSelected
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602799), resourceCulture);
                return text;
            }
        }

        public static string tbElevation
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602806), resourceCulture);
                return text;
            }
        }

        public static string tbHeightOffset
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602716), resourceCulture);
                return text;
            }
        }

        public static string tbLength
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602735), resourceCulture);
                return text;
            }
        }

        public static string tbLine
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602196), resourceCulture);
                return text;
            }
        }

        public static string tbPickTopoToDrape
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602752), resourceCulture);
                return text;
            }
        }

        public static string tbProfile
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602632), resourceCulture);
                return text;
            }
        }

        public static string tbRadius
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602648), resourceCulture);
                return text;
            }
        }

        public static string tbSegment
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602657), resourceCulture);
                return text;
            }
        }

        public static string tbSelectAlignmentOrCreateNew
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602673), resourceCulture);
                return text;
            }
        }

        public static string tbSelected
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602582), resourceCulture);
                return text;
            }
        }

        public static string tbSelectedTitle
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649602597), resourceCulture);
                return text;
            }
        }

        public static string tbSlope
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603535), resourceCulture);
                return text;
            }
        }

        public static string tbSpiral
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603545), resourceCulture);
                return text;
            }
        }

        public static string tbSpiralIn
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603562), resourceCulture);
                return text;
            }
        }

        public static string tbSpiralOut
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603577), resourceCulture);
                return text;
            }
        }

        public static string tbStation
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603471), resourceCulture);
                return text;
            }
        }

        public static string tbTangentEndArc
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603487), resourceCulture);
                return text;
            }
        }

        public static string tbTheStationOutsideTrajectoryAlignment
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649606477), resourceCulture);
                return text;
            }
        }

        public static string tbType
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603489), resourceCulture);
                return text;
            }
        }

        public static string tbUseFilterSpecifyYourChoice
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603508), resourceCulture);
                return text;
            }
        }

        public static string tbVarious
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649592655), resourceCulture);
                return text;
            }
        }

        public static string tbVertex
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603409), resourceCulture);
                return text;
            }
        }

        public static string tbVertexProperties
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603426), resourceCulture);
                return text;
            }
        }

        public static string tbVerticalCurve
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603337), resourceCulture);
                return text;
            }
        }

        public static string tbVertices
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603347), resourceCulture);
                return text;
            }
        }

        public static string tbWidth
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603362), resourceCulture);
                return text;
            }
        }

        public static string tdTitle
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649593623), resourceCulture);
                return text;
            }
        }

        public static string textAlignment
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603380), resourceCulture);
                return text;
            }
        }

        public static string textCrossSections
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603272), resourceCulture);
                return text;
            }
        }

        public static string textNewAlignment
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603312), resourceCulture);
                return text;
            }
        }

        public static string titleAlignmentTools
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649593835), resourceCulture);
                return text;
            }
        }

        public static string titleCreateNewAlignment
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649604970), resourceCulture);
                return text;
            }
        }

        public static string titleFilter
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649605593), resourceCulture);
                return text;
            }
        }

        public static string titleGenerateToposolid
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649605325), resourceCulture);
                return text;
            }
        }

        public static string titleProgressWindow
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649605444), resourceCulture);
                return text;
            }
        }

        public static string tooltipCrossSectionProfile
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603313), resourceCulture);
                return text;
            }
        }

        public static string tooltipCrossSectionProfileExtended
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603224), resourceCulture);
                return text;
            }
        }

        public static string tooltipDefineCrossSectionWidth
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603151), resourceCulture);
                return text;
            }
        }

        public static string tooltipDefineLateralSlopeOfTheCrossSection
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603170), resourceCulture);
                return text;
            }
        }

        public static string tooltipDefineTransitionCurveBetweenTwoLines
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649603089), resourceCulture);
                return text;
            }
        }

        public static string tooltipDrape
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649577415), resourceCulture);
                return text;
            }
        }

        public static string tooltipEditAlignment
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649577452), resourceCulture);
                return text;
            }
        }

        public static string tooltipExpandedView
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649577457), resourceCulture);
                return text;
            }
        }

        public static string tooltipFlipAlignment
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649577375), resourceCulture);
                return text;
            }
        }

        public static string tooltipInterpolateSlope
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649577404), resourceCulture);
                return text;
            }
        }

        public static string tooltipRebuildReferenceSurface
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649577286), resourceCulture);
                return text;
            }
        }

        public static string tooltipTransitionArcRadiusBetweenTwoLines
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649577337), resourceCulture);
                return text;
            }
        }

        public static string tooltipUnifySlopeBetweenFirstAndLastAlignmentStations
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649577257), resourceCulture);
                return text;
            }
        }

        public static string totalLengthText
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649577173), resourceCulture);
                return text;
            }
        }

        public static string widthOfSelectedProfileText
        {
            get
            {
                string text = ResourceManager.GetString(StringTable.bff(-1649577215), resourceCulture);
                return text;
            }
        }
    }
}
