using System.Windows.Forms;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.HighlightActionManagerNS
{
    /// <summary>
    /// Reads the modifier keys held while picking, as the host's own selection does: Ctrl adds to
    /// the highlighted elements, Shift takes them away, both invert them, none highlights anew.
    /// </summary>
    internal class HighlightActionManager : IHighlightActionManager
    {
        public HighlightAction GetHighlightAction() => GetHighlightAction(Control.ModifierKeys);

        internal static HighlightAction GetHighlightAction(Keys modifiers)
        {
            var control = (modifiers & Keys.Control) == Keys.Control;
            var shift = (modifiers & Keys.Shift) == Keys.Shift;
            if (control && shift) return HighlightAction.Invert;
            if (control) return HighlightAction.AddToHighlighted;
            if (shift) return HighlightAction.Unhighlight;
            return HighlightAction.HighlightNew;
        }
    }
}
