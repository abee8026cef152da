using Autodesk.Revit.DB;

namespace PasteCurb.Updaters
{
    /// <summary>
    /// An updater of the tool together with the trigger it is registered with.
    /// </summary>
    public interface IRevitUpdater : IUpdater
    {
        ElementFilter Filter { get; }

        ChangeType ChangeType { get; }
    }
}
