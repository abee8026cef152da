/*
 * Three text codes for the JoinNeib setting: "1", "-1" and unknown "0".
 */
namespace WalEditorAdvanced.Enums

{

    public static class JoinNeibTextConst

    {

        public const string JoinNeib = "1";

        public const string DontJoinNeib = "-1";



        public const string UnknownJoinNeib = "0";

    }

}
