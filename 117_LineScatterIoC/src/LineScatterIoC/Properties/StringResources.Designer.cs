#pragma warning disable 1591

namespace LineScatterIoC.Properties {
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class StringResources {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringResources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LineScatterIoC.Properties.lang", typeof(StringResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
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
        
        public static string ApplyPathText {
            get {
                return ResourceManager.GetString("ApplyPathText", resourceCulture);
            }
        }
        
        public static string btnCalculatePreview {
            get {
                return ResourceManager.GetString("btnCalculatePreview", resourceCulture);
            }
        }
        
        public static string btnCreateNew {
            get {
                return ResourceManager.GetString("btnCreateNew", resourceCulture);
            }
        }
        
        public static string btnEditAssembly {
            get {
                return ResourceManager.GetString("btnEditAssembly", resourceCulture);
            }
        }
        
        public static string btnEditSketch {
            get {
                return ResourceManager.GetString("btnEditSketch", resourceCulture);
            }
        }
        
        public static string btnReset {
            get {
                return ResourceManager.GetString("btnReset", resourceCulture);
            }
        }
        
        public static string cbHighlight {
            get {
                return ResourceManager.GetString("cbHighlight", resourceCulture);
            }
        }
        
        public static string cbRandom {
            get {
                return ResourceManager.GetString("cbRandom", resourceCulture);
            }
        }
        
        public static string cbRegular {
            get {
                return ResourceManager.GetString("cbRegular", resourceCulture);
            }
        }
        
        public static string ChangePathText {
            get {
                return ResourceManager.GetString("ChangePathText", resourceCulture);
            }
        }
        
        public static string CopySettingsText {
            get {
                return ResourceManager.GetString("CopySettingsText", resourceCulture);
            }
        }
        
        public static string DrawPathText {
            get {
                return ResourceManager.GetString("DrawPathText", resourceCulture);
            }
        }
        
        public static string fdCantCreateAssembly {
            get {
                return ResourceManager.GetString("fdCantCreateAssembly", resourceCulture);
            }
        }
        
        public static string fdCombineAnyway {
            get {
                return ResourceManager.GetString("fdCombineAnyway", resourceCulture);
            }
        }
        
        public static string fdLineScatterPath {
            get {
                return ResourceManager.GetString("fdLineScatterPath", resourceCulture);
            }
        }
        
        public static string filterSelectElement {
            get {
                return ResourceManager.GetString("filterSelectElement", resourceCulture);
            }
        }
        
        public static string filterSelectLineScatterGroup {
            get {
                return ResourceManager.GetString("filterSelectLineScatterGroup", resourceCulture);
            }
        }
        
        public static string gbLevel {
            get {
                return ResourceManager.GetString("gbLevel", resourceCulture);
            }
        }
        
        public static string gbPathSettings {
            get {
                return ResourceManager.GetString("gbPathSettings", resourceCulture);
            }
        }
        
        public static string gbScatterSelection {
            get {
                return ResourceManager.GetString("gbScatterSelection", resourceCulture);
            }
        }
        
        public static string gbScatterSettings {
            get {
                return ResourceManager.GetString("gbScatterSettings", resourceCulture);
            }
        }
        
        public static string lbAdaptToPathLength {
            get {
                return ResourceManager.GetString("lbAdaptToPathLength", resourceCulture);
            }
        }
        
        public static string lbAdditionalAngle {
            get {
                return ResourceManager.GetString("lbAdditionalAngle", resourceCulture);
            }
        }
        
        public static string lbAdvancedSelection {
            get {
                return ResourceManager.GetString("lbAdvancedSelection", resourceCulture);
            }
        }
        
        public static string lbApply {
            get {
                return ResourceManager.GetString("lbApply", resourceCulture);
            }
        }
        
        public static string lbCancel {
            get {
                return ResourceManager.GetString("lbCancel", resourceCulture);
            }
        }
        
        public static string lbCombineElements {
            get {
                return ResourceManager.GetString("lbCombineElements", resourceCulture);
            }
        }
        
        public static string lbDistanceBetweenItems {
            get {
                return ResourceManager.GetString("lbDistanceBetweenItems", resourceCulture);
            }
        }
        
        public static string lbFindMyHost {
            get {
                return ResourceManager.GetString("lbFindMyHost", resourceCulture);
            }
        }
        
        public static string lbFinishScatter {
            get {
                return ResourceManager.GetString("lbFinishScatter", resourceCulture);
            }
        }
        
        public static string lbIrregularMethod {
            get {
                return ResourceManager.GetString("lbIrregularMethod", resourceCulture);
            }
        }
        
        public static string lbKeepRelatedPosition {
            get {
                return ResourceManager.GetString("lbKeepRelatedPosition", resourceCulture);
            }
        }
        
        public static string lbMinimalDistance {
            get {
                return ResourceManager.GetString("lbMinimalDistance", resourceCulture);
            }
        }
        
        public static string lbNumberOfElements {
            get {
                return ResourceManager.GetString("lbNumberOfElements", resourceCulture);
            }
        }
        
        public static string lbOffsetFromLevel {
            get {
                return ResourceManager.GetString("lbOffsetFromLevel", resourceCulture);
            }
        }
        
        public static string lbPickOnScreen {
            get {
                return ResourceManager.GetString("lbPickOnScreen", resourceCulture);
            }
        }
        
        public static string lbPlacementLevel {
            get {
                return ResourceManager.GetString("lbPlacementLevel", resourceCulture);
            }
        }
        
        public static string lbPlaceOnBoundary {
            get {
                return ResourceManager.GetString("lbPlaceOnBoundary", resourceCulture);
            }
        }
        
        public static string lbRandomizing {
            get {
                return ResourceManager.GetString("lbRandomizing", resourceCulture);
            }
        }
        
        public static string lbRotateAfterPlacement {
            get {
                return ResourceManager.GetString("lbRotateAfterPlacement", resourceCulture);
            }
        }
        
        public static string lbTotalNumberOfElements {
            get {
                return ResourceManager.GetString("lbTotalNumberOfElements", resourceCulture);
            }
        }
        
        public static string lbViewRangeElevation {
            get {
                return ResourceManager.GetString("lbViewRangeElevation", resourceCulture);
            }
        }
        
        public static string msgCurrentDocumentDoesNotContainMatchingFamiliesForLineScatter {
            get {
                return ResourceManager.GetString("msgCurrentDocumentDoesNotContainMatchingFamiliesForLineScatter", resourceCulture);
            }
        }
        
        public static string msgItIsNotPossibleToUseKeepRelatedPosition {
            get {
                return ResourceManager.GetString("msgItIsNotPossibleToUseKeepRelatedPosition", resourceCulture);
            }
        }
        
        public static string msgNotAllElementsFoundHost {
            get {
                return ResourceManager.GetString("msgNotAllElementsFoundHost", resourceCulture);
            }
        }
        
        public static string msgTheDocumentDoesNotContainLevels {
            get {
                return ResourceManager.GetString("msgTheDocumentDoesNotContainLevels", resourceCulture);
            }
        }
        
        public static string msgTheDocumentDoesNotContainLineScatterGroups {
            get {
                return ResourceManager.GetString("msgTheDocumentDoesNotContainLineScatterGroups", resourceCulture);
            }
        }
        
        public static string msgTheSourceElementIsAlreadyInAnotherAssemblyOrGroup {
            get {
                return ResourceManager.GetString("msgTheSourceElementIsAlreadyInAnotherAssemblyOrGroup", resourceCulture);
            }
        }
        
        public static string PickedOnScreenText {
            get {
                return ResourceManager.GetString("PickedOnScreenText", resourceCulture);
            }
        }
        
        public static string RandomRotationText {
            get {
                return ResourceManager.GetString("RandomRotationText", resourceCulture);
            }
        }
        
        public static string RotateWithLineText {
            get {
                return ResourceManager.GetString("RotateWithLineText", resourceCulture);
            }
        }
        
        public static string SaveStartAngleText {
            get {
                return ResourceManager.GetString("SaveStartAngleText", resourceCulture);
            }
        }
        
        public static string SelectExistingText {
            get {
                return ResourceManager.GetString("SelectExistingText", resourceCulture);
            }
        }
        
        public static string SkipDrawingText {
            get {
                return ResourceManager.GetString("SkipDrawingText", resourceCulture);
            }
        }
        
        public static string SurfaceElevationText {
            get {
                return ResourceManager.GetString("SurfaceElevationText", resourceCulture);
            }
        }
        
        public static string tbItems {
            get {
                return ResourceManager.GetString("tbItems", resourceCulture);
            }
        }
        
        public static string tbMainText {
            get {
                return ResourceManager.GetString("tbMainText", resourceCulture);
            }
        }
        
        public static string tbPlacementMethod {
            get {
                return ResourceManager.GetString("tbPlacementMethod", resourceCulture);
            }
        }
        
        public static string tbPleaseDrawPath {
            get {
                return ResourceManager.GetString("tbPleaseDrawPath", resourceCulture);
            }
        }
        
        public static string tbPreview {
            get {
                return ResourceManager.GetString("tbPreview", resourceCulture);
            }
        }
        
        public static string tbPreviewHistory {
            get {
                return ResourceManager.GetString("tbPreviewHistory", resourceCulture);
            }
        }
        
        public static string tdCaptionError {
            get {
                return ResourceManager.GetString("tdCaptionError", resourceCulture);
            }
        }
        
        public static string tdException {
            get {
                return ResourceManager.GetString("tdException", resourceCulture);
            }
        }
        
        public static string tdSomethingWentWrong {
            get {
                return ResourceManager.GetString("tdSomethingWentWrong", resourceCulture);
            }
        }
        
        public static string tdUnableToBuild {
            get {
                return ResourceManager.GetString("tdUnableToBuild", resourceCulture);
            }
        }
        
        public static string tdUnableToBuildText {
            get {
                return ResourceManager.GetString("tdUnableToBuildText", resourceCulture);
            }
        }
        
        public static string titleEnvironment {
            get {
                return ResourceManager.GetString("titleEnvironment", resourceCulture);
            }
        }
        
        public static string titleLineScatter {
            get {
                return ResourceManager.GetString("titleLineScatter", resourceCulture);
            }
        }
        
        public static string tooltipFlipDirection {
            get {
                return ResourceManager.GetString("tooltipFlipDirection", resourceCulture);
            }
        }
        
        public static string transactAlignToSurface {
            get {
                return ResourceManager.GetString("transactAlignToSurface", resourceCulture);
            }
        }
        
        public static string transactGrDeleteModelLines {
            get {
                return ResourceManager.GetString("transactGrDeleteModelLines", resourceCulture);
            }
        }
        
        public static string transactGrHighlightExistingGroup {
            get {
                return ResourceManager.GetString("transactGrHighlightExistingGroup", resourceCulture);
            }
        }
        
        public static string transactGrLineScatter {
            get {
                return ResourceManager.GetString("transactGrLineScatter", resourceCulture);
            }
        }
        
        public static string transactGrLineScatterIniSettings {
            get {
                return ResourceManager.GetString("transactGrLineScatterIniSettings", resourceCulture);
            }
        }
        
        public static string transactGrLineScatterSelection {
            get {
                return ResourceManager.GetString("transactGrLineScatterSelection", resourceCulture);
            }
        }
        
        public static string transactGrPostMessageGroup {
            get {
                return ResourceManager.GetString("transactGrPostMessageGroup", resourceCulture);
            }
        }
    }
}
