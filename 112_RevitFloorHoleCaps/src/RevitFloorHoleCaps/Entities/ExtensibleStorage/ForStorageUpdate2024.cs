 /*
  * Supplies one pair of GUIDs through an attribute-marked updater interface. Each GUID is parsed
  * from the string that TextLookup.fb returns for a numeric key, so a string that is not in GUID
  * form makes new Guid throw.
  */
 using System;
 using System.Collections.Generic;
 using ObsoleteStoragesManager.Attributes;
 using ObsoleteStoragesManager.Interfaces;

 namespace RevitFloorHoleCaps.Entities.ExtensibleStorage
 {
     [GuidUpdaterFor24RevitAttribute]
     public class ForStorageUpdate2024 : IGuidUpdaterFor24Revit
     {
         public ForStorageUpdate2024()
         {
         }

         public List<(Guid, Guid)> GetGuidsForAllStorages()
         {
             return new List<(Guid, Guid)>
             {
                 (new Guid(TextLookup.fb(1561871052)),
                     new Guid(TextLookup.fb(1561871035))),
             };
         }
     }
 }
