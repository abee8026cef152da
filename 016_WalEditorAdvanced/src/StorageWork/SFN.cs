/*
 * Holds the schema definitions that ElementStorage builds. Each nested class gives a GUID string
 * for the SchemaBuilder, a schema name and GetAllFields, whose list order is the order in which
 * fields are added to the builder. The text after a name's first underscore picks the field's
 * storage type in FieldWorker, and a name without an underscore becomes a string field. In
 * ElementStorage a FamilyInstance uses FI, a Wall uses Wll and a Blend uses Blnds, while the
 * constructor taking a Wall and a bool uses WllOLD.
 */
using System.Collections.Generic;

namespace WalEditorAdvanced.StorageWork
{
    internal static class SFN
    {
        internal static class FI
        {
            public const string sGuid = "831F19F9-476E-4145-88E5-10F5183BC2E4";
            public const string SchemaName = "EnvironmentEWSInstance";
            //instances does not have a location
            public static string wallIds = $"WallsIds_{Enums.iStorageType.iArrayElementId.ToString()}";
            /// <summary>
            /// Has no underscore, so it is stored as a string.
            /// </summary>
            public static string gaps = "Gaps";
            public static List<string> GetAllFields()
            {
                return new List<string>()
                {
                    wallIds,
                    gaps,
                };
            }
        }
        internal static class WllOLD
        {
            public const string sGuid = "785B803C-C8B4-45B2-9325-51AF38140031";
            public const string SchemaName = "EnvironmentEWSWall";
            /// <summary>
            /// A single ElementId field, unlike the two id arrays in Wll.
            /// </summary>
            public static string InstanceId = $"InstanceId_{Enums.iStorageType.iElementId.ToString()}";

            public static string lftTop = "LftTop";
            public static string rghtTop = "RghtTop";
            public static string heightTop = "HeightTop";
            public static string lftBottom = "LftBottom";
            public static string rghtBottom = "RghtBottom";
            public static string heightBottom = "HeightBottom";

            public static List<string> GetAllFields()
            {
                return new List<string>()
                {
                    InstanceId,
                    lftTop,
        rghtTop,
        heightTop,
       lftBottom,
        rghtBottom,
       heightBottom,
                };
            }
        }
        internal static class Wll
        {
            public const string sOldGuid = "7842FC7F-5D30-4A8B-9331-CE83FA4F7AED";
            public const string sGuid = "7842FC7F-5D30-4A8B-9331-DD83FA4F7ADD";
            public const string SchemaName = "EnvironmentEWSWall2";
            //walls have location
            public static string TopInstanceId = $"TopInstanceId_{Enums.iStorageType.iArrayElementId.ToString()}";
            public static string BottomInstanceId = $"BottomInstanceId_{Enums.iStorageType.iArrayElementId.ToString()}";

            public static string lftTop = "LftTop";
            public static string rghtTop = "RghtTop";
            public static string heightTop = "HeightTop";
            public static string lftBottom = "LftBottom";
            public static string rghtBottom = "RghtBottom";
            public static string heightBottom = "HeightBottom";

            public static string tracker = "TrackerForWallSelectors";

            public static List<string> GetAllFields()
            {
                return new List<string>()
                {
                    TopInstanceId,
                    BottomInstanceId,
                    lftTop,
        rghtTop,
        heightTop,
       lftBottom,
        rghtBottom,
       heightBottom,tracker
                };
            }
        }
        internal static class Blnds
        {
            public const string sGuid = "7969E326-859A-4CD6-AD74-5A50A484D146";
            public const string SchemaName = "EnvironmentEWSBlend";

            /// <summary>
            /// Has no underscore, so it is stored as a string.
            /// </summary>
            public static string WallId = "EWSBlendWallId";
            
            public static List<string> GetAllFields()
            {
                return new List<string>() { WallId };
            }
        }

    }
}
