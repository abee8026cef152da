/*
 * Holds the add-in's shared state as static fields behind get/set properties: mode flags, the
 * current selection, spline names, assembly instances, a tag id and the WPF view model. Every
 * caller in the process reads and writes the same values, and the accessors do no validation or
 * locking. The reset methods each restore a separate group of fields, so clearing one group leaves
 * the others as they were. MultiLangJsonFile can only be filled by InitializeMultilangFilePath,
 * which must run before the path is read.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;

using TestTreeApp.Common;
using TestTreeApp.TreeConnection;
using TestTreeApp.UsersWindowWPF.MVVM;

namespace TestTreeApp.Handlers
{
    public static class ApplicationSettings
    {
        /// <summary>
        /// These starting values are the same ones ResetAllSettings writes back, so a fresh load
        /// and a reset begin in the same state.
        /// </summary>
        private static RequestId _currentState = RequestId.Wait;
        private static GlobalType _globalType = GlobalType.Run;
        private static TransactionOperationType _transactionOperationType = TransactionOperationType.Create;
        private static CreateAssemblyInEditMode _createInEditMode = CreateAssemblyInEditMode.None;
        private static FindExistingMode _findExistingMode = FindExistingMode.None;
        private static UpdateElements _updateElements = UpdateElements.Working;
		private static EscCount _escCount = EscCount.OneEsc;
        private static FormShowed _formShowed = FormShowed.None;
        private static FamilyChangedProgrammatically _changedProgrammatically = FamilyChangedProgrammatically.None;
        private static ContentParameterExist _parameterExist = ContentParameterExist.Exist;
        private static PlaceAndConnect _placeAndConnect = PlaceAndConnect.None;
        private static LineScatterActive _lineScatterActive = LineScatterActive.None;

        /// <summary>
        /// The reference fields below start as null and keep that value until a setter or one of
        /// the reset methods assigns them, so code that reads them first must handle null.
        /// </summary>
        private static string _multiLangJsonFile;
        private static TreeGroup _selectedElmnts;
        private static Element _nextElmnt;
        /// <summary>
        /// Until ResetElementsSettings runs, both string parts of this tuple are null. After it
        /// runs, curFlipType is an empty string.
        /// </summary>
        private static (string newSpline, ConnectionLineType curConnectionType, string curFlipType) _curSpl;
        private static AssemblyInstance _asmblIns;
        private static List<AssemblyInstance> _assemblyInstances;
        private static NeedToRecreateSpline _needToRecreateSpline = NeedToRecreateSpline.None;
        private static string _curSpline;
        private static string _prevSpline;
        private static ElementId _tagId;
        private static ViewModel _dataModel = null;


        /// <summary>
        /// Each property reads or writes its backing field directly. A value stored here is visible
        /// at once to every other reader in the process.
        /// </summary>
        public static RequestId CurrentState 
        {
            get { return _currentState; }
            set { _currentState = value; }
        }
        public static GlobalType GlobalType
        {
            get { return _globalType; }
            set { _globalType = value; }
        }
        public static TransactionOperationType TransactionOperationType
        {
            get { return _transactionOperationType; }
            set { _transactionOperationType = value; }
        }
        public static CreateAssemblyInEditMode CreateInEditMode
        {
            get { return _createInEditMode; }
            set { _createInEditMode = value; }
        }
        public static FindExistingMode FindExistingMode
        {
            get { return _findExistingMode; }
            set { _findExistingMode = value; }
        }
        public static UpdateElements UpdateElements
        {
            get { return _updateElements; }
            set { _updateElements = value; }
        }
        public static EscCount EscCount
        {
            get { return _escCount; }
            set { _escCount = value; }
        }
        public static FormShowed FormShowed
        {
            get { return _formShowed; }
            set { _formShowed = value; }
        }
        public static FamilyChangedProgrammatically ChangedProgrammatically
        {
            get { return _changedProgrammatically; }
            set { _changedProgrammatically = value; }
        }
        public static ContentParameterExist ParameterExist
        {
            get { return _parameterExist; }
            set { _parameterExist = value; }
        }
        public static PlaceAndConnect PlaceAndConnect
        {
            get { return _placeAndConnect; }
            set { _placeAndConnect = value; }
        }
        public static LineScatterActive LineScatterActive
        {
            get { return _lineScatterActive; }
            set { _lineScatterActive = value; }
        }
        /// <summary>
        /// There is no setter, so this stays null until InitializeMultilangFilePath has run.
        /// </summary>
        public static string MultiLangJsonFile 
        { 
            get { return _multiLangJsonFile; } 
        }
        public static TreeGroup SelectedElmnts 
        {
            get { return _selectedElmnts; }
            set { _selectedElmnts = value; }
        }
        public static Element NextElmnt
        {
            get { return _nextElmnt; }
            set { _nextElmnt = value; }
        }
        public static (string newSpline, ConnectionLineType curConnectionType, string curFlipType) CurSpl
        {
            get { return _curSpl; }
            set { _curSpl = value; }
        }
        public static AssemblyInstance AsmblIns
        {
            get { return _asmblIns; }
            set { _asmblIns = value; }
        }
        public static List<AssemblyInstance> AssemblyInstances
        {
            get { return _assemblyInstances; }
            set { _assemblyInstances = value; }
        }
        public static NeedToRecreateSpline NeedToRecreateSpline
        {
            get { return _needToRecreateSpline; }
            set { _needToRecreateSpline = value; }
        }
        public static string CurSpline
        {
            get { return _curSpline; }
            set { _curSpline = value; }
        }
        public static string PrevSpline
        {
            get { return _prevSpline; }
            set { _prevSpline = value; }
        }
        public static ElementId TagId
        {
            get { return _tagId; }
            set { _tagId = value; }
        }
        public static ViewModel ViewDataModel
        {
            get { return _dataModel; }
            set { _dataModel = value; }
        }

        /// <summary>
        /// Restores the view model and the mode enums to their startup values. Selection, spline
        /// and tag fields are not touched here and have their own reset methods.
        /// </summary>
        public static void ResetAllSettings()
        {
            _dataModel = null;
            _currentState = RequestId.Wait;
            _globalType = GlobalType.Run;
            _transactionOperationType = TransactionOperationType.Create;
            _createInEditMode = CreateAssemblyInEditMode.None;
            _findExistingMode = FindExistingMode.None;
            _updateElements = UpdateElements.Working;
            _escCount = EscCount.OneEsc;
            _formShowed = FormShowed.None;
            _changedProgrammatically = FamilyChangedProgrammatically.None;
            _parameterExist = ContentParameterExist.Exist;
            _placeAndConnect = PlaceAndConnect.None;
        }

        /// <summary>
        /// SelectedElmnts becomes a new empty TreeGroup rather than null, so code reading it after
        /// this reset gets an object with no members instead of a null reference.
        /// </summary>
        public static void ResetElementsSettings()
        {
            _nextElmnt = null;
            _curSpl = (null, ConnectionLineType.Line, string.Empty);
            _selectedElmnts = new TreeGroup();
            _asmblIns = null;
            _assemblyInstances = null;
        }

        /// <summary>
        /// Sets both spline names to empty strings, not null. Before the first call they are null.
        /// </summary>
        public static void ResetWaitModeSettings()
        {
            _curSpline = string.Empty;
            _prevSpline = string.Empty;
        }

        public static void InitializeMultilangFilePath()
        {
            // The location of the running DLL, for example C:\A\B\C\bin\TestTreeApp_X.dll, is the
            // starting point for finding the language file.
            string fullDirPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string rootDir = Path.GetDirectoryName(fullDirPath);
            // Climbs two levels from the DLL's folder, so C:\A\B\C\bin becomes C:\A\B. If the
            // folder is close to a drive root, GetParent yields null, and the next call with that
            // null value throws.
            for (int i = 0; i < 2; i++)
            {
                rootDir = Directory.GetParent(rootDir)?.FullName;
            }
            rootDir = Path.Combine(rootDir, StringTable.fc(299044185));

            string fileName = Path.GetFileNameWithoutExtension(fullDirPath);
            // The DLL name without its extension is cut at the first underscore, so TestTreeApp_X
            // gives TestTreeApp. A suffix from StringTable is then appended, and the result is
            // placed in the folder built above.
            _multiLangJsonFile = Path.Combine(rootDir, fileName.Split('_')[0] + StringTable.fc(299044180));
        }

        public static void ResetTagSettings()
        {
            // Uses InvalidElementId rather than null as the "no tag" marker. Before the first
            // reset the field is null.
            _tagId = ElementId.InvalidElementId;
        }

    }
}
