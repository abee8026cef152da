/*
 * Implements IGuidUpdaterFor24Revit and carries its attribute; GetGuidsForAllStorages builds a new
 * list each call holding one pair that maps an old storage Guid to a new one.
 */
using Autodesk.Revit.UI;
using ObsoleteStoragesManager.Attributes;
using ObsoleteStoragesManager.Interfaces;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace InsertCivilData.Common
{
    [GuidUpdaterFor24Revit]
    public class ForStorageUpdate2024 : IGuidUpdaterFor24Revit
    {
        public List<(Guid oldGuid, Guid newGuid)> GetGuidsForAllStorages()
        {
            List<(Guid oldGuid, Guid newGuid)> datas = new List<(Guid oldGuid, Guid newGuid)>();
            datas.Add((new Guid("c6f49b87-4563-4daf-9eb4-ac47f542ecbf"), new Guid("b0769b89-6830-4ab7-9d66-486e0f6a509a")));
            return datas;
        }
    }
}
