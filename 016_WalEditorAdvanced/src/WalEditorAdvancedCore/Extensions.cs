/*
 * String helpers for ids held as text. IsInt checks whether the trimmed text parses as a long.
 * StringToElementId turns text into an ElementId, and callers such as GetInstanceIds first filter
 * pieces with IsInt.
 */
using Autodesk.Revit.DB;

using System;




using WalEditorAdvanced.Common;



using WalEditorAdvanced.Enums;

using WalEditorAdvanced.FamilyWork;

using WalEditorAdvanced.FreeFormWork;



using WalEditorAdvanced.PointsWork;

using WalEditorAdvanced.PointsWork.MaxMinPoints;


using WalEditorAdvanced.StorageWork;

using WalEditorAdvanced.Updaters;

using WalEditorAdvanced.WallWork;






namespace WalEditorAdvancedCore

{
    static class Extensions

    {

        /// <summary>
        /// Whether the text is a whole number, the form in which ids are stored.
        /// </summary>
        public static bool IsInt(this string s) => long.TryParse(s?.Trim(), out _);

        public static ElementId StringToElementId(this string s)

        {

            try

            {

                return new ElementId(long.Parse(s));

            }

            catch (Exception)

            {

            }



            // Null, empty, non-numeric or out-of-range text, such as "12a", makes long.Parse throw
            // and lands here.
            return ElementId.InvalidElementId;

        }

    }

}
