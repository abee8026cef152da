/*
 * Declares a three-value mode enum and nothing else; the imported namespaces go unused here.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace UndoRedoControl
{
    public enum SplitButtonMode
    {
        Split,
        Dropdown,
        Button
    }
}
