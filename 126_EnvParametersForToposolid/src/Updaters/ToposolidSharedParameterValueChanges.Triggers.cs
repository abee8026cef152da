namespace EnvParametersForToposolid.Updaters
{
    using Autodesk.Revit.DB;

    public partial class ToposolidSharedParameterValueChanges
    {
        /// <summary>
        /// The updater runs on a change of the yes/no earthwork parameter (the id of the project's parameter).
        /// </summary>
        public void RegisterTriggers(long parameterId)
        {
            UpdaterRegistry.AddTrigger(Updater_id, new ElementClassFilter(typeof(Toposolid)), ChangeType.GetChangeTypeParameter(new ElementId(parameterId)));
        }
    }
}
