/*
 * Supplies a fixed table of six pairs through the IGuidUpdaterFor24Revit interface and its marking
 * attribute. Each pair gives an old storage Guid and the Guid that replaces it. Each call builds a
 * new list, so a caller may change it without affecting later calls.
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
        public ForStorageUpdate2024()
        {
        }

        public List<(Guid oldGuid, Guid updatedGuid)> GetGuidsForAllStorages()
        {
            // Guid parsing ignores letter case, so the upper-case old values and lower-case new
            // values need no normalising; the pairs keep the order written here.
            return new List<(Guid oldGuid, Guid updatedGuid)>
                   {
                    (
                        new Guid("501EA40A-A12A-41A3-82DE-0A4B55256860"),
                        new Guid("b62ebb95-6ef6-4b38-b535-1085b9641d54")
                    ),
                       (
                        new Guid("E06C06C0-F714-4293-8B8F-B02D7253A526"),
                        new Guid("79cc6f30-d683-4070-9449-8b4aa895d413")
                    ), (
                        new Guid("49CB1A0F-4787-4CCA-93A6-3FEACEF19FC3"),
                        new Guid("22623a78-304c-4803-bf13-3c03576915ca")
                    ), (
                        new Guid("C8467CD9-5DB4-4A54-A123-326A6A46C0DF"),
                        new Guid("fccce1f2-f45c-4523-8d9d-4b8d393ae808")
                    ), (
                        new Guid("44CA237A-3FC0-4937-AB59-B0EB44BBECD1"),
                        new Guid("f8b604d0-8224-4d78-9060-99f757411de8")
                    ), (
                        new Guid("656BF62B-8E03-4D28-8F06-089E81AA31A5"),
                        new Guid("fe5e70b2-de7e-42bf-ae0c-7e0e754c02a9")
                    )
                };
        }
    }
}
