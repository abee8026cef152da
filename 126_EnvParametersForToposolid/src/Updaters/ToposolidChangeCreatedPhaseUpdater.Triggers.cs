namespace EnvParametersForToposolid.Updaters
{
    using Autodesk.Revit.DB;

    public partial class ToposolidChangeCreatedPhaseUpdater
    {
        /// <summary>
        /// The updater runs on a change of a toposolid's created phase.
        /// </summary>
        public void RegisterTriggers()
        {
            UpdaterRegistry.AddTrigger(Updater_id, new ElementClassFilter(typeof(Toposolid)), ChangeType.GetChangeTypeParameter(new ElementId(BuiltInParameter.PHASE_CREATED)));
        }
    }
}
