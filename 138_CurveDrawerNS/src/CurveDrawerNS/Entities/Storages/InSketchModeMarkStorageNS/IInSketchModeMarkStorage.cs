/*
 * Marks elements and answers whether a given element has been marked.
 */
using Autodesk.Revit.DB;

namespace CurveDrawerNS.Entities.Storages.InSketchModeMarkStorageNS;

public interface IInSketchModeMarkStorage
{
    void Mark(Element element);

    bool IsMarked(Element element);
}
