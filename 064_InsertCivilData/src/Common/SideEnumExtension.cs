/*
 * Converts a side code to Side: "1" gives Right, "2" gives Left, and null, blank or any other text
 * gives None.
 */
using Autodesk.Revit.UI;

using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Common
{
    internal class SideEnumExtension
    {
        public static Side GetSideFromString( string stringValue )
        {
            if (string.IsNullOrWhiteSpace(stringValue))
            {
                return Side.None;
            }            
            
            if (stringValue == "1"){
                return Side.Right;
            }            
            
            if (stringValue == "2"){
                return Side.Left;
            }

            // The comparison is exact, so " 1" or "01" also fall through to None.
            return Side.None;
        }
    }
}
