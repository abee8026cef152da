/*
 * Plain holder for a colour and a highlighted flag that starts false.
 */
#region Namespaces
using Autodesk.Revit.DB;
#endregion

namespace AlignmentCreator.Common.Modes.Core
{
    public class HighlightElement
    {
        public Color DefaultColor;
        public bool IsHighlighted = false;
    }
}
