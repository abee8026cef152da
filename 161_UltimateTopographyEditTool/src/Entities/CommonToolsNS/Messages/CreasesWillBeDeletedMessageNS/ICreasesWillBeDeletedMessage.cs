/*
 * Declares a no-argument Init and a Post that takes a Document and element ids to show and returns
 * a bool.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CreasesWillBeDeletedMessageNS
{
    internal interface ICreasesWillBeDeletedMessage
    {
        void Init();

        bool Post(Document doc, IList<ElementId> idsToShow);
    }
}
