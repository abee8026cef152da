using System.Windows.Controls;

namespace UndoRedoControl
{
    /// <summary>
    /// A button whose drop-down lists the steps it can take at once; a plain click takes one.
    /// </summary>
    public class SplitButton : Button
    {
        public SplitButton()
        {
            ContextMenu = new ContextMenu();
        }

        /// <summary>
        /// The drop-down's entries.
        /// </summary>
        public ItemCollection Items => ContextMenu.Items;
    }
}
