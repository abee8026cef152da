/*
 * A static class holds the state that the base-point command shares between its steps: the current
 * request, the chosen base-point locations and coordinate system, the picked point and its height,
 * the typed coordinates and their internal values, a link and a point cloud. Every member is a
 * static property over a static field, or an auto-property, so all code in the process reads and
 * writes one copy with no locking. The reset methods clear this state at different scopes, from
 * everything down to a single value, so a new run or step does not see values left over from an
 * earlier one. InitializeMultilangFilePath computes the path of the localization file once from
 * the location of the running assembly.
 */
namespace SetProjectBasePoint.Handlers {

    using SelectionFilters;
    using Autodesk.Revit.DB;
    using ProjectBasePoint;
    using System.Collections.Generic;

    public static class ApplicationSettings {
        /// <summary>
        /// Uses the same RequestId values as the Request class. The field starts at RequestId.None,
        /// and ResetAllSettings sets it back to that value.
        /// </summary>
        public static RequestId CurrentState {
            get {
                return currentState;
            }

            set {
                currentState = value;
            }
        }

        public static CountChanged CountChanged {
            get {
                return countChanged;
            }

            set {
                countChanged = value;
            }
        }

        public static GlobalType GlobalType {
            get {
                return globalType;
            }

            set {
                globalType = value;
            }
        }

        public static bool CloseWithOK {
            get {
                return closeWithOK;
            }

            set {
                closeWithOK = value;
            }
        }

        /// <summary>
        /// Neither ResetAllSettings nor any other reset method touches this flag, so its value
        /// lasts for the life of the process once it is set.
        /// </summary>
        public static bool After21 {
            get {
                return after21;
            }

            set {
                after21 = value;
            }
        }

        public static DoubleEscNeeded DoubleEscNeeded {
            get {
                return doubleEscNeeded;
            }

            set {
                doubleEscNeeded = value;
            }
        }

        /// <summary>
        /// Set by InitializeMultilangFilePath. No reset method clears it, so the path is computed
        /// once and then kept.
        /// </summary>
        public static string LangJsonFile {
            get {
                return langJsonFile;
            }

            set {
                langJsonFile = value;
            }
        }

        /// <summary>
        /// A named tuple holding only the plan X and Y of the picked point. Both the field
        /// initializer and ResetAllSettings set it to (0.0, 0.0).
        /// </summary>
        public static (double X, double Y) PickedPnt {
            get {
                return pickedPnt;
            }

            set {
                pickedPnt = value;
            }
        }

        public static BasePointLocation BeforeCmdPoint {
            get {
                return beforeCmdPoint;
            }

            set {
                beforeCmdPoint = value;
            }
        }

        public static BasePointLocation SurveyFromProj {
            get {
                return surveyFromProj;
            }

            set {
                surveyFromProj = value;
            }
        }

        public static BasePointLocation PbpShared {
            get {
                return pbpShared;
            }

            set {
                pbpShared = value;
            }
        }

        public static BasePointLocation PbpPhysic {
            get {
                return pbpPhysic;
            }

            set {
                pbpPhysic = value;
            }
        }

        public static CoordinateSystem SelectedCoords {
            get {
                return selectedCoords;
            }

            set {
                selectedCoords = value;
            }
        }

        /// <summary>
        /// This number is kept apart from PntHeightText. ResetAllSettings sets the number to 0.0
        /// and the text to "0", so the two agree after a full reset. Before that reset, the text
        /// field is null.
        /// </summary>
        public static double PntHeight {
            get {
                return pntHeight;
            }

            set {
                pntHeight = value;
            }
        }

        public static string PntHeightText {
            get {
                return pntHeightText;
            }

            set {
                pntHeightText = value;
            }
        }

        public static bool IsKeepOrigin {
            get {
                return isKeepOrigin;
            }

            set {
                isKeepOrigin = value;
            }
        }

        public static EnvLevel SelectedLevel {
            get {
                return selectedLevel;
            }

            set {
                selectedLevel = value;
            }
        }

        public static NeedToChangeElevationInFamilies NeedToUpdateElevation {
            get {
                return needToUpdateElevation;
            }

            set {
                needToUpdateElevation = value;
            }
        }

        public static List<PickedPoint> Points {
            get {
                return points;
            }

            set {
                points = value;
            }
        }

        /// <summary>
        /// This id and FirstGraphicSymbId start as ElementId.InvalidElementId, and ResetAllSettings
        /// and ResetRefPointsSettings both return them to that value. Callers can compare against
        /// InvalidElementId to tell whether an id has been stored yet.
        /// </summary>
        public static ElementId FirstSpotDimensionTypeId {
            get {
                return firstSpotDimensionTypeId;
            }

            set {
                firstSpotDimensionTypeId = value;
            }
        }

        public static ElementId FirstGraphicSymbId {
            get {
                return firstGraphicSymbId;
            }

            set {
                firstGraphicSymbId = value;
            }
        }

        public static string CurLengthUnits {
            get {
                return curLengthUnits;
            }

            set {
                curLengthUnits = value;
            }
        }

        public static Transform ResTransfrom {
            get {
                return resTransfrom;
            }

            set {
                resTransfrom = value;
            }
        }

        public static double RotAngl {
            get {
                return rotAngl;
            }

            set {
                rotAngl = value;
            }
        }

        /// <summary>
        /// X and Y hold coordinates as text, and XInternal and YInternal hold them as doubles. The
        /// reset methods clear the text to string.Empty and the numbers to 0.0 together, so the two
        /// forms stay paired.
        /// </summary>
        public static string X {
            get {
                return x;
            }

            set {
                x = value;
            }
        }

        public static string Y {
            get {
                return y;
            }

            set {
                y = value;
            }
        }

        /// <summary>
        /// Unlike X and Y, Z is an auto-property whose setter is internal, so only this assembly
        /// can assign it. It is null until a reset method sets it to string.Empty, while X and Y
        /// start as string.Empty.
        /// </summary>
        public static string Z {
            get;
            internal set;
        }

        public static double XInternal {
            get {
                return xInternal;
            }

            set {
                xInternal = value;
            }
        }

        public static double YInternal {
            get {
                return yInternal;
            }

            set {
                yInternal = value;
            }
        }

        /// <summary>
        /// An auto-property with an internal setter, like Z. It defaults to 0.0 and is cleared
        /// together with XInternal and YInternal.
        /// </summary>
        public static double ZInternal {
            get;
            internal set;
        }

        public static IsPointPicked IsPointPicked {
            get {
                return isPointPicked;
            }

            set {
                isPointPicked = value;
            }
        }

        public static IsRedXButtonPressed IsRedXButtonPressed {
            get {
                return isRedXButtonPressed;
            }

            set {
                isRedXButtonPressed = value;
            }
        }

        /// <summary>
        ///     Уникальное имя связанного файла.
        /// </summary>
        public static string LinkName {
            get {
                return linkName;
            }

            set {
                linkName = value;
            }
        }

        /// <summary>
        ///     ID связанного файла.
        /// </summary>
        public static ElementId LinkId {
            get {
                return linkId;
            }

            set {
                linkId = value;
            }
        }

        public static PointCloudEntity EnvPointCloud {
            get {
                return envPointCloud;
            }

            set {
                envPointCloud = value;
            }
        }

        /// <summary>
        ///     Сбросить все настройки.
        /// </summary>
        public static void ResetAllSettings() {
            // Returns every setting to its starting value, except After21 and LangJsonFile, which
            // are kept. Reference-type settings become null, and id settings become
            // InvalidElementId.
            CurrentState = RequestId.None;

            CountChanged = CountChanged.NoCountChanged;
            GlobalType = GlobalType.Local;

            IsPointPicked = IsPointPicked.Unpicked;
            IsRedXButtonPressed = IsRedXButtonPressed.Unpressed;

            CloseWithOK = false;
            NeedToUpdateElevation = NeedToChangeElevationInFamilies.No;

            XInternal = 0.0;
            YInternal = 0.0;
            ZInternal = 0.0;

            X = string.Empty;
            Y = string.Empty;
            Z = string.Empty;

            PickedPnt = (0.0, 0.0);
            BeforeCmdPoint = null;
            SelectedCoords = null;

            PbpShared = null;
            PbpPhysic = null;
            SurveyFromProj = null;

            Points = null;

            // The text is set to "0" rather than string.Empty, so that code reading the height as
            // text still finds a number after a reset.
            PntHeightText = "0";
            PntHeight = 0.0;

            SelectedLevel = null;

            CurLengthUnits = "";
            FirstSpotDimensionTypeId = ElementId.InvalidElementId;
            FirstGraphicSymbId = ElementId.InvalidElementId;
            ResTransfrom = null;

            IsKeepOrigin = false;
            RotAngl = 0.0;

            LinkName = null;
            LinkId = ElementId.InvalidElementId;

            // The full reset sets this to DoubleEscNeeded.Used. No narrower reset method changes
            // it.
            DoubleEscNeeded = DoubleEscNeeded.Used;

            EnvPointCloud = null;
        }

        /// <summary>
        ///     Сбросить настройки точек отсчета.
        /// </summary>
        public static void ResetRefPointsSettings() {
            // Clears only the typed and picked reference-point data, the spot and symbol ids, the
            // transform and the angle. It keeps CurrentState, the base-point locations,
            // SelectedCoords, PickedPnt, the link and the point cloud, so it can run between steps
            // of one session without losing those.
            X = string.Empty;
            Y = string.Empty;
            Z = string.Empty;

            XInternal = 0.0;
            YInternal = 0.0;
            ZInternal = 0.0;

            IsPointPicked = IsPointPicked.Unpicked;
            IsRedXButtonPressed = IsRedXButtonPressed.Unpressed;

            NeedToUpdateElevation = NeedToChangeElevationInFamilies.No;

            Points = null;
            FirstSpotDimensionTypeId = ElementId.InvalidElementId;
            FirstGraphicSymbId = ElementId.InvalidElementId;
            ResTransfrom = null;
            RotAngl = 0.0;
        }

        /// <summary>
        ///     Сбросить настройки связанного файла.
        /// </summary>
        public static void ResetAcquireSettings() {
            // Clears only the link name and id. ResetAllSettings clears the same pair.
            LinkName = null;
            LinkId = ElementId.InvalidElementId;
        }

        /// <summary>
        ///     Сбросить настройки выбора облака точек.
        /// </summary>
        public static void ResetPickPointCloudSettings() {
            // Clears only the chosen point cloud. ResetAllSettings also sets it to null.
            EnvPointCloud = null;
        }

        /// <summary>
        ///     Определить начальный путь файла локализации.
        /// </summary>
        public static void InitializeMultilangFilePath() {
            // Location gives the full path of the running add-in assembly, and the language file
            // is found relative to that path.
            string dllPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string dllFolder = System.IO.Path.GetDirectoryName(dllPath);
            // The language file is looked for in a "prjOldConnector" subfolder next to the
            // assembly, not beside the assembly itself.
            dllFolder = System.IO.Path.Combine(dllFolder, "prjOldConnector");
            string fileName = System.IO.Path.GetFileNameWithoutExtension(dllPath);
            // The assembly name without its extension, plus "Lang.json", gives the file name. For
            // example, an assembly at folder\Tool.dll gives folder\prjOldConnector\ToolLang.json.
            LangJsonFile = System.IO.Path.Combine(dllFolder, fileName + "Lang.json");
        }

        private static RequestId currentState = RequestId.None;
        /// <summary>
        /// These fields have no initializer, so they start at the enum's default value until
        /// ResetAllSettings assigns CountChanged.NoCountChanged and GlobalType.Local.
        /// </summary>
        private static CountChanged countChanged;
        private static GlobalType globalType;

        private static bool closeWithOK;
        private static bool after21;

        private static DoubleEscNeeded doubleEscNeeded;
        private static string langJsonFile = null;

        private static BasePointLocation beforeCmdPoint;

        private static (double X, double Y) pickedPnt = (0.0, 0.0);
        private static BasePointLocation surveyFromProj;
        private static BasePointLocation pbpShared;
        private static BasePointLocation pbpPhysic;
        private static CoordinateSystem selectedCoords;

        private static double pntHeight;
        private static string pntHeightText;

        private static bool isKeepOrigin;
        private static EnvLevel selectedLevel;
        /// <summary>
        /// These initializers match the values that ResetAllSettings assigns, so the state before
        /// the first reset is the same as after one.
        /// </summary>
        private static NeedToChangeElevationInFamilies needToUpdateElevation = NeedToChangeElevationInFamilies.No;
        private static List<PickedPoint> points;

        private static ElementId firstSpotDimensionTypeId = ElementId.InvalidElementId;
        private static ElementId firstGraphicSymbId = ElementId.InvalidElementId;

        private static string curLengthUnits = "";
        private static Transform resTransfrom;
        private static double rotAngl;

        /// <summary>
        /// Only X and Y have backing fields. Z and ZInternal use compiler-generated storage through
        /// their auto-properties.
        /// </summary>
        private static string x = string.Empty;
        private static string y = string.Empty;

        private static double xInternal;
        private static double yInternal;

        private static IsPointPicked isPointPicked;
        private static IsRedXButtonPressed isRedXButtonPressed;

        private static string linkName;
        private static ElementId linkId = ElementId.InvalidElementId;

        private static PointCloudEntity envPointCloud;
    }
}
