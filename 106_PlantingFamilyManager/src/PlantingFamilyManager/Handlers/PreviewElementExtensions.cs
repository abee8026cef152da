using System.Linq;
using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Handlers
{
    /// <summary>
    /// Tells the manager's own preview elements (the ones ApplicationSettings keeps per preview
    /// view until they are deleted) from the project's elements.
    /// </summary>
    public static class PreviewElementExtensions
    {
        public static bool IsTemporary(this Element element)
        {
            var previews = ApplicationSettings.LastPreviewElements;
            return previews != null && previews.Values.Any(ids => ids != null && ids.Contains(element.Id));
        }
    }
}
