/*
 * Tags the document with DataStorage elements marked through the injected mark storage. It can
 * report whether any marked element exists and delete them all. Marking and checking both go
 * through the same storage object, so only elements it recognises as marked are counted or
 * removed.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using CurveDrawerNS.Entities.Storages.InSketchModeMarkStorageNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class MarkStorageCleaner : MarkCleanup
{
    private readonly IInSketchModeMarkStorage _inSketchModeMarkStorage;

    public MarkStorageCleaner(IInSketchModeMarkStorage inSketchModeMarkStorage) => this._inSketchModeMarkStorage = inSketchModeMarkStorage;

    public void CreateMark(Document doc)
    {
        // Creating a DataStorage element needs an open transaction on doc.
        DataStorage dataStorage = DataStorage.Create(doc);
        this._inSketchModeMarkStorage.Mark(dataStorage);
    }

    public void OnPurifyTransactionExecuted(Document doc)
    {
        // Checks every DataStorage element in the document and keeps the ids of those the mark
        // storage recognises.
        var allSelectedSketchPlaneIds
            = from element in new FilteredElementCollector(doc)
                .OfClass(typeof(DataStorage))
              where this._inSketchModeMarkStorage.IsMarked(element)
              select element.Id;

        List<ElementId> ids = allSelectedSketchPlaneIds.ToList();
        // Deletion runs only when ListHelper.bjd returns true for the collected ids.
        if (ListHelper.bjd(ids))
            doc.Delete(ids);
    }

    public bool OnCommitOrUndo(Document doc)
    {
        // Returns true as soon as any marked DataStorage element is found.
        bool isDataStorageExisted = new FilteredElementCollector(doc)
            .OfClass(typeof(DataStorage))
            .Any(this._inSketchModeMarkStorage.IsMarked);
        return isDataStorageExisted;
    }
}
