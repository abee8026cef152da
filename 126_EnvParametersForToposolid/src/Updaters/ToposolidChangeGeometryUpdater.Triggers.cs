namespace EnvParametersForToposolid.Updaters
{
    using Autodesk.Revit.DB;

    public partial class ToposolidChangeGeometryUpdater
    {
        /// <summary>
        /// The updater runs on a change of a toposolid's geometry.
        /// </summary>
        public void RegisterTriggers()
        {
            UpdaterRegistry.AddTrigger(Updater_id, new ElementClassFilter(typeof(Toposolid)), ChangeType.GetChangeTypeGeometry());
        }
    }
}
