/*
 * Converts cross-section elements to and from Revit extensible-storage entities; Guid identifies
 * the storage, and GetOrCreateSchema returns its schema.
 */
using System;
using Autodesk.Revit.DB.ExtensibleStorage;
using InsertCivilData.Entities.MainViewItemNS;

namespace InsertCivilData.Entities.LinkFileManagerNS.Storages.CrossSectionWithMaterialStorageNS
{
    internal interface ICrossSectionStorage
    {
        Guid Guid { get; } 
        Schema GetOrCreateSchema();
        CrossSectionElement Get(Entity entity);
        Entity CreateEntity(CrossSectionElement crossSectionWithMaterial);
    }
}
