/*
 * Fixed GUID strings exposed as static properties. ViewStorage parses ViewStorageGuid to look up
 * and build its schema, so data saved under an older value would no longer be found.
 */
namespace TestExtractingScetchLines.Common
{
    public class Data
    {
        public static string TopoStorageGuid => "4635133F-3DA5-4AE4-BEFD-F526112BB49F";

        public static string ViewStorageGuid => "42E0206D-0E9A-416A-B29B-EC371D4C2BFC";

        public static string LineStorageGuid => "7086BD56-EAA9-4FCA-B20D-15B185C81EF4";

        public static string UpdaterTopoDeleteGuid => "31A6D342-F3FD-4B04-8774-2BC97C53EDBB";

        public static string UpdaterTopoChangeGuid => "EE3C038C-F963-45F6-8240-689AD3D10686";

        public static string UpdaterSectionGuid => "AE63B48E-1CC2-40C1-9F8E-A5CF98DE2F9E";

    }
}
