/*
 * Converts link elements to Revit extensible-storage entities and back, with the document needed
 * on reading; Guid identifies the storage, and GetOrCreateSchema returns its schema.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using InsertCivilData.Entities.MainViewItemNS;

namespace InsertCivilData.Entities.LinkFileManagerNS.Storages.LinkElementStorageNS
{
    internal interface ILinkElementStorage
    {
        Guid Guid { get; }
        Entity CreateEntityFromLinkElement(LinkElement linkElement);

        LinkElement CreateLinkElementFromEntity(Document doc, Entity linkElementEntity);

        Schema GetOrCreateSchema();
    }
}
