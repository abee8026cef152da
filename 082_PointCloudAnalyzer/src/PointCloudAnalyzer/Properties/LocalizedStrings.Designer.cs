namespace PointCloudAnalyzer.Properties {
    /// <summary>
    ///  Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан средством StronglyTypedResourceBuilder
    // класс с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class LocalizedStrings {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LocalizedStrings() {
        }
        
        /// <summary>
        ///  Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(((string)(ResourceStrings.Decrypt(1498860056))), typeof(LocalizedStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///  Переопределяет свойство CurrentUICulture текущего потока для всех
        ///  обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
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
        
        public static string buttonContentApplyRegion {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498860131))), resourceCulture);
            }
        }

        public static string buttonContentCancel {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498860098))), resourceCulture);
            }
        }

        public static string buttonContentCreate {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498860124))), resourceCulture);
            }
        }

        public static string buttonContentCreateLevel {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498865245))), resourceCulture);
            }
        }

        public static string buttonContentExtractTerrain {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498864985))), resourceCulture);
            }
        }

        public static string buttonContentExtractTerrainAdditional {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498859958))), resourceCulture);
            }
        }

        public static string buttonContentFinish {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498860002))), resourceCulture);
            }
        }

        public static string buttonContentLevels {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498860028))), resourceCulture);
            }
        }

        public static string buttonContentOk {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498859990))), resourceCulture);
            }
        }

        public static string buttonContentResetRegion {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498859820))), resourceCulture);
            }
        }

        public static string buttonContentSpecifyRegion {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498859787))), resourceCulture);
            }
        }

        public static string buttonContentTraceLine {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498859884))), resourceCulture);
            }
        }

        public static string chbChain {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498859849))), resourceCulture);
            }
        }

        public static string chbFiltering {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498859864))), resourceCulture);
            }
        }

        public static string chbMultipleLevels {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498859691))), resourceCulture);
            }
        }

        public static string itemPointsInEachPiece {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498863079))), resourceCulture);
            }
        }

        public static string itemPointsInEachPieceDividesIntoPartsForMoreAccuracy {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498863220))), resourceCulture);
            }
        }

        public static string itemPointsInTotal {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498863043))), resourceCulture);
            }
        }

        public static string labelBaseLevel {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498859651))), resourceCulture);
            }
        }

        public static string labelFamilyType {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498859672))), resourceCulture);
            }
        }

        public static string msgCouldNotFindLevelsInTheSelectedPointCloudArea {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498865254))), resourceCulture);
            }
        }

        public static string msgDoNotShowThisMessageAgain {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498862895))), resourceCulture);
            }
        }

        public static string msgFailedToCreateRegion {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498863770))), resourceCulture);
            }
        }

        public static string msgFailedToCreateTopographyElementsFromReceivedPoints {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498864827))), resourceCulture);
            }
        }

        public static string msgFailedToGetSelectedPointCloudArea {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498865345))), resourceCulture);
            }
        }

        public static string msgFailedToGetSolidGeometry {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498861839))), resourceCulture);
            }
        }

        public static string msgFailedToIdentifyTopographyPoints {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498865115))), resourceCulture);
            }
        }

        public static string msgIncorrectNumberOfPointsSpecifiedForTopography {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498863292))), resourceCulture);
            }
        }

        public static string msgInvalidSearchArea {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498865088))), resourceCulture);
            }
        }

        public static string msgPointsInTotalReducesAccuracyToMatchMaximumSize {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498863023))), resourceCulture);
            }
        }

        public static string msgRarePoints {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498863067))), resourceCulture);
            }
        }

        public static string msgRunExtractTerrainBeforeExiting {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498859758))), resourceCulture);
            }
        }

        public static string msgSelectPoint {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498864106))), resourceCulture);
            }
        }

        public static string msgSelectPointCloud {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498864016))), resourceCulture);
            }
        }

        public static string msgTheNumberOfPointsInTheTopographyCannotBeLess {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498863478))), resourceCulture);
            }
        }

        public static string msgThereAreNoLevelsInTheProject {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498864901))), resourceCulture);
            }
        }

        public static string msgThereAreNoToposolidTypesInTheProject {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498865003))), resourceCulture);
            }
        }

        public static string msgTheSelectedAreaDoesNotContainAnyPointCloudPoints {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498865196))), resourceCulture);
            }
        }

        public static string msgTheSelectionRegionTooSmall {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498863798))), resourceCulture);
            }
        }

        public static string selectToposolidTypeText {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498859734))), resourceCulture);
            }
        }

        public static string tbLevelType {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498859572))), resourceCulture);
            }
        }

        public static string tbLineStyle {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498859526))), resourceCulture);
            }
        }

        public static string tbMaximumTopographySize {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498859544))), resourceCulture);
            }
        }

        public static string tbOffsetFromRange {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498859638))), resourceCulture);
            }
        }

        public static string tbPlacementPlane {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498859598))), resourceCulture);
            }
        }

        public static string tbPointCloudProcessing {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498861477))), resourceCulture);
            }
        }

        public static string tbRangeTolerance {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498861442))), resourceCulture);
            }
        }

        public static string tbSelectLevelsFromPreview {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498861465))), resourceCulture);
            }
        }

        public static string tbSelectTheToolYouNeedToStartTheModeling {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498861561))), resourceCulture);
            }
        }

        public static string titileEnviroment {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498861352))), resourceCulture);
            }
        }

        public static string titleGenerateToposolid {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498862765))), resourceCulture);
            }
        }

        public static string titleProcessing {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498861375))), resourceCulture);
            }
        }

        public static string titleScanToModel {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498865386))), resourceCulture);
            }
        }

        public static string tooltipArcThrough {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498861333))), resourceCulture);
            }
        }

        public static string tooltipLine {
            get {
                return ResourceManager.GetString(((string)(ResourceStrings.Decrypt(1498861421))), resourceCulture);
            }
        }
    }
}
