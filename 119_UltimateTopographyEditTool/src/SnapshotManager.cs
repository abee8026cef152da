/*
 * Holds a schema GUID read through StringResolver, plus a nested type that records the element ids
 * of a TopoSolidSettings as plain long values.
 */
using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SnapshotManager : ISettingsStore2
{
    private Guid schemaGuid = new Guid(StringResolver.Lookup2(-1193636939));

    public SnapshotManager()
    {
    }

    private sealed class ElementIdSnapshot
    {
        public ElementIdSnapshot()
        {
        }

        /// <summary>
        /// Copies the Value of the type and level ids and of the ids returned by fws and fwt; the
        /// empty constructor leaves all four at zero.
        /// </summary>
        public ElementIdSnapshot(TopoSolidSettings settings)
        {
            TypeId = settings.GetTypeId2().Value;
            LevelId = settings.GetLevelId().Value;
            PhaseCreatedId = settings.fws().Value;
            PhaseDemolishedId = settings.fwt().Value;
        }

        public long TypeId { get; set; }
        public long LevelId { get; set; }
        public long PhaseCreatedId { get; set; }
        public long PhaseDemolishedId { get; set; }
    }
}
