/*
 * Holds shared constants: raw category ids, the name prefix that ties an arrow DirectShape to its
 * element, GUID strings for the extensible-storage schemas, updaters and messages, and localized
 * message texts.
 */
using Autodesk.Revit.DB;
using RampArrow.Common.MultilangManagerNS;

namespace RampArrow
{
    public static class Data
    {
        /// <summary>
        /// Built once from raw negative BuiltInCategory values when the class is first used; unlike
        /// the read-only properties below, these are public mutable fields.
        /// </summary>
        public static ElementId BoundaryBuiltInCategoryId = new ElementId((BuiltInCategory)(-2000067));
        public static ElementId RiserBuiltInCategoryId = new ElementId((BuiltInCategory)(-2000068));


        /// <summary>
        /// Other code matches DirectShapes by this prefix followed by either an integer element id
        /// or a UniqueId, so changing it would stop existing shapes from being recognised.
        /// </summary>
        public static string DirectShapeNamePrefix 
            => "Arrow_";
        public static string RampSchemaGUID 
            => "635fd2fa-1ad0-42ea-8061-27e2df221efa";
        /// <summary>
        /// Schema.Lookup finds stored data by this GUID, so data saved under it can only be read
        /// while the value stays unchanged.
        /// </summary>
        public static string DirectShapeSchemaGUID 
            => "635fd2fa-1ad0-42ea-8062-27e2df221efa";
        public static string RampUpdaterGuid 
            => "635fd2fa-1ab0-42ea-8063-27e2df221efa";
        public static string DirectShapeUpdaterGUID 
            => "635fd2fa-1ad0-42ea-8064-27e2df221efa";

        // Messages:
        public static string MessageExtendedArrowIsNotAllowedGUID 
            => "6f0c9b5c-bb41-4f2c-b191-186dd9f8f71b";
        public static string MessagePointIsOutOfBoundaryGUID 
            => "6f0c9b5c-bb41-4f2c-b191-186dd9f8f71c";
        public static string MessageArrowInvisibleGUID 
            => "6f0c9b5c-bb41-4f2c-b191-186dd9f8f71d";
        /// <summary>
        /// Each of these text properties calls Localizer.Translate2 on every read, so the text
        /// returned follows whatever language is active at that moment.
        /// </summary>
        public static string MessageExtendedArrowIsNotAllowedText 
            => Localizer.Translate2(MultiLangKey.MsgMessageExtendedArrowIsNotAllowedText);
        public static string MessagePointIsOutText 
            => Localizer.Translate2(MultiLangKey.MsgMessagePointIsOutText);
        public static string MessagePointIsOutCaptionText 
            => Localizer.Translate2(MultiLangKey.MsgMessagePointIsOutCaptionText);
        public static string MessageCopyText 
            => Localizer.Translate2(MultiLangKey.MsgMessageCopyText);
        public static string MessageErrorText 
            => Localizer.Translate2(MultiLangKey.MsgMessageErrorText);
        public static string MessageMoveCommonArrowText 
            => Localizer.Translate2(MultiLangKey.MsgMessageMoveCommonArrowText);
        public static string MessageCiclicRampText 
            => Localizer.Translate2(MultiLangKey.MsgMessageCiclicRampText);
        public static string MessageArrowInvisibleText 
            => Localizer.Translate2(MultiLangKey.MsgMessageArrowInvisibleText);
    }
}
