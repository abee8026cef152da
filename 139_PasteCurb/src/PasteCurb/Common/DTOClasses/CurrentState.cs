/*
 * Process-wide settings held in static fields, readable and writable by any caller. The fields
 * have no locking and no validation. Each one starts at the default value of its type, so the
 * enums start at zero.
 */
using PasteCurb.Common.Enumerations;

namespace PasteCurb.Common.DTOClasses
{
    public static class CurrentState
    {
        private static double heightOffset;
        private static bool isChain;
        private static Option option;
        private static EscSender escSender;
        private static bool isWindowActive;
        private static SimplifyType simplifyType;
        public static double HeightOffset {
            get => heightOffset;
            set => heightOffset = value; }

        public static bool IsChain {
            get => isChain;
            set => isChain = value; }

        public static Option Option {
            get => option;
            set => option = value; }

        public static EscSender EscSender
        {
            get => escSender;
            set => escSender = value;
        }

        public static bool IsWindowActive { 
            get => isWindowActive; 
            set => isWindowActive = value; }

        public static SimplifyType SimplifyType {
            get => simplifyType;
            set => simplifyType = value;
        }
    }
}
