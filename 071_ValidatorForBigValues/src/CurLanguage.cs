/*
 * Defines fourteen language identifiers, numbered zero (EnglishUSA) through thirteen (Czech) by
 * declaration order, since no values are given explicitly.
 */
using Autodesk.Revit.DB;


namespace ValidatorForBigValues
{
    public enum CurLanguage
    {
        EnglishUSA,
        EnglishBrit,
        French,
        German,
        Italian,
        Japanese,
        Korean,
        Polish,
        Spanish,
        SimplChinese,
        TraditChinese,
        BrazilianPortug,
        Russian,
        /// <summary>
        /// Adding members after this one keeps the existing numbers unchanged; inserting earlier
        /// shifts them.
        /// </summary>
        Czech
    }
}
