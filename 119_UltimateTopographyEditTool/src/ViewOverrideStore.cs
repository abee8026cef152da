/*
 * Saves the graphic overrides of listed elements in a document's printable, non-template views and
 * later writes them back. Link records the snapshot, LinkElements moves a saved entry to the id of
 * an element that replaced the original, and Unlink reapplies every saved entry. Link must run
 * before the other two methods.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ViewOverrideStore
    : IElementLinker
{
    private Document document;
    private Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>> backupData;

    public void Link(ITopographyElement modelLogger)
    {
        // The snapshot is reset first, so an invalid log leaves it empty and Unlink then does
        // nothing.
        backupData = new Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>>();
        if (!modelLogger.IsLogCorrect())
        {
            return;
        }
        document = modelLogger.Document;

        var found = FindMainViews();

        var ids = modelLogger.GetUsedElementIds();

        // The element's own id is added to the used ids, so its overrides are saved too.
        ids.Add(modelLogger.Id);

        backupData = GetData(found, ids);
    }

    private Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>> GetData(
        IList<View> views, IList<ElementId> usedElementIds)
    {
        var result = new Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>>();
        foreach (var id in usedElementIds)
        {
            var values = new Dictionary<ElementId, OverrideGraphicSettings>();

            foreach (var view in views)
            {
                if (view.AreGraphicsOverridesAllowed())
                {
                    var data = view.GetElementOverrides(id);

                    values.Add(view.Id, data);
                }
            }
            // A repeated id in usedElementIds makes Add throw, and so does a view listed twice.
            result.Add(id, values);
        }
        return result;
    }

    private IList<View> FindMainViews()
    {
        return new FilteredElementCollector(document).OfClass(typeof(View))
            .Cast<View>()
            .Where(view =>
                view.CanBePrinted && !view.IsSystemFamilyTemplate && !view.IsTemplate && view.IsValidObject &&
                !view.IsAssemblyView).ToList();
    }

    /// <summary>
    /// An unknown originalId is ignored, while a modifiedId that already has an entry makes Add
    /// throw.
    /// </summary>
    public void LinkElements(ElementId originalId, ElementId modifiedId)
    {
        if (!backupData.ContainsKey(originalId))
        {
            return;
        }

        var data = backupData[originalId];

        backupData.Remove(originalId);

        backupData.Add(modifiedId, data);
    }

    public void Unlink()
    {
        foreach (var pair in backupData)
        {
            var id = pair.Key;
            foreach (var viewPair in pair.Value)
            {
                var viewId = viewPair.Key;
                var element = document.GetElement(viewId) as View;


                // Views that were deleted or no longer allow overrides are passed over.
                if (element?.AreGraphicsOverridesAllowed() == true)
                {
                    element.SetElementOverrides(id, viewPair.Value);
                }
            }
        }
    }
}
