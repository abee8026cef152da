/*
 * Converts link files to Revit extensible-storage entities and back, with the document needed on
 * reading; Guid identifies the storage, and GetOrCreateSchema returns its schema.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using InsertCivilData.Entities.MainViewItemNS;

namespace InsertCivilData.Entities.LinkFileManagerNS.Storages.LinkFileStorageNS
{
    internal interface ILinkFileStorage
    {
        Guid Guid { get; }
        Entity CreateEntity(LinkFile linkFile);

        LinkFile GetLinkFileFromEntity(Document doc, Entity entity);

        Schema GetOrCreateSchema();
    }
}
