/*
 * Declares marking a Revit element, plus a read-only Guid property.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.Storages.LinkElementMarkStorageNS
{
    internal interface ILinkElementMarkStorage
    {
        void Mark(Element elem);
        Guid Guid { get; }
    }
}
