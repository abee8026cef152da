namespace AssemblyContentParameterSettings.Handlers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using MainBL;
    using ParametersBL;

    /// <summary>
    /// Class for Application Settings.
    /// Class contains the methods and properties to set current application state, main docs, paths.
    /// </summary>
    public static class ApplicationSettings
    {
        /// <summary>
        /// These static fields last for the whole host session and are shared by every document
        /// until ResetAllSettings runs.
        /// </summary>
        private static RequestId currentState = RequestId.Main;
        private static GlobalType globaltype = GlobalType.Run;
        private static string path;
        private static string multiLangJsonFile;
        private static Document lastActiveDocument;
        private static Document lastActiveFamilyDocument;
        private static List<FamlParameter> famlParameters;
        private static string loadedFamilyName;

        /// <summary>
        /// Gets or sets value contains task of next command <see cref="Request"/> task.
        /// </summary>
        public static RequestId CurrentState
        {
            get { return currentState; }
            set { currentState = value; }
        }

        /// <summary>
        /// Gets or sets value contains type of current active command Global or Local.
        /// </summary>
        public static GlobalType GlobalType
        {
            get { return globaltype; }
            set { globaltype = value; }
        }

        /// <summary>
        /// Gets or sets value contains path to active family document.
        /// </summary>
        public static string PathForFamily
        {
            get { return ApplicationSettings.path; }
            set { ApplicationSettings.path = value; }
        }

        /// <summary>
        /// Gets value contains path to active Multi Lang json file.
        /// </summary>
        public static string MultiLangJsonFile
        {
            get { return multiLangJsonFile; }
        }

        /// <summary>
        /// Gets or sets value contains current active project document.
        /// </summary>
        public static Document LastDocument
        {
            get { return lastActiveDocument; }
            set { lastActiveDocument = value; }
        }

        /// <summary>
        /// Gets or sets value contains current active family document.
        /// </summary>
        public static Document LastFamilyDocument
        {
            get { return lastActiveFamilyDocument; }
            set { lastActiveFamilyDocument = value; }
        }

        /// <summary>
        /// Gets or sets value contains current list of family parameters.
        /// </summary>
        public static List<FamlParameter> Parameters
        {
            get { return famlParameters; }
            set { famlParameters = value; }
        }

        /// <summary>
        /// Gets or sets value contains current loaded family name in the current active document.
        /// </summary>
        public static string LoadedFamilyName
        {
            get { return loadedFamilyName; }
            set { loadedFamilyName = value; }
        }

        /// <summary>
        /// Reset variables to default.
        /// </summary>
        public static void ResetAllSettings()
        {
            // The translation path is built again on every reset, so it follows the assembly's
            // current location.
            InitializeMultilangFilePath();
            currentState = RequestId.Main;
            globaltype = GlobalType.Run;
            path = null;
            lastActiveFamilyDocument = null;
            lastActiveDocument = null;
            famlParameters = null;
            loadedFamilyName = null;
        }

        /// <summary>
        /// Initializes the multi-language file path by navigating up the directory tree from the current executable's location.
        /// </summary>
        /// <remarks>
        /// This method retrieves the location of the currently executing assembly and extracts the
        /// directory path. It then steps up two levels in the directory hierarchy to locate the main parent folder and
        /// appends a predefined path to construct the full file path for the multi-language resource. The resulting
        /// path is stored in the <c>multiLangJsonFile</c> field for later use.
        /// </remarks>
        public static void InitializeMultilangFilePath()
        {
            string mainParent;
            var currentExecutable = Assembly.GetExecutingAssembly().Location;
            mainParent = Path.GetDirectoryName(currentExecutable);
            // The loop climbs two folders above the assembly folder. Example: root\x\bin\a.dll
            // gives root. If it runs out of parents, mainParent becomes null and Path.Combine
            // throws.
            const int back = 2;

            // we need to obtain main parent folder - step on we up in directories tree
            for (var i = 0; i < back; ++i)
            {
                mainParent = Directory.GetParent(mainParent)?.FullName;
            }

            mainParent = Path.Combine(mainParent, ApplicationConstants.TRANSMULTILANGPATH);
            var exeName = Path.GetFileNameWithoutExtension(currentExecutable);
            // Only the part of the file name before the first underscore names the translation
            // file. Example: Tool_2024.dll gives Tool plus the extension.
            multiLangJsonFile = Path.Combine(mainParent, exeName.Split('_')[0] + ApplicationConstants.TRANSLATIONFILEEXTENIONSION);
        }

        /// <summary>
        /// Resets the path to its default state by clearing the current path value.
        /// </summary>
        /// <remarks>
        /// This method is typically used to clear any previously set path, allowing the
        /// application to revert to its default path. It does not accept any parameters and does not return a value.
        /// </remarks>
        public static void ResetPath()
        {
            path = null;
        }

        /// <summary>
        /// Resets the last path to its default state by clearing the values of the last
        /// active and family documents.
        /// </summary>
        /// <remarks>
        /// This method is typically used to clear any previously stored document paths,
        /// ensuring that the application does not retain references to outdated or unneeded document information.
        /// </remarks>
        public static void ResetLastPathes()
        {
            lastActiveDocument = null;
            lastActiveFamilyDocument = null;
        }

        /// <summary>
        /// Resets the parameters to their default values.
        /// </summary>
        /// <remarks>This method clears any previously set parameters, allowing the caller to reinitialize them as
        /// needed.</remarks>
        public static void ResetParameters()
        {
            famlParameters = null;
        }

        /// <summary>
        /// Reset loaded family name.
        /// </summary>
        public static void ResetLoadedFamily()
        {
            loadedFamilyName = null;
        }
    }
}
