/*
 * Contract that marks a Revit Element and exposes a Guid.
 */
using Autodesk.Revit.DB;
using System;

namespace InsertCivilData.Entities.Storages.LinkElementMarkStorageNS
{
    internal interface ILinkElementMarkStorage
    {
        void Mark(Element elem);
        Guid Guid { get; }
    }
}
