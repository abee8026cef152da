namespace AlignmentCreator.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class LocalizedStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LocalizedStrings() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AlignmentCreator.Properties.lang", typeof(LocalizedStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ResourceManager с помощью этого класса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string bNewCrossSection {
            get {
                return ResourceManager.GetString("bNewCrossSection", resourceCulture);
            }
        }
        
        public static string btnClothoidSettings {
            get {
                return ResourceManager.GetString("btnClothoidSettings", resourceCulture);
            }
        }
        
        public static string buttonContentApplyDrape {
            get {
                return ResourceManager.GetString("buttonContentApplyDrape", resourceCulture);
            }
        }
        
        public static string buttonContentCancel {
            get {
                return ResourceManager.GetString("buttonContentCancel", resourceCulture);
            }
        }
        
        public static string buttonContentCreateNew {
            get {
                return ResourceManager.GetString("buttonContentCreateNew", resourceCulture);
            }
        }
        
        public static string buttonContentDrapeOnSurface {
            get {
                return ResourceManager.GetString("buttonContentDrapeOnSurface", resourceCulture);
            }
        }
        
        public static string buttonContentFilter {
            get {
                return ResourceManager.GetString("buttonContentFilter", resourceCulture);
            }
        }
        
        public static string buttonContentFinish {
            get {
                return ResourceManager.GetString("buttonContentFinish", resourceCulture);
            }
        }
        
        public static string buttonContentInterpolate {
            get {
                return ResourceManager.GetString("buttonContentInterpolate", resourceCulture);
            }
        }
        
        public static string buttonContentOk {
            get {
                return ResourceManager.GetString("buttonContentOk", resourceCulture);
            }
        }
        
        public static string buttonContentPreview {
            get {
                return ResourceManager.GetString("buttonContentPreview", resourceCulture);
            }
        }
        
        public static string buttonContentSettings {
            get {
                return ResourceManager.GetString("buttonContentSettings", resourceCulture);
            }
        }
        
        public static string buttonEditCrossSection {
            get {
                return ResourceManager.GetString("buttonEditCrossSection", resourceCulture);
            }
        }
        
        public static string cbMaintainTransitionShape {
            get {
                return ResourceManager.GetString("cbMaintainTransitionShape", resourceCulture);
            }
        }
        
        public static string cmbItemAlignToEdge {
            get {
                return ResourceManager.GetString("cmbItemAlignToEdge", resourceCulture);
            }
        }
        
        public static string cmbItemBreakPoint {
            get {
                return ResourceManager.GetString("cmbItemBreakPoint", resourceCulture);
            }
        }
        
        public static string cmbItemCrossSlope {
            get {
                return ResourceManager.GetString("cmbItemCrossSlope", resourceCulture);
            }
        }
        
        public static string complicatedProfilesFailureText {
            get {
                return ResourceManager.GetString("complicatedProfilesFailureText", resourceCulture);
            }
        }
        
        public static string contextMenuAddControlPoint {
            get {
                return ResourceManager.GetString("contextMenuAddControlPoint", resourceCulture);
            }
        }
        
        public static string contextMenuAddVertex {
            get {
                return ResourceManager.GetString("contextMenuAddVertex", resourceCulture);
            }
        }
        
        public static string contextMenuRemoveControlPoint {
            get {
                return ResourceManager.GetString("contextMenuRemoveControlPoint", resourceCulture);
            }
        }
        
        public static string contextMenuRemoveVertex {
            get {
                return ResourceManager.GetString("contextMenuRemoveVertex", resourceCulture);
            }
        }
        
        public static string crossSectionModeCreateNewCrossSectionText {
            get {
                return ResourceManager.GetString("crossSectionModeCreateNewCrossSectionText", resourceCulture);
            }
        }
        
        public static string crossSectionModeDefaultMainText {
            get {
                return ResourceManager.GetString("crossSectionModeDefaultMainText", resourceCulture);
            }
        }
        
        public static string labelBaseLevel {
            get {
                return ResourceManager.GetString("labelBaseLevel", resourceCulture);
            }
        }
        
        public static string labelFamilyType {
            get {
                return ResourceManager.GetString("labelFamilyType", resourceCulture);
            }
        }
        
        public static string msgAddArc {
            get {
                return ResourceManager.GetString("msgAddArc", resourceCulture);
            }
        }
        
        public static string msgAddControlPoint {
            get {
                return ResourceManager.GetString("msgAddControlPoint", resourceCulture);
            }
        }
        
        public static string msgAddCrossSection {
            get {
                return ResourceManager.GetString("msgAddCrossSection", resourceCulture);
            }
        }
        
        public static string msgAddLine {
            get {
                return ResourceManager.GetString("msgAddLine", resourceCulture);
            }
        }
        
        public static string msgAddTangentArc {
            get {
                return ResourceManager.GetString("msgAddTangentArc", resourceCulture);
            }
        }
        
        public static string msgAddVertexPoint {
            get {
                return ResourceManager.GetString("msgAddVertexPoint", resourceCulture);
            }
        }
        
        public static string msgAlignment {
            get {
                return ResourceManager.GetString("msgAlignment", resourceCulture);
            }
        }
        
        public static string msgAlignmentDoesNotContainReferenceSurface {
            get {
                return ResourceManager.GetString("msgAlignmentDoesNotContainReferenceSurface", resourceCulture);
            }
        }
        
        public static string msgAlignmentWithTheSameNameAlreadyExists {
            get {
                return ResourceManager.GetString("msgAlignmentWithTheSameNameAlreadyExists", resourceCulture);
            }
        }
        
        public static string msgAxisX {
            get {
                return ResourceManager.GetString("msgAxisX", resourceCulture);
            }
        }
        
        public static string msgAxisY {
            get {
                return ResourceManager.GetString("msgAxisY", resourceCulture);
            }
        }
        
        public static string msgAxisZ {
            get {
                return ResourceManager.GetString("msgAxisZ", resourceCulture);
            }
        }
        
        public static string msgBasePoint {
            get {
                return ResourceManager.GetString("msgBasePoint", resourceCulture);
            }
        }
        
        public static string msgBaseVertex {
            get {
                return ResourceManager.GetString("msgBaseVertex", resourceCulture);
            }
        }
        
        public static string msgCancel {
            get {
                return ResourceManager.GetString("msgCancel", resourceCulture);
            }
        }
        
        public static string msgChangeAssociatedCurve {
            get {
                return ResourceManager.GetString("msgChangeAssociatedCurve", resourceCulture);
            }
        }
        
        public static string msgClosingWithoutChanges {
            get {
                return ResourceManager.GetString("msgClosingWithoutChanges", resourceCulture);
            }
        }
        
        public static string msgControlLine {
            get {
                return ResourceManager.GetString("msgControlLine", resourceCulture);
            }
        }
        
        public static string msgControlPoint {
            get {
                return ResourceManager.GetString("msgControlPoint", resourceCulture);
            }
        }
        
        public static string msgControlPointAlreadyExistsAtThisLocation {
            get {
                return ResourceManager.GetString("msgControlPointAlreadyExistsAtThisLocation", resourceCulture);
            }
        }
        
        public static string msgControlPointElevation {
            get {
                return ResourceManager.GetString("msgControlPointElevation", resourceCulture);
            }
        }
        
        public static string msgControlPointRadius {
            get {
                return ResourceManager.GetString("msgControlPointRadius", resourceCulture);
            }
        }
        
        public static string msgCreationToposolidFailed {
            get {
                return ResourceManager.GetString("msgCreationToposolidFailed", resourceCulture);
            }
        }
        
        public static string msgCrossSection {
            get {
                return ResourceManager.GetString("msgCrossSection", resourceCulture);
            }
        }
        
        public static string msgCrossSectionAlreadyExistsAtThisStation {
            get {
                return ResourceManager.GetString("msgCrossSectionAlreadyExistsAtThisStation", resourceCulture);
            }
        }
        
        public static string msgCrossSectionCannotBeTransferred {
            get {
                return ResourceManager.GetString("msgCrossSectionCannotBeTransferred", resourceCulture);
            }
        }
        
        public static string msgCrossSectionProfile {
            get {
                return ResourceManager.GetString("msgCrossSectionProfile", resourceCulture);
            }
        }
        
        public static string msgCrossSectionSlope {
            get {
                return ResourceManager.GetString("msgCrossSectionSlope", resourceCulture);
            }
        }
        
        public static string msgCrossSectionStation {
            get {
                return ResourceManager.GetString("msgCrossSectionStation", resourceCulture);
            }
        }
        
        public static string msgCrossSectionWidth {
            get {
                return ResourceManager.GetString("msgCrossSectionWidth", resourceCulture);
            }
        }
        
        public static string msgDrape {
            get {
                return ResourceManager.GetString("msgDrape", resourceCulture);
            }
        }
        
        public static string msgEditCrossSectionProfile {
            get {
                return ResourceManager.GetString("msgEditCrossSectionProfile", resourceCulture);
            }
        }
        
        public static string msgEditSketch {
            get {
                return ResourceManager.GetString("msgEditSketch", resourceCulture);
            }
        }
        
        public static string msgEndpoint {
            get {
                return ResourceManager.GetString("msgEndpoint", resourceCulture);
            }
        }
        
        public static string msgExtractTopography {
            get {
                return ResourceManager.GetString("msgExtractTopography", resourceCulture);
            }
        }
        
        public static string msgFailedCreateCrossProfile {
            get {
                return ResourceManager.GetString("msgFailedCreateCrossProfile", resourceCulture);
            }
        }
        
        public static string msgFlipAlignment {
            get {
                return ResourceManager.GetString("msgFlipAlignment", resourceCulture);
            }
        }
        
        public static string msgInternalOrigin {
            get {
                return ResourceManager.GetString("msgInternalOrigin", resourceCulture);
            }
        }
        
        public static string msgInterpolate {
            get {
                return ResourceManager.GetString("msgInterpolate", resourceCulture);
            }
        }
        
        public static string msgInterpolateSegments {
            get {
                return ResourceManager.GetString("msgInterpolateSegments", resourceCulture);
            }
        }
        
        public static string msgInterpolateVertices {
            get {
                return ResourceManager.GetString("msgInterpolateVertices", resourceCulture);
            }
        }
        
        public static string msgInvalidAlignmentName {
            get {
                return ResourceManager.GetString("msgInvalidAlignmentName", resourceCulture);
            }
        }
        
        public static string msgItIsNotPossibleToAddControlPointAtThisLocation {
            get {
                return ResourceManager.GetString("msgItIsNotPossibleToAddControlPointAtThisLocation", resourceCulture);
            }
        }
        
        public static string msgItIsNotPossibleToAddVertexPointAtThisLocation {
            get {
                return ResourceManager.GetString("msgItIsNotPossibleToAddVertexPointAtThisLocation", resourceCulture);
            }
        }
        
        public static string msgLeaveTheProfilePositionWithoutChanges {
            get {
                return ResourceManager.GetString("msgLeaveTheProfilePositionWithoutChanges", resourceCulture);
            }
        }
        
        public static string msgMoveControlPoint {
            get {
                return ResourceManager.GetString("msgMoveControlPoint", resourceCulture);
            }
        }
        
        public static string msgMoveControlPointToTheEdgeElevation {
            get {
                return ResourceManager.GetString("msgMoveControlPointToTheEdgeElevation", resourceCulture);
            }
        }
        
        public static string msgMoveEdgeProfileToTheElevationOfTheControlPoint {
            get {
                return ResourceManager.GetString("msgMoveEdgeProfileToTheElevationOfTheControlPoint", resourceCulture);
            }
        }
        
        public static string msgMoveSegment {
            get {
                return ResourceManager.GetString("msgMoveSegment", resourceCulture);
            }
        }
        
        public static string msgOtherCrossSectionAlreadyExistsAtThisStation {
            get {
                return ResourceManager.GetString("msgOtherCrossSectionAlreadyExistsAtThisStation", resourceCulture);
            }
        }
        
        public static string msgRemoveControlPoint {
            get {
                return ResourceManager.GetString("msgRemoveControlPoint", resourceCulture);
            }
        }
        
        public static string msgRemoveCrossSection {
            get {
                return ResourceManager.GetString("msgRemoveCrossSection", resourceCulture);
            }
        }
        
        public static string msgRemoveVertexPoint {
            get {
                return ResourceManager.GetString("msgRemoveVertexPoint", resourceCulture);
            }
        }
        
        public static string msgSegment {
            get {
                return ResourceManager.GetString("msgSegment", resourceCulture);
            }
        }
        
        public static string msgSegmentSlope {
            get {
                return ResourceManager.GetString("msgSegmentSlope", resourceCulture);
            }
        }
        
        public static string msgSelectAlignment {
            get {
                return ResourceManager.GetString("msgSelectAlignment", resourceCulture);
            }
        }
        
        public static string msgSelectAlignmentElements {
            get {
                return ResourceManager.GetString("msgSelectAlignmentElements", resourceCulture);
            }
        }
        
        public static string msgSelectAlignmentEndpoint {
            get {
                return ResourceManager.GetString("msgSelectAlignmentEndpoint", resourceCulture);
            }
        }
        
        public static string msgSelectControlPointToRemove {
            get {
                return ResourceManager.GetString("msgSelectControlPointToRemove", resourceCulture);
            }
        }
        
        public static string msgSelectControlPointVertexOrSegment {
            get {
                return ResourceManager.GetString("msgSelectControlPointVertexOrSegment", resourceCulture);
            }
        }
        
        public static string msgSelectCrossSection {
            get {
                return ResourceManager.GetString("msgSelectCrossSection", resourceCulture);
            }
        }
        
        public static string msgSelectDrawingTool {
            get {
                return ResourceManager.GetString("msgSelectDrawingTool", resourceCulture);
            }
        }
        
        public static string msgSelectedEdgeIsTooFarFromControlPointElevation {
            get {
                return ResourceManager.GetString("msgSelectedEdgeIsTooFarFromControlPointElevation", resourceCulture);
            }
        }
        
        public static string msgSelectEdge {
            get {
                return ResourceManager.GetString("msgSelectEdge", resourceCulture);
            }
        }
        
        public static string msgSelectNewControlPointPosition {
            get {
                return ResourceManager.GetString("msgSelectNewControlPointPosition", resourceCulture);
            }
        }
        
        public static string msgSelectNewCrossSectionPosition {
            get {
                return ResourceManager.GetString("msgSelectNewCrossSectionPosition", resourceCulture);
            }
        }
        
        public static string msgSelectNewVertexPosition {
            get {
                return ResourceManager.GetString("msgSelectNewVertexPosition", resourceCulture);
            }
        }
        
        public static string msgSelectPoint {
            get {
                return ResourceManager.GetString("msgSelectPoint", resourceCulture);
            }
        }
        
        public static string msgSelectTool {
            get {
                return ResourceManager.GetString("msgSelectTool", resourceCulture);
            }
        }
        
        public static string msgSelectTopography {
            get {
                return ResourceManager.GetString("msgSelectTopography", resourceCulture);
            }
        }
        
        public static string msgSelectVertexToRemove {
            get {
                return ResourceManager.GetString("msgSelectVertexToRemove", resourceCulture);
            }
        }
        
        public static string msgSurveyPoint {
            get {
                return ResourceManager.GetString("msgSurveyPoint", resourceCulture);
            }
        }
        
        public static string msgTheDocumentDoesNotContainLevels {
            get {
                return ResourceManager.GetString("msgTheDocumentDoesNotContainLevels", resourceCulture);
            }
        }
        
        public static string msgTheStationIsOutsideTheTrajectoryAlignment {
            get {
                return ResourceManager.GetString("msgTheStationIsOutsideTheTrajectoryAlignment", resourceCulture);
            }
        }
        
        public static string msgUserVertex {
            get {
                return ResourceManager.GetString("msgUserVertex", resourceCulture);
            }
        }
        
        public static string msgVarious {
            get {
                return ResourceManager.GetString("msgVarious", resourceCulture);
            }
        }
        
        public static string msgVertexElevation {
            get {
                return ResourceManager.GetString("msgVertexElevation", resourceCulture);
            }
        }
        
        public static string msgVertexHandle {
            get {
                return ResourceManager.GetString("msgVertexHandle", resourceCulture);
            }
        }
        
        public static string msgVertexPointAlreadyExistsAtThisLocation {
            get {
                return ResourceManager.GetString("msgVertexPointAlreadyExistsAtThisLocation", resourceCulture);
            }
        }
        
        public static string msgVertexRadius {
            get {
                return ResourceManager.GetString("msgVertexRadius", resourceCulture);
            }
        }
        
        public static string msgVertexStation {
            get {
                return ResourceManager.GetString("msgVertexStation", resourceCulture);
            }
        }
        
        public static string refSurfacePreviewCheckBox {
            get {
                return ResourceManager.GetString("refSurfacePreviewCheckBox", resourceCulture);
            }
        }
        
        public static string retriangulatedGapsFailureText {
            get {
                return ResourceManager.GetString("retriangulatedGapsFailureText", resourceCulture);
            }
        }
        
        public static string selectToposolidTypeText {
            get {
                return ResourceManager.GetString("selectToposolidTypeText", resourceCulture);
            }
        }
        
        public static string tbAccuracy {
            get {
                return ResourceManager.GetString("tbAccuracy", resourceCulture);
            }
        }
        
        public static string tbAlignmentName {
            get {
                return ResourceManager.GetString("tbAlignmentName", resourceCulture);
            }
        }
        
        public static string tbAlignmentSegments {
            get {
                return ResourceManager.GetString("tbAlignmentSegments", resourceCulture);
            }
        }
        
        public static string tbAlignmentSegmentSlope {
            get {
                return ResourceManager.GetString("tbAlignmentSegmentSlope", resourceCulture);
            }
        }
        
        public static string tbAnotherVertexAlreadyExistsAtThisStation {
            get {
                return ResourceManager.GetString("tbAnotherVertexAlreadyExistsAtThisStation", resourceCulture);
            }
        }
        
        public static string tbArc {
            get {
                return ResourceManager.GetString("tbArc", resourceCulture);
            }
        }
        
        public static string tbArcRadius {
            get {
                return ResourceManager.GetString("tbArcRadius", resourceCulture);
            }
        }
        
        public static string tbAssociatedCurve {
            get {
                return ResourceManager.GetString("tbAssociatedCurve", resourceCulture);
            }
        }
        
        public static string tbAValue {
            get {
                return ResourceManager.GetString("tbAValue", resourceCulture);
            }
        }
        
        public static string tbCategory {
            get {
                return ResourceManager.GetString("tbCategory", resourceCulture);
            }
        }
        
        public static string tbContolPoint {
            get {
                return ResourceManager.GetString("tbContolPoint", resourceCulture);
            }
        }
        
        public static string tbControlPointProperties {
            get {
                return ResourceManager.GetString("tbControlPointProperties", resourceCulture);
            }
        }
        
        public static string tbControlPoints {
            get {
                return ResourceManager.GetString("tbControlPoints", resourceCulture);
            }
        }
        
        public static string tbCount {
            get {
                return ResourceManager.GetString("tbCount", resourceCulture);
            }
        }
        
        public static string tbCurveShape {
            get {
                return ResourceManager.GetString("tbCurveShape", resourceCulture);
            }
        }
        
        public static string tbDefaultRadius {
            get {
                return ResourceManager.GetString("tbDefaultRadius", resourceCulture);
            }
        }
        
        public static string tbDragAlignmentSegmentToAdjustPosition {
            get {
                return ResourceManager.GetString("tbDragAlignmentSegmentToAdjustPosition", resourceCulture);
            }
        }
        
        public static string tbDragControlPoint {
            get {
                return ResourceManager.GetString("tbDragControlPoint", resourceCulture);
            }
        }
        
        public static string tbElementsSelected {
            get {
                return ResourceManager.GetString("tbElementsSelected", resourceCulture);
            }
        }
        
        public static string tbElevation {
            get {
                return ResourceManager.GetString("tbElevation", resourceCulture);
            }
        }
        
        public static string tbHeightOffset {
            get {
                return ResourceManager.GetString("tbHeightOffset", resourceCulture);
            }
        }
        
        public static string tbLength {
            get {
                return ResourceManager.GetString("tbLength", resourceCulture);
            }
        }
        
        public static string tbLine {
            get {
                return ResourceManager.GetString("tbLine", resourceCulture);
            }
        }
        
        public static string tbPickTopoToDrape {
            get {
                return ResourceManager.GetString("tbPickTopoToDrape", resourceCulture);
            }
        }
        
        public static string tbProfile {
            get {
                return ResourceManager.GetString("tbProfile", resourceCulture);
            }
        }
        
        public static string tbRadius {
            get {
                return ResourceManager.GetString("tbRadius", resourceCulture);
            }
        }
        
        public static string tbSegment {
            get {
                return ResourceManager.GetString("tbSegment", resourceCulture);
            }
        }
        
        public static string tbSelectAlignmentOrCreateNew {
            get {
                return ResourceManager.GetString("tbSelectAlignmentOrCreateNew", resourceCulture);
            }
        }
        
        public static string tbSelected {
            get {
                return ResourceManager.GetString("tbSelected", resourceCulture);
            }
        }
        
        public static string tbSelectedTitle {
            get {
                return ResourceManager.GetString("tbSelectedTitle", resourceCulture);
            }
        }
        
        public static string tbSlope {
            get {
                return ResourceManager.GetString("tbSlope", resourceCulture);
            }
        }
        
        public static string tbSpiral {
            get {
                return ResourceManager.GetString("tbSpiral", resourceCulture);
            }
        }
        
        public static string tbSpiralIn {
            get {
                return ResourceManager.GetString("tbSpiralIn", resourceCulture);
            }
        }
        
        public static string tbSpiralOut {
            get {
                return ResourceManager.GetString("tbSpiralOut", resourceCulture);
            }
        }
        
        public static string tbStation {
            get {
                return ResourceManager.GetString("tbStation", resourceCulture);
            }
        }
        
        public static string tbTangentEndArc {
            get {
                return ResourceManager.GetString("tbTangentEndArc", resourceCulture);
            }
        }
        
        public static string tbTheStationOutsideTrajectoryAlignment {
            get {
                return ResourceManager.GetString("tbTheStationOutsideTrajectoryAlignment", resourceCulture);
            }
        }
        
        public static string tbType {
            get {
                return ResourceManager.GetString("tbType", resourceCulture);
            }
        }
        
        public static string tbUseFilterSpecifyYourChoice {
            get {
                return ResourceManager.GetString("tbUseFilterSpecifyYourChoice", resourceCulture);
            }
        }
        
        public static string tbVarious {
            get {
                return ResourceManager.GetString("tbVarious", resourceCulture);
            }
        }
        
        public static string tbVertex {
            get {
                return ResourceManager.GetString("tbVertex", resourceCulture);
            }
        }
        
        public static string tbVertexProperties {
            get {
                return ResourceManager.GetString("tbVertexProperties", resourceCulture);
            }
        }
        
        public static string tbVerticalCurve {
            get {
                return ResourceManager.GetString("tbVerticalCurve", resourceCulture);
            }
        }
        
        public static string tbVertices {
            get {
                return ResourceManager.GetString("tbVertices", resourceCulture);
            }
        }
        
        public static string tbWidth {
            get {
                return ResourceManager.GetString("tbWidth", resourceCulture);
            }
        }
        
        public static string tdTitle {
            get {
                return ResourceManager.GetString("tdTitle", resourceCulture);
            }
        }
        
        public static string textAlignment {
            get {
                return ResourceManager.GetString("textAlignment", resourceCulture);
            }
        }
        
        public static string textCrossSections {
            get {
                return ResourceManager.GetString("textCrossSections", resourceCulture);
            }
        }
        
        public static string textNewAlignment {
            get {
                return ResourceManager.GetString("textNewAlignment", resourceCulture);
            }
        }
        
        public static string titleAlignmentTools {
            get {
                return ResourceManager.GetString("titleAlignmentTools", resourceCulture);
            }
        }
        
        public static string titleCreateNewAlignment {
            get {
                return ResourceManager.GetString("titleCreateNewAlignment", resourceCulture);
            }
        }
        
        public static string titleFilter {
            get {
                return ResourceManager.GetString("titleFilter", resourceCulture);
            }
        }
        
        public static string titleGenerateToposolid {
            get {
                return ResourceManager.GetString("titleGenerateToposolid", resourceCulture);
            }
        }
        
        public static string titleProgressWindow {
            get {
                return ResourceManager.GetString("titleProgressWindow", resourceCulture);
            }
        }
        
        public static string tooltipCrossSectionProfile {
            get {
                return ResourceManager.GetString("tooltipCrossSectionProfile", resourceCulture);
            }
        }
        
        public static string tooltipCrossSectionProfileExtended {
            get {
                return ResourceManager.GetString("tooltipCrossSectionProfileExtended", resourceCulture);
            }
        }
        
        public static string tooltipDefineCrossSectionWidth {
            get {
                return ResourceManager.GetString("tooltipDefineCrossSectionWidth", resourceCulture);
            }
        }
        
        public static string tooltipDefineLateralSlopeOfTheCrossSection {
            get {
                return ResourceManager.GetString("tooltipDefineLateralSlopeOfTheCrossSection", resourceCulture);
            }
        }
        
        public static string tooltipDefineTransitionCurveBetweenTwoLines {
            get {
                return ResourceManager.GetString("tooltipDefineTransitionCurveBetweenTwoLines", resourceCulture);
            }
        }
        
        public static string tooltipDrape {
            get {
                return ResourceManager.GetString("tooltipDrape", resourceCulture);
            }
        }
        
        public static string tooltipEditAlignment {
            get {
                return ResourceManager.GetString("tooltipEditAlignment", resourceCulture);
            }
        }
        
        public static string tooltipExpandedView {
            get {
                return ResourceManager.GetString("tooltipExpandedView", resourceCulture);
            }
        }
        
        public static string tooltipFlipAlignment {
            get {
                return ResourceManager.GetString("tooltipFlipAlignment", resourceCulture);
            }
        }
        
        public static string tooltipInterpolateSlope {
            get {
                return ResourceManager.GetString("tooltipInterpolateSlope", resourceCulture);
            }
        }
        
        public static string tooltipRebuildReferenceSurface {
            get {
                return ResourceManager.GetString("tooltipRebuildReferenceSurface", resourceCulture);
            }
        }
        
        public static string tooltipTransitionArcRadiusBetweenTwoLines {
            get {
                return ResourceManager.GetString("tooltipTransitionArcRadiusBetweenTwoLines", resourceCulture);
            }
        }
        
        public static string tooltipUnifySlopeBetweenFirstAndLastAlignmentStations {
            get {
                return ResourceManager.GetString("tooltipUnifySlopeBetweenFirstAndLastAlignmentStations", resourceCulture);
            }
        }
        
        public static string totalLengthText {
            get {
                return ResourceManager.GetString("totalLengthText", resourceCulture);
            }
        }
        
        public static string widthOfSelectedProfileText {
            get {
                return ResourceManager.GetString("widthOfSelectedProfileText", resourceCulture);
            }
        }
    }
}
