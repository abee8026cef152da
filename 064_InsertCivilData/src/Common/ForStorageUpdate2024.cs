/*
 * Supplies a fixed table of six pairs, each mapping an initial Guid to a result Guid, through the
 * interface that the class-level attribute marks it for.
 */
using System;
using System.Collections.Generic;
using ObsoleteStoragesManager.Attributes;
using ObsoleteStoragesManager.Interfaces;

namespace InsertCivilData.Common
{
    [GuidUpdaterFor24Revit]
    public class ForStorageUpdate2024 : IGuidUpdaterFor24Revit
    {
        public List<(Guid IniGuid, Guid ResultGuid)> GetGuidsForAllStorages()
        {
            // Each call builds a new list, so a caller that edits the returned list does not
            // change what later calls receive.
            return new List<(Guid IniGuid, Guid ResultGuid)>
            {
              ( new Guid("a700a2a1-8b76-410a-9347-557371d36003"), new Guid("597045e3-40df-418c-9d02-987bcd31962c")),
              ( new Guid("d681660f-9b12-4eab-a6f4-f9f591f69cc8"), new Guid("8c3cbc27-6925-45c0-99ab-1e05777b3461")),
              ( new Guid("b94a94ce-324e-4d15-8566-a578248354c5"), new Guid("c5a215f5-78dd-46cc-bd2b-3a5216eb2139")),
              ( new Guid("5a320048-5f5c-4047-a551-83434c10d33b"), new Guid("f6a5de8e-6e6e-41b8-8e81-51419bac4fe2")),
              ( new Guid("ddb4cc70-0fec-42d8-b1de-6b3950162c01"), new Guid("5da0b576-20a4-43a0-bb65-59abf6243405")),
              ( new Guid("324e1206-0db8-4a5b-aea0-10e5cc94b4f2"), new Guid("8b291e7c-5191-449f-8d0d-755c965e7da9"))
            };
        }
    }
}
