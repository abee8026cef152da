namespace ModifyTopography.Properties {
    using System;
    
    
    /// <summary>
    ///   Класс ресурсов со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class lang {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal lang() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ModifyTopography.Properties.lang", typeof(lang).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перегружает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурсов со строгой типизацией.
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
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Apply.
        /// </summary>
        public static string buttonContentApplyChanges {
            get {
                return ResourceManager.GetString("buttonContentApplyChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Apply.
        /// </summary>
        public static string buttonContentApplySelectionRegion {
            get {
                return ResourceManager.GetString("buttonContentApplySelectionRegion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cancel.
        /// </summary>
        public static string buttonContentCancel {
            get {
                return ResourceManager.GetString("buttonContentCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Edit Sketch Mode.
        /// </summary>
        public static string buttonContentEditSketchMode {
            get {
                return ResourceManager.GetString("buttonContentEditSketchMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Inflate Surface.
        /// </summary>
        public static string buttonContentInflateSurface {
            get {
                return ResourceManager.GetString("buttonContentInflateSurface", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mesh Control.
        /// </summary>
        public static string buttonContentMeshControl {
            get {
                return ResourceManager.GetString("buttonContentMeshControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ok.
        /// </summary>
        public static string buttonContentOk {
            get {
                return ResourceManager.GetString("buttonContentOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Selection Region.
        /// </summary>
        public static string buttonContentSelectionRegion {
            get {
                return ResourceManager.GetString("buttonContentSelectionRegion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Shape by Point.
        /// </summary>
        public static string buttonContentShapeByPoint {
            get {
                return ResourceManager.GetString("buttonContentShapeByPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Show Preview.
        /// </summary>
        public static string buttonContentShowPreview {
            get {
                return ResourceManager.GetString("buttonContentShowPreview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Skip Region.
        /// </summary>
        public static string buttonContentSkipRegion {
            get {
                return ResourceManager.GetString("buttonContentSkipRegion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Smooth Geometry.
        /// </summary>
        public static string buttonContentSmoothGeometry {
            get {
                return ResourceManager.GetString("buttonContentSmoothGeometry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invert region.
        /// </summary>
        public static string chbContentInvertRegion {
            get {
                return ResourceManager.GetString("chbContentInvertRegion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Modify boundary.
        /// </summary>
        public static string chbContentModifyBoundary {
            get {
                return ResourceManager.GetString("chbContentModifyBoundary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Follow initial shape.
        /// </summary>
        public static string chbFollowInitialShape {
            get {
                return ResourceManager.GetString("chbFollowInitialShape", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Grid size settings.
        /// </summary>
        public static string gbHeaderGridSizeSettings {
            get {
                return ResourceManager.GetString("gbHeaderGridSizeSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Topography Data.
        /// </summary>
        public static string gbHeaderTopographyData {
            get {
                return ResourceManager.GetString("gbHeaderTopographyData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cell Size can not be greater than mesh density.
        /// </summary>
        public static string msgCellSizeCannotBeGreaterThanMeshDensity {
            get {
                return ResourceManager.GetString("msgCellSizeCannotBeGreaterThanMeshDensity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The modification area is outside the selected topography. Try to select a larger topography or move the working area closer to the center of the topography..
        /// </summary>
        public static string msgEditOutOfBounds {
            get {
                return ResourceManager.GetString("msgEditOutOfBounds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to create region. Operation canceled..
        /// </summary>
        public static string msgFailedToCreateRegion {
            get {
                return ResourceManager.GetString("msgFailedToCreateRegion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The surface inflation may not work correctly in topography..
        /// </summary>
        public static string msgInflation {
            get {
                return ResourceManager.GetString("msgInflation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mesh control may not work correctly in topography..
        /// </summary>
        public static string msgMeshControl {
            get {
                return ResourceManager.GetString("msgMeshControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Select point..
        /// </summary>
        public static string msgSelectPoint {
            get {
                return ResourceManager.GetString("msgSelectPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Select topo surface or subelement.
        /// </summary>
        public static string msgSelectTopoElement {
            get {
                return ResourceManager.GetString("msgSelectTopoElement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Select topography surface.
        /// </summary>
        public static string msgSelectTopographySurface {
            get {
                return ResourceManager.GetString("msgSelectTopographySurface", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The point shaping modification may not work correctly in topography on a sloping surface at the extreme points of the modification..
        /// </summary>
        public static string msgShapeByPoint {
            get {
                return ResourceManager.GetString("msgShapeByPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The smoothing may not work correctly in topography..
        /// </summary>
        public static string msgSmoothing {
            get {
                return ResourceManager.GetString("msgSmoothing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на There are unapplied changes, discard?.
        /// </summary>
        public static string msgThereAreUnappliedChanges {
            get {
                return ResourceManager.GetString("msgThereAreUnappliedChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The selection region too small or will not fit the topography. Try modifying the selection region..
        /// </summary>
        public static string msgTheSelectionRegionTooSmall {
            get {
                return ResourceManager.GetString("msgTheSelectionRegionTooSmall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Variable material does not support some modifications. Working this way may take a long time..
        /// </summary>
        public static string msgVariableMaterial {
            get {
                return ResourceManager.GetString("msgVariableMaterial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Voids are not supported and will be removed..
        /// </summary>
        public static string msgVoidsAreNotSupportedAndWillBeRemoved {
            get {
                return ResourceManager.GetString("msgVoidsAreNotSupportedAndWillBeRemoved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Gain.
        /// </summary>
        public static string rbContentGain {
            get {
                return ResourceManager.GetString("rbContentGain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Smooth Out.
        /// </summary>
        public static string rbContentSmoothOut {
            get {
                return ResourceManager.GetString("rbContentSmoothOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cell.
        /// </summary>
        public static string tbCellSize {
            get {
                return ResourceManager.GetString("tbCellSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Value.
        /// </summary>
        public static string tbGainValue {
            get {
                return ResourceManager.GetString("tbGainValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Inflation, ft.
        /// </summary>
        public static string tbInflation {
            get {
                return ResourceManager.GetString("tbInflation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Initial amount of points.
        /// </summary>
        public static string tbInitialAmountOfPoints {
            get {
                return ResourceManager.GetString("tbInitialAmountOfPoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mesh control not supported works with Selection region.
        /// </summary>
        public static string tbMeshControlNotSupportedWithSelectionRegion {
            get {
                return ResourceManager.GetString("tbMeshControlNotSupportedWithSelectionRegion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mesh Density.
        /// </summary>
        public static string tbMeshDensity {
            get {
                return ResourceManager.GetString("tbMeshDensity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Point density.
        /// </summary>
        public static string tbPointDensity {
            get {
                return ResourceManager.GetString("tbPointDensity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The estimated amount of points after modification.
        /// </summary>
        public static string tbPointsAfterModification {
            get {
                return ResourceManager.GetString("tbPointsAfterModification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Rotation.
        /// </summary>
        public static string tbRotation {
            get {
                return ResourceManager.GetString("tbRotation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Shape size.
        /// </summary>
        public static string tbShapeSize {
            get {
                return ResourceManager.GetString("tbShapeSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Smoothing level.
        /// </summary>
        public static string tbSmoothingLevel {
            get {
                return ResourceManager.GetString("tbSmoothingLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Topography in Revit Environment.
        /// </summary>
        public static string titleEnvironment {
            get {
                return ResourceManager.GetString("titleEnvironment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Topography.
        /// </summary>
        public static string txNameModifyTopography {
            get {
                return ResourceManager.GetString("txNameModifyTopography", resourceCulture);
            }
        }
    }
}
