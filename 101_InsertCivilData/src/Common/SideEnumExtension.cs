/*
 * Converts text to a Side value: exactly "Right" or "Left" (case-sensitive) map to those sides,
 * and null, blank or any other text gives Side.None.
 */
namespace InsertCivilData.Common
{
    internal class SideEnumExtension
    {
        public SideEnumExtension()
        {
        }

        public static Side GetSideFromString(string stringValue)
        {
            if (string.IsNullOrWhiteSpace(stringValue))
            {
                return Side.None;
            }

            switch (stringValue)
            {
                case "Right":
                    return Side.Right;
                case "Left":
                    return Side.Left;
                default:
                    return Side.None;
            }
        }
    }
}
