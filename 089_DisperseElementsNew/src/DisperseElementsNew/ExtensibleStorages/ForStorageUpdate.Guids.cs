/*
 * Gives the storage update mechanism, found through the GuidUpdaterFor24Revit attribute, a list of
 * old and new schema GUID pairs. Two pairs are built from ProjectGuid properties and three from
 * literal strings.
 */
using System;
using System.Collections.Generic;
using DisperseElementsNew.ExtensibleStorages;
using ObsoleteStoragesManager.Attributes;
using ObsoleteStoragesManager.Interfaces;

namespace DisperseElementsNew.ExtensibleStorages
{
    [GuidUpdaterFor24Revit]
    public class ForStorageUpdate2024 : IGuidUpdaterFor24Revit
    {
        public List<(Guid oldGuid, Guid newGuid)> GetGuidsForAllStorages()
        {
            var list = new List<(Guid oldGuid, Guid newGuid)>();

            list.Add((new Guid(Common.ProjectGuid.ScatterGroupStorageGuid),
                new Guid(Common.ProjectGuid.ScatterGroupStorageGuid_2024)));
            
            list.Add((new Guid(Common.ProjectGuid.AdvancedScatterStorageGuid),
                new Guid(Common.ProjectGuid.AdvancedScatterStorageGuid_2024)));
            
            // The old GUID is the one AdditionalInitialViewSettingsStorage builds its schema with;
            // the new one is the other GUID that class declares.
            list.Add((new Guid("988C90E1-6986-4285-93E2-9E1A971AE5B0"),
                new Guid("B9E25DAD-4DF7-4865-8AFB-A2CA42B115C7")));
            
            // The old GUIDs in this and the next pair equal ProjectGuid.RhinoPointKDGuid and
            // RhinoPointKDEmptyFamiliGuId.
            list.Add((new Guid("64A67DAB-FCBA-47A5-BB1D-31020D69CB75"),
                new Guid("33f1f637-d774-45b2-bf51-fcafbbe22ba6")));
            
            list.Add((new Guid("E98BA09D-E6AB-44C2-8119-A0BD95D8EE92"),
                new Guid("acb24f4d-2820-4626-aeb5-389050a9f24b")));

            return list;
        }
    }
}
