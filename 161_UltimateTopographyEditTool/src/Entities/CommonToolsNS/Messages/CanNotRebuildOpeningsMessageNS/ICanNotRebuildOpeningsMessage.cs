/*
 * Declares a no-argument Init and a Post that takes a Document and a list of element ids to show.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CanNotRebuildOpeningsMessageNS
{
    internal interface ICanNotRebuildOpeningsMessage
    {
        void Init();

        void Post(Document doc, IList<ElementId> idsToShow);
    }
}
