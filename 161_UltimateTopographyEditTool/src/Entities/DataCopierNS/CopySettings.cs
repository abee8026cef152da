/*
 * Holds the switches and exclusion lists that tell a copy operation which parts of an element to
 * carry over. The constructor is private, so instances come only from the factory methods. The
 * choices are an empty set, a full set, or a full set narrowed by parameter and storage exclusions
 * chosen for the destination element type. The storage exclusions are resolved from the IoC
 * container when the default set is built.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CurvesStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;
using UltimateTopographyEditTool.IoC;


namespace UltimateTopographyEditTool.Entities.DataCopierNS
{
    public class CopySettings
    {
        public bool CopyTopoToolsStorages {  get; set; }
        public bool CopyParameters {  get; set; }
        public bool CopyOverrideGraphicSettings {  get; set; }
        public bool CopyDimensionsAndTags {  get; set; }
        public bool CopyHosts {  get; set; }
        public bool CopyCutsAndJoints {  get; set; }
        public bool MoveStorages {  get; set; }
        public bool SubstituteDataInStorages {  get; set; }
        public bool CopySubregions { get; set; }
        public bool CopyExcavations { get; set; }

        /// <summary>
        /// Both lists start empty rather than null, so settings from either public factory can be
        /// enumerated without a null check; GetDefaultTopoToolsCopySettings replaces both with new
        /// lists.
        /// </summary>
        public IList<BuiltInParameter> ParametersNotToCopy { get; set; } = new List<BuiltInParameter>();
        public IList<Guid> StoragesNotToCopy { get; set; } = new List<Guid>();

        
        /// <summary>
        /// Private, so the static factories are the only way to create settings.
        /// </summary>
        private CopySettings()
        { }

        /// <summary>
        /// All ten flags keep the bool default of false, and both exclusion lists stay empty.
        /// </summary>
        public static CopySettings GetEmptyCopySettings()
        {
            return new CopySettings();
        }

        /// <summary>
        /// Sets all ten flags to BoolNums.True and leaves both exclusion lists empty.
        /// </summary>
        public static CopySettings GetFullCopySettings()
        {
            return new CopySettings()
            {
                CopyParameters = Consts.Numbers.BoolNums.True,
                CopyOverrideGraphicSettings = Consts.Numbers.BoolNums.True,
                CopyDimensionsAndTags = Consts.Numbers.BoolNums.True,
                CopyHosts = Consts.Numbers.BoolNums.True,
                CopyCutsAndJoints = Consts.Numbers.BoolNums.True,
                SubstituteDataInStorages = Consts.Numbers.BoolNums.True,
                CopySubregions = Consts.Numbers.BoolNums.True,
                MoveStorages = Consts.Numbers.BoolNums.True,
                CopyTopoToolsStorages = Consts.Numbers.BoolNums.True,
                CopyExcavations = Consts.Numbers.BoolNums.True
            };
        }

        internal static CopySettings GetDefaultTopoToolsCopySettings(TopoElemType destinationTopoElemType)
        {
            var copySettings = GetFullCopySettings();

            // When the destination is anything other than TopoElemType.Topography, six host,
            // level, offset and sketch plane parameters are excluded. For a Topography destination
            // the list is empty, so every parameter is copied.
            copySettings.ParametersNotToCopy = 
                !destinationTopoElemType.Equals(TopoElemType.Topography) ? 
                    new List<BuiltInParameter>
                    {
                        BuiltInParameter.DPART_HOST_OFFSET_PARAM,
                        BuiltInParameter.ELEMENT_ELEVATION_FROM_LEVEL,
                        BuiltInParameter.TOPO_ELEV_PARAM,
                        BuiltInParameter.TOPO_OFFSET_PARAM,
                        BuiltInParameter.SKETCH_PLANE_PARAM,
                        BuiltInParameter.DPART_HOST_ID_START_PARAM
                    } : 
                    new List<BuiltInParameter>();

            // Four storages are excluded by their GUIDs: both coordinate system storages, the
            // external points storage and the curves storage. Each is resolved from the container
            // on every call, so the container must already be set up.
            copySettings.StoragesNotToCopy = new List<Guid>
            {
                IoCContainer.ResolveMain<ITopographyCoordinateSystemStorage>().Guid,
                IoCContainer.ResolveMain<IToposolidCoordinateSystemStorage>().Guid,
                IoCContainer.ResolveMain<IExternalPointsStorage>().Guid,
                IoCContainer.ResolveMain<ICurvesStorage>().Guid
            };

            return copySettings;
        }
    }
}
