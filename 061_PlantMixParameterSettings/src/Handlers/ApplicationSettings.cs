/*
 * Holds process-wide state for the add-in in static fields: current request, run mode, family
 * path, last documents, parameter list, loaded family, template name and the path of the
 * multilanguage JSON file. ResetAllSettings recomputes that JSON path and returns every other
 * field to its default. The smaller Reset methods each clear one group of fields. Since everything
 * is static, values stay set across command runs until something resets them.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Autodesk.Revit.DB;
using PlantMixParameterSettings.ParametersBL;

namespace PlantMixParameterSettings.Handlers
{
    public static class ApplicationSettings
    {
        /// <summary>
        /// Main and Run are also the values ResetAllSettings restores.
        /// </summary>
        private static RequestId _currentState = RequestId.Main;
        private static GlobalType _globalType = GlobalType.Run;
        private static string _pathForFamily;
        private static string _multilangJsonFile;
        private static Document _lastDocument;
        private static Document _lastFamilyDocument;
        private static List<FamlParameter> _parameters;
        private static string _loadedFamilyName;
        private static string _templateFileName;

        public static RequestId CurrentState
        {
            get => _currentState;
            set => _currentState = value;
        }
        public static GlobalType GlobalType
        {
            get => _globalType;
            set => _globalType = value;
        }
        public static string PathForFamily
        {
            get => _pathForFamily;
            set => _pathForFamily = value;
        }
        /// <summary>
        /// Read-only from outside; only InitializeMultilangFilePath sets it.
        /// </summary>
        public static string MultiLangJsonFile => _multilangJsonFile;
        public static Document LastDocument
        {
            get => _lastDocument;
            set => _lastDocument = value;
        }
        public static Document LastFamilyDocument
        {
            get => _lastFamilyDocument;
            set => _lastFamilyDocument = value;
        }
        public static List<FamlParameter> Parameters
        {
            get => _parameters;
            set => _parameters = value;
        }
        public static string LoadedFamilyName
        {
            get => _loadedFamilyName;
            set => _loadedFamilyName = value;
        }

        public static string TemplateFileName
        {
            get => _templateFileName;
            set => _templateFileName = value;
        }


        /// <summary>
        /// The JSON path is recomputed first, so every full reset also refreshes it.
        /// </summary>
        public static void ResetAllSettings()
        {
            InitializeMultilangFilePath();
            TemplateFileName = null;
            _currentState = RequestId.Main;
            _globalType = GlobalType.Run;
            _pathForFamily = null;
            _lastFamilyDocument = null;
            _lastDocument = null;
            _parameters = null;
            _loadedFamilyName = null;
        }
        /// <summary>
        /// Goes up two parents from the assembly's folder, into the AUXILIARIES folder, and joins
        /// the assembly file name up to its first underscore with MULTILANG_JSON_FILE. For example,
        /// ...\A\B\bin\Plant_24.dll becomes ...\A\&lt;AUXILIARIES&gt;\Plant followed by
        /// MULTILANG_JSON_FILE.
        /// </summary>
        public static void InitializeMultilangFilePath()
        {
            // for multilanguage.json
            string codeBase = Assembly.GetExecutingAssembly().Location;
            var directory = Path.GetDirectoryName(codeBase);
            for (int i = 0; i < 2; i++)
            {
                // At a drive root GetParent returns null, and Path.Combine below then throws on
                // the null directory.
                directory = Directory.GetParent(directory)?.FullName;
            }
            directory= System.IO.Path.Combine(directory, Constants.AUXILIARIES);
            var configFileName = System.IO.Path.GetFileNameWithoutExtension(codeBase);
            // Split('_')[0] keeps the whole name when it has no underscore.
            _multilangJsonFile = System.IO.Path.Combine(directory, configFileName.Split('_')[0]  + Constants.MULTILANG_JSON_FILE) ;

        }

        public static void ResetPath()
        {
            PathForFamily = null;
        }
        public static void ResetLastPathes()
        {
            LastDocument = null;
            LastFamilyDocument = null;
        }
        public static void ResetParameters()
        {
            Parameters = null;
        }
        public static void ResetLoadedFamily()
        {
            LoadedFamilyName = null;
        }
    }
}
