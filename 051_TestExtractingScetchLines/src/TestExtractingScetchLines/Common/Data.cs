/*
 * Supplies six fixed GUID strings as static properties. Each getter returns the same literal on
 * every call. Ids built from them, such as the schema GUID that TopoStorage parses, therefore stay
 * the same across sessions and documents.
 */
namespace TestExtractingScetchLines.Common
{
    public class Data
    {
        public static string TopoStorageGuid
        {
            get {
                return "2FE8B165-2963-4F08-B5C0-E8F77FE2B27B";
            }
        }

        public static string ViewStorageGuid
        {
            get {
                return "620EB3AA-C215-46CA-97C6-E2BFE8759F44";
            }
        }

        public static string LineStorageGuid
        {
            get {
                return "110B0181-BC21-4E2E-85CC-44FC756D7EF7";
            }
        }

        public static string UpdaterTopoDeleteGuid
        {
            get
            {
                return "71AA71F1-6047-4D38-90FA-D4BB36BEDCBA";
            }
        }

        public static string UpdaterTopoChangeGuid
        {
            get
            {
                return "2DE3F63E-E34F-423D-A73E-64F15D1646D2";
            }
        }

        public static string UpdaterSectionGuid
        {
            get
            {
                return "483bc538-91dd-420e-a44a-3bec45c1c252";
            }
        }
    }
}
