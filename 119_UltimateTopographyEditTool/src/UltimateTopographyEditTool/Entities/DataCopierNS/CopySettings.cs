/*
 * Holds the options for a copy operation as nine flags plus two exclusion lists. The constructor
 * is private, so instances come only from the two factories. The empty one has every flag false.
 * The full one sets every flag true. In both, the exclusion lists start as fresh empty lists.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.DataCopierNS
{
    public class CopySettings
    {
        private bool copyTopoToolsStorages = false;

        private bool copyParameters = false;

        private bool copyOverrideGraphicSettings = false;

        private bool copyDimensionsAndTags = false;

        private bool copyHosts = false;

        private bool copyCutsAndJoints = false;

        private bool moveStorages = false;
        private bool substituteDataInStorages = false;
        private bool copySubregions = false;

        /// <summary>
        /// These start empty rather than null. The setters below can still replace them with any
        /// list, including null.
        /// </summary>
        private IList<BuiltInParameter> parametersNotToCopy = new List<BuiltInParameter>();
        private IList<Guid> storagesNotToCopy = new List<Guid>();


        private CopySettings()
        { }

        public bool CopyTopoToolsStorages { get => copyTopoToolsStorages; set => copyTopoToolsStorages = value; }

        public bool CopyParameters { get => copyParameters; set => copyParameters = value; }

        public bool CopyOverrideGraphicSettings { get => copyOverrideGraphicSettings; set => copyOverrideGraphicSettings = value; }

        public bool CopyDimensionsAndTags { get => copyDimensionsAndTags; set => copyDimensionsAndTags = value; }

        public bool CopyHosts { get => copyHosts; set => copyHosts = value; }

        public bool CopyCutsAndJoints { get => copyCutsAndJoints; set => copyCutsAndJoints = value; }

        public bool MoveStorages { get => moveStorages; set => moveStorages = value; }

        public bool SubstituteDataInStorages { get => substituteDataInStorages; set => substituteDataInStorages = value; }
        public bool CopySubregions { get => copySubregions; set => copySubregions = value; }

        public IList<BuiltInParameter> ParametersNotToCopy { get => parametersNotToCopy; set => parametersNotToCopy = value; }

        public IList<Guid> StoragesNotToCopy { get => storagesNotToCopy; set => storagesNotToCopy = value; }


        /// <summary>
        /// Each call returns a new instance, so changes made by one caller never reach another.
        /// </summary>
        public static CopySettings GetEmptyCopySettings()
        {
            return new CopySettings();
        }

        /// <summary>
        /// All nine flags are set. The exclusion lists stay empty, so nothing is excluded unless
        /// the caller adds entries.
        /// </summary>
        public static CopySettings GetFullCopySettings()
        {
            return new CopySettings
            {
                CopyParameters = true,
                CopyOverrideGraphicSettings = true,
                CopyDimensionsAndTags = true,
                CopyHosts = true,
                CopyCutsAndJoints = true,
                SubstituteDataInStorages = true,
                CopySubregions = true,
                MoveStorages = true,
                CopyTopoToolsStorages = true
            };
        }
    }
}
