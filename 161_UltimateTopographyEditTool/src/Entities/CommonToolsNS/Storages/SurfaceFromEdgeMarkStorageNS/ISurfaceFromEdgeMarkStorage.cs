/*
 * A Guid-identified mark that Set applies to an element; unlike IMarkStorage, it has no query
 * member.
 */
using Autodesk.Revit.DB;
using System;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Storages.SurfaceFromEdgeMarkStorageNS
{
    internal interface ISurfaceFromEdgeMarkStorage
    {
        Guid Guid { get; }

        void Set(Element elem);
    }
}
