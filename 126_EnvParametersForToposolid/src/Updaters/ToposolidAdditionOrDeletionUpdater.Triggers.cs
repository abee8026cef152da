namespace EnvParametersForToposolid.Updaters
{
    using Autodesk.Revit.DB;

    public partial class ToposolidAdditionOrDeletionUpdater
    {
        /// <summary>
        /// The updater runs on Toposolids added to or deleted from the document.
        /// </summary>
        public void RegisterTriggers()
        {
            UpdaterRegistry.AddTrigger(Updater_id, new ElementClassFilter(typeof(Toposolid)), ChangeType.ConcatenateChangeTypes(ChangeType.GetChangeTypeElementAddition(), ChangeType.GetChangeTypeElementDeletion()));
        }
    }
}
