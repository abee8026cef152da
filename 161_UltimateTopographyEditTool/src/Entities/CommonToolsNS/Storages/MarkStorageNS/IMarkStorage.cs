/*
 * A mark identified by a Guid: Set applies it to an element, and IsMarked tests an element for it.
 */
using Autodesk.Revit.DB;
using System;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Storages.MarkStorageNS
{
    internal interface IMarkStorage
    {
        Guid Guid { get; }

        void Set(Element elem);
        bool IsMarked(Element elem);
    }
}
