/*
 * Holds fixed GUID values as static readonly fields, because a Guid cannot be a C# const. Each one
 * is parsed once from its literal when the class is initialized. Changing any literal gives a
 * different identifier, so code that compares against the old value will no longer match.
 */
using System;

namespace ModifyTopography.Storages
{
    class Guids
    {
        public static readonly Guid GuidRepositioningPointUpdater = new Guid("FB2BF7B2-1C06-46d4-97C2-D2B4EB293EF1");
        public static readonly Guid GuidObjectOutlineUpdatersEnableFlag = new Guid("FB2BF7B2-2C26-46d4-97C2-D3B1EB295EF0");
        public static readonly Guid GuidHookCreationFloorUpdater = new Guid("FB2BF7B2-1C26-46d4-97C0-D2B8EB091EF3");
        public static readonly Guid ModifyTopographyExternalStorageGuid = new Guid("762561CA-DA19-27DC-9415-E57F874AA1F0");
        public static readonly Guid GridElementGuid = new Guid("762561CA-DA89-57DC-9415-E59F814AA1F6");
        public static readonly Guid MarkStorageGuid = new Guid("762568CA-DA26-27DC-9415-E17F874AA1F0");
        public static readonly Guid FailureVariableMaterialGuid = new Guid("762866CA-DA29-27DC-9415-E77F174AA1F8");
    }
}
