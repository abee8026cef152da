using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using CurveDrawerNS.Entities.Storages.InSketchModeMarkStorageNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Sets and clears the document's mark that a drawing session is open (MarkStorageCleaner).
/// </summary>
internal interface MarkCleanup
{
    void CreateMark(Document doc);

    void OnPurifyTransactionExecuted(Document doc);

    bool OnCommitOrUndo(Document doc);
}
