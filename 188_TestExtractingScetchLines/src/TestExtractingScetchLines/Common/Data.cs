/*
 * Holds fixed GUID strings, named for three extensible-storage schemas and three updaters.
 */
namespace TestExtractingScetchLines.Common
{
    public class Data
    {
        /// <summary>
        /// TopoStorage parses this value both to look up its schema and to build it, so changing it
        /// leaves data already saved under the old GUID unreachable.
        /// </summary>
        public static string TopoStorageGuid { get; } = "0c4fb846-b7f9-4e39-8ed2-acab8d9f3262";
        public static string ViewStorageGuid { get; } = "551ad1c6-41cc-4455-a1d2-4c195b9e2476";
        public static string LineStorageGuid { get; } = "2425e5b0-918a-4bad-a9d9-cd2dd4ad678c";
        public static string UpdaterTopoDeleteGuid { get; } = "117BAB84-0AB5-4A4E-853B-3EE8076F21E1";
        public static string UpdaterTopoChangeGuid { get; } = "703333DF-62ED-41EE-8250-56469ACCC3C5";
        public static string UpdaterSectionGuid { get; } = "AE3B3A90-281C-4986-91D6-5F3CE63A83B4";
    }

}
