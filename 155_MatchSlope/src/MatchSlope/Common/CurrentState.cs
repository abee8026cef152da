using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace MatchSlope.Common
{
    /// <summary>
    /// What the selection steps share: the sources picked first (shown highlighted while the targets are picked), who sent
    /// the Esc that ended the last pick, and whether the selection window is open.
    /// </summary>
    public static class CurrentState
    {
        public static EscSender EscSender { get; set; } = EscSender.User;

        public static bool IsWindowActive { get; set; }

        public static List<Reference> RefToHighlite { get; set; } = new List<Reference>();
    }
}
