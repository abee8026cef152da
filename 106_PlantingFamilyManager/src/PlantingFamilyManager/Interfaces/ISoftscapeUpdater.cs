using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Interfaces
{
    /// <summary>
    /// Rebuilds the softscape areas that use a planting group (its guid, or an element id as
    /// text) after the group changed. The facade holds one when a softscape tool has handed it
    /// in; the callers skip the rebuild while it is null.
    /// </summary>
    public interface ISoftscapeUpdater
    {
        void UpdateInstances(Document document, string id);
    }
}
